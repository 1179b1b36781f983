using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Developer.Core
{
    /// <summary>
    /// 映射字段类型
    /// </summary>
    enum ModelFieldStatus
    {
        /// <summary>
        /// 正常映射
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 自定义映射
        /// </summary>
        Rename = 1,
        /// <summary>
        /// 删除
        /// </summary>
        Drop = 2
    }
}
