/*
 * Wraps request JSON as an object of string values, which PagingQueryModel reads as filter and
 * sort entries; every constructor only passes its arguments to the JsonObject<string> base.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 包含请求时带的JSON数据。
    /// </summary>
    public class RequestJson : JsonObject<string>
    {
        /// <summary>
        /// Request JSON object whose values are all strings.
        /// </summary>
        public RequestJson()
        {
        }

        public RequestJson(params KeyValuePair<string, string>[] keyValues) : base(keyValues)
        {
        }

        /// <summary>
        /// Accepts a null dictionary; the base constructor handles null and nameFormat.
        /// </summary>
        public RequestJson(IDictionary<string, string>? dictionary, StringFormatType nameFormat = StringFormatType.None) : base(dictionary, nameFormat)
        {
        }

        public RequestJson(string name, StringFormatType nameFormat = StringFormatType.None) : base(name, nameFormat)
        {
        }
    }
}
