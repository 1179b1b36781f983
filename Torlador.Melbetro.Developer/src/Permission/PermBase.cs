using System.Linq.Expressions;
using System.ComponentModel;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.ModelProvider;

namespace Torlador.Melbetro.Permission
{
    /// <summary>
    ///PermBase
    /// </summary>
    public abstract class PermBase : BizObjectBase
    {
        /// <summary>
        /// 排序号
        /// </summary>
        [IntegerTypeAttribute("sort_index", "排序号", 499, 10, 0)]
        [DisplayName("排序号")]
        public int SortIndex { get; set; }

    }
}
