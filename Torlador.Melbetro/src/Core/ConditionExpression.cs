/*
 * Represents one comparison or logical join as a left condition, an operator and a right
 * condition, and renders it as SQL text. The constructor checks the right side and turns equality
 * against null into IsNull or IsNotNull before it stores the three parts. ToSqlView asks each side
 * for its own SQL, so nested expressions render recursively. CombineExpression chains several
 * expressions into a tree that nests to the right. An expression is itself a condition whose
 * GetObject returns the instance, so it can sit on either side of another expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 条件表达式
    /// </summary>
    public class ConditionExpression : IExpression, ICondition
    {
        /// <summary>
        /// 获取左侧条件
        /// </summary>
        public ICondition Left { get; private set; } = null;

        /// <summary>
        /// 获取或设置运算符
        /// </summary>
        /// <value>
        /// 取值范围包括：Equal、NotEqual、GreaterThan、GreaterThanOrEqual、LessThan、LessThanOrEqual、Like、NotLike、In、NotIn等。
        /// </value>
        public LambdaExpressionOperator Op { get; private set; }

        /// <summary>
        /// 获取右侧条件
        /// </summary>
        public ICondition Right { get; private set; } = null;


        /// <summary>
        /// 条件类型
        /// </summary>
        public ConditionType Type
        {
            // Always Expression. ToSqlView checks this on both sides to decide whether to print
            // the logic connector or the comparison operator.
            get { return ConditionType.Expression; }
        }

        /// <summary>
        /// 构造条件表达式
        /// </summary>
        /// <param name="left">运算符左侧参数</param>
        /// <param name="op">条件运算符对象</param>
        /// <param name="right">运算符右侧参数</param>
        public ConditionExpression(ICondition left, LambdaExpressionOperator op, ICondition right)
        {
            // A list on the right only makes sense for set operators, so ordering comparisons
            // against a list are rejected. For example, Age GreaterThan [1, 2] throws, while Age
            // In [1, 2] passes.
            if (right.Type == ConditionType.Value
                && right.GetObject() is System.Collections.IList)
            {
                if (op.Operator == OperatorType.LessThan
                    || op.Operator == OperatorType.LessThanOrEqual
                    || op.Operator == OperatorType.GreaterThan
                    || op.Operator == OperatorType.GreaterThanOrEqual)
                {
                    throw new System.Exception($"在{nameof(OperatorType.LessThan)} 、{OperatorType.LessThanOrEqual}、 {OperatorType.GreaterThan} 、{OperatorType.GreaterThanOrEqual} 运算情况下，right参数内容不允许是数组。");
                }
            }
            // A nested expression never reaches this branch, because its GetObject returns the
            // instance itself. For a null value, Equal or Equals becomes IsNull and NotEqual or
            // NotEquals becomes IsNotNull. Any other operator with null, such as GreaterThan,
            // throws.
            if (right.GetObject() == null )
            {
                if (op.Operator == OperatorType.Equal || op.Operator == OperatorType.Equals)
                {
                    op.Operator = OperatorType.IsNull;
                }
                if (op.Operator == OperatorType.NotEqual || op.Operator == OperatorType.NotEquals)
                {
                    op.Operator = OperatorType.IsNotNull;
                }
                if (op.Operator != OperatorType.IsNull && op.Operator != OperatorType.IsNotNull)
                {
                    throw new System.Exception($"当条件表达式的运算符为{op.Operator}时,参数{nameof(right)}的对象值不允许为null。");
                }

            }

            // The parts are stored only after the checks pass, so a throwing constructor leaves no
            // half-built expression.
            Left = left;
            Op = op;
            Right = right;
        }

        /// <summary>
        /// 构造条件表达式
        /// </summary>
        /// <param name="op">运算符</param>
        public ConditionExpression(ICondition left, OperatorType op, ICondition right)
            : this(left, new LambdaExpressionOperator()
            {
                Operator = op
            }, right)
        {
        }

        /// <summary>
        /// 构造 字段名->运算符->字段值的表达式
        /// </summary>
        /// <param name="fieldName">字段名</param>
        /// <param name="op">运算符</param>
        /// <param name="value">字段值</param>
        public ConditionExpression(string fieldName, OperatorType op, object value)
            : this(new Condition(ConditionType.FieldName, fieldName), new LambdaExpressionOperator() { Operator = op }, new Condition(ConditionType.Value, value))
        {
        }

        /// <summary>
        /// 获取条件表达式对象本身
        /// </summary>
        /// <returns>返回当前条件表达式</returns>
        public object GetObject()
        {
            return this;
        }


        /// <summary>
        /// 获取SQL表示的条件语句
        /// </summary>
        /// <returns>返回SQL表示的条件语句</returns>
        public string ToSqlView()
        {
            string result = "";
            string op = "";
            // When both sides are expressions, this node is a logical join and the connector text
            // comes from Op.Logic. Otherwise it is a comparison, and Op.Operator supplies the
            // text.
            if (Left.Type == ConditionType.Expression && Right.Type == ConditionType.Expression)
            {
                op = this.Op.Logic.GetValue("");
            }
            else
            {
                op = this.Op.Operator.GetValue("");
            }
            switch (this.Op.Operator)
            {
                // For In and NotIn the right value is cast to IList. Each element is wrapped as a
                // Value condition and rendered on its own, then the results are comma-joined
                // inside one pair of parentheses. A right value that is not a list fails the cast.
                case OperatorType.In:
                case OperatorType.NotIn:
                    result = $"{Left.ToSqlView()} {op} ({string.Join(',', ((System.Collections.IList)Right.GetObject()).Cast<object>().Select(item => new Condition(ConditionType.Value, item).ToSqlView()).ToArray())})";
                    break;
                default:
                    // Every other operator wraps the whole SQL of the right side in parentheses,
                    // which also keeps nested expressions grouped.
                    result = $"{Left.ToSqlView()} {op} ({Right.ToSqlView()})";
                    break;
            }
            return result;
        }
        /// <summary>
        /// Needs at least two expressions, and each must also be an ICondition or the casts fail.
        /// Two elements give one expression with the second element's operator between them. For
        /// three elements a, b, c the result is a, joined by b's operator, to the combination of b
        /// and c.
        /// </summary>
        public static IExpression CombineExpression(params IExpression[] list)
        {
            if (list.Length<2)
            {
                throw new System.Exception("参数list长度至少为2");
            }
            if (list.Length==2)
            {
                return new ConditionExpression((ICondition)list[0], list[1].Op, (ICondition)list[1]);
            }
            return new ConditionExpression((ICondition)list[0], list[1].Op, (ICondition)CombineExpression(list.Skip(1).Take(list.Length - 1).ToArray()));
        }
    }
}
