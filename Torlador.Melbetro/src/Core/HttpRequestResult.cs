/*
 * HttpRequestResult carries the outcome of an HTTP call. Success and Message describe the
 * transport, Respone holds the raw body, and the Return* properties and ResponeJson hold what a
 * JSON body says. The conversion methods do nothing when Success is false; otherwise they parse
 * Respone with FormatJsonString, read the code, message, success and data members under names the
 * caller gives, and store them all through SetResponeJson. ConvertJsonResultDefault reads the
 * success member as a bool, while ConvertJsonResult compares it with an int or a string value.
 * GetData reads ResponeJson, so a conversion must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Torlador.Melbetro.Core
{
    using Exception = System.Exception;
    public class HttpRequestResult
    {
        /// <summary>
        /// 帮助Url
        /// </summary>
        public string? HelpUrl { get; set; }
        /// <summary>
        /// 请求是否成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 响应消息提示信息
        /// </summary>
        public string? Message { get; set; }

        /// <summary>
        /// 响应提示信息
        /// </summary>
        public string? Respone { get; set; }

        public string? ContentType { get; set; }

        public JsonObject? ResponeJson { get; private set; }

        /// <summary>
        /// API 返回错误代码
        /// </summary>
        public string? ReturnCode { get; set; }
        /// <summary>
        /// API 返回成功标识
        /// </summary>
        public bool ReturnSuccess { get; set; }

        /// <summary>
        /// API 返回信息
        /// </summary>
        public string? ReturnMessage { get; set; }
        /// <summary>
        /// API 返回数据
        /// </summary>
        public object? ReturnData { get; set; }

        /// <summary>
        /// For the transport outcome; data is the raw body that the conversion methods parse later.
        /// </summary>
        public HttpRequestResult(bool success, string message = "", string data = "")
        {
            Message = message;
            Success = success;
            Respone = data;
        }

        /// <summary>
        /// For a result whose API fields are already known; Success is set to true through the
        /// other constructor.
        /// </summary>
        public HttpRequestResult(string data, string returnCode = "", string returnMsg = "", bool returnSuccess = true, object returnData = null)
            : this(true, "", "")
        {
            Respone = data;
            ReturnCode = returnCode;
            ReturnData = returnData;
            ReturnMessage = returnMsg;
            ReturnSuccess = returnSuccess;
        }

        /// <summary>
        /// JSON数据转换为HttpRequestResult的属性
        /// </summary>
        /// <param name="successMember">指定了表示调用是否成功的成员名称（默认为success）</param>
        /// <param name="msgMember">指定了表示调用返回值的成员名称（默认为msg）</param>
        /// <param name="dataMember">指定了表示调用返回数据的成员名称（默认为data）</param>
        /// <param name="codeMember">指定了表示调用返回代码的成员名称（默认为code）</param>
        public void ConvertJsonResultDefault(string successMember = "success", string msgMember = "msg", string dataMember = "data", string codeMember = "code")
        {
            this.ConvertJsonResultDefault<object>(successMember, msgMember, dataMember, codeMember);
        }

        /// <summary>
        /// JSON数据转换为HttpRequestResult的属性
        /// </summary>
        /// <param name="successMember">指定了表示调用是否成功的成员名称（默认为success）</param>
        /// <param name="msgMember">指定了表示调用返回值的成员名称（默认为msg）</param>
        /// <param name="dataMember">指定了表示调用返回数据的成员名称（默认为data）</param>
        /// <param name="codeMember">指定了表示调用返回代码的成员名称（默认为code）</param>
        public void ConvertJsonResultDefault<TData>(string successMember = "success", string msgMember = "msg", string dataMember = "data", string codeMember = "code")
        {
            // A failed request keeps its Return* values and leaves ResponeJson null.
            if (Success == false) return;

            JsonObject jsonObj = FormatJsonString(this.Respone);

            string returnCode = "";
            string returnMsg = "";
            object? returnData = null;
            bool returnSuccess = true;

            // A member name that is empty or absent from the body keeps its default, so a body
            // with no success member counts as a success with an empty code and message.
            if (!string.IsNullOrEmpty(msgMember) && jsonObj.ContainsKey(msgMember))
                returnMsg = jsonObj.Get<string>(msgMember);

            if (!string.IsNullOrEmpty(codeMember) && jsonObj.ContainsKey(codeMember))
                returnCode = jsonObj.Get<string>(codeMember);

            if (!string.IsNullOrEmpty(successMember) && jsonObj.ContainsKey(successMember))
                returnSuccess = jsonObj.Get<bool>(successMember);

            // Data is only read when the body reports success, so a failed API call leaves
            // ReturnData null.
            if (returnSuccess && !string.IsNullOrEmpty(dataMember) && jsonObj.ContainsKey(dataMember))
            {
                returnData = GetJsonData<TData>(jsonObj, dataMember);
            }

            SetResponeJson(jsonObj, returnCode, returnMsg, returnData, returnSuccess);
        }

        /// <summary>
        /// JSON数据转换为HttpRequestResult的属性
        /// </summary>
        /// <param name="codeMember">指定了表示调用返回代码的成员名称（默认为errcode）</param>
        /// <param name="successMember">指定了表示调用是否成功的成员名称（默认为errcode）</param>
        /// <param name="msgMember">指定了表示调用返回值的成员名称（默认为errmsg）</param>
        /// <param name="dataMember">指定了表示调用返回数据的成员名称（默认为data）</param>
        /// <param name="successValue">表示请求成功的HttpRequestResult的成员值（默认为0）</param>
        public void ConvertJsonResult(string codeMember = "errcode", string successMember = "errcode", string msgMember = "errmsg", string dataMember = "data", int successValue = 0)
        {
            // With these defaults the success member is errcode, so {"errcode":0} gives
            // ReturnSuccess true and {"errcode":1} gives false, in which case data is not read.
            this.ConvertJsonResult<object>(codeMember, successMember, msgMember, dataMember, successValue);

            // If the data came back as a plain dictionary, it is replaced by the data member read
            // from ResponeJson as a JsonObject.
            if (this.ReturnData is System.Collections.Generic.Dictionary<string, object>)
            {
                ReturnData = ResponeJson.Get<JsonObject>(dataMember);
            }
        }

        /// <summary>
        /// JSON数据转换为HttpRequestResult的属性
        /// </summary>
        /// <param name="codeMember">指定了表示调用返回代码的成员名称（默认为errcode）</param>
        /// <param name="successMember">指定了表示调用是否成功的成员名称（默认为errcode）</param>
        /// <param name="msgMember">指定了表示调用返回值的成员名称（默认为errmsg）</param>
        /// <param name="dataMember">指定了表示调用返回数据的成员名称（默认为data）</param>
        /// <param name="successValue">表示请求成功的HttpRequestResult的成员值（默认为ok）</param>
        public void ConvertJsonResult(string codeMember = "errcode", string successMember = "errcode", string msgMember = "errmsg", string dataMember = "data", string successValue = "ok")
        {
            this.ConvertJsonResult<object>(codeMember, successMember, msgMember, dataMember, successValue);

            if (this.ReturnData is System.Collections.Generic.Dictionary<string, object>)
            {
                ReturnData = ResponeJson.Get<JsonObject>(dataMember);
            }
        }

        /// <summary>
        /// JSON数据转换为HttpRequestResult的属性
        /// </summary>
        /// <param name="codeMember">指定了表示调用返回代码的成员名称（默认为errcode）</param>
        /// <param name="successMember">指定了表示调用是否成功的成员名称（默认为ret）</param>
        /// <param name="msgMember">指定了表示调用返回值的成员名称（默认为errmsg）</param>
        /// <param name="dataMember">指定了表示调用返回数据的成员名称（默认为data）</param>
        /// <param name="successValue">表示请求成功的HttpRequestResult的成员值（默认为0）</param>
        public void ConvertJsonResult<T>(string codeMember = "errcode", string successMember = "ret", string msgMember = "errmsg", string dataMember = "data", int successValue = 0)
        {
            if (Success == false) return;

            var jsonObj = FormatJsonString(this.Respone);

            string returnCode = "";
            string returnMsg = "";
            object? returnData = null;
            bool returnSuccess = true;

            if (!string.IsNullOrEmpty(codeMember) && jsonObj.ContainsKey(codeMember))
                returnCode = jsonObj.Get<string>(codeMember);

            if (!string.IsNullOrEmpty(msgMember) && jsonObj.ContainsKey(msgMember))
                returnMsg = jsonObj.Get<string>(msgMember);

            // Compared as an int, so with successValue 0 only a zero value counts as success.
            if (!string.IsNullOrEmpty(successMember) && jsonObj.ContainsKey(successMember))
                returnSuccess = jsonObj.Get<int>(successMember) == successValue;

            if (returnSuccess && !string.IsNullOrEmpty(dataMember) && jsonObj.ContainsKey(dataMember))
            {
                returnData = GetJsonData<T>(jsonObj, dataMember);
            }

            SetResponeJson(jsonObj, returnCode, returnMsg, returnData, returnSuccess);
        }

        /// <summary>
        /// JSON数据转换为HttpRequestResult的属性
        /// </summary>
        /// <param name="codeMember">指定了表示调用返回代码的成员名称（默认为errcode）</param>
        /// <param name="successMember">指定了表示调用是否成功的成员名称（默认为ret）</param>
        /// <param name="msgMember">指定了表示调用返回值的成员名称（默认为errmsg）</param>
        /// <param name="dataMember">指定了表示调用返回数据的成员名称（默认为data）</param>
        /// <param name="successValue">表示请求成功的HttpRequestResult的成员值（默认为ok）</param>
        public void ConvertJsonResult<T>(string codeMember = "errcode", string successMember = "ret", string msgMember = "errmsg", string dataMember = "data", string successValue = "ok")
        {
            if (Success == false) return;

            var jsonObj = FormatJsonString(this.Respone);

            string returnCode = "";
            string returnMsg = "";
            object? returnData = null;
            bool returnSuccess = true;

            if (!string.IsNullOrEmpty(codeMember) && jsonObj.ContainsKey(codeMember))
                returnCode = jsonObj.Get<string>(codeMember);

            if (!string.IsNullOrEmpty(msgMember) && jsonObj.ContainsKey(msgMember))
                returnMsg = jsonObj.Get<string>(msgMember);

            // The == comparison on strings is ordinal and case-sensitive, so "OK" does not match
            // the default "ok".
            if (!string.IsNullOrEmpty(successMember) && jsonObj.ContainsKey(successMember))
                returnSuccess = jsonObj.Get<string>(successMember) == successValue;

            if (returnSuccess && !string.IsNullOrEmpty(dataMember) && jsonObj.ContainsKey(dataMember))
            {
                returnData = GetJsonData<T>(jsonObj, dataMember);
            }

            SetResponeJson(jsonObj, returnCode, returnMsg, returnData, returnSuccess);
        }

        /// <summary>
        /// JsonSerializer fills Dictionary&lt;string, object&gt; values with JsonElement, so bodies
        /// parsed by FormatJsonString reach the JsonElement branch; the dictionary and JsonDocument
        /// branches cover values already of those kinds.
        /// </summary>
        private object? GetJsonData<T>(JsonObject json, string dataMember)
        {
            object data = json.Get<object>(dataMember);
            if (data is System.Collections.Generic.Dictionary<string, object>)
            {
                return new JsonObject(data as Dictionary<string, object>, StringFormatType.None);
            }
            else if (data is JsonDocument)
            {
                return JsonSerializer.Deserialize<JsonObject>(data.ToString());
            }
            else
            {
                object returnData = null;
                if (data is JsonElement)
                {
                    JsonElement je = (JsonElement)data;
                    switch (je.ValueKind)
                    {
                        case JsonValueKind.Array:
                            // Deserializing to object[] leaves each element as a JsonElement, so
                            // array items are not converted any further.
                            object[] objects = JsonSerializer.Deserialize<object[]>(je);
                            List<object> ary = new List<object>();
                            foreach (object item in objects)
                            {
                                ary.Add(item);
                            }
                            returnData = ary.ToArray();
                            break;
                        case JsonValueKind.Object:
                            // A nested object is parsed again into its own JsonObject.
                            returnData = FormatJsonString(je.ToString());
                            break;
                        case JsonValueKind.String:
                            returnData = je.GetString();
                            break;
                        case JsonValueKind.Number:
                            // Every number becomes a double, e.g. 42 becomes 42.0, and integers
                            // beyond 2^53 lose precision.
                            returnData = je.GetDouble();
                            break;
                        case JsonValueKind.False:
                            returnData = false;
                            break;
                        case JsonValueKind.True:
                            returnData = true;
                            break;
                        case JsonValueKind.Undefined:
                            returnData = null;
                            break;
                        case JsonValueKind.Null:
                            returnData = null;
                            break;
                    }
                    return returnData;
                }
                else
                    return json.Get<T>(dataMember);
            }
        }

        /// <summary>
        /// Needs ResponeJson, which only a conversion method sets; an empty dataMember returns
        /// default(T).
        /// </summary>
        public T GetData<T>(string dataMember = "data")
        {
            T result = default(T);
            if (!string.IsNullOrEmpty(dataMember))
            {
                var item = ResponeJson.Get<object>(dataMember);
                if (item is JsonElement)
                {
                    JsonSerializerOptions _opt = new JsonSerializerOptions()
                    {
                        NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.WriteAsString,
                    };
                    // The element's raw JSON is deserialized into T, with numbers accepted from
                    // strings; e.g. {"Id":"5"} fills an int Id with 5. Property names match
                    // case-sensitively under these options.
                    result = JsonSerializer.Deserialize<T>(((JsonElement)item).GetRawText(), _opt);
                }
                else
                    result = ResponeJson.Get<T>(dataMember);
            }

            return result;
        }

        private void SetResponeJson(JsonObject json, string code = "", string msg = "", object data = null, bool success = true)
        {
            // Sets Success to true; callers only get here after checking it, so its value stays
            // the same.
            this.Success = true;
            this.ResponeJson = json;
            this.ReturnCode = code;
            this.ReturnData = data;
            this.ReturnMessage = msg;
            this.ReturnSuccess = success;
        }


        //   格式化JSON字符串
        private JsonObject FormatJsonString(string jsonString)
        {
            // An empty body yields an empty JsonObject, so every member falls back to its default
            // and ReturnSuccess stays true.
            if (string.IsNullOrEmpty(jsonString))
                return new JsonObject();
            var serializerOptions = new JsonSerializerOptions
            {
                NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.WriteAsString,
            };
            JsonObject json = null;

            try
            {
                // The body must be a JSON object at the top level; an array, a bare value or
                // malformed text throws and lands in the catch.
                json = new JsonObject(JsonSerializer.Deserialize<System.Collections.Generic.Dictionary<string, object>>(jsonString, serializerOptions), StringFormatType.None);
            }
            catch (Exception ex)
            {
                // The fallback puts the error text under msg and the raw body under data, so
                // ConvertJsonResultDefault with its default names reports the parse error as
                // ReturnMessage and reads the raw text back as the data member.
                json = new JsonObject
                {
                    { "msg", ex.Message },
                    { "data", jsonString }
                };

                // Writes a timestamped line with the error and the body to the console; the
                // exception is not rethrown.
                Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")}【Error】【API返回数据处理失败】- 格式化JSON：{ex.Message}\r\nJSON string:{jsonString}");
            }

            return json;
        }

        public override string ToString()
        {
            // Shows the parsed data when there is any, otherwise the raw body.
            return this.ReturnData != null ? this.ReturnData.ToString() : this.Respone;
        }
    }
}
