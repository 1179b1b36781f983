using System.Collections.Generic;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Core;


/// <summary>
/// 参数列表验证的结果
/// </summary>
public class ArgumentCheckResult : IArgumentCheckResult
{
    /// <summary>
    /// 错误清单
    /// </summary>
    internal ErrorResult<MetaCodes>[] ErrorList => _errorList.ToArray();

    /// <summary>
    /// 错误的数量
    /// </summary>
    public int ErrorCount => _errorList.Count;

    /// <summary>
    /// 是否全部验证通过。
    /// </summary>
    public bool Success => _errorList.Count == 0;

    /// <summary>
    /// 单条错误信息。
    /// </summary>
    public string Message => "";

    /// <summary>
    /// 错误列表
    /// </summary>
    private List<ErrorResult<MetaCodes>> _errorList = new List<ErrorResult<MetaCodes>>();

    /// <summary>
    /// 构造函数。
    /// </summary>
    public ArgumentCheckResult()
    {
    }

    /// <summary>
    /// 添加一条检查失败记录
    /// </summary>
    /// <param name="code">参数检查失败的错误码</param>
    /// <param name="args">错误码需要的其他参数</param>
    internal void AddError(MetaCodes code, params string[] args)
    {
        // Every recorded error makes Success false; errors are only ever appended, never cleared.
        _errorList.Add(new ErrorResult<MetaCodes>(code, args));
    }
}
