/*
 * Builds success responses with Success true and the payload in Data; the enum form derives Code,
 * Value and message from an enum member.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    public class SuccessResult : DataResult
    {
        /// <summary>
        /// Value defaults to 0 and the message to a fixed success text; Code stays empty.
        /// </summary>
        public SuccessResult(object data, string msg = "操作成功", int value = 0)
            : base("", true, msg, data)
        {
            Value = value;
        }

        public SuccessResult(object data, string msg, string code)
            : base(code, true, msg, data)
        {
        }

        public SuccessResult(object data, string msg, string code, int value = 0)
            : base(code, true, msg, data)
        {
            Value = value;
        }
    }

    public class SuccessResult<T> : DataResult
        where T : struct, Enum
    {
        /// <summary>
        /// Uses default(T), the enum's zero value, as the code.
        /// </summary>
        public SuccessResult(object data)
            : this(default, data, LangCode.Default)
        {
        }

        public SuccessResult(T code, object data, LangCode lang, params string?[]? args)
            : base(code.ToString(), true, "", data)
        {
            var field = typeof(T).GetField(code.ToString());
            if (field != null)
            {
                Value = (int)field.GetValue(null);
            }

            Code = code.ToString();

            // The message is looked up in zh_CN; if lookup throws, a completion text containing
            // the code name is used and nothing is logged.
            try
            {
                Msg = code.GetText(LangCode.zh_CN);
            }
            catch
            {
                Msg = $"操作完成({code.ToString()})。";
            }
        }
    }
}
