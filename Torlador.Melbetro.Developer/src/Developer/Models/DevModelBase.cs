/*
 * Abstract base for developer-module business objects, adding an integer sort index that maps to
 * the sort_index column.
 */
using Torlador.Melbetro.Attributes;  
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Developer.Models;

public abstract class DevModelBase : BizObjectBase
{
    /// <summary>
    /// 排序号
    /// </summary>
    [IntegerType("sort_index", "排序号")]
    [Text("排序号", LangCode.zh_CN)]
    public int SortIndex { get; set; } = new();

    #region ========  构造方法  ========

    public DevModelBase() : base()
    {
    }

    /// <summary>
    /// Serialization constructor that hands the info and context to the base class so that derived
    /// types can be deserialized.
    /// </summary>
    protected DevModelBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
    #endregion

}
