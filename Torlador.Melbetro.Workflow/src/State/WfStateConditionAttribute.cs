/*
 * Describes one comparison that a workflow state can require of a data object. It is attached to
 * enum fields, and one field may carry several. Every constructor ends in the six-argument one,
 * which fills in the "default" group and 与Logic for any logic setting left out; the
 * string-operator overload parses its operator first. Validate reads the named public property
 * from the object by reflection, ignoring case, and tests it with Op against Values. Group and the
 * two logic settings are only stored here and play no part in Validate.
 */
using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Workflow.State
{
    /// <summary>
    /// 工作流状态条件判断依据
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class WfStateConditionAttribute:Attribute,IWfStateCondition
    {
 
        /// <summary>
        /// 工作流状态条件判断依据
        /// </summary>
        /// <param name="field">属性Name</param>
        /// <param name="op">比较运算</param>
        /// <param name="values">比较参照物</param>
        public WfStateConditionAttribute(string field, OperatorType op, params object[] values) : this(LogicTypes.与Logic, "default", LogicTypes.与Logic, field, op, values)
        {
        }

        /// <summary>
        /// 工作流状态条件判断依据
        /// </summary>
        /// <param name="gLogicOp">组与组之间逻辑关系</param>
        /// <param name="group">组名称，不同的组，组与组的逻辑用gLogicOp确定，而同一组内的多个条件之间的逻辑关系取决于
        /// logic的值</param>
        /// <param name="field">属性Name</param>
        /// <param name="op">比较运算</param>
        /// <param name="values">比较参照物</param>
        public WfStateConditionAttribute(LogicTypes gLogicOp, string group, string field, OperatorType op, params object[] values)
            : this(gLogicOp, group, LogicTypes.与Logic, field, op, values)
        {
        }

        /// <summary>
        /// 工作流状态条件判断依据
        /// </summary>
        /// <param name="gLogicOp">组与组之间逻辑关系</param>
        /// <param name="group">组名称，不同的组，组与组的逻辑用gLogicOp确定，而同一组内的多个条件之间的逻辑关系取决于logic的值</param>
        /// <param name="field">属性Name</param>
        /// <param name="opType">比较运算</param>
        /// <param name="values">比较参照物</param>
        public WfStateConditionAttribute(LogicTypes gLogicOp, string group,string field, string opType, params object[] values)
            : this(gLogicOp, group, LogicTypes.与Logic, field, ValueConverter.New().ConvertTo<OperatorType>(opType,OperatorType.Equal), values)
        {
        }

        /// <summary>
        /// 组名,默认为default
        /// </summary>
        string group = "default";
        /// <summary>
        /// The only public setter among the condition properties; the others are set once, by the
        /// constructor.
        /// </summary>
        public string Group
        {
            get
            {
                return group;
            }
            set
            {
                group = value;
            }
        }
        /// <summary>
        /// This initializer and the ones below are always overwritten, because every constructor
        /// ends in the six-argument one, which assigns all six properties.
        /// </summary>
        LogicTypes glogicOp = LogicTypes.与Logic;
        /// <summary>
        /// 组与组之间的逻辑运算
        /// </summary>
        public LogicTypes GroupLogicOp
        {
            get
            {
                return this.glogicOp;
            }
            private set
            {
                this.glogicOp = value;
            }
        }

        LogicTypes logicOp = LogicTypes.与Logic;
        /// <summary>
        /// 组内条件之间的逻辑运算
        /// </summary>
        public LogicTypes LogicOp
        {
            get
            {
                return this.logicOp;
            }

            private set
            {
                this.logicOp = value;
            }
        }

        /// <summary>
        /// Name of the public instance property that Validate reads. It is matched ignoring case,
        /// so "state" finds a property named State.
        /// </summary>
        string field = "";
        /// <summary>
        /// 属性名
        /// </summary>
        public string Field
        {
            get
            {
                return this.field;
            }
            private set
            {
                this.field = value;
            }
        }

        OperatorType op = OperatorType.等于Equal;
        /// <summary>
        /// 比较运算
        /// </summary>
        public OperatorType Op
        {
            get
            {
                return this.op;
            }
            private set
            {
                this.op = value;
            }
        }
        /// <summary>
        /// Reference values. Equal, Unequal, Lessthan, Greaterthan and the prefix and suffix checks
        /// use only the first element, while In and NotIn scan all of them.
        /// </summary>
        private object[] _values;
        /// <summary>
        /// 比较的参照物
        /// </summary>
        public object[] Values
        {
            get
            {
                return this._values;
            }
            private set
            {
                this._values = value;
            }
        }

        /// <summary>
        /// 新建工作流状态判断依据
        /// </summary>
        /// <param name="gLogicOp">组与组之间逻辑关系</param>
        /// <param name="group">组名称，不同的组，组与组的逻辑用gLogicOp确定，而同一组内的多个条件之间的逻辑关系取决于logic的值</param>
        /// <param name="logicOp">组内条件相互之间的逻辑关系</param>
        /// <param name="field">属性名</param>
        /// <param name="op">比较运算</param>
        /// <param name="values">参照物</param>
        public WfStateConditionAttribute(
            LogicTypes gLogicOp, string group, LogicTypes logicOp,
            string field, OperatorType op, params object[] values)
        {
            this.GroupLogicOp = gLogicOp;
            this.Group = group;
            this.LogicOp = logicOp;
            this.Field = field;
            this.Op = op;
            // Values is the params array as passed. With no trailing arguments it is an empty
            // array, and then every operator except NotNull and IS_NULL returns false.
            this.Values = values;

        }

        /// <summary>
        /// 显示工作流状态条件
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("LogicType:{0},Field:{1},OperatorTypes:{2},Values:{3}",
                this.LogicOp, this.Field, this.Op, this.Values);
        }

        /// <summary>
        /// 验证工作流状态条件
        /// </summary>
        /// <param name="data">准备验证的对象实例</param>
        /// <returns>
        /// true 有效；
        /// false 无效。
        /// </returns>
        public bool Validate(object data)
        {
            // A null object never satisfies a condition, not even IS_NULL.
            if (data == null)
            {
                return false;
            }
            bool matched = false;
            // Only public instance properties are searched, so a static or non-public property, or
            // a plain field with that name, is not found.
            var pInfo = data.GetType().GetProperty(this.Field, System.Reflection.BindingFlags.IgnoreCase |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.Instance);
            // A missing property throws instead of returning false, so a condition whose Field
            // does not exist on the type fails every Validate call for that type with an
            // exception.
            if (pInfo == null)
            {
                throw new Exception("在类【" + data.GetType().FullName + "】中，未找到属性【" + this.Field + "】");
            }
            object value = pInfo.GetValue(data);
            // Equal and Unequal each have two OperatorType members that share a branch. Any
            // OperatorType member without a case here falls to default and never matches.
            switch (this.Op)
            {
                case OperatorType.等于Equal:
                case OperatorType.Equal:
                    // Equal needs both a non-null property value and at least one reference value;
                    // otherwise the result is false, so a null property never equals anything
                    // here.
                    if (value == null || this.Values == null || this.Values.Length == 0)
                    {
                        matched = false;
                    }
                    else
                    {
                        // object.Equals on boxed values also compares types. An int property
                        // holding 5 against a reference value of 5L gives false, and the string
                        // "5" never equals the number 5.
                        matched = value.Equals(this.Values[0]);
                    }
                    break;
                case OperatorType.包含In:
                    if (value == null || this.Values == null || this.Values.Length == 0)
                    {
                        matched = false;
                    }
                    else
                    {
                        // In is true as soon as any reference value equals the property value. For
                        // value 3 and Values {1, 3, 7} the loop stops at the second item.
                        foreach (var item in this.Values)
                        {
                            matched = value.Equals(item);
                            if (matched)
                            {
                                break;
                            }
                        }
                    }
                    break;
                // NotNull and IS_NULL ignore Values entirely and only test whether the property
                // value is null.
                case OperatorType.内容非空NotNull:
                    if (value == null)
                    {
                        matched = false;
                    }
                    else
                    {
                        matched = true;
                    }
                    break;
                case OperatorType.内容为空IS_NULL:
                    if (value == null)
                    {
                        matched = true;
                    }
                    else
                    {
                        matched = false;
                    }
                    break;
                case OperatorType.小于Lessthan:
                    if (value == null || this.Values == null || this.Values.Length == 0)
                    {
                        matched = false;
                    }
                    else
                    {
                        // Both sides are converted to float with ConvertTo before the comparison.
                        // The test is strict, so 5 against 5 gives false.
                        matched = value.ConvertTo<float>() < this.Values[0].ConvertTo<float>();
                    }
                    break;
                case OperatorType.Startswith开始于:
                    if (value == null || this.Values == null || this.Values.Length == 0)
                    {
                        matched = false;
                    }
                    else
                    {
                        // Both sides go through ToString and parameterless ToLower, which uses the
                        // current culture. For example, "Approved" starts with "APP".
                        matched = value.ToString().ToLower().StartsWith(this.Values[0].ToString().ToLower());
                    }
                    break;
                case OperatorType.大于Greaterthan:
                    if (value == null || this.Values == null || this.Values.Length == 0)
                    {
                        matched = false;
                    }
                    else
                    {
                        // Mirrors Lessthan: a strict comparison of the float conversions, so equal
                        // values give false.
                        matched = value.ConvertTo<float>() > this.Values[0].ConvertTo<float>();
                    }
                    break;
                case OperatorType.不等于Unequal:
                case OperatorType.Unequal:
                    if (value == null || this.Values == null || this.Values.Length == 0)
                    {
                        matched = false;
                    }
                    else
                    {
                        // Unequal also gives false when the property is null or there is no
                        // reference value. It is therefore not the plain negation of Equal: a null
                        // property fails both.
                        matched = !value.Equals(this.Values[0]);
                    }
                    break;
                case OperatorType.不包含NotIn:
                    if (value == null || this.Values == null || this.Values.Length == 0)
                    {
                        matched = false;
                    }
                    else
                    {
                        // NotIn is true only when the value differs from every reference value;
                        // the loop exits with false at the first equal item. For 3 against {1, 3}
                        // it stops at 3 and returns false; against {1, 2} it returns true.
                        foreach (var item in this.Values)
                        {
                            matched = !value.Equals(item);
                            if (!matched)
                            {
                                break;
                            }
                        }
                    }
                    break;
                // Case is ignored. For example, "ABC" ends with "bc" is true.
                case OperatorType.Endswith结束于:
                    if (value == null || this.Values == null || this.Values.Length == 0)
                    {
                        matched = false;
                    }
                    else
                    {
                        matched = value.ToString().ToLower().EndsWith(this.Values[0].ToString().ToLower());
                    }
                    break;
                default:
                    matched = false;
                    break;
            }
            return matched;
        }
    }
}
