/*
 * Condition pairs a ConditionType with a payload object. The constructor checks that the payload
 * suits the type and throws when it does not. After that the pair is only read, through Object,
 * GetObject or ToSqlView. Both properties are fixed once the constructor returns, so an instance
 * never changes kind.
 */
using System;
using System.Collections.Generic;

namespace Torlador.Melbetro.Core
{
    using Exception = System.Exception;
    /// <summary>
    /// 标识一个SQL表达式
    /// </summary>
    public class Condition : ICondition
    {
        /// <summary>
        /// 该实例的类型
        /// </summary>
        public ConditionType Type { get; private set; }
        /// <summary>
        /// The payload for Type; its allowed kinds are the ones the constructor's switch accepts.
        /// </summary>
        public object Object { get; private set; }

        /// <summary>
        /// 创建一个新的SQL表达式实例。
        /// </summary>
        /// <param name="type">指定表达式的类型。</param>
        /// <param name="obj">与指定类型配套的对象。</param>
        public Condition(ConditionType type, object obj)
        {
            //验证类型是否合法并给出合理的错误信息.
            switch (type)
            {
                // For Field the check only rejects null; any non-null object passes.
                case ConditionType.Field:
                    if (obj == null)
                    {
                        throw new Exception("当type==" + type.ToString() + "时，参数obj只能为ITableField类型");
                    }
                    break;
                // FieldName, Funcion and Expression each demand a string; a type not named in this
                // switch is stored without any check.
                case ConditionType.FieldName:
                    if (obj is string == false)
                    {
                        throw new Exception("当type==" + type.ToString() + "时，参数obj只能为string类型");
                    }
                    break;
                // Null passes, as do strings, any IList (arrays included) and boxed value types;
                // e.g. 5 or a DateTime pass, while an instance of an ordinary class throws.
                case ConditionType.Value:
                    if ((obj != null && obj is string == false && obj is System.Collections.IList == false && obj.GetType().IsValueType == false))
                    {
                        throw new Exception("当type==" + type.ToString() + "时，参数obj只能为值类型，字符类型或数组类型");
                    }
                    break;
                case ConditionType.Funcion:
                    if (obj is string == false)
                    {
                        throw new Exception("当type==" + type.ToString() + "时，参数obj只能为string类型");
                    }
                    break;
                case ConditionType.Expression:
                    if (obj is string == false)
                    {
                        throw new Exception("当type==" + type.ToString() + "时，参数obj只能为string类型");
                    }
                    break;
            }

            //标识表达式类型。
            Type = type;
            //保存与类型配套的对象
            Object = obj;
        }
        //获取与类型配套的对象。
        public object GetObject()
        {
            return Object;
        }
        /// <summary>
        /// 将本对象以友好的方式输出为字符串
        /// </summary>
        /// <returns></returns>
        public string ToSqlView()
        {
            // Returns null when Object is null, else its ToString, so a Value of 5 shows as "5".
            return Object?.ToString();
        }
    }
}
