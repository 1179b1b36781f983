using System;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 条件对象
    /// </summary>
    public interface ICondition
    {
        /// <summary>
        /// 获取类型
        /// </summary>
        ConditionType Type { get; }

        /// <summary>
        /// 获取值
        /// </summary>
        /// <returns></returns>
        object GetObject();

        /// <summary>
        /// 转化为Sql字符串视图
        /// </summary>
        /// <returns></returns>
        string ToSqlView();
    }

    /// <summary>
    /// 表达式
    /// </summary>
    public interface IExpression : ICondition
    {
        /// <summary>
        /// 左侧条件
        /// </summary>
        ICondition Left { get; }

        /// <summary>
        /// 运算操作
        /// </summary>
        LambdaExpressionOperator Op { get; }

        /// <summary>
        /// 右操作数
        /// </summary>
        ICondition Right { get; }


    }
}
