namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// Lambda表达式操作符
    /// </summary>
    public struct LambdaExpressionOperator
    {
        /// <summary>
        /// 原始操作
        /// </summary>
        public object Origin;

        /// <summary>
        /// 逻辑\相等\比较\模糊运算
        /// </summary>
        public LogicType Logic;

        /// <summary>
        /// 运算
        /// </summary>
        public OperatorType Operator;

        /// <summary>
        /// 文本描述（用于模糊运算）
        /// </summary>
        public string StringFlag;
    }
}
