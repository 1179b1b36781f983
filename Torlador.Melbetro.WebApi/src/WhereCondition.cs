/*
 * Collects filter conditions into named groups and folds them into one IExpression. Callers add
 * conditions with AddCondtionExpression, then call GetExpression once all are in; each group's
 * conditions are combined first, then the group results are combined.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;
using System.Collections.Generic;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 条件表达式树。
    /// </summary>
    public class WhereCondition
    {
        /// <summary>
        /// Maps group name to its conditions in the order they were added; "" is the ungrouped
        /// bucket.
        /// </summary>
        Dictionary<string, List<IExpression>> _tree = new();

        private IMyType _myType = null!;

        /// <summary>
        /// 构造条件表达式树。
        /// </summary>
        /// <param name="modelType">模型类型。</param>
        public WhereCondition(IMyType modelType)
        {
            _myType = modelType;
        }

        /// <summary>
        /// 增加条件表达式。
        /// </summary>
        /// <param name="group">组。</param>
        /// <param name="field">字段名称。</param>
        /// <param name="op">操作符。</param>
        /// <param name="value">值。</param>
        public void AddCondtionExpression(string group, ITableField field, OperatorType op, object value)
        {
            AddCondtionExpression(group, LogicType.AND, field, op, value);
        }

        /// <summary>
        /// 增加条件表达式。
        /// </summary>
        /// <param name="group">组。</param>
        /// <param name="logic">逻辑运算符。</param>
        /// <param name="field">字段名称。</param>
        /// <param name="op">操作符。</param>
        /// <param name="value">值。</param>
        public void AddCondtionExpression(string group, LogicType logic, ITableField field, OperatorType op, object value)
        {
            // None is refused with an exception; the group's list is created on its first
            // condition, so repeated group names share one list.
            if (op == OperatorType.None)
            {
                throw new System.Exception("参数op 不允许为None。");
            }

            if (_tree.ContainsKey(group) == false)
            {
                _tree.Add(group, new List<IExpression>());
            }

            // Each entry pairs a Field condition and a Value condition around an operator carrying
            // both the comparison and the logic type.
            _tree[group].Add(new ConditionExpression(
                new Condition(ConditionType.Field, field),
                new LambdaExpressionOperator()
                {
                    Logic=logic,
                    Operator = op
                },
                new Condition(ConditionType.Value, value)
            ));
        }

        /// <summary>
        /// 获取条件表达式。
        /// </summary>
        /// <returns>条件表达式。</returns>
        public IExpression GetExpression()
        {
            // Keys are visited in descending order, e.g. groups "" and "g1" yield "g1" then "";
            // with no groups at all the method returns null.
            var listKey = _tree.Keys.ToArray().OrderByDescending(p => p).ToArray();

            if (listKey.Length == 0)
            {
                return null;
            }

            var newTree = new Dictionary<string, IExpression>();

            foreach (var key in listKey)
            {
                var exp = _tree[key];
                // A group with several conditions is combined into one expression; a single
                // condition is used as is.
                if (exp.Count > 1)
                {
                    newTree.Add(key, ConditionExpression.CombineExpression(exp.ToArray()));
                }
                else
                {
                    newTree.Add(key, exp[0]);
                }
            }

            // Several groups are combined once more; a single group's expression is returned
            // directly, e.g. two ungrouped conditions give just their combined expression.
            if (listKey.Length != 1)
            {
                return ConditionExpression.CombineExpression(newTree.Values.ToArray());
            }
            else
            {
                return newTree.Values.FirstOrDefault();
            }
        }
    }
}
