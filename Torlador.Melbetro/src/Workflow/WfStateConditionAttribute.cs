/*
 * Attribute, repeatable on a field, describing one condition for a workflow state change: a
 * property name, an operator, a value or list of values, a group name and logic operators.
 * Validate tests only this single condition against an object by reading the named property
 * through reflection; Group, GroupLogicOp and LogicOp are stored for callers that combine
 * conditions and are not used there. ToSqlView renders the condition as SQL text. The shorter
 * constructors fill in AND and the "default" group for whatever they do not take.
 */
using System;
using System.Collections;
using System.Reflection;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Workflow
{
    using Exception = System.Exception;
    /// <summary>
    /// Workflow验证条件定义
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class WfStateConditionAttribute : Attribute, IWfStateCondition
    {
        /// <summary>
        /// 先级组号
        /// </summary>
        public string Group { get; private set; } = "default";

        /// <summary>
        /// 优先级组与组之间逻辑运算
        /// </summary>
        public  LogicType GroupLogicOp { get; private set; } = LogicType.AND;

        /// <summary>
        /// 条件类型
        /// </summary>
        public ConditionType Type { get; private set; }

        /// <summary>
        /// 条件座子符
        /// </summary>
        public ICondition Left { get; private set; }

        /// <summary>
        /// 条件与下一条件逻辑运算类型
        /// </summary>
        public LogicType LogicOp { get; private set; } = LogicType.AND;

        /// <summary>
        /// 条件运算符
        /// </summary>
        public LambdaExpressionOperator Op { get; private set; }

        /// <summary>
        /// 条件右值
        /// </summary>
        public ICondition Right { get; private set; }

        /// <summary>
        /// Workflow流转判定条件
        /// </summary>
        /// <param name="field">字段名称</param>
        /// <param name="op">条件逻辑运算类型</param>
        /// <param name="values">连接值[当条件运算是LIKE 有且只有一个指定的值]</param>
        public WfStateConditionAttribute(string field, OperatorType op, params object[] values)
            :this(LogicType.AND, "default", LogicType.AND, field, op, values){}

        /// <summary>
        /// Workflow流转判定条件
        /// </summary>
        /// <param name="gLogicOp">组间逻辑运算类型</param>
        /// <param name="group">组编号</param>
        /// <param name="field">字段名称</param>
        /// <param name="op">条件逻辑运算类型</param>
        /// <param name="values">连接值[当条件运算是LIKE 有且只有一个指定的值]</param>
        public WfStateConditionAttribute(LogicType gLogicOp, string group, string field, OperatorType op, params object[] values)
            : this(gLogicOp, group, LogicType.AND, field, op, values) { }

        /// <summary>
        /// Workflow流转判定条件
        /// </summary>
        /// <param name="gLogicOp">组间逻辑运算类型</param>
        /// <param name="group">组编号</param>
        /// <param name="fieldName">字段名称</param>
        /// <param name="opType">条件逻辑运算类型</param>
        /// <param name="values">连接值[当条件运算是LIKE 有且只有一个指定的值]</param>
        public WfStateConditionAttribute(LogicType gLogicOp, string group, string fieldName, string opType, params object[] values)
            : this(gLogicOp, group, LogicType.AND, fieldName,opType.ConvertTo<OperatorType>(OperatorType.Equal), values) { }

        /// <summary>
        /// Workflow流转判定条件
        /// </summary>
        /// <param name="gLogicOp">组间逻辑运算类型</param>
        /// <param name="group">组编号</param>
        /// <param name="logicOp">条件运算与下一条件之间的逻辑运算类型</param>
        /// <param name="fieldName">字段名称</param>
        /// <param name="op">条件逻辑运算类型</param>
        /// <param name="value">参数值</param>
        public WfStateConditionAttribute(LogicType gLogicOp, string group, LogicType logicOp, string fieldName, OperatorType op, object value)
        {
            // The params constructors pass their whole values array as this single value. Right
            // holds the array itself for In/NotIn, which enumerate it; the other operators compare
            // with its first item (null when no value is given).
            GroupLogicOp = gLogicOp;
            Group = group;
            LogicOp = logicOp;
            // Left holds the property name that Validate looks up; the name is not checked here,
            // so a bad name only fails when Validate runs.
            this.Left = new Condition(ConditionType.FieldName, fieldName);
            // The same logicOp is stored both in LogicOp and inside Op, next to the comparison
            // operator.
            this.Op = new LambdaExpressionOperator() { Logic = logicOp, Operator = op };
            // For example, values {5} with GreaterThan stores 5, values {1, 2, 3} with In stores
            // the whole array, and an empty array with Equal stores null, which makes Validate
            // return false for that operator.
            this.Right = new Condition(ConditionType.Value, value is object[] values && op != OperatorType.In && op != OperatorType.NotIn ? (values.Length > 0 ? values[0] : null) : value);
        }

        /// <summary>
        /// 获取当前的判定条件
        /// </summary>
        /// <returns>当前的判定条件</returns>
        public object GetObject()
        {
            // Returns the attribute itself as the condition object.
            return this;
        }

        /// <summary>
        /// 转换成SQL语句
        /// </summary>
        public string ToSqlView()
        {
            // Joins Left's SQL text, the operator's GetValue text and Right's SQL text with single
            // spaces.
            return $"{Left.ToSqlView()} {Op.Operator.GetValue()} {Right.ToSqlView()}";
        }

        /// <summary>
        /// 输出文本格式
        /// </summary>
        public override string ToString()
        {
            // Shows LogicOp, Left, Op and Right only; Group and GroupLogicOp are left out.
            return string.Format("LogicType:{0},Field:{1},OperatorTypes:{2},Values:{3}", LogicOp, Left, Op, Right);
        }

        /// <summary>
        /// 状态转换条件校验
        /// <para>condition():held_accept_condition</para>
        /// </summary>
        /// <param name="data">用于验证是否满足转换条件的数据实体</param>
        /// <returns>校验结果：true通过、false不通过</returns>
        /// <exception cref="Exception"></exception>
        public bool Validate(object data)
        {
            // A null data object fails the condition before any reflection happens, for every
            // operator including IsNull.
            if(data == null)
            {
                return false;
            }
            bool ret = false;
            // The lookup ignores case and considers only public instance properties, so "status"
            // finds Status; if two public properties differ only in case, GetProperty throws
            // AmbiguousMatchException.
            var prop = data.GetType().GetProperty(Left.GetObject().ToString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            if (prop == null)
            {
                // A property name that does not exist on the data type throws an exception instead
                // of returning false.
                throw new Exception($"在类【{data.GetType().FullName}】中，未找到属性【{Left?.ToString()}】");
            }

            var value = Right.GetObject();
            var fieldValue = prop.GetValue(data);

            // For every operator except IsNull and IsNotNull, a null field value or a null stored
            // value gives false.
            switch (this.Op.Operator)
            {
                case OperatorType.Equal:
                case OperatorType.Equals:
                    if (fieldValue == null || value == null)
                    {
                        ret = false;
                    }
                    else
                    {
                        // object.Equals compares by runtime type and value, so a field holding int
                        // 3 does not equal a stored long 3, and "3" does not equal 3.
                        ret = object.Equals(fieldValue, value);
                    }
                    break;
                case OperatorType.In:
                    if (fieldValue == null || value == null)
                    {
                        ret = false;
                    }
                    else
                    {
                        // The stored value must be an IList, like the array kept for In. The loop
                        // stops at the first equal item, and an empty list leaves the result
                        // false.
                        foreach (var item in (IList)value)
                        {
                            ret = Object.Equals(fieldValue, item);
                            if (ret)
                            {
                                break;
                            }
                        }
                    }
                    break;
                // IsNotNull and IsNull look only at the field value and ignore the stored value.
                case OperatorType.IsNotNull:
                    if (fieldValue == null)
                    {
                        ret = false;
                    }
                    else
                    {
                        ret = true;
                    }
                    break;
                case OperatorType.IsNull:
                    if (fieldValue == null)
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                    break;
                case OperatorType.LessThan:
                case OperatorType.LessThanOrEqual:
                    if (fieldValue == null || value == null)
                    {
                        ret = false;
                    }
                    else
                    {
                        // Both sides are converted to float with ConvertTo, passing 0 as the
                        // fallback. With field 5 and value 5, LessThan gives false and
                        // LessThanOrEqual gives true through the equality clause. Integers above
                        // 2^24 can convert to the same float, for example 16777216 and 16777217.
                        ret = fieldValue.ConvertTo<float>(0) < value.ConvertTo<float>(0)
                            || (this.Op.Operator == OperatorType.LessThanOrEqual && fieldValue.ConvertTo<float>(0) == value.ConvertTo<float>(0));
                    }
                    break;
                case OperatorType.Like:
                    if (fieldValue == null || value == null)
                    {
                        ret = false;
                    }
                    else
                    {
                        // Like is a case-insensitive prefix test, not a SQL pattern: "Abcdef"
                        // matches "ab", while "%" and "_" are compared as ordinary characters.
                        ret = fieldValue.ToString().ToLower().StartsWith(value.ToString().ToLower());
                    }
                    break;
                case OperatorType.GreaterThan:
                case OperatorType.GreaterThanOrEqual:
                    if (fieldValue == null || value == null)
                    {
                        ret = false;
                    }
                    else
                    {
                        // Mirrors the LessThan branch: field 7 against value 5 passes both
                        // GreaterThan and GreaterThanOrEqual, while 5 against 5 passes only the
                        // OrEqual form.
                        ret = fieldValue.ConvertTo<float>(0) > value.ConvertTo<float>(0)
                            || (this.Op.Operator == OperatorType.GreaterThanOrEqual && fieldValue.ConvertTo<float>(0) == value.ConvertTo<float>(0));
                    }
                    break;
                case OperatorType.NotEqual:
                case OperatorType.NotEquals:
                    if (fieldValue == null || value == null)
                    {
                        ret = false;
                    }
                    else
                    {
                        // Because of the null guard, a null field is never reported as not equal,
                        // even against a non-null value.
                        ret = !Object.Equals(fieldValue, value);
                    }
                    break;
                case OperatorType.NotIn:
                    if (fieldValue == null || value == null)
                    {
                        ret = false;
                    }
                    else
                    {
                        // The result stays true only while no item equals the field, and the loop
                        // breaks at the first match; with an empty list the loop never runs and
                        // NotIn returns false.
                        foreach (var item in (IList)value)
                        {
                            ret = !Object.Equals(fieldValue, item);
                            if (!ret)
                            {
                                break;
                            }
                        }
                    }
                    break;
                case OperatorType.NotLike:
                    if (fieldValue == null || value == null)
                    {
                        ret = false;
                    }
                    else
                    {
                        // This is a negated prefix test, so a field that does not start with the
                        // value passes, but null on either side still fails.
                        ret = !fieldValue.ToString().ToLower().StartsWith(value.ToString().ToLower());
                    }
                    break;
                // Any other operator value fails the condition.
                default:
                    ret = false;
                    break;
            }
            return ret;
        }
    }
}
