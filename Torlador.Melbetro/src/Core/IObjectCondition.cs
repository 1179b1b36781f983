namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// One node of a query filter tree; LogicOp joins it to the previous node and GroupLogicOp
    /// joins its child nodes.
    /// </summary>
    public interface IObjectCondition
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        string Field { get; }
        /// <summary>
        /// Group identifies which nodes belong together.
        /// </summary>
        string Group { get; }
        /// <summary>
        /// 节点类型
        /// </summary>
        ConditionType Type { get; }
        /// <summary>
        /// 与子级节点关系
        /// </summary>
        LogicType GroupLogicOp { get; }
        /// <summary>
        /// 与前一节点关系
        /// </summary>
        LogicType LogicOp { get; }
        /// <summary>
        /// 运算类型
        /// </summary>
        OperatorType Op { get; }
        /// <summary>
        /// 值，子级节点忽略
        /// </summary>
        object[] Values { get; }
    }
}
