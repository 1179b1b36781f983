namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 条件
    /// </summary>
    public class ObjectWhereSql
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// 与子级节点关系
        /// </summary>
        public LogicType GroupLogicOp { get; set; }
        /// <summary>
        /// 与前一节点关系
        /// </summary>

        public LogicType LogicOp { get; set; }

        /// <summary>
        /// 运算
        /// </summary>
        public OperatorType Op { get; set; }
    }
}
