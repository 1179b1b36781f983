using System.Runtime.Serialization;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// Result with untyped data, used as the base of the error and success results.
    /// </summary>
    [DataContract(Name = "data")]
    public class DataResult : DataResult<object>
    {
        /// <summary>
        /// 操作结果
        /// </summary>
        public DataResult()
            : base()
        {
        }

        /// <summary>
        /// 操作结果
        /// </summary>
        /// <param name="success">状态</param>
        /// <param name="msg">消息</param>
        public DataResult(bool success, string msg)
            : base(success, msg)
        {
        }

        /// <summary>
        /// 操作结果
        /// </summary>
        /// <param name="success">状态</param>
        /// <param name="msg">消息</param>
        /// <param name="data">数据</param>
        public DataResult(bool success, string msg, object data)
            : base(success, msg, data)
        {
        }

        /// <summary>
        /// 操作结果
        /// </summary>
        /// <param name="code">错误码或状态码</param>
        /// <param name="success">状态</param>
        /// <param name="msg">消息</param>
        /// <param name="data">数据</param>
        public DataResult(string code, bool success, string msg, object data)
            : base(code, success, msg, data)
        {
        }
    }

    /// <summary>
    /// Result whose fields live in the underlying JSON object, so only keys that were set are
    /// serialized.
    /// </summary>
    [DataContract(Name = "data")]
    public class DataResult<T> : JsonObject, IResponseResult
        where T : class
    {
        /// <summary>
        /// 操作结果。
        /// </summary>
        [DataMember(Name = "value")]
        public int Value
        {
            // Missing keys read as defaults: Value 0, Code "", Msg "".
            get => ContainsKey("value") ? (int)this["value"] : 0;
            set => this["value"] = value;
        }

        /// <summary>
        /// 代码。
        /// </summary>
        [DataMember(Name = "code")]
        public string Code
        {
            get => ContainsKey("code") ? (string)this["code"] : "";
            set => this["code"] = value;
        }

        /// <summary>
        /// 操作结果。
        /// </summary>
        [DataMember(Name = "success")]
        public bool Success
        {
            // Success reads as true until it is set, so an empty result counts as successful.
            get => !ContainsKey("success") ? true : (bool)this["success"];
            set => this["success"] = value;
        }

        /// <summary>
        /// 消息。
        /// </summary>
        [DataMember(Name = "msg")]
        public string Msg
        {
            get => ContainsKey("msg") ? (string)this["msg"] : "";
            set => this["msg"] = value;
        }

        /// <summary>
        /// 返回的数据
        /// </summary>
        [DataMember(Name = "data")]
        public T? Data
        {
            // The cast throws if the stored data is not a T.
            get => (T?)this["data"];
            set => this["data"] = value;
        }

        /// <summary>
        /// 操作结果
        /// </summary>
        public DataResult()
            : base()
        {
        }

        /// <summary>
        /// 操作结果
        /// </summary>
        /// <param name="success">状态</param>
        /// <param name="msg">消息</param>
        public DataResult(bool success, string msg)
        {
            Success = success;
            Msg = msg;
        }

        /// <summary>
        /// 操作结果
        /// </summary>
        /// <param name="success">状态</param>
        /// <param name="msg">消息</param>
        /// <param name="data">数据</param>
        public DataResult(bool success, string msg, T? data)
        {
            Success = success;
            Msg = msg;
            Data = data;
        }

        /// <summary>
        /// 操作结果
        /// </summary>
        /// <param name="code">错误码或状态码</param>
        /// <param name="success">状态</param>
        /// <param name="msg">消息</param>
        /// <param name="data">数据</param>
        public DataResult(string code, bool success, string msg, T? data)
        {
            Code = code;
            Success = success;
            Msg = msg;
            Data = data;
        }
    }
}
