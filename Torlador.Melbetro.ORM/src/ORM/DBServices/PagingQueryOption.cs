using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.Core;

namespace Torlador.Melbetro.ORM.DBServices;

/// <summary>
/// 分页查询参数
/// </summary>
public class PagingQueryOption : IPagingQueryOption
{
    /// <summary>
    /// 分页起始
    /// </summary>
    public int PageIndex { get; set; }
    /// <summary>
    /// 分页大小
    /// </summary>
    public int PageSize { get; set; }
    /// <summary>
    /// 查询条件
    /// </summary>
    public IExpression WhereConditions { get; set; }
    /// <summary>
    /// 排序条件
    /// </summary>
    public SortCondition[] SortConditions { get; set; }
}
