/*
 * Represents one filter condition for a query: a field, an operator and its string values, joined
 * to its neighbours by a logic operator and placed in a named group with its own group logic.
 * Every parameterized constructor chains down to the seven-argument one, which uses either
 * ConditionType.FieldName or the given type, rejects OperatorType.None and copies the values. Only
 * Group and Type stay publicly settable afterwards; the other properties are fixed at
 * construction. The same value array is exposed both as string[] and, through IObjectCondition, as
 * object[].
 */
using System;
using System.Collections.Generic;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.DBServices
{
    using Exception = System.Exception;
    /// <summary>
    /// 表示下层查询条件
    ///  封装生成的Where条件组信息
    /// </summary>
    public class WhereCondition : IObjectCondition
    {
        private ConditionType _type;
        private string[] values;
        /// <summary>
        /// 组
        /// </summary>
        public string Group
        {
            get
            {
                return group;
            }
            set { group = value; }
        }
        /// <summary>
        /// 类型
        /// </summary>
        public ConditionType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// 组逻辑类型
        /// </summary>
        public LogicType GroupLogicOp
        {
            get
            {
                return glogicOp;
            }
            // The private setter means the group logic can only be set by the constructors.
            private set
            {
                glogicOp = value;
            }
        }

        /// <summary>
        /// 逻辑类型
        /// </summary>
        public LogicType LogicOp
        {
            get { return logicOp; }
            private set { logicOp = value; }
        }


        /// <summary>
        /// 字段
        /// </summary>
        public string Field
        {
            get { return this.field; }
            private set { this.field = value; }
        }

        /// <summary>
        /// 操作类型
        /// </summary>
        public OperatorType Op
        {
            get { return op; }
            private set { op = value; }
        }

        /// <summary>
        /// 取值数组
        /// </summary>
        public string[] Values
        {
            get { return values; }
            private set { values = value; }
        }
        /// <summary>
        /// Returns the same string array through array covariance, so storing a non-string element
        /// through this view throws ArrayTypeMismatchException.
        /// </summary>
        object[] IObjectCondition.Values
        {
            get
            {
                return values;
            }
        }
        /// <summary>
        /// Initializers run before any constructor body, so the parameterless constructor yields
        /// group "default", AND logic, an empty field and Equal, while Values stays null.
        /// </summary>
        private string group = "default";
        private LogicType glogicOp = LogicType.AND;
        private LogicType logicOp = LogicType.AND;
        private string field = "";
        private OperatorType op = OperatorType.Equal;
        
        public WhereCondition()
        { 
        }
        /// <summary>
        /// Passes a null group, so Group ends up null rather than "default".
        /// </summary>
        public WhereCondition(string field, OperatorType op, params string[] value)
            : this(LogicType.AND, null, LogicType.AND, field, op, value)
        {
        }

        public WhereCondition(LogicType gLogicOp, string group, string field, OperatorType op, params string[] value)
            : this(gLogicOp, group, LogicType.AND, field, op, value)
        {
        }
        /// <summary>
        /// Parses opType with None as the conversion's fallback argument; a None result is then
        /// rejected by the full constructor.
        /// </summary>
        public WhereCondition(LogicType gLogicOp, string group, string field, string opType, params string[] value)
            : this(gLogicOp, group, LogicType.AND, field, opType.ConvertTo<OperatorType>(OperatorType.None), value)
        {
        }
        /// <param name="gLogicOp">组逻辑</param>
        /// <param name="group">唯一组Id</param>
        /// <param name="logicOp">逻辑</param>
        /// <param name="field">字段</param>
        /// <param name="op">操作符</param>
        /// <param name="values">操作值限定有多个值时，需要作为子集条件对象来处理</param>
        public WhereCondition(LogicType gLogicOp, string group, LogicType logicOp, string field, OperatorType op, params string[] values)
            : this(gLogicOp, ConditionType.FieldName, group, logicOp, field, op, values)
        {
        }
        /// <param name="gLogicOp">组逻辑</param>
        ///  <param name="type">类型<see cref="ConditionType"/></param>
        /// <param name="group">唯一组Id</param>
        /// <param name="logicOp">逻辑</param>
        /// <param name="field">字段</param>
        /// <param name="op">操作符</param>
        /// <param name="values">操作值限定有多个值时，需要作为子集条件对象来处理</param>
        public WhereCondition(LogicType gLogicOp, ConditionType type, string group, LogicType logicOp, string field, OperatorType op, params string[] values)
        {
            // Checked before any property is assigned; the exception is the base System.Exception,
            // through the alias above.
            if (op == OperatorType.None)
            {
                throw new Exception("参数op 不允许为None。");
            }
            this.Type = type;
            this.GroupLogicOp = gLogicOp;
            this.Group = group;
            this.LogicOp = logicOp;
            this.Field = field;
            this.Op = op;
            List<string> list = new List<string>();
            // Copies into a new list so later changes to the caller's array don't affect Values; a
            // null array passed explicitly makes foreach throw NullReferenceException.
            foreach (var item in values)
            {
                list.Add(item);
            }
            this.Values = list.ToArray();
        }

        public override string ToString()
        {
            return string.Format("LogicType:{0},Field:{1},OperatorTypes:{2},Values:{3}", LogicOp, Field, Op, Values);
        }
    }
}
