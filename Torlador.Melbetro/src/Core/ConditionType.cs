using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 条件类型
    /// </summary>
    public enum ConditionType
    {
        /// <summary>
        /// 字段对象
        /// </summary>
        Field,

        /// <summary>
        /// 字段名称
        /// </summary>
        FieldName,
        /// <summary>
        /// 前端给定值
        /// </summary>
        Value,
        /// <summary>
        /// 自动算法值
        /// </summary>
        Funcion,
        /// <summary>
        /// 表达式
        /// </summary>
        Expression
    }

}
