namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 条件Json
    /// </summary>
    public class ObjectConditionJson : IObjectCondition
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string Field { get; set; }
        /// <summary>
        /// 分组
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// 字段类型
        /// </summary>
        public ConditionType Type { get; set; }
        /// <summary>
        /// 与子级节点关系
        /// </summary>
        public LogicType GroupLogicOp { get; set; }
        /// <summary>
        /// 与前一节点关系
        /// </summary>
        public LogicType LogicOp { get; set; }
        /// <summary>
        /// 运算符
        /// </summary>
        public OperatorType Op { get; set; }
        /// <summary>
        /// 查询值
        /// </summary>
        public object[] Values { get; set; }
    }
}
