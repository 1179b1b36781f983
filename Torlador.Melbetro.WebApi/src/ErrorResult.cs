/*
 * Builds failure responses: every constructor passes success false to DataResult, so Success reads
 * false and the payload travels in Data. The non-generic form takes a literal code, a numeric
 * value and a message. The enum form derives Code, Value and a localized Msg from one enum member,
 * and turns a failed text lookup into a logged fallback message instead of an exception.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;
using System.Reflection;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Containers;

namespace Torlador.Melbetro.WebApi
{
    public class ErrorResult : DataResult
    {
        /// <summary>
        /// No code is given here, so Code is the empty string; Value is set after the base call.
        /// </summary>
        public ErrorResult(int value, string msg, object data)
            : base("", false, msg, data)
        {
            Value = value;
        }

        public ErrorResult(string code, string msg, object data)
            : base(code, false, msg, data)
        {
            
        }

        public ErrorResult(string code, int value, string msg, object data)
            : base(code, false, msg, data)
        {
            Value = value;
        }
    }

    public class ErrorResult<T> : DataResult
        where T : struct, Enum
    {
        /// <summary>
        /// 错误返回值结果。
        /// </summary>
        /// <param name="code"></param>
        /// <param name="args"></param>
        public ErrorResult(T code, params string?[]? args)
            : this(code, null, LangCode.Default, args)
        {
        }

        /// <summary>
        /// 错误返回值结果。
        /// </summary>
        /// <param name="code"></param>
        /// <param name="lang"></param>
        /// <param name="args"></param>
        public ErrorResult(T code, LangCode lang, params string?[]? args)
            : this(code, null, lang, args)
        {
        }

        /// <summary>
        /// 错误返回值结果。
        /// </summary>
        /// <param name="code"></param>
        /// <param name="data"></param>
        /// <param name="lang"></param>
        /// <param name="args"></param>
        public ErrorResult(T code, object? data, LangCode lang, params string?[]? args)
            : base(code.ToString(), false, "", data)
        {
            // Value comes from the enum member of that name, e.g. a member NotFound = 404 gives
            // Code "NotFound" and Value 404; a value with no named member renders as digits,
            // GetField finds nothing and Value keeps its default 0.
            var field = typeof(T).GetField(code.ToString());
            if (field != null)
            {
                Value = (int)field.GetValue(null);
            }

            Code = code.ToString();

            try
            {
                Msg = code.GetText(lang, args);
            }
            catch (System.Exception ex)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.W1110, new string[] { code.ToString(), ex.ToString() })
                        .Submit(OperationType.CommitAndError, Log.LogSource.System);

                Msg = $"发生错误(代码：{code.ToString()})，错误码解析失败。\r\n{ex.ToString()}";
            }
        }
    }
}
