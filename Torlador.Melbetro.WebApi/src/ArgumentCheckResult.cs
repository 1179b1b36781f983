using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi;
/// <summary>
/// 参数验证结果
/// </summary>
public class ArgumentCheckResult
{
    /// <summary>
    /// Errors accumulate in insertion order; nothing here removes them, so ErrorCount only grows
    /// over the lifetime of one result.
    /// </summary>
    private List<ErrorResult<MetaCodes>> _errorList = new List<ErrorResult<MetaCodes>>();
    /// <summary>
    /// 错误列表
    /// </summary>
    internal ErrorResult<MetaCodes>[] ErrorList => _errorList.ToArray();

    /// <summary>
    /// 错误列数
    /// </summary>
    public int ErrorCount => _errorList.Count;
    /// <summary>
    /// 初始化
    /// </summary>
    public ArgumentCheckResult() { }

    /// <summary>
    /// 添加错误
    /// </summary>
    /// <param name="code"></param>
    /// <param name="args"></param>
    internal void AddError(MetaCodes code, params string[] args)
    {
        // Each call appends a new entry even for a repeated code, so duplicates are kept and
        // counted separately.
        _errorList.Add(new ErrorResult<MetaCodes>(code, args));
    }
}
