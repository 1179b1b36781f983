/*
 * Builds one SQL statement through chained calls and then runs it through an IDatabaseService. A
 * call to Select, Scalar, Count, Insert, Update or Delete fixes the statement kind in _sql_type,
 * and later kind-specific calls check it and throw when it does not match. Where, OrderBy,
 * GroupBy, Join and On append text to string builders, and values either become DbParameters in
 * _params or are inlined as quoted literals, depending on UsingParameter. BuildSql renders the
 * join form when left, right and on text all exist, and otherwise defers to the base class.
 * Execute builds the text, wrapping row-number paging in an outer querier for dialects without
 * offsets, and then hands it either to the owning SqlBuilder's transaction or to the service.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM.DBSchema;

namespace Torlador.Melbetro.DBServices
{
    using Exception = System.Exception;
    /// <summary>
    /// Sql操作工具类
    /// </summary>
    sealed class SqlQuerier : SqlBase
    {
        /// <summary>
        /// Service that formats identifiers, creates parameters, reports the dialect's limit styles
        /// and runs the final SQL.
        /// </summary>
        private IDatabaseService _dbService;
        /// <summary>
        /// When true, Execute passes the built SQL to Owner.ExecuteByTransaction instead of running
        /// it, returns the default value and skips Reset.
        /// </summary>
        private bool _is_transaction=false;
        /// <summary>
        /// Must be set before Execute whenever Transaction is true, because that path calls Owner
        /// without a null check.
        /// </summary>
        private SqlBuilder _owner;
        public SqlBuilder Owner { get => _owner; internal set => _owner = value; }
        public bool Transaction { get => _is_transaction; internal set{ _is_transaction = value;} }
        public bool UsingParameter { get; private set; }
        /// <summary>
        /// Passed unchanged to every service call in Execute and to the paging wrapper querier, so
        /// both report errors through the same callback.
        /// </summary>
        System.Action<DbExceptionMessage> _exceptionAction;
        
        public override Core.ServiceLifeScope LifeScope
        {
            // Reports the Sington scope to the service infrastructure, whatever per-query state
            // this instance holds.
            get { return Core.ServiceLifeScope.Sington; }
        }

        /// <summary>
        /// 监控信息
        /// </summary>
        public override Core.IMonitorInfo GetMonitorInfo()
        {
            return new Core.MonitorInfo(this);
        }

        /// <summary>
        /// Falls back to an empty string when _prefix is null. The prefix is placed inside every
        /// generated parameter name, so two queriers whose parameters meet in one command, such as
        /// a paging wrapper and its inner query, produce different names.
        /// </summary>
        public string Prefix { get { if (this._prefix != null) return this._prefix; else return ""; } }
        string _prefix = "";
        /// <summary>
        /// Evaluated once, at construction, from the constructing thread's managed id. A querier
        /// built on thread 7 always uses "SqlQuerier_7", even if later calls happen on another
        /// thread.
        /// </summary>
        readonly string _slotName = "SqlQuerier_" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();

        /// <summary>
        /// Join state. _left and _right hold table text or "(subquery) alias", _joinOn collects On
        /// conditions, and the two table names qualify the columns that On writes.
        /// </summary>
        JoinType _joinType = JoinType.Inner;
        System.Text.StringBuilder _left = new System.Text.StringBuilder();
        System.Text.StringBuilder _right = new System.Text.StringBuilder();
        System.Text.StringBuilder _joinOn = new System.Text.StringBuilder();
        string _leftTableName = "";
        string _rightTableName = "";
        /// <summary>
        /// Keys are lower-cased field names passed to Insert or Update, and values are how often
        /// each name was given. Only the first occurrence writes SQL. For example, Update("Name",
        /// 1) followed by Update("name", 2) sets Name to 1 and only raises the count to 2.
        /// </summary>
        System.Collections.Hashtable _mapping = new System.Collections.Hashtable();

        /// <summary>
        /// Table-backed constructor. An explicit prefix is kept as given, and an empty one is
        /// replaced by a random two-character prefix registered for the current thread.
        /// </summary>
        internal SqlQuerier(IDatabaseService dbService, string tableName, bool usingParameter = false, string prefix = "", System.Action<DbExceptionMessage> exceptionAction = null)
            :base (tableName)
        { 
            this._dbService = dbService;
            this.UsingParameter = usingParameter;
            this._prefix = GetPramaPrefix(prefix);
            this._exceptionAction = exceptionAction;
        }


        /// <summary>
        /// View-backed constructor. Select reads from the view, while Insert, Update and Delete
        /// refuse to run once a view is present.
        /// </summary>
        internal SqlQuerier(IDatabaseService dbService, SqlView view, bool usingParameter = false, string prefix = "", System.Action<DbExceptionMessage> exceptionAction = null)
            : base(view)
        {
            this._dbService = dbService;
            this.UsingParameter = usingParameter;
            this._prefix = GetPramaPrefix(prefix);
            this._exceptionAction = exceptionAction;
        }

        ~SqlQuerier()
        {
            // Releases the named thread data slot that GetPramaPrefix used to remember prefixes.
            System.Threading.Thread.FreeNamedDataSlot(_slotName);
        }

        /// <summary>
        /// Returns the caller's prefix untouched when it is non-empty. Otherwise it draws a random
        /// prefix and records it in a thread data slot named by _slotName, so queriers built on the
        /// same thread tend to get different prefixes and their parameter names do not collide when
        /// combined.
        /// </summary>
        string GetPramaPrefix(string prefix)
        {
            string returnVal = prefix;
            if (string.IsNullOrEmpty(returnVal))
            {
                // Drawn before the slot is read. The first querier on a thread uses this value
                // directly, and later ones re-draw only if it is already taken.
                string random_prefix = StringHelper.GetRandomString(2, true, true, false, false, "");
                string nameSpaceString = _slotName;
                // Looks up the slot by name, and allocates it only when the lookup returns null.
                System.LocalDataStoreSlot ns = System.Threading.Thread.GetNamedDataSlot(nameSpaceString);
                if (ns == null)
                {
                    ns = System.Threading.Thread.AllocateNamedDataSlot(nameSpaceString);
                }
                object namespaceVal = System.Threading.Thread.GetData(ns);
                
                // No prefix has been recorded on this thread yet, so the draw is stored as a
                // one-element array.
                if (namespaceVal == null)
                {                    
                    returnVal = random_prefix;
                    System.Threading.Thread.SetData(ns, new string[] { returnVal });
                }
                else
                {
                    // Caps re-draws at 100. If every attempt hits a used prefix, the last draw is
                    // returned and added even though it duplicates one.
                    int count=0;
                    // Copies the stored array into a list so the new prefix can be appended, and
                    // the result is written back as a fresh array.
                    List<string> usedPrefixes = new List<string>((string[])namespaceVal);
                    //当前线程下若存在重复的，则再取一个。除非很倒霉，否则不会错
                    while (usedPrefixes.Contains(random_prefix) && (count < 100))
                    {
                        random_prefix = StringHelper.GetRandomString(2, true, true, false, false, "");
                        count++;
                    }
                    returnVal = random_prefix;
                    usedPrefixes.Add(random_prefix);

                    // Replaces the slot's value, so the next querier on this thread sees this
                    // prefix as used.
                    System.Threading.Thread.SetData(ns, usedPrefixes.ToArray());
                }
            }
            return returnVal;
        }

        #region Where条件语句
        /// <summary>
        /// where [field] =[] and [field] =[]
        /// 添加Sql Where过滤条件： where field=''  and field=''
        /// </summary>
        /// <param name="field">列名表达式</param>
        /// <param name="value">对比值</param>
        /// <returns></returns>
        public SqlQuerier Where(string fieldName, object value)
        {
            // A null value becomes an IS NULL test rather than "= null", which avoids the
            // exception that the general overload throws for a null right side with other
            // operators. Both cases land in group "default" joined with AND.
            if (value == null)
            {
                return Where(LogicType.AND, "default", LogicType.AND, fieldName, OperatorType.IsNull, value);
            }
            else
            {
                return Where(LogicType.AND, "default", LogicType.AND, fieldName, OperatorType.Equal, value);
            }
        }

            /// <summary>
            /// Same null-to-IS-NULL choice as the two-argument form, but the caller names the group
            /// and how that group joins earlier groups.
            /// </summary>
            public SqlQuerier Where(LogicType gLogic, string group,string fieldName, object value)
        {
            if (value == null)
            {
                return Where(gLogic,group, LogicType.AND, fieldName, OperatorType.IsNull, value);
            }
            else
            {
                return Where(gLogic,group, LogicType.AND, fieldName, OperatorType.Equal, value);
            }
        }


        /// <summary>
        /// where [field] [op] []
        /// 添加Sql Where过滤条件： where field op value
        /// </summary>
        /// <param name="field">列名表达式</param>
        /// <param name="op">操作符</param>
        /// <param name="value">对比值</param>
        /// <returns></returns>
        public SqlQuerier Where(string field, OperatorType op, object value)
        {
            // Uses group "default" with AND at both the group and the condition level. A null
            // value with any operator other than IsNull or IsNotNull throws further down.
            return Where(LogicType.AND, "default", LogicType.AND, field, op, value);
        }

        /// <summary>
        /// where [field] [op] []
        /// 添加Sql Where过滤条件： where field op value
        /// </summary>
        /// <param name="field">列名表达式</param>
        /// <param name="op">操作符</param>
        /// <param name="value">对比值</param>
        /// <returns></returns>
        public SqlQuerier Where(LogicType gLogic, string group, string fieldName, OperatorType op, object value)
        {
            // The condition inside the group is always joined with AND, and only the group-level
            // logic is chosen by the caller.
            return Where(gLogic,group, LogicType.AND, fieldName, op, value);
        }


        /// <summary>
        /// where [field] [op] []
        /// 添加Sql Where过滤条件： where [logic] [field] [op] value
        /// </summary>
        /// <param name="logic">逻辑关键字</param>
        /// <param name="fieldName">列名表达式</param>
        /// <param name="op">操作符</param>
        /// <param name="value">对比值</param>
        /// <returns></returns>
        public SqlQuerier Where(LogicType gLogic, string group, LogicType logic, string fieldName, OperatorType op, object value)
        {
            // The field name is wrapped as a FieldName condition, so it is formatted as an
            // identifier. The value is wrapped as a Value condition, so it becomes a parameter or
            // a quoted literal.
            return Where(WhereTypes.Where, gLogic, group, logic, new Condition(ConditionType.FieldName, fieldName), op, new Condition(ConditionType.Value, value));
        }

        /// <summary>
        /// 添加Sql Where过滤条件： where. 继承的 <see cref="LogicType"/> 类型属性值请使用“Extensions”程序类型的“GetDescription”扩展方法获取属性参数值。
        /// </summary>
        /// <param name="expression">表达式 <see cref="Torlador.Melbetro.Core.IExpression"/></param>
        /// <param name="group">逻辑分组名称</param>
        /// <returns></returns>
        /// <example>Where(Exp1.And(Exp2).Or(Exp3))</example>
        public SqlQuerier Where(IExpression expression, string group = "root")
        {
            // Routes the expression tree into the plain where builder, as opposed to the exists
            // and not-exists builders.
            return this.Where(WhereTypes.Where, expression, group);
        }


        /// <summary>
        /// 添加Sql Where过滤条件： where field=''  and field='' 
        /// </summary>
        /// <param name="logic">逻辑运算符</param>
        /// <param name="field">列名表达式</param>
        /// <param name="value">对比值</param>
        /// <returns></returns>
        public SqlQuerier Where(LogicType logic, string fieldName, OperatorType op, object value)
        {

            // The caller picks how this condition joins others inside group "default", and the
            // group itself joins earlier groups with AND.
            return Where(WhereTypes.Where, LogicType.AND, "default", logic, new Condition(ConditionType.FieldName, fieldName), op, new Condition(ConditionType.Value, value));
        }

        private SqlQuerier Where(WhereTypes type, IExpression expression, string group = "root")
        {
            // A null expression adds nothing, so optional filters can be passed straight through.
            if (expression == null) return this;

            //案两侧走表达式时，需套括弧
            if (expression.Left.Type == ConditionType.Expression && expression.Right.Type == ConditionType.Expression)
            {
                // Casting both sides to IExpression selects the overload that takes a LogicType
                // operator, and Op.Logic also serves as the group and condition logic.
                this.Where(type, expression.Op.Logic, group, expression.Op.Logic, (IExpression)expression.Left, expression.Op.Logic, (IExpression)expression.Right);
                return this;
            }
            // Passes the sides as ICondition, which selects the overload that applies the
            // null-right-side rule and the IS NULL and IS NOT NULL forms.
            this.Where(type, expression.Op.Logic, group, expression.Op.Logic, expression.Left, expression.Op.Operator, expression.Right);
            return this;
        }



        /// <summary>
        /// 添加Sql Where过滤条件
        /// </summary>
        /// <param name="type">Where语句类型</param>
        /// <param name="gLogic">与group绑定的AND或OR，表达式为group1 AND group2，即为gLogic与之前的条件的关系描述</param>
        /// <param name="group">分组</param>
        /// <param name="logic">逻辑关键字后</param>
        /// <param name="left">左操作一侧的表达式</param>
        /// <param name="op">运算符</param>
        /// <param name="right">右操作一侧的表达式</param>
        /// <returns></returns>
        private SqlQuerier Where(WhereTypes type, LogicType gLogic, string group, LogicType logic, IExpression left, LogicType op, IExpression right)
        {
            // Selects which clause builder receives the text. An unrecognised WhereTypes value
            // leaves the querier unchanged.
            WhereClauseBuilder whbuilder = null;
            switch (type)
            {
                case WhereTypes.Where:
                    whbuilder = _where;
                    break;

                case WhereTypes.WhereExists:
                    whbuilder = _whereExists;
                    break;

                case WhereTypes.WhereNotExists:
                    whbuilder = _whereNotExists;
                    break;

            }
            if (whbuilder == null) return this;
            // Registers the group and its joining logic before the condition is appended to it.
            whbuilder.AppendGroup(group, gLogic);

            // Both sides are expressions here, so GetConditionSql wraps each in parentheses. For
            // example, (a = b) && (c = d) renders as "(a = b) AND (c = d)", using whatever text
            // GetValue gives for each operator.
            string leftSql = GetConditionSql(left);
            string rightSql = GetConditionSql(right);
            // The builder key combines the group with the logic name, such as "root-AND".
            whbuilder.AppendWhere(group + "-" + logic.ToString(), logic, $"{leftSql} {op.GetValue()} {rightSql}");

            return this;
        }


        private SqlQuerier Where(WhereTypes type, LogicType gLogic, string group, LogicType logic, ICondition left, OperatorType op, ICondition right=null)
        {
            // A right side that is missing or holds null is accepted only for IsNull and
            // IsNotNull, so Where("Name", OperatorType.Equal, null) throws here. The two-argument
            // Where(field, value) avoids this by switching to IsNull first.
            if (right == null || right.GetObject() == null)
            {
                if (op != OperatorType.IsNull && op != OperatorType.IsNotNull)
                {
                    //Transact-SQL 语法短语“ = NULL ”等效于 Microsoft Access 语法短语“ IS NULL ”。
                    //写入该例外以统一 ADO.NET 和 Microsoft Access 的行为，因为 Microsoft Access 接受 ISNULL 语法作为对 IS NULL 语法的支持。 
                    //Microsoft SQL Server 通过将 ANSI _NULLS 设置为 OFF 来支持 IS NULL 语法。 
                    throw new Exception("仅在is null 或is not null 运算情况下，right参数允许为空。");
                }
            }

            // Same builder selection as the expression overload: the where, exists or not-exists
            // clause, or nothing for an unknown type.
            WhereClauseBuilder whbuilder = null;
            switch (type)
            {
                case WhereTypes.Where:
                    whbuilder = _where;
                    break;

                case WhereTypes.WhereExists:
                    whbuilder = _whereExists;
                    break;

                case WhereTypes.WhereNotExists:
                    whbuilder = _whereNotExists;
                    break;

            }
            if (whbuilder == null) return this;
            whbuilder.AppendGroup(group, gLogic);

            // For a Value condition holding null, GetConditionSql returns an empty string, so the
            // IS NULL and IS NOT NULL forms below ignore rightSql.
            string leftSql = GetConditionSql((ICondition)left);
            string rightSql = GetConditionSql((ICondition)right);

            switch (op)
            {
                case OperatorType.IsNull:
                    // These keys use the operator name rather than the logic name, such as
                    // "default-IsNull".
                    whbuilder.AppendWhere(group + "-IsNull", logic, leftSql + " is null");
                    break;
                case OperatorType.IsNotNull:
                    whbuilder.AppendWhere(group + "-IsNotNull", logic, leftSql + " is not null");
                    break;
                default:
                    // GetValue supplies the SQL text of the operator between the rendered sides.
                    whbuilder.AppendWhere(group + "-" + logic.ToString(), logic, $"{leftSql} {op.GetValue()} {rightSql}");
                    break;
            }

            return this;
        }

        /// <summary>
        /// 继承的 OperatorType 类型属性值请使用“Extensions”程序类型的“GetDescription”扩展方法获取属性参数值
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        string GetConditionSql(ICondition condition)
        {
            // Produces the SQL text for one operand. Fields and field names go through
            // GetFormatName, functions are inserted verbatim, and sub-expressions are rendered
            // recursively in parentheses. Values become either parameters or literals, and every
            // value may add entries to _params, so render order decides parameter numbering.
            bool exec_use_parameter = this.UsingParameter;
            string returnVal = "";
            switch (condition.Type)
            {
                case ConditionType.Field:
                    // A Field condition carries an ITableField, and only its ColumnName reaches
                    // the SQL.
                    returnVal = _dbService.GetFormatName(((ITableField)condition.GetObject()).ColumnName);
                    break;

                case ConditionType.FieldName:
                    returnVal = _dbService.GetFormatName(condition.GetObject().ToString());
                    break;
                case ConditionType.Value:
                    var value = condition.GetObject();
                    // A null value renders as nothing. The null checks in the Where overloads make
                    // sure this only happens with IS NULL and IS NOT NULL.
                    if (value == null)
                        return "";


                    // Any IList renders as a parenthesised, comma-separated list for IN. With
                    // parameters off, [1, 2] renders as " ('1','2')", since each item is quoted as
                    // text.
                    if (value is System.Collections.IList)
                    {
                        //in
                        System.Collections.IList lstVal = (System.Collections.IList)value;
                        System.Text.StringBuilder sbIn = new System.Text.StringBuilder();
                        sbIn.Append(" (");

                        // Despite its name, the flag is false only before the first item, so a
                        // comma is written before every later item.
                        bool isFirst = false;
                        foreach (object item in lstVal)
                        {
                            if (isFirst)
                                sbIn.Append(",");
                            if (exec_use_parameter)
                            {
                                // The number is the parameter count before this one is added,
                                // which keeps names unique within this querier. With prefix "AZ"
                                // and two existing parameters, the name is "@parma_AZ2".
                                string para_field = string.Format("@parma_{0}{1}", Prefix, _params.Count.ToString());
                                _params.Add(this._dbService.CreateParameter(para_field, item));
                                sbIn.Append(para_field ?? "");
                            }
                            else
                            {
                                // Single quotes inside an item are doubled. A null item renders as
                                // an empty quoted string.
                                sbIn.Append("'" + (item  == null ? null : item.ToString().Replace("'", "''")) + "'");
                            }
                            isFirst = true;
                        }
                        sbIn.Append(")");
                        returnVal = sbIn.ToString();
                    }
                    else if (exec_use_parameter)
                    {
                        // A single value takes the same naming scheme as list items, with the
                        // count read before the add.
                        string field = String.Format("@parma_{0}{1}", Prefix, _params.Count.ToString());
                        _params.Add(this._dbService.CreateParameter(field, condition.GetObject()));
                        returnVal = field;

                    }
                    else
                    {
                        //附常量
                        var leftValue = condition.GetObject();
                        if (leftValue is String)
                        {//针对字符串
                            // Strings are wrapped in single quotes with embedded quotes doubled,
                            // so O'Brien becomes 'O''Brien'.
                            returnVal = "'" + ((string)leftValue).Replace("'", "''") + "'";
                        }
                        else
                        {//其他
                            // DateTimes use a fixed invariant "yyyy-MM-dd HH:mm:ss" form in
                            // quotes. Numbers and other values use invariant formatting, so 1.5
                            // renders as 1.5 under any thread culture.
                            returnVal = leftValue is DateTime ? "'" + ((DateTime)leftValue).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "'" : Convert.ToString(leftValue, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }

                    break;
                case ConditionType.Funcion:
                    // Function text is inserted exactly as given, without formatting or quoting.
                    returnVal = condition.GetObject().ToString();
                    break;
                
                case ConditionType.Expression:
                    // The parentheses keep the operator precedence of nested expressions when they
                    // are combined with AND or OR.
                    returnVal = "(" + GetExpressionSql((IExpression)condition) + ")";
                    break;
            }
            return returnVal;
        }

        /// <summary>
        /// Mirrors the dispatch in the private Where. Two sub-expression sides are joined by the
        /// logic keyword, and otherwise the comparison operator sits between the rendered operands.
        /// Each operand may add parameters as it renders.
        /// </summary>
        string GetExpressionSql(IExpression expression)
        {
            if (expression.Left.Type == ConditionType.Expression && expression.Right.Type == ConditionType.Expression)
            {
                return $"{GetConditionSql(expression.Left)} {expression.Op.Logic.GetValue()} {GetConditionSql(expression.Right)}";
            }
            else
                return $"{GetConditionSql(expression.Left)} {expression.Op.Operator.GetValue()} {GetConditionSql(expression.Right)}";
        }


        /// <summary>
        /// 添加Sql Where In过滤条件： where [field] in ('value1','value2','value3','value4','value5')
        /// </summary>
        /// <param name="field">列名</param>
        /// <param name="view">包含所有in列表里面的值域视图</param>
        /// <returns></returns>
        public SqlQuerier WhereIn(string field, SqlView view)
        {
            // The IN condition is joined with AND.
            return WhereIn(LogicType.AND, field, view);
        }
        public SqlQuerier WhereIn(LogicType logic, string field, SqlView view)
        {
            // The view's parameters are merged first, because its SQL is inlined below and must
            // run in the same command. The view's own prefix keeps its parameter names apart from
            // this querier's.
            _params.AddRange(view.GetDbParameters());


            string fieldName = _dbService.GetFormatName(field);
            // Appends straight to _where without calling AppendGroup, under the key "defualt".
            _where.AppendWhere("defualt", logic, fieldName + " in (" + view.BuildSql() + ")");

            return this;
        }
        /// <summary>
        /// 添加Sql Where NotIn过滤条件： where [field] not in ('value1','value2','value3','value4','value5')
        /// </summary>
        /// <param name="field">列名</param>
        /// <param name="view">包含所有in列表里面的值域视图</param>
        /// <returns></returns>
        public SqlQuerier WhereNotIn(string field, SqlView view)
        {
            return WhereNotIn(LogicType.AND, field, view);
        }
        /// <summary>
        /// Same as WhereIn, except the condition is appended through the AppendWhere overload that
        /// takes no group key.
        /// </summary>
        public SqlQuerier WhereNotIn(LogicType logic, string field, SqlView view)
        {
            // Merges the subquery's parameters so the inlined NOT IN text can resolve them.
            _params.AddRange(view.GetDbParameters());

            string fieldName = _dbService.GetFormatName(field);
            _where.AppendWhere(logic, fieldName + " not in (" + view.BuildSql() + ")");
            return this;
        }

        /// <summary>
        /// 添加Sql WhereExists过滤条件： where ( exists (select 1 from table where [field]=value))
        /// </summary>
        /// <param name="exp">where exists()中当前sqlquerier表相关的查询条件</param>
        /// <returns></returns>
        /// <example>WhereExists(_table.Id==_table.OtherId&& _table.Id == _table.OtherId)</example>
        public SqlQuerier WhereExists(IExpression expression, string group = "root")
        {
            // Conditions go to _whereExists. In the join form of BuildSql, only Update reads it,
            // and only when no plain where conditions exist.
            if (expression == null) return this;
            Where(WhereTypes.WhereExists, expression, group);
            return this;
        }

        /// <summary>
        /// 添加Sql WhereNotExists过滤条件： where (not exists (select 1 from table where [field]=value))
        /// </summary>
        /// <param name="exp">where not exists()中当前sqlquerier表相关的查询条件</param>
        /// /// <example>WhereNotExists(_table.Id==_table.OtherId&& _table.Id == _table.OtherId)</example>
        /// <param name="group"></param>
        /// <returns></returns>
        public SqlQuerier WhereNotExists(IExpression expression, string group = "root")
        {
            // Conditions go to _whereNotExists. In the join form of BuildSql, Insert uses it to
            // switch to "insert ... select ... where not exists(...)".
            if (expression == null) return this;
            Where(WhereTypes.WhereNotExists, expression, group);
            return this;
        }
        #endregion

        #region groupBy
        /// <summary>
        /// 只有在Select时可以使用：  group by
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        public SqlQuerier GroupBy(params string[] fields)
        {
            // A null array adds nothing. An empty array also leaves _group empty, so a later call
            // is still accepted.
            if (fields == null)
                return this;
            // Only one GroupBy call may add fields. A second call throws once any field has been
            // written.
            if (_group.Length > 0)
                throw new Exception("分组参数已指定，GroupBy方法只能执行一次。");

            foreach (var item in fields)
            {
                // Each field carries a trailing comma, which BuildSql trims before writing "group
                // by".
                _group.Append(_dbService.GetFormatName(item) + ",");
            }
            return this;
        }
        #endregion

        #region Order by
        /// <summary>
        /// 只有在Select时可以使用：  order by field sortType
        /// </summary>
        /// <param name="field">字段名</param>
        /// <param name="type">排序方式</param>
        /// <returns></returns>
        public SqlQuerier OrderBy(string field, SortType type = SortType.ASC)
        {
            // Calls accumulate, so OrderBy("a").OrderBy("b", SortType.DESC) yields "order by a
            // asc, b desc" with formatted names. A SortType other than ASC or DESC appends
            // nothing.
            switch (type)
            {
                case SortType.DESC:
                    _order.Append(_dbService.GetFormatName(field) + " desc,");
                    break;
                case SortType.ASC:
                    _order.Append(_dbService.GetFormatName(field) + " asc,");
                    break;
            }
            return this;
        }

        /// <summary>
        /// 只有在Select时可以使用：  order by field sortType
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public SqlQuerier OrderBy(params SortCondition[] conditions)
        {
            // A null array is ignored, and each entry is appended in order through the
            // single-field overload.
            if (conditions == null)
                return this;
            foreach (var item in conditions)
            {
                OrderBy(item.Field, item.SortType);
            }
            return this;
        }
        #endregion

        #region 分页
        /// <summary>
        /// 只有在Select查询时可以使用：  分页,PageIndex以0开始
        /// </summary>
        /// <param name="pageIndex">分页索引 ，pageIndex以0开始</param>
        /// <param name="pageSize">分页记录条数</param>
        /// <returns></returns>
        public SqlQuerier PaggingForSelect(int pageIndex, int pageSize)
        {
            // Only Select is accepted here, so Scalar and Count queries cannot be paged.
            if (_sql_type != SqlQueryType.Select)
                throw new Exception("仅在select时可以使用");
            // PaggingForSelect and LimitForSelect redirect to each other depending on the dialect.
            // Offset-capable dialects turn paging into a limit, and the others turn a limit into
            // paging. Each dialect redirects in exactly one direction, so the two never loop.
            bool supportPagging = true;
            //检测是否支持分页
            if (_dbService.SelectSqlLimit == SelectSqlLimitType.TopOffset || _dbService.SelectSqlLimit == SelectSqlLimitType.LimitOffset)
                supportPagging = false;

            if (!supportPagging)
            {
                // The page is converted to an offset. For example, pageIndex 2 with pageSize 10
                // becomes length 10 with offset 20.
                return LimitForSelect(pageSize, pageIndex * pageSize);
            }

            if (_is_limit)
                throw new System.Exception("已使用Limit(Top)参数，不可再指定分页参数。");
            if (_is_pagging)
                throw new System.Exception("分页参数已指定，Paging方法只能执行一次。");

            // Zero is accepted for both index and size.
            if (pageIndex < 0)
                throw new System.Exception("分页参数pageIndex不允许小于0。");
            if (pageSize < 0)
                throw new System.Exception("分页参数pageSize不允许小于0。");
            // These values are only recorded here. Execute later wraps the query and filters on
            // the generated row number.
            _page_index = pageIndex;
            _page_size = pageSize;
            _is_pagging = true;
            return this;
        }

        /// <summary>
        /// 只有在Select查询时可以使用
        /// 指定Sql返回的记录条数限制（Top语句）
        /// 
        /// </summary>
        /// <param name="length">返回的记录条数</param>
        /// <param name="offset">返回的记录偏移量（Access、SQl Server底层会忽略该参数的指定）</param>
        /// <returns></returns>
        public SqlQuerier LimitForSelect(int length, int offset = 0)
        {
            // Only Select is accepted here, so Scalar and Count queries cannot be limited.
            if (_sql_type != SqlQueryType.Select)
                throw new Exception("仅在select时可以使用");

            bool supportLimit = true;
            //检测是否支持分页
            if (_dbService.SelectSqlLimit == SelectSqlLimitType.TopNoOffset || _dbService.SelectSqlLimit == SelectSqlLimitType.LimitNoOffset)
                supportLimit = false;

            if (!supportLimit)
            {//数据库类型不支持偏移量，则执行分页
                // Converts the limit into a page by integer division. Length 10 with offset 25
                // becomes page 2, covering rows 21 to 30, so the remainder of 5 is dropped. A
                // length of 0 reaches the division and throws DivideByZeroException.
                return PaggingForSelect(offset / length, length);
            }

            if (_is_pagging)
                throw new System.Exception("已使用分页参数，不可再指定分页Limit(Top)参数。");
            if (_is_limit)
                throw new Exception("Limit(top)参数已指定，Limit方法只能执行一次。");

            // -1 is still accepted, and values below it are rejected.
            if (length < -1)
                throw new System.Exception("参数length不允许小于-1。");
            if (offset < 0)
                throw new System.Exception("参数offset不允许小于零。");
            // These values are read by the Top and Limit helpers when BuildSql renders the
            // statement.
            _limit_length = length;
            _limit_offset = offset;
            _is_limit = true;
            return this;
        }
        #endregion

        #region Limit (Top)
        /// <summary>
        /// 只有delete时可以使用： Limit() 语句
        /// </summary>
        /// <param name="limit">指定需要删除记录的最大数</param>
        /// <returns></returns>
        public SqlQuerier LimitForDelete(int limit)
        {
            if (_sql_type != SqlQueryType.Delete)
                throw new Exception("仅在delete时可以使用");
            // A limit of zero or less is ignored, and any later positive call overwrites the
            // earlier one. The paging checks of the select methods are not applied here.
            if (limit > 0)
            {
                _is_limit = true;
                _limit_length = limit;
            }
            return this;
        }
        #endregion

        #region Join
        public SqlQuerier Join(JoinType type, SqlView leftTable, SqlView rightTable)
        {
            // Each view is rendered as "(subquery) alias", and its parameters are merged so the
            // joined statement runs as one command. The aliases are what On uses to qualify
            // columns.
            IsJoin = true;
            _joinType = type;
            _left.Append("(" + leftTable.BuildSql() + ") " + leftTable.Alias);
            _right.Append("(" + rightTable.BuildSql() + ") " + rightTable.Alias);
            _params.AddRange(leftTable.GetDbParameters());
            _params.AddRange(rightTable.GetDbParameters());
            _leftTableName = leftTable.Alias;
            _rightTableName = rightTable.Alias;
            return this;
        }

        /// <summary>
        /// The table names are used both as the source text and as the qualifiers in On, so they
        /// must be usable as prefixes such as "student.".
        /// </summary>
        public SqlQuerier Join(JoinType type, string leftTable, string rightTable)
        {
            IsJoin = true;
            _joinType = type;
            // Appends rather than replaces, so a second Join call concatenates its names onto the
            // first.
            _left.Append(leftTable);
            _right.Append(rightTable);
            _leftTableName = leftTable;
            _rightTableName = rightTable;
            return this;
        }


        /// <summary>
        /// on a.field = b.field
        /// Eg:select * from student join school on student.schoolid=school.id
        /// </summary>
        /// <param name="leftField">左侧的列名称</param>
        /// <param name="op">操作符</param>
        /// <param name="rightField">右侧的列名</param>
        /// <returns></returns>
        public SqlQuerier On(
            string leftField,
            OperatorType op,
            string rightField)
        {
            // Both fields are formatted and then qualified with the table names captured by Join,
            // so Join must be called first. For the student/school example, Equal yields
            // student.schoolid = school.id with formatted column names.
            var leftField_format = _dbService.GetFormatName(leftField);
            var rightField_format = _dbService.GetFormatName(rightField);

            switch (op)
            {
                case OperatorType.Equal:
                case OperatorType.Equals:
                    // Equal and Equals render the same "=" text, and NotEqual and NotEquals both
                    // render "!=".
                    _joinOn.AppendFormat("{0}.{1} = {2}.{3}", _leftTableName, leftField_format, _rightTableName, rightField_format);
                    break;
                case OperatorType.NotEqual:
                case OperatorType.NotEquals:
                    _joinOn.AppendFormat("{0}.{1} != {2}.{3}", _leftTableName, leftField_format, _rightTableName, rightField_format);
                    break;
                case OperatorType.Like:
                    _joinOn.AppendFormat("{0}.{1}  like {2}.{3}", _leftTableName, leftField_format, _rightTableName, rightField_format);
                    break;
                case OperatorType.NotLike:
                    _joinOn.AppendFormat("{0}.{1}  not like {2}.{3}", _leftTableName, leftField_format, _rightTableName, rightField_format);
                    break;
                default:
                    //默认使用等于操作符
                    _joinOn.AppendFormat("{0}.{1}  = {2}.{3}", _leftTableName, leftField_format, _rightTableName, rightField_format);
                    break;
            }
            return this;
        }
        #endregion

        /// <summary>
        /// 构造Sql语句
        /// </summary>
        /// <param name="isSub">标记是否为子语句</param>
        /// <returns></returns>
        internal override string BuildSql(bool isSub = false)
        {
            // The join form applies only when left, right and on text are all present. Any other
            // querier, including one that called Join but never On, is rendered by the base class.
            if (_left.Length > 0 && _right.Length > 0 && _joinOn.Length > 0)
            {
                System.Text.StringBuilder sbRtn = new System.Text.StringBuilder();
                switch (_sql_type)
                {
                    case SqlQueryType.Select:
                    case SqlQueryType.Scalar:
                        sbRtn.Append(" select ");
                        // For a given dialect, only one of GetSelectTopString here and
                        // GetSelectLimitString at the end returns text, so the row cap appears at
                        // most once.
                        if (_is_limit)//sqlserver, sqlite,access
                            sbRtn.Append(GetSelectTopString());


                        // The row number column comes before the select list and is followed by a
                        // comma. Execute relies on it under the name melbetro_rownum when paging.
                        // Ordering by getdate() ties the numbering to no table column.
                        if (_auto_id)
                            sbRtn.AppendFormat(" Row_Number() over ( order by getdate() ) AS {0}, ", this._auto_name);

                        sbRtn.Append(_select.ToString().Trim(','));
                        sbRtn.Append(" from ");
                        // The whole join is wrapped in parentheses, so the result reads "from ( a
                        // inner join b on ... )".
                        sbRtn.Append(" ( ");

                        // With a view set, the view's SQL replaces the join text, nested inside
                        // two parentheses with no alias.
                        if (_view == null)
                        {
                            sbRtn.Append(_left.ToString());
                            switch (_joinType)
                            {
                                // A JoinType without a case here writes no join keyword between
                                // the two sources.
                                case JoinType.Inner:
                                    sbRtn.Append(" inner join ");
                                    break;
                                case JoinType.Left:
                                    sbRtn.Append(" left join ");
                                    break;
                                case JoinType.Full:
                                    sbRtn.Append(" full outer join ");
                                    break;
                                case JoinType.Right:
                                    sbRtn.Append(" right join ");
                                    break;
                            }
                            sbRtn.Append(_right.ToString());
                            sbRtn.Append(" on " + _joinOn.ToString());
                            sbRtn.Append(" ) ");
                        }
                        else
                        {
                            sbRtn.Append(" ( ");
                            sbRtn.Append(_view.BuildSql());
                            sbRtn.Append(" ) ) ");
                        }

                        // Where text is trimmed of commas at both ends before it is appended.
                        if (_where.Length > 0)
                            sbRtn.Append(" where " + _where.ToString().Trim(','));

                        if (_group.Length > 0)
                        {
                            sbRtn.Append(" group by ");
                            sbRtn.Append(_group.ToString().Trim(','));
                        }
                        if (_order.Length > 0)
                        {
                            sbRtn.Append(" order by ");
                            sbRtn.Append(_order.ToString().Trim(','));
                        }

                        if (_is_limit)//mysql\sqlite\access
                            sbRtn.Append(GetSelectLimitString());
                        break;

                    case SqlQueryType.Insert:
                        if (_whereNotExists.Length > 0)
                        {//特殊形式递交
                            // The values are selected as a row and inserted only when no matching
                            // row exists in the same table, which lets one statement perform a
                            // conditional insert.
                            sbRtn.AppendFormat("insert into {0} ({1}) select {2} ", TableName, _insert_fields.ToString().Trim(','), this._insert_values.ToString().Trim(','));
                            sbRtn.AppendFormat(" where not exists(select 1 from {0} where {1})", this.TableName, _whereNotExists.ToString().Trim(','));
                        }
                        else
                        {
                            sbRtn.AppendFormat("insert into {0} ({1}) values ({2})", TableName, _insert_fields.ToString().Trim(','), this._insert_values.ToString().Trim(','));
                        }
                        break;
                    case SqlQueryType.Update:
                        string updateVal = _update.ToString().Trim(',');
                        // An update with no assigned fields renders nothing, so the statement is
                        // empty and no semicolon is added.
                        if (updateVal.Length > 0)
                        {
                            sbRtn.AppendFormat("update {0} set {1} ", TableName, updateVal);

                            if (_where.Length > 0)
                                sbRtn.Append(" where " + _where.ToString().Trim(','));
                            // The exists check is used only when there are no plain where
                            // conditions.
                            if (_where.Length == 0 && _whereExists.Length > 0)
                                sbRtn.AppendFormat(" where exists(select 1 from {0} where {1})", TableName, _whereExists.ToString().Trim(','));

                        }
                        break;
                    case SqlQueryType.Delete:

                        sbRtn.Append("delete ");
                        // As with select, the dialect decides whether the delete cap is written as
                        // a top after "delete" or as a limit at the end.
                        if (_is_limit) //sqlserver,sqlite,access
                            sbRtn.Append(GetDeleteTopString());
                        sbRtn.AppendFormat(" from {0}", TableName);
                        if (_where.Length > 0)
                        {
                            sbRtn.Append(" where ");
                            sbRtn.Append(_where.ToString().Trim(','));
                        }
                        if (_is_limit)//mysql,sqlite
                            sbRtn.Append(GetDeleteLimitString());
                        break;
                    case SqlQueryType.None:
                        break;
                    default:
                        break;
                }
                // Sub-statements skip the semicolon so they can be nested inside another
                // statement's parentheses.
                if (!isSub && sbRtn.Length > 0) sbRtn.Append(";");


                // Every join-form statement is logged with its type before it is returned.
                LogDbSql(sbRtn.ToString(), this._sql_type, 0, 0);
                return sbRtn.ToString();
            }
            else
                return base.BuildSql(isSub);
        }


        /// <summary>
        /// Renders this querier for embedding in another statement. Every branch, limited or not,
        /// returns BuildSql(true), so the text has no trailing semicolon.
        /// </summary>
        internal string BuildSqlForView()
        {
            string sql = "";
            if (_is_pagging || _is_limit)
            {
                switch (this._dbService.SelectSqlLimit)
                {
                    case SelectSqlLimitType.TopNoOffset://SQL Server2000,Sqlite
                    case SelectSqlLimitType.LimitNoOffset://mysql
                        sql = this.BuildSql(true);
                        break;
                    case SelectSqlLimitType.TopOffset://无
                    case SelectSqlLimitType.LimitOffset://无
                        sql = this.BuildSql(true);
                        break;
                }

            }
            else
            {
                sql = this.BuildSql(true);

            }
            return sql;
        }
        #region extensions


        /// <summary>
        /// 计算字段：  SELECT Row_Number() over ( order by getdate() ) AS AutoID,* FROM [table]
        /// </summary>
        /// <param name="autoId"></param>
        /// <param name="name">计算字段名称</param>
        /// <returns></returns>
        public SqlQuerier AutoId(bool autoId, string name)
        {
            // Rejected for every statement kind other than Select, including Scalar.
            if (this._sql_type != SqlQueryType.Select)
                throw new Exception("只有select操作时，该方法才可以引用。");

            // An empty name is rejected because it becomes the column alias. Surrounding
            // whitespace is trimmed.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(name, "列序号名称不允许为空。");

            this._auto_id = autoId;
            this._auto_name = name.Trim();
            return this;
        }

        public void AddParameters(params DbParameter[] dbParameters)
        {
            // Used by Execute to bring the paging wrapper's parameters into this querier's list
            // before the SQL is run.
            _params.AddRange(dbParameters);
        }

        #endregion

        #region 创建Select语句

        /// <summary>
        /// 创建Select语句
        /// </summary>
        /// <param name="fieldExpressions">需要返回的列，包含字段名称以及别名</param>
        public SqlQuerier Select(params string[] fieldExpressions)
        {
            // Repeated Select calls append more columns. Any other statement kind already set
            // makes this throw.
            if (this._sql_type != SqlQueryType.None &&
                this._sql_type != SqlQueryType.Select)
                throw new Exception("当前Sql操作已指定，Select操作被拒绝。");

            this._sql_type = SqlQueryType.Select;
            // Passing no fields selects every column.
            if (fieldExpressions == null || fieldExpressions.Length == 0)
                _select.Append(" * ");
            else
            {
                foreach (var item in fieldExpressions)
                {
                    _select.Append(item + ",");
                }
            }
            return this;
        }

        public SqlQuerier Scalar(string fieldExpression)
        {

            // A null or empty expression throws before the statement kind is checked.
            if (string.IsNullOrEmpty(fieldExpression))
                throw new ArgumentNullException("fieldExpression");

            // A querier that is still None or already a Select may become a Scalar. The expression
            // is appended as given, without formatting or a trailing comma.
            if (this._sql_type != SqlQueryType.None &&
                this._sql_type != SqlQueryType.Select)
                throw new Exception("当前Sql操作已指定，Select操作被拒绝。");
            this._sql_type = SqlQueryType.Scalar;
            _select.Append(fieldExpression);
            return this;
        }
        public SqlQuerier Count(string fieldExpression = "*")
        {

            // Unlike Scalar, this accepts only None or Scalar, so Select("a").Count() throws.
            if (this._sql_type != SqlQueryType.None &&
                this._sql_type != SqlQueryType.Scalar)
                throw new Exception("当前Sql操作已指定，Count操作被拒绝。");
            this._sql_type = SqlQueryType.Scalar;
            // An empty expression still yields count(*), and "Id" yields count(Id) without
            // identifier formatting.
            if (string.IsNullOrEmpty(fieldExpression))
            {
                _select.Append(" count(*) ");
            }
            else
            {
                _select.Append(" count(" + fieldExpression + ")");
            }

            return this;
        }
        #endregion

        #region
        /// <summary>
        /// 创建Insert语句
        /// </summary>
        /// <param name="fieldName">字段名称</param>
        /// <param name="value">对应字段的值，若为Sql语句则直接添加为对应字段值</param>
        public SqlQuerier Insert()
        {
            // Accepts a querier already in Insert state, so repeated calls have no effect. A
            // view-backed querier is always refused.
            if (this._sql_type != SqlQueryType.None
                && this._sql_type != SqlQueryType.Insert)
                throw new Exception("当前Sql操作已指定，Insert操作被拒绝。");
            if (_view != null)
                throw new Exception("视图对象不能进行插入操作。");
            this._sql_type = SqlQueryType.Insert;
            return this;
        }
        
        /// <summary>
        /// 创建Insert语句
        /// </summary>
        /// <param name="fieldName">字段名称</param>
        /// <param name="value">对应字段的值，若为Sql语句则直接添加为对应字段值</param>
        public SqlQuerier Insert(string fieldName, object value)
        {
            // The first field switches a fresh querier to Insert, and any other statement kind
            // throws.
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentNullException(fieldName);
            if (_sql_type == SqlQueryType.None)
                Insert();
            if (_sql_type != SqlQueryType.Insert)
                throw new Exception("当前Sql操作已指定，Insert操作被拒绝。");

            // Field names are compared case-insensitively. A repeated name only increments its
            // count and keeps the value already written.
            if (_mapping.ContainsKey(fieldName.ToLower()))
            {
                _mapping[fieldName.ToLower()] = (int)_mapping[fieldName.ToLower()] + 1;
                return this;
            }
            else
            {
                _mapping.Add(fieldName.ToLower(), 1);
            }
            var format_name = _dbService.GetFormatName(fieldName);
            _insert_fields.Append(format_name + ",");

            // A null value becomes the SQL keyword null rather than a parameter.
            if (value == null)
            {
                _insert_values.Append("null,");
            }
            else if (UsingParameter)
            {
                // Named from the running parameter count, so the fields and the parameters stay in
                // the same order.
                var parm_name = string.Format("@parma_{0}{1}", Prefix, _params.Count.ToString());
                _params.Add(_dbService.CreateParameter(parm_name, value));
                _insert_values.Append(parm_name + ",");
            }
            else if (value.ToString().SqlCheck())
            {//关键词检查 sqlcheck
                _insert_values.Append("'" + value.ToString().Replace("'", "''") + "',");
            }
            else
            {
                _insert_values.Append("'" + value.ToString().SqlFilter() + "',");
            }
            return this;
        }
        #endregion

        #region 
        /// <summary>
        /// 创建Update语句，需要单独进行指定设置的字段
        /// </summary>
        /// <returns></returns>
        public SqlQuerier Update()
        {

            // Accepts a querier already in Update state. A view-backed querier is always refused.
            if (this._sql_type != SqlQueryType.None &&
                   this._sql_type != SqlQueryType.Update)
                throw new Exception("当前Sql操作已指定，Update操作被拒绝。");
            if (_view != null)
                throw new Exception("视图对象不能进行修改操作。");
            this._sql_type = SqlQueryType.Update;

            return this;
        }

        /// <summary>
        /// 创建Update语句，需要单独进行指定设置的字段
        /// </summary>
        /// <param name="field">字段名称</param>
        /// <param name="value">对应字段的值，若为Sql语句则直接添加为对应字段值</param>
        /// <returns></returns>
        public SqlQuerier Update(string fieldName, object value)
        {
            // A null, empty or whitespace-only name throws.
            if (string.IsNullOrWhiteSpace(fieldName) || string.IsNullOrEmpty(fieldName))
                throw new ArgumentNullException("field");

            if (_sql_type == SqlQueryType.None)
                Update();

            if (this._sql_type != SqlQueryType.Update)
                throw new Exception("当前Sql操作已指定，Update操作被拒绝。");
            // As with Insert, a repeated name, whatever its case, only raises its count and keeps
            // the first assignment.
            if (_mapping.ContainsKey(fieldName.ToLower()))
            {
                _mapping[fieldName.ToLower()] = (int)_mapping[fieldName.ToLower()] + 1;
                return this;
            }
            else
            {
                _mapping.Add(fieldName.ToLower(), 1);
            }
            var format_name = _dbService.GetFormatName(fieldName);
            
            // A null value produces "field=null" rather than a parameter.
            if (value == null)
            {
                _update.AppendFormat("{0}=null,", format_name);
            }
            else if (this.UsingParameter)
            {
                // Assignments and parameters are numbered in call order, so where conditions added
                // later get higher numbers.
                var parm_name = string.Format("@parma_{0}{1}", Prefix, _params.Count.ToString());
                _params.Add(_dbService.CreateParameter(parm_name, value));
                _update.AppendFormat("{0}={1},", format_name, parm_name);
            }
            else if (value.ToString().SqlCheck())
            {//关键词检查 sqlcheck
                _update.AppendFormat("{0}='{1}',", format_name, value.ToString().Replace("'", "''"));
            }
            else
            {
                _update.AppendFormat("{0}='{1}',", format_name, value.ToString().SqlFilter());
            }
            return this;
        }
        #endregion


        #region DELETE
        /// <summary>
        /// 删除Delete语句
        /// </summary>
        /// <returns></returns>
        public SqlQuerier Delete()
        {
            // Accepts a querier already in Delete state. A view-backed querier is always refused.
            if (this._sql_type != SqlQueryType.None &&
                   this._sql_type != SqlQueryType.Delete)
                throw new Exception("当前Sql操作已指定，Delete操作被拒绝。");
            if (_view != null)
                throw new Exception("视图对象不能进行删除操作。");
            this._sql_type = SqlQueryType.Delete;
            return this;
        }
        #endregion

        internal void SetView(SqlView view)
        {
            // Replaces the source that Select renders from. After this call, Insert, Update and
            // Delete throw.
            this._view = view;
        }

        #region -Execute-
        /// <summary>
        /// 定时格式化指定Key任务
        /// </summary>
        /// <param name="key">定时任务唯一Key</param>
        /// <param name="schedule">定时计划</param>
        /// <param name="drop">启用定时任务前，是否移除存在的任务</param>
        /// <param name="enable">创建计划后是否启用该定时任务</param>
        /// <param name="selfDestruct"></param>
        /// <returns></returns>
        public int ExecuteAt(string key, Job.ITimerSchedule schedule, bool drop, bool enable, bool selfDestruct = false)
        {
            // A null, empty or whitespace-only key throws before anything is built.
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrEmpty(key))
                throw new Exception("参数key值不允许为空。");

            int rowCount = 0;
            bool unSupportOperationException = false;
            // Only Insert, Update and Delete are passed to the scheduler. Every other kind sets a
            // flag and throws after the switch.
            switch (this._sql_type)
            {
                case SqlQueryType.None:
                case SqlQueryType.Scalar:
                case SqlQueryType.Select:
                default:
                    unSupportOperationException = true;
                    break;
                case SqlQueryType.Insert:
                case SqlQueryType.Update:
                case SqlQueryType.Delete:

                    // A scheduled command has no live DbParameter objects, so each parameter is
                    // first turned into a text "set" assignment with quotes doubled. A null value
                    // produces set @name= ''.
                    List<string> commands = new List<string>();
                    foreach (DbParameter item in this._params)
                    {
                        commands.Add(string.Format("set {0}= '{1}'; ", item.ParameterName, item.Value == null ? null : item.Value.ToString().Replace("'", "''")));
                    }
                    // BuildSql(false) adds the trailing semicolon, so the commands can run one
                    // after another.
                    commands.Add(this.BuildSql());
                    // The service receives the assignments followed by the statement and returns
                    // the count that this method passes on.
                    rowCount = _dbService.ExecuteAt(key, schedule, drop, enable, selfDestruct, commands.ToArray());
                    break;
            }
            if (unSupportOperationException)
                throw new Exception("数据库语句类型：" + this._sql_type.ToString() + "不支持ExecuteAt执行。");
            return rowCount;
        }

        /// <summary>
        /// 执行Sql语句
        /// 注意执行该方法后将还原所有参数为初始化状态
        /// </summary>
        /// <returns></returns>
        public object Execute(object defaultValue, bool reset = true)
        {
            // Calling Execute before choosing a statement kind throws.
            if (this._sql_type == SqlQueryType.None)
                throw new Exception("没有有效的执行内容：请执行Select、Update、Insert或Delete方法，指定执行内容。");
            object returnVal = null;
            string sql_text = "";
            if (_is_pagging)
            {//+ 分页参数检查

                // Only dialects without offsets reach this path with paging still set, because
                // offset dialects already turned paging into a limit in PaggingForSelect.
                switch (this._dbService.SelectSqlLimit)
                {
                    case SelectSqlLimitType.TopNoOffset://SQL Server2000,Sqlite
                    case SelectSqlLimitType.LimitNoOffset://mysql
                        //执行分页语句，需要限定参数字段
                        this.AutoId(true, "melbetro_rownum");

                        // Wraps this query as view "Z" in a new querier with prefix "AZ", so the
                        // wrapper's parameter names differ from this querier's.
                        SqlQuerier paggingSql = new SqlQuerier(_dbService, new SqlView(this, "Z"), UsingParameter, prefix: "AZ", this._exceptionAction);

                        // Keeps rows from size*index+1 up to, but not including, size*(index+1)+1.
                        // Page 2 with size 10 keeps rows 21 to 30. The bounds are passed as
                        // strings, so they are inlined as text or bound as parameters.
                        paggingSql.Select("*")
                                    .Where(new ConditionExpression("melbetro_rownum", OperatorType.GreaterThanOrEqual, (_page_size * _page_index + 1).ToString()))
                                    .Where(new ConditionExpression("melbetro_rownum", OperatorType.LessThan, (_page_size * (_page_index + 1) + 1).ToString()))
                                    .OrderBy("melbetro_rownum", SortType.ASC);
                        sql_text = paggingSql.BuildSql(false);

                        // Copies the wrapper's parameters into this querier, because the command
                        // below runs with _params.
                        AddParameters(paggingSql.GetParameters());
                        break;
                    case SelectSqlLimitType.TopOffset://无
                    case SelectSqlLimitType.LimitOffset://无
                        // For offset dialects, the page becomes limit fields directly. For
                        // example, page 3 with size 20 becomes length 20 with offset 60.
                        _is_limit = true;
                        _limit_length = this._page_size;
                        _limit_offset = _page_index * _page_size;
                        sql_text = BuildSql(false);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                sql_text = BuildSql(false);
            }

            if (Transaction)
            {
                // The transaction path returns no result, so defaultValue is returned, and the
                // querier is not reset.
                this.Owner.ExecuteByTransaction(sql_text, _params.ToArray());
            }
            else
            {

                switch (this._sql_type)
                {
                    case SqlQueryType.Scalar:
                        // Scalar returns a single value, Select returns a DataTable, and all three
                        // write kinds go through the service's ExecuteByTransaction with the same
                        // parameters.
                        returnVal = _dbService.GetScalar(this._exceptionAction, sql_text, System.Data.CommandType.Text, _params.ToArray());
                        break;
                    case SqlQueryType.Select:
                        returnVal = _dbService.GetDataTable(this._exceptionAction, sql_text, System.Data.CommandType.Text, _params.ToArray());
                        break;
                    case SqlQueryType.Insert:
                        returnVal = _dbService.ExecuteByTransaction(_exceptionAction, sql_text, _params.ToArray());
                        break;
                    case SqlQueryType.Update:
                        returnVal = _dbService.ExecuteByTransaction(_exceptionAction, sql_text, _params.ToArray());
                        break;
                    case SqlQueryType.Delete:
                        returnVal = _dbService.ExecuteByTransaction(_exceptionAction, sql_text, _params.ToArray());
                        break;
                    case SqlQueryType.None:
                        break;
                    default:
                        break;
                }
                // Reset runs only after a direct execution and only when requested. Pass false to
                // keep the built state, for example to run the querier again.
                if (reset)
                    Reset();
            }

            // Any null result, from the transaction path or from the service, becomes
            // defaultValue.
            if (returnVal == null)
            {
                return defaultValue;
            }
            return returnVal;
        }

        /// <summary>
        /// Runs the statement and returns its result as an object, or null when there is none.
        /// </summary>
        public object Execute()
        {
            // Always resets after running.
            return Execute(null, true);
        }

        /// <summary>
        /// Runs the statement and converts its result to the type of defaultValue, which is returned
        /// when there is no result.
        /// </summary>
        public T Execute<T>(T defaultValue, bool reset = true)
        {
            // Casting defaultValue to object selects the non-generic overload instead of this
            // method. ConvertTo then converts the result and falls back to defaultValue.
            return Execute((object)defaultValue, reset).ConvertTo<T>(defaultValue);
        }
        #endregion
        #region GetSql组成部分相关

        /// <summary>
        /// Select时Top部分语句,支持Top语句的有：SQL Server2000,Sqlite，access
        /// !!!!注意：Top属于Select语句部分，仅针对Select语句使用
        /// </summary>
        /// <returns></returns>
        protected override string GetSelectTopString()
        {
            // Only the Top styles produce text. TopNoOffset with length 10 gives " top 10 ", and
            // TopOffset with length 10 and offset 20 gives " top 20,10".
            string top_part_sql = "";
            var _dbSqlType = this._dbService.SelectSqlLimit;
            switch (_dbSqlType)
            {
                case SelectSqlLimitType.TopNoOffset://SQL Server2000,Sqlite
                    top_part_sql = string.Format(" top {0} ", _limit_length);
                    break;
                case SelectSqlLimitType.LimitNoOffset://mysql
                    break;
                case SelectSqlLimitType.TopOffset://无
                    top_part_sql = string.Format(" top {0},{1}", _limit_offset, _limit_length);
                    break;
                case SelectSqlLimitType.LimitOffset://无
                    break;
                default:
                    break;
            }
            return top_part_sql;
        }

        /// <summary>
        /// 支持limit语句的有：mysql
        /// !!!!注意：
        /// Limit属于Select、Delete语句的尾部部分，仅针对Select、Delete语句
        /// </summary>
        /// <returns></returns>
        protected override string GetSelectLimitString()
        {
            // Only the Limit styles produce text. LimitNoOffset gives " limit 10 ", and
            // LimitOffset with length 10 and offset 20 gives " limit 20,10 ".
            string limit_part_sql = "";
            var _dbSqlType = this._dbService.SelectSqlLimit;
            switch (_dbSqlType)
            {
                case SelectSqlLimitType.TopNoOffset://SQL Server2000,Sqlite
                    break;
                case SelectSqlLimitType.LimitNoOffset://mysql
                    limit_part_sql = string.Format(" limit {0} ", _limit_length);
                    break;
                case SelectSqlLimitType.TopOffset://无
                    break;
                case SelectSqlLimitType.LimitOffset://无
                    limit_part_sql = string.Format(" limit {0},{1} ", _limit_offset, _limit_length);
                    break;
                default:
                    break;
            }

            return limit_part_sql;
        }

        /// <summary>
        /// 支持Delete Top 的有：acess sqlite
        /// !!!!注意：仅针对Delete语句使用
        /// </summary>
        /// <returns></returns>
        protected override string GetDeleteTopString()
        {
            // Returns " top n " only when the delete limit style is Top, so the cap is written
            // right after "delete".
            string top_part_sql = "";
            var _dbDelType = this._dbService.DeleteSqlLimit;
            switch (_dbDelType)
            {
                case DeleteSqlLimitType.Top:
                    top_part_sql = string.Format(" top {0} ", _limit_length);
                    break;
                case DeleteSqlLimitType.Limit:
                    break;
                default:
                    break;
            }
            return top_part_sql;
        }

        /// <summary>
        /// 支持Delete Limit 的有：mysql sqlite
        /// !!!!注意Limit属于Select、Delete语句的尾部部分，仅针对Select、Delete语句
        /// </summary>
        /// <returns></returns>
        protected override string GetDeleteLimitString()
        {
            // Returns " limit n " only when the delete limit style is Limit, so the cap is written
            // at the end of the statement.
            string limit_part_sql = "";
            var _dbDelType = this._dbService.DeleteSqlLimit;
            switch (_dbDelType)
            {
                case DeleteSqlLimitType.Top:
                    break;
                case DeleteSqlLimitType.Limit:
                    limit_part_sql = string.Format(" limit {0} ", _limit_length);
                    break;
                default:
                    break;
            }
            return limit_part_sql;
        }
        #endregion


        /// <summary>
        /// Chooses which clause builder a condition goes to: the plain where, the exists check used
        /// by Update, or the not-exists check used by Insert.
        /// </summary>
        enum WhereTypes
        {
            Where,
            WhereExists,
            WhereNotExists
        }


    }
}
