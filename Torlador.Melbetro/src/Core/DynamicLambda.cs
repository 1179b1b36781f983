/*
 * DynamicLambda<T> builds an Expression<Func<T, bool>> predicate step by step. Each condition
 * method turns a member name and a value into a boolean expression over the one shared parameter
 * and hands it to Append. Append folds it into the current group's expression with the pending
 * connective, then resets that connective to the default. AndAlso and OrElse choose the group and
 * the connective for the next condition only, NewAndAlsoGroup and NewOrElseGroup register groups,
 * and BuildExpression joins the non-empty groups into the final lambda. A group must be registered
 * before it is made current, and the switch must come before the conditions meant for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Torlador.Melbetro.Core
{
    using Exception = System.Exception;
    /// <summary>
    /// 表达式动态构造器
    /// </summary>
    /// <typeparam name="T">表达式构造器要构造表达式类型</typeparam>
    public class DynamicLambda<T>
    {
        /// <summary>
        /// 表达式断言逻辑
        /// </summary>
        public enum LogicOperation
        {
            /// <summary>
            /// 无逻辑
            /// </summary>
            None,

            /// <summary>
            /// 任意条件成立
            /// </summary>
            OrElse,

            /// <summary>
            /// 所有条件成立
            /// </summary>
            AndAlso
        }
        /// <summary>
        /// The single parameter every generated body refers to; Order and BuildExpression wrap
        /// bodies with this same instance, since expression trees bind parameters by object
        /// identity, not by the name "obj".
        /// </summary>
        private ParameterExpression parameter = Expression.Parameter(typeof(T), "obj");
        //表达式分组
        private Dictionary<string, GroupExpression> groupSet = new Dictionary<string, GroupExpression>();
        //表达式默认逻辑，默认为联结
        private LogicOperation _defaultLogic = LogicOperation.OrElse;
        //上一个 Append 表达式的逻辑类型
        private LogicOperation _last_logic = LogicOperation.OrElse;
        /// <summary>
        /// Starts at the key the constructor registers; it is stored as given and lowercased only
        /// when Append looks it up.
        /// </summary>
        private string _current_group = "default";

        /// <summary>
        /// 实例化动态表达式构造实例
        /// </summary>
        /// <param name="defaultLogic">默认逻辑运算</param>
        public DynamicLambda(LogicOperation defaultLogic = LogicOperation.OrElse)
        {
            // None is refused because _last_logic falls back to this value after every Append.
            // With None, the switch in Append would leave the group unchanged and drop each later
            // condition unless AndAlso or OrElse came just before it.
            if (defaultLogic == LogicOperation.None)
            {
                throw new Exception(nameof(defaultLogic) + "不允许为" + LogicOperation.None.ToString());
            }
            // The default group gets None, so in BuildExpression it can only serve as the starting
            // expression, never as a joined one.
            this.groupSet.Add(this._current_group, new GroupExpression(this._current_group, LogicOperation.None));
            _defaultLogic = defaultLogic;
            _last_logic = _defaultLogic;
        }

        /// <summary>
        /// 获取真条件表达式
        /// </summary>
        /// <returns>真条件表达式</returns>
        public Expression<Func<T, bool>> True()
        {
            // The lambda has its own parameter and leaves the builder's groups untouched; passing
            // it to Where rebinds it to the shared parameter.
            return t => (true);
        }

        /// <summary>
        /// 获取假条件表达式
        /// </summary>
        /// <returns>假条件表达式</returns>
        public Expression<Func<T, bool>> False()
        {
            return t => (false);
        }

        /// <summary>
        /// 排序表达式设置
        /// </summary>
        /// <typeparam name="TKey">属性类型</typeparam>
        /// <param name="propName">属性名称</param>
        /// <returns>排序表达式</returns>
        public Expression<Func<T, TKey>> Order<TKey>(string propName)
        {
            // Expression.Property throws if T has no property of that name, and unlike the
            // condition methods it does not accept fields.
            var memberProperty = Expression.Property(parameter, propName);

            // Lambda throws when the property's type cannot be returned as TKey, e.g. an int
            // property asked for as long.
            return Expression.Lambda<Func<T, TKey>>(memberProperty, parameter);
        }

        /// <summary>
        /// 生成相等的条件表达式字典
        /// </summary>
        /// <param name="property">属性</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> Equal<TProperty>(Expression<Func<T, TProperty>> property, TProperty propValue)
        {
            // Only the member name is taken from the lambda, so it must be a plain member access
            // such as x => x.Age. Any other body, including one wrapped in a conversion, makes the
            // as-cast null and the call throw, and x => x.A.B is looked up as a member B directly
            // on T.
            return Equal((property.Body as MemberExpression).Member.Name, propValue);
        }

        /// <summary>
        /// 生成相等的条件表达式字典
        /// </summary>
        /// <param name="propName">字段名称</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> Equal(string propName, object propValue)
        {
            var propertyExp = Expression.PropertyOrField(parameter, propName);
            // The constant takes the member's type, so a boxed int matches an int? member. A value
            // (or null) the member's type cannot hold makes Constant throw.
            var valueExp = Expression.Constant(propValue, propertyExp.Type);
            // For a string member this compares by value through string's == operator; for a class
            // without such an operator it compares references.
            var equalExp = Expression.Equal(propertyExp, valueExp);
            return Append(equalExp);
        }

        /// <summary>
        /// 生成不等条件表达式
        /// </summary>
        /// <param name="property">属性</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> NotEqual<TProperty>(Expression<Func<T, TProperty>> property, TProperty propValue)
        {
            return NotEqual((property.Body as MemberExpression).Member.Name, propValue);
        }

        /// <summary>
        /// 生成不等条件表达式
        /// </summary>
        /// <param name="propName">字段名称</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> NotEqual(string propName, object propValue)
        {
            // Same value rules as Equal: the value, or null, must fit the member's type.
            var propertyExp = Expression.PropertyOrField(parameter, propName);
            var valueExp = Expression.Constant(propValue, propertyExp.Type);
            var equalExp = Expression.NotEqual(propertyExp, valueExp);
            return Append(equalExp);
        }

        /// <summary>
        /// 生成小于条件表达式
        /// </summary>
        /// <param name="property">属性</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> LessThan<TProperty>(Expression<Func<T, TProperty>> property, TProperty propValue)
        {
            return LessThan((property.Body as MemberExpression).Member.Name, propValue);
        }

        /// <summary>
        /// 生成小于条件表达式
        /// </summary>
        /// <param name="propName">字段名称</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> LessThan(string propName, object propValue)
        {
            // As with Equal, the value must fit the member's type, and the type must define the
            // comparison operator, otherwise LessThan throws.
            var propertyExp = Expression.PropertyOrField(parameter, propName);
            var valueExp = Expression.Constant(propValue, propertyExp.Type);
            var operationExp = Expression.LessThan(propertyExp, valueExp);
            return Append(operationExp);
        }

        /// <summary>
        /// 生成小于等于条件表达式
        /// </summary>
        /// <param name="property">属性</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> LessThanOrEqual<TProperty>(Expression<Func<T, TProperty>> property, TProperty propValue)
        {
            return LessThanOrEqual((property.Body as MemberExpression).Member.Name, propValue);
        }

        /// <summary>
        /// 生成小于等于条件表达式
        /// </summary>
        /// <param name="propName">字段名称</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> LessThanOrEqual(string propName, object propValue)
        {
            var propertyExp = Expression.PropertyOrField(parameter, propName);
            var valueExp = Expression.Constant(propValue, propertyExp.Type);
            var operationExp = Expression.LessThanOrEqual(propertyExp, valueExp);
            return Append(operationExp);
        }

        /// <summary>
        /// 生成大于条件表达式
        /// </summary>
        /// <param name="property">属性</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> GreaterThan<TProperty>(Expression<Func<T, TProperty>> property, TProperty propValue)
        {
            return GreaterThan((property.Body as MemberExpression).Member.Name, propValue);
        }

        /// <summary>
        /// 生成大于条件表达式
        /// </summary>
        /// <param name="propName">字段名称</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> GreaterThan(string propName, object propValue)
        {
            var propertyExp = Expression.PropertyOrField(parameter, propName);
            var valueExp = Expression.Constant(propValue, propertyExp.Type);
            var operationExp = Expression.GreaterThan(propertyExp, valueExp);
            return Append(operationExp);
        }

        /// <summary>
        /// 生成大于等于条件表达式
        /// </summary>
        /// <param name="property">属性</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> GreaterThanOrEqual<TProperty>(Expression<Func<T, TProperty>> property, TProperty propValue)
        {
            return GreaterThanOrEqual((property.Body as MemberExpression).Member.Name, propValue);
        }

        /// <summary>
        /// 生成大于等于条件表达式
        /// </summary>
        /// <param name="propName">字段名称</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> GreaterThanOrEqual(string propName, object propValue)
        {
            var propertyExp = Expression.PropertyOrField(parameter, propName);
            var valueExp = Expression.Constant(propValue, propertyExp.Type);
            var operationExp = Expression.GreaterThanOrEqual(propertyExp, valueExp);
            return Append(operationExp);
        }

        /// <summary>
        /// 生成范围条件表达式
        /// </summary>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="property"></param>
        /// <param name="propValues"></param>
        /// <returns></returns>
        public DynamicLambda<T> In<TProperty>(Expression<Func<T, TProperty>> property, params TProperty[] propValues)
        {
            return In((property.Body as MemberExpression).Member.Name, propValues);
        }

        /// <summary>
        /// 生成范围条件表达式
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="propValues"></param>
        /// <returns></returns>
        public DynamicLambda<T> In<TProperty>(string propName, params TProperty[] propValues)
        {
            var propertyExp = Expression.PropertyOrField(parameter, propName);

            // Picks Enumerable.Contains(source, value), the overload without a comparer, and
            // closes it over TProperty; the member must then be exactly TProperty, or
            // Expression.Call throws.
            var method = typeof(Enumerable).GetMethods().Where(p => p.Name == "Contains" && p.GetParameters().Length == 2).First();
            method = method.MakeGenericMethod(typeof(TProperty));

            var containsMethod = method;
            var selectType = typeof(TProperty);
            // Each value becomes a typed constant, so the body reads new TProperty[] { v1, v2
            // }.Contains(obj.Member); e.g. In("Age", 18, 20) matches Age 18 or 20. An empty value
            // list gives an empty array, and then no object matches.
            Expression[] selectItems = propValues.Select(item => Expression.Constant(item, selectType)).ToArray();
            var callExpression = Expression.Call(null, containsMethod, Expression.NewArrayInit(selectType, selectItems), propertyExp);

            return Append(callExpression);
        }

        /// <summary>
        /// 生成不包含于范围的条件表达式
        /// </summary>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="property"></param>
        /// <param name="propValues"></param>
        /// <returns></returns>
        public DynamicLambda<T> NotIn<TProperty>(Expression<Func<T, TProperty>> property, params TProperty[] propValues)
        {
            return NotIn((property.Body as MemberExpression).Member.Name, propValues);
        }

        /// <summary>
        /// 生成不包含于范围的条件表达式
        /// </summary>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="propName"></param>
        /// <param name="propValues"></param>
        /// <returns></returns>
        public DynamicLambda<T> NotIn<TProperty>(string propName, params TProperty[] propValues)
        {
            var propertyExp = Expression.PropertyOrField(parameter, propName);

            var method = typeof(Enumerable).GetMethods().Where(p => p.Name == "Contains" && p.GetParameters().Length == 2).First();
            method = method.MakeGenericMethod(typeof(TProperty));

            var containsMethod = method;
            var selectType = typeof(TProperty);
            Expression[] selectItems = propValues.Select(item => Expression.Constant(item, selectType)).ToArray();
            var callExpression = Expression.Call(null, containsMethod, Expression.NewArrayInit(selectType, selectItems), propertyExp);

            // The same Contains call negated, so an empty value list matches every object.
            return Append(Expression.Not(callExpression));
        }

        /// <summary>
        /// 生成相似查询表达式
        /// </summary>
        /// <param name="property">属性</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> StartWith(Expression<Func<T, string>> property, string? propValue)
        {
            return StartWith((property.Body as MemberExpression).Member.Name, propValue);
        }

        /// <summary>
        /// 生成相似查询表达式
        /// </summary>
        /// <param name="propName">字段名称</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> StartWith(string propName, string propValue)
        {
            var propertyExp = Expression.PropertyOrField(parameter, propName);
            var valueExp = Expression.Constant(propValue, typeof(string));
            // string.StartsWith(string) compares with the current culture when the tree runs in
            // memory; at that point a null member or a null value throws.
            var methodInfo = typeof(string).GetMethod("StartsWith", new[] { typeof(string) });
            var operationExp = Expression.Call(propertyExp, methodInfo, new Expression[] { valueExp });

            return Append(operationExp);
        }

        /// <summary>
        /// 生成包含查询表达式
        /// </summary>
        /// <param name="property">属性</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> EndWith(Expression<Func<T, string>> property, string propValue)
        {
            return EndWith((property.Body as MemberExpression).Member.Name, propValue);
        }

        /// <summary>
        /// 生成包含查询表达式
        /// </summary>
        /// <param name="propName">字段名称</param>
        /// <param name="propValue">需要比较的值</param>
        /// <returns>条件表达式</returns>
        public DynamicLambda<T> EndWith(string propName, string propValue)
        {
            var propertyExp = Expression.PropertyOrField(parameter, propName);
            var valueExp = Expression.Constant(propValue, typeof(string));
            // Same shape as StartWith, but calls EndsWith(string).
            var methodInfo = typeof(string).GetMethod("EndsWith", new[] { typeof(string) });
            var operationExp = Expression.Call(propertyExp, methodInfo, new Expression[] { valueExp });

            return Append(operationExp);
        }

        public DynamicLambda<T> Contains(Expression<Func<T, string>> property, string propValue)
        {
            return Contains((property.Body as MemberExpression).Member.Name, propValue);
        }

        public DynamicLambda<T> Contains(string propName, string propValue)
        {
            var propertyExp = Expression.PropertyOrField(parameter, propName);
            var valueExp = Expression.Constant(propValue, typeof(string));
            // string.Contains(string) compares ordinally; as with StartWith, nulls throw when the
            // tree is evaluated in memory.
            var methodInfo = typeof(string).GetMethod("Contains", new[] { typeof(string) });
            var operationExp = Expression.Call(propertyExp, methodInfo, new Expression[] { valueExp });

            return Append(operationExp);
        }

        public DynamicLambda<T> NotContains(Expression<Func<T, string>> property, string propValue)
        {
            return NotContains((property.Body as MemberExpression).Member.Name, propValue);
        }

        public DynamicLambda<T> NotContains(string propName, string propValue)
        {
            var propertyExp = Expression.PropertyOrField(parameter, propName);
            var valueExp = Expression.Constant(propValue, typeof(string));
            var methodInfo = typeof(string).GetMethod("Contains", new[] { typeof(string) });
            var operationExp = Expression.Call(propertyExp, methodInfo, new Expression[] { valueExp });

            // Negates the Contains call, so any member value without the substring matches.
            return Append(Expression.Not(operationExp));
        }

        public DynamicLambda<T> NewAndAlsoGroup(string group)
        {
            // Names are lowercased, so "Vip" and "vip" are one group; a name already present keeps
            // the operation it was first registered with.
            var groupName = group.ToLower();
            if (!this.groupSet.ContainsKey(groupName))
            {
                this.groupSet.Add(groupName, new GroupExpression(groupName, LogicOperation.AndAlso));
            }
            // Registering does not switch to the group; an AndAlso or OrElse call with its name
            // must follow.
            return this;
        }

        public DynamicLambda<T> NewOrElseGroup(string group)
        {
            var groupName = group.ToLower();
            if (!this.groupSet.ContainsKey(groupName))
            {
                this.groupSet.Add(groupName, new GroupExpression(groupName, LogicOperation.OrElse));
            }
            return this;
        }

        /// <summary>
        /// 使用And联结 or 用于切换当前分组到 and 分组.
        /// </summary>
        public DynamicLambda<T> AndAlso(string group = "default")
        {
            // Stored unchanged; Append lowercases it and throws if no group of that name was
            // registered.
            this._current_group = group;
            // Applies to the next appended condition only, since Append resets _last_logic
            // afterwards.
            this._last_logic = LogicOperation.AndAlso;
            return this;
        }

        /// <summary>
        /// 使用Or联结 or 用于切换当前分组到 Or 分组
        /// </summary>
        /// <param name="group">OrElse 分组名.</param>
        public DynamicLambda<T> OrElse(string group = "default")
        {
            this._current_group = group;
            this._last_logic = LogicOperation.OrElse;
            return this;
        }

        /// <summary>
        /// 追加条件
        /// </summary>
        /// <param name="expression">Lambda 表达式</param>
        /// <param name="group">And 分组名,为空默认分组And联结.</param>
        public DynamicLambda<T> Where(Expression<Func<T, bool>> expression, string group = "")
        {
            // A non-empty group is only registered here, and the condition still goes to the
            // current group with the pending connective. An empty group switches to "default" with
            // AndAlso.
            if (!String.IsNullOrEmpty(group))
            {
                this.NewAndAlsoGroup(group);
            }
            else
            {
                this.AndAlso();
            }

            // Only the body is appended, with its parameter replaced by this builder's own
            // parameter, which BuildExpression wraps it with.
            this.Append(new ParameterReplacer(expression.Parameters[0], parameter).Visit(expression.Body));
            return this;
        }

        private DynamicLambda<T> Append(Expression expression)
        {
            // Lowercased to match the keys that NewAndAlsoGroup and NewOrElseGroup store.
            string group = this._current_group.ToLower();// 这里切换为 小写

            if (!this.groupSet.ContainsKey(group))
            {
                throw new Exception("Group " + this._current_group + " Not Exists");
            }


            // A group's first condition is stored as it is, so any connective set just before it
            // is discarded.
            if (this.groupSet[group].Expression == null)
            {
                this.groupSet[group].Expression = expression;
                this._last_logic = this._defaultLogic;
                return this;
            }

            // Example with the default OrElse: Equal("A", 1).Equal("B", 2) gives A == 1 || B == 2.
            // A following AndAlso().Equal("C", 3) gives (A == 1 || B == 2) && C == 3, and the
            // condition after that is joined with || again.
            switch (this._last_logic)
            {
                case LogicOperation.OrElse:
                    this.groupSet[group].Expression = Expression.OrElse(this.groupSet[group].Expression, expression);
                    break;
                case LogicOperation.AndAlso:
                    this.groupSet[group].Expression = Expression.AndAlso(this.groupSet[group].Expression, expression);
                    break;
                default:
                    break;
            }
            // Reset so that a connective chosen with AndAlso or OrElse covers exactly one
            // condition.
            this._last_logic = this._defaultLogic;
            return this;
        }


        /// <summary>
        /// 生成最终的整体条件合并表达式.
        /// </summary>
        /// <returns>Lambda 表达式</returns>
        public Expression<Func<T, bool>> BuildExpression()
        {
            Expression? _expression = null;

            if (groupSet.Count == 0) return null;

            // Groups are combined in the order the dictionary enumerates them; the first group
            // holding an expression becomes the seed, and its own operation is not used.
            GroupExpression[] groups = groupSet.Values.ToArray();
            for (int i = 0; i < groups.Length; i++)
            {
                GroupExpression groupItem = groups[i];
                if (groupItem.Expression != null)
                {
                    if (_expression == null)
                    {
                        _expression = groupItem.Expression;
                    }
                    else
                    {
                        // Each later group joins with its own operation; e.g. default holding A ==
                        // 1 and an OrElse group holding B == 2 && C == 3 gives A == 1 || (B == 2
                        // && C == 3).
                        switch (groupItem.Operation)
                        {
                            case LogicOperation.OrElse:
                                _expression = Expression.OrElse(_expression, groupItem.Expression);
                                break;
                            case LogicOperation.AndAlso:
                                _expression = Expression.AndAlso(_expression, groupItem.Expression);
                                break;
                            default:
                                // Skips a None group, which can only be the default group, and
                                // only when an earlier group has already seeded the result.
                                continue;
                        }
                    }
                }
            }


            // Returns null when no group holds a condition, so callers must handle a missing
            // predicate.
            if (_expression == null)
            {
                return null;
            }
            // Wrapped with the shared parameter that every appended body refers to.
            return Expression.Lambda<Func<T, bool>>(_expression, parameter);
        }


        /// <summary>
        /// 参数替换
        /// </summary>
        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            /// <summary>
            /// Matches by reference, so only the given parameter is replaced; other parameters,
            /// such as those of nested lambdas, are left as they are.
            /// </summary>
            protected override Expression VisitParameter(ParameterExpression node) => node == _from ? _to : base.VisitParameter(node);
        }

        /// <summary>
        /// 条件分组
        /// </summary>
        private class GroupExpression
        {
            /// <summary>
            /// 构造实例.
            /// </summary>
            /// <param name="group">分组名</param>
            /// <param name="operation">操作逻辑.</param>
            /// <param name="expression">Lambda 表达式.</param>
            public GroupExpression(string group, LogicOperation operation, Expression? expression = null)
            {
                this.Group = group;
                this.Operation = operation;
                // Operation is fixed here, while Expression grows as Append folds new conditions
                // into it.
                this.Expression = expression;
            }

            /// <summary>
            /// 分组名.
            /// </summary>
            public string Group { get; private set; } = "";

            /// <summary>
            /// 操作逻辑.
            /// </summary>
            public LogicOperation Operation { get; private set; }

            /// <summary>
            /// Lambda 表达式.
            /// </summary>
            public Expression? Expression { get; set; }
        }
    }
}
