/*
 * Translates LINQ lambda predicates into the ORM's condition tree. A binary body becomes a
 * ConditionExpression whose two sides are resolved recursively and whose operator comes from the
 * node type. A StartsWith, EndsWith or Contains call becomes a Like or In test on a mapped column.
 * Each leaf becomes either a Field condition, meaning a property read from the lambda parameter
 * that maps to a column, or a Value condition computed by compiling and invoking the
 * subexpression. The left side is resolved first, so its column can steer how the right-side value
 * is converted, for example for enum, bool or DateTime values. Unmapped types or columns are
 * reported through ExceptionHook.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;
using System;
using System.Collections;
using System.Linq;
using System.Linq.Expressions;

namespace Torlador.Melbetro.ORM.Extensions;

/// <summary>
/// 表达式扩展
/// </summary>
static class ExpressionExtension
{
    /// <summary>
    /// Calls whose method name is in this list are parsed as column patterns by GetExpression;
    /// calls to any other method are evaluated to a value.
    /// </summary>
    static string[] __Method_Names = new string[] { "StartsWith", "EndsWith", "Contains" };
    /// <summary>
    /// 获取条件表达式
    /// </summary>
    /// <param name="lambda"></param>
    /// <returns></returns>
    public static IExpression GetWhereCondition(this LambdaExpression lambda)
    {
        if (lambda is null)
            return null;

        // Only binary and method-call bodies are handled: x => x.Age > 3 takes the binary path, x
        // => x.Name.StartsWith("a") takes the method path, and a bare member such as x => x.Active
        // reaches the throw below.
        if (lambda.Body is BinaryExpression)
        {
            return (lambda.Body as BinaryExpression).GetWhereCondition();
        }
        else if (lambda.Body is MethodCallExpression)
        {
            return (lambda.Body as MethodCallExpression).GetExpression();
        }

        throw new NotImplementedException("未实现该类型表达式解析：" + lambda.Body.GetType().FullName);
    }

    /// <summary>
    /// 将表达式节点转换为数据库字段
    /// </summary>
    /// <param name="expression"></param>
    /// <param name="_field"></param>
    /// <returns></returns>
    public static ICondition GetCondition(this Expression expression, string groupFlag, ITableField _field = null)
    {
        if (expression is LambdaExpression)
        {
            var lambda = expression as LambdaExpression;
            // A nested lambda is unwrapped, and only its body is parsed.
            return lambda.Body.GetCondition("root");
        }
        else if (expression is BinaryExpression)
        {
            // A ?? node is evaluated as one value instead of being split into its two sides; no
            // field is passed, so the result gets no column-specific conversion.
            if (expression.NodeType == ExpressionType.Coalesce)
            {
                return new Condition(ConditionType.Value, expression.DynamicComputeValue());
            }

            // Nested binary nodes recurse, so for a && b each side is built into its own condition
            // expression.
            return (expression as BinaryExpression).GetWhereCondition();
        }
        else if (expression is MemberExpression)
        {
            return (expression as MemberExpression).GetCondition(_field);
        }
        else if (expression is ParameterExpression)
        {
            return (expression as ParameterExpression).GetCondition(_field);
        }
        else if (expression is ConstantExpression)
        {
            // Constants are converted using the left-side field when one is given, e.g. true
            // becomes "1" against an Int column.
            return new Condition(ConditionType.Value, expression.DynamicComputeValue(_field));
        }
        else if (expression is MethodCallExpression)
        {
            var methodExpression = expression as MethodCallExpression;

            // Other calls, such as DateTime.Now.AddDays(-1), are compiled and their result is used
            // as a plain value.
            if (__Method_Names.Contains(methodExpression.Method.Name))
            {
                return methodExpression.GetExpression();
            }
            else
            {
                return new Condition(ConditionType.Value, methodExpression.DynamicComputeValue(_field));
            }
        }
        else if (expression is UnaryExpression)
        {
            // Unary nodes such as Convert or Not go through the unary overload, which can invert
            // the operator of a negated test.
            return (expression as UnaryExpression).GetCondition();
        }

        throw new NotImplementedException(expression.GetType().FullName);
    }

    /// <summary>
    /// 获取条件表达式
    /// </summary>
    /// <param name="binaryNode"></param>
    /// <returns></returns>
    static IExpression GetWhereCondition(this BinaryExpression binaryNode)
    {
        // The left side is parsed first; if it is a mapped column, that field is handed to the
        // right side so the value matches the column's storage, e.g. x.Active == true with an Int
        // column yields "1".
        ICondition leftCondition = binaryNode.Left.GetCondition("left");
        ITableField field = null;
        if (leftCondition.Type == ConditionType.Field)
        {
            field = (ITableField)leftCondition.GetObject();
        }
        ICondition rightCondition = binaryNode.Right.GetCondition("right", field);


        // For && and || the node type only sets Logic, so Operator stays None and the two sides
        // are joined logically.
        return new ConditionExpression(leftCondition, binaryNode.GetNodeOprator(), rightCondition);
    }

    #region GetWhereExpression

    /// <summary>
    /// 获取条件表达式
    /// </summary>
    /// <param name="methodExpression"></param>
    /// <returns></returns>
    static IExpression GetExpression(this MethodCallExpression methodExpression)
    {
        IExpression where = null;

        var member = default(MemberExpression);
        // A static call with no target, such as Enumerable.Contains(ids, x.Id), keeps the column
        // member in the second argument, possibly wrapped in a Convert node.
        if (methodExpression.Object == null)
        {
            if (methodExpression.Arguments[1] is UnaryExpression)
            {
                member = (MemberExpression)((methodExpression.Arguments[1]) as UnaryExpression).Operand;
            }
            else
            {
                member = (MemberExpression)methodExpression.Arguments[1];
            }
        }
        else
        {
            // For an instance call, the column is either the target itself, as in
            // x.Name.StartsWith("a"), or the first argument, as in list.Contains(x.Id); the
            // candidates are tried in that order.
            if (methodExpression.Object is UnaryExpression)
            {
                member = (MemberExpression)(methodExpression.Object as UnaryExpression).Operand;
            }
            //解析Like 操作符 
            if (member == null)
            {
                if (methodExpression.Object is MemberExpression)
                {
                    member = methodExpression.Object as MemberExpression;
                    // A member read from a constant, such as a captured variable, or a static
                    // member is a value rather than a column, so it is dropped and the arguments
                    // are tried instead.
                    if (member.Expression == null || member.Expression.NodeType == ExpressionType.Constant)
                    {
                        member = null;
                    }
                }
            }
            if (member == null)
            {
                if (methodExpression.Arguments[0] is UnaryExpression)
                {
                    member = (MemberExpression)(methodExpression.Arguments[0] as UnaryExpression).Operand;
                }
            }
            if (member == null)
            {
                if (methodExpression.Arguments[0] is MemberExpression)
                {
                    member = (MemberExpression)methodExpression.Arguments[0];
                }
            }
        }

        if (member == null)
        {
            throw new System.Exception("无法解析表达式:" + methodExpression.Object.GetType().ToString());
        }

        // The owning type selects the mapping; a Convert around the parameter is unwrapped, so the
        // inner expression's type is looked up rather than the cast type.
        var _type = member.Expression.Type;
        if (member.Expression is UnaryExpression)
        {
            _type = (member.Expression as UnaryExpression).Operand.Type;
        }
        if (_type == null)
            return null;

        // Looks up the mapping for the owning type. An unmapped type, an unknown property or a
        // column marked NotExists is reported through ExceptionHook with the type, member or
        // column names.
        IMyType myType = MyType.GetType(_type, false);
        if (myType == null)
        {
            new ExceptionHook<MetaCodes>(MetaCodes.S2003, member.Member.Name, _type.FullName).Submit();
        }
        //表达式查询,相关方法基本上都是可以为空，这里就需要验证，要不然会产生一堆空引用的错误
        ITableField _field = myType.GetTableField(member.Member.Name);
        if (_field == null)
        {
            new ExceptionHook<MetaCodes>(MetaCodes.S2112, _type.FullName, member.Member.Name).Submit();
        }
        if (_field.ColumnExist == ColumnExistState.NotExists)
        {
            new ExceptionHook<MetaCodes>(MetaCodes.S2211, _field.TableName, _field.ColumnName).Submit(OperationType.CommitAndError);
        }

        //分析结果
        object value = null;

        //解析实例字段的值
        if (value == null)
        {
            // Sources for the compared value are tried in order: a constant call target, then a
            // member read from a captured constant (e.g. list in list.Contains(x.Id)), then the
            // first suitable argument.
            if (methodExpression.Object != null)
            {
                if (methodExpression.Object is ConstantExpression)
                {
                    value = methodExpression.Object.DynamicComputeValue(_field);
                }
            }
        }

        // 解析常量，同时不含有实例对象的访问（可能是个方法,也可能是个字段）
        if (value == null && methodExpression.Object != null)
        {
            if (methodExpression.Object is MemberExpression //省略了一层判断，检查左侧会不会是一个Property，这个也是要参与执行过程的
                 && (methodExpression.Object as MemberExpression).Expression is ConstantExpression)
            {
                value = methodExpression.Object.DynamicComputeValue(_field);
            }
        }

        var arguments = methodExpression.Arguments;
        if (value == null)
        {
            // The first constant or array-creation argument wins; for example,
            // x.Name.Contains("ab") yields "ab", and Contains on new[]{1,2} yields that array.
            foreach (var item in arguments)
            {
                if (item is ConstantExpression)
                {
                    value = item.DynamicComputeValue(_field);
                    break;
                }
                if (item is NewArrayExpression)
                {
                    value = item.DynamicComputeValue(_field);
                    break;
                }
                if (item is MemberExpression)
                {
                    var memberExpression = item as MemberExpression;
                    // A string member is evaluated to text, and null becomes ""; a member of any
                    // other non-array type leaves the value null and ends the search; an array
                    // member is evaluated to the array itself.
                    if (memberExpression.Type == typeof(string))
                    {
                        value = memberExpression.DynamicComputeValue(_field)?.ToString() ?? "";
                    }

                    if (!memberExpression.Type.IsArray)
                        break;

                    value = memberExpression.DynamicComputeValue(_field);
                    break;
                }
            }
        }

        // If no value was found, for example with x.Name.Contains(null), the method ends in this
        // exception.
        if (value == null)
        {
            value = methodExpression.DynamicComputeValue(_field)?.ToString() ?? "";
            throw new System.Exception("where条件中的StartsWith,Contains,EndsWith方法的条件值不允许空字符串。");
        }
        // EndsWith("ab") becomes Like "%ab", and StartsWith("ab") becomes Like "ab%".
        if (methodExpression.Method.Name.Equals("EndsWith"))
            where = new ConditionExpression(_field.ColumnName, OperatorType.Like, $"%{value}");

        if (methodExpression.Method.Name.Equals("StartsWith"))
            where = new ConditionExpression(_field.ColumnName, OperatorType.Like, $"{value}%");

        if (methodExpression.Method.Name.Equals("Contains"))
        {
            // A list value, such as an array or List, turns Contains into an In test against all
            // its items; a string is not an IList, so x.Name.Contains("ab") becomes Like "%ab%".
            if(value is IList){
                where = new ConditionExpression(_field.ColumnName, OperatorType.In, value);
            }else{
                where = new ConditionExpression(_field.ColumnName, OperatorType.Like, $"%{value}%");
            }
        }

        // The lambda entry point sends every method-call body here without checking the name list,
        // so a call like x.Name.Equals("a") ends in this exception once its column and value have
        // been parsed.
        if (where == null)
            throw new System.Exception("where条件中的Linq表达式暂不支持方法：" + methodExpression.Method.Name);

        return where;
    }

    #endregion

    /// <summary>
    /// 将操作数转换为数据库字段
    /// </summary>
    /// <param name="expression"></param>
    /// <returns></returns>
    static ICondition GetCondition(this UnaryExpression expression)
    { 
        // The operand is parsed first; a Convert node therefore passes through and returns its
        // operand's condition unchanged.
        var condition = expression.Operand.GetCondition("UnaryExpression");
        // A negated test, such as !x.Name.Contains("a") or !(x.Qty > 2), becomes the opposite test.
        if (expression.NodeType == ExpressionType.Not && condition is ConditionExpression test)
        {
            var op = test.Op;
            // Operators with no listed opposite fall to the default arm and leave the condition as
            // parsed, for example the None operator of a negated && node.
            op.Operator = op.Operator switch
            {
                OperatorType.Like => OperatorType.NotLike,
                OperatorType.NotLike => OperatorType.Like,
                OperatorType.In => OperatorType.NotIn,
                OperatorType.NotIn => OperatorType.In,
                OperatorType.Equal or OperatorType.Equals => OperatorType.NotEqual,
                OperatorType.NotEqual or OperatorType.NotEquals => OperatorType.Equal,
                OperatorType.GreaterThan => OperatorType.LessThanOrEqual,
                OperatorType.GreaterThanOrEqual => OperatorType.LessThan,
                OperatorType.LessThan => OperatorType.GreaterThanOrEqual,
                OperatorType.LessThanOrEqual => OperatorType.GreaterThan,
                OperatorType.IsNull => OperatorType.IsNotNull,
                OperatorType.IsNotNull => OperatorType.IsNull,
                _ => op.Operator
            };
            if (op.Operator != test.Op.Operator) return new ConditionExpression(test.Left, op, test.Right);
        }
        return condition;
    }

    /// <summary>
    /// 将成员表达式转换为数据库字段
    /// </summary>
    /// <param name="expression"></param>
    /// <param name="_field"></param>
    /// <returns></returns>
    static ICondition GetCondition(this MemberExpression expression, ITableField _field = null)
    {
        ICondition condition = null;
        // The branch is chosen by the concrete node class name that System.Linq.Expressions
        // creates, not by the member's kind.
        var exceptionType = expression.GetType().FullName;
        switch (exceptionType)
        {
            case "System.Linq.Expressions.PropertyBinaryExpression":
                condition = expression.Expression.GetCondition("PropertyBinaryExpression", _field);
                break;
            case "System.Linq.Expressions.PropertyExpression":
                // Only a property read directly from the lambda parameter, such as x.Name, maps to
                // a column; a property on anything else, such as DateTime.Now.Date or a captured
                // object's property, is evaluated and stored as text.
                if (expression.Expression != null
                    && expression.Expression.NodeType == ExpressionType.Parameter)
                {
                    var member = expression.Member;

                    var type = expression.Expression.Type;
                    if (expression.Expression is UnaryExpression)
                    {
                        type = (expression.Expression as UnaryExpression).Operand.Type;
                    }

                    IMyType myType = MyType.GetType(type, false);
                    if (myType == null)
                    {
                        new ExceptionHook<MetaCodes>(MetaCodes.S2003, member.Name, type.FullName).Submit();
                    }
                    ITableField c = myType.GetTableField(member.Name);
                    // A property with no column mapping is logged as a warning, and its owner, the
                    // parameter, is then parsed through the parameter overload.
                    if (c == null)
                    {
                        ConsoleExtension.WriteLog(Console.Out, LogLevel.Warn, "未解释表达式类型，" + expression.ToString());
                        condition = expression.Expression.GetCondition("未解释表达式类型");
                        break;
                    }
                    if (c.ColumnExist == ColumnExistState.NotExists)
                    {
                        new ExceptionHook<MetaCodes>(MetaCodes.S2211, c.TableName, c.ColumnName).Submit(OperationType.CommitAndError);
                    }
                    condition = new Condition(ConditionType.Field, c);
                }
                else
                {
                    condition = new Condition(ConditionType.Value, expression.DynamicComputeValue(_field)?.ToString());
                }
                break;
            case "System.Linq.Expressions.FieldExpression":
                // Field access, such as a captured local variable, is evaluated with the column's
                // conversion applied and stored as text; a null result stays null.
                var value = expression.DynamicComputeValue(_field);
                condition = new Condition(ConditionType.Value, value == null ? null : value.ToString());
                break;
            default:
                // Other member node kinds are resolved by parsing the expression that owns the
                // member.
                condition = expression.Expression.GetCondition(expression.GetType().FullName, _field);
                break;
        }
        return condition;
    }

    /// <summary>
    /// 将参数表达式转换为数据库字段
    /// </summary>
    /// <param name="_field"></param>
    /// <returns></returns>
    static ICondition GetCondition(this ParameterExpression expression, ITableField _field = null)
    {
        return new Condition(ConditionType.Value, expression.DynamicComputeValue(_field));
    }

    /// <summary>
    /// 计算表达式的值
    /// </summary>
    /// <param name="_field"></param>
    /// <returns></returns>
    static object DynamicComputeValue(this Expression expression, ITableField _field = null)
    {
        object _obj = null;

        //lambda表达式.Compile()能借助本地系统的框架（.Net、Mono）将表达式编译成委托,提供了一种动态执行Lambda的方法
        //Invoke时动态程序集的方法时需要传入的参数
        try
        {
            // Wraps the node in a parameterless lambda, then compiles and invokes it; e.g. a
            // captured local count = 5 gives 5. A failure, such as a node that still refers to the
            // lambda parameter, is reported through ExceptionHook with the expression text and the
            // exception.
            _obj = Expression.Lambda(expression).Compile().DynamicInvoke();
        }
        catch (System.Exception ex)
        {
            new ExceptionHook<MetaCodes>(MetaCodes.S2210, expression.ToString(), ex.ToString()).Submit();
        }

        if (_obj == null)
            return null;

        //没有字段信息时，不对其做任何类型上的处理
        if (_field == null)
            return _obj;

        //如果_value是枚举类型，则将枚举类型转化成int类型传给底层
        if (_obj is int)
        {
            // The field must be a TableFieldAttribute here, or the cast throws. An int used for an
            // enum-typed property or expression is converted to the property's type and stored as
            // that value's text when the column holds strings.
            if (((TableFieldAttribute)_field).Owner.PropertyType.IsEnum
                || expression.Type.IsEnum)
            {
                if (_field.DataType == BaseDataType.Text
                    || _field.DataType == BaseDataType.String
                    || _field.DataType == BaseDataType.String
                    )
                {
                    _obj = _obj.ConvertTo(((TableFieldAttribute)_field).Owner.PropertyType).ToString();
                }
            }
        }

        //如果是布尔值，数据库存储的是BaseDataType.Int，则将布尔值转化为整数，传给数据库
        if (_obj is bool && _field.DataType == BaseDataType.Int)
        {
            if (!Convert.ToBoolean(_obj))
                return "0";

            return "1";
        }
        //如果是DateTime类型，数据库存储的是BaseDataType.Int，则将DateTime类型转为时间戳类型
        if (_obj is DateTime && _field.DataType == BaseDataType.Int)
        {
            // Int columns store DateTime as a timestamp: a column of Length 13 or more gets
            // ToLongTimeStamp, and a shorter one, e.g. Length 10, gets ToShortTimeStamp.
            if (_field.Length >= 13)
                return ((DateTime)_obj).ToLongTimeStamp();
            else
                return ((DateTime)_obj).ToShortTimeStamp();
        }
        //如果是DateTime类型，数据库存储的是BaseDataType.DateTime，则将DateTime类型转为string类型
        if (_obj is DateTime && _field.DataType == BaseDataType.DateTime)
        {
            // DateTime columns receive the value as text in yyyy-MM-dd HH:mm:ss form.
            return ((DateTime)_obj).ToString("yyyy-MM-dd HH:mm:ss").ToString() ?? "";
        }
        if (_obj is ITableField)
        {
            // A value that is itself a table field is replaced by its column name.
            return (_obj as ITableField).ColumnName;
        }
        return _obj;
    }

    /// <summary>
    /// 获取表达式操作符
    /// </summary>
    /// <param name="expression"></param>
    /// <returns></returns>
    static LambdaExpressionOperator GetNodeOprator(this Expression expression)
    {
        // Fills one of three slots from the node type: Operator for arithmetic and comparisons,
        // Logic for && and ||, or StringFlag for shifts; Origin always keeps the raw node type.
        OperatorType _operator = OperatorType.None;
        LogicType _logic = LogicType.None;
        string _strflag = "";
        switch (expression.NodeType)
        {
            case ExpressionType.Add:
                _operator = OperatorType.Add;
                break;
            case ExpressionType.AddChecked:
                _operator = OperatorType.Add;
                break;
            case ExpressionType.And:
                _operator = OperatorType.And;
                break;
            case ExpressionType.AndAlso:
                _logic = LogicType.AND;
                break;
            case ExpressionType.Divide:
                _operator = OperatorType.Divide;
                break;
            case ExpressionType.Equal:
                // Equality maps to OperatorType.Equals; the unary overload inverts both Equal and
                // Equals.
                _operator = OperatorType.Equals;
                break;
            case ExpressionType.ExclusiveOr:
                _operator = OperatorType.Or;
                break;
            case ExpressionType.GreaterThan:
                _operator = OperatorType.GreaterThan;
                break;
            case ExpressionType.GreaterThanOrEqual:
                _operator = OperatorType.GreaterThanOrEqual;
                break;
            case ExpressionType.LeftShift:
                _strflag = "<<";
                break;
            case ExpressionType.LessThan:
                _operator = OperatorType.LessThan;
                break;
            case ExpressionType.LessThanOrEqual:
                _operator = OperatorType.LessThanOrEqual;
                break;
            case ExpressionType.Modulo:
                _operator = OperatorType.Modulo;
                break;
            case ExpressionType.Multiply:
                _operator = OperatorType.Multiply;
                break;
            case ExpressionType.MultiplyChecked:
                _operator = OperatorType.Multiply;
                break;
            case ExpressionType.NotEqual:
                _operator = OperatorType.NotEqual;
                break;
            case ExpressionType.Or:
                _operator = OperatorType.Or;
                break;
            case ExpressionType.OrElse:
                _logic = LogicType.OR;
                break;
            case ExpressionType.Power:
                _operator = OperatorType.Power;
                break;
            case ExpressionType.RightShift:
                _strflag = ">>";
                break;
            case ExpressionType.Subtract:
                _operator = OperatorType.Subtract;
                break;
            case ExpressionType.SubtractChecked:
                _operator = OperatorType.Subtract;
                break;
            // The kinds listed here produce an operator with every slot empty and no warning.
            case ExpressionType.ArrayLength:
            case ExpressionType.ArrayIndex:
            case ExpressionType.Call:
            case ExpressionType.Coalesce:
            case ExpressionType.Conditional:
            case ExpressionType.Constant:
            case ExpressionType.Convert:
            case ExpressionType.ConvertChecked:
            case ExpressionType.Invoke:
            case ExpressionType.Lambda:
            case ExpressionType.ListInit:
            case ExpressionType.MemberAccess:
            case ExpressionType.MemberInit:
            case ExpressionType.Negate:
            case ExpressionType.UnaryPlus:
            case ExpressionType.NegateChecked:
            case ExpressionType.New:
            case ExpressionType.NewArrayInit:
            case ExpressionType.NewArrayBounds:
            case ExpressionType.Not:
            case ExpressionType.Parameter:
            case ExpressionType.Quote:
            case ExpressionType.TypeAs:
            case ExpressionType.TypeIs:
            case ExpressionType.Assign:
            case ExpressionType.Block:
            case ExpressionType.DebugInfo:
            case ExpressionType.Decrement:
            case ExpressionType.Dynamic:
            case ExpressionType.Default:
            case ExpressionType.Extension:
            case ExpressionType.Goto:
            case ExpressionType.Increment:
            case ExpressionType.Index:
            case ExpressionType.Label:
            case ExpressionType.RuntimeVariables:
            case ExpressionType.Loop:
            case ExpressionType.Switch:
            case ExpressionType.Throw:
            case ExpressionType.Try:
            case ExpressionType.Unbox:
            case ExpressionType.AddAssign:
            case ExpressionType.AndAssign:
            case ExpressionType.DivideAssign:
            case ExpressionType.ExclusiveOrAssign:
            case ExpressionType.LeftShiftAssign:
            case ExpressionType.ModuloAssign:
            case ExpressionType.MultiplyAssign:
            case ExpressionType.OrAssign:
            case ExpressionType.PowerAssign:
            case ExpressionType.RightShiftAssign:
            case ExpressionType.SubtractAssign:
            case ExpressionType.AddAssignChecked:
            case ExpressionType.MultiplyAssignChecked:
            case ExpressionType.SubtractAssignChecked:
            case ExpressionType.PreIncrementAssign:
            case ExpressionType.PreDecrementAssign:
            case ExpressionType.PostIncrementAssign:
            case ExpressionType.PostDecrementAssign:
            case ExpressionType.TypeEqual:
            case ExpressionType.OnesComplement:
            case ExpressionType.IsTrue:
            case ExpressionType.IsFalse:
                break;
            default:
                // Unlisted node types log a warning and also produce an empty operator, with only
                // Origin set.
                ConsoleExtension.WriteLog(Console.Out, LogLevel.Warn, "未处理表达式:" + expression.GetType().FullName);
                break;
        }
        return new LambdaExpressionOperator()
        {
            Operator = _operator,
            Logic = _logic,
            Origin = expression.NodeType,
            StringFlag = _strflag
        };
    }
}
