/*
 * Builds the JSON reply of a service call as a keyed object. Each property reads and writes one
 * entry of the inherited JsonObject under its key: code, success, msg or data. Constructors store
 * only the values passed, so the getters supply defaults for absent keys: Code and Msg read as
 * empty strings and Success as true. The non-generic DataResult fixes the payload type to object
 * and forwards each of its constructors to the matching generic one.
 */
using System.Runtime.Serialization;

namespace Torlador.Melbetro.Web
{
    [DataContract(Name = "data")]
    public class DataResult : DataResult<object>
    {
        public DataResult() { }
        public DataResult(bool success, string msg) : base(success, msg) { }
        public DataResult(bool success, string msg, object data) : base(success, msg, data) { }
        public DataResult(string code, bool success, string msg, object data) : base(code, success, msg, data) { }
    }
    /// <summary>
    /// JSON数据接口返回值
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [DataContract(Name = "data")]
    public class DataResult<T> : Torlador.Melbetro.Core.JsonObject, IResponseResult where T : class
    {
        /// <summary>
        /// 接口返回码
        /// </summary>
        [DataMember(Name = "code")]
        public string Code
        {
            get
            {
                if (!this.ContainsKey("code")) return "";
                return (string)this["code"];
            }
            set
            {
                this["code"] = value;
            }
        }
        /// <summary>
        /// 接口成功
        /// </summary>
        [DataMember(Name = "success")]
        public bool Success
        {
            get
            {
                // A reply that was never given a success value, such as one from the parameterless
                // constructor, reports success.
                if (!this.ContainsKey("success")) return true;
                return (bool)this["success"];
            }
            set
            {
                this["success"] = value;
            }
        }
        /// <summary>
        /// 接口返回消息
        /// </summary>
        [DataMember(Name = "msg")]
        public string Msg
        {
            get
            {
                if (!this.ContainsKey("msg")) return "";
                return (string)this["msg"];
            }
            set
            {
                this["msg"] = value;
            }

        }
        /// <summary>
        /// 数据报
        /// </summary>
        [DataMember(Name = "data")]
        public T Data
        {
            get
            {
                // Unlike the other getters, Data has no ContainsKey check, so a missing data key
                // goes straight to the inherited indexer; a stored value that is not a T fails the
                // cast.
                return (T)this["data"];
            }
            set
            {
                this["data"] = value;
            }

        }
        /// <summary>
        /// Stores no keys, so Success, Code and Msg then read as true, empty and empty.
        /// </summary>
        public DataResult() { }
        public DataResult(bool success, string msg)
        {
            this.Success = success;
            this.Msg = msg;
        }
        public DataResult(bool success, string msg, T data)
        {
            this.Success = success;
            this.Msg = msg;
            this.Data = data;
        }
        public DataResult(string code, bool success, string msg, T data)
        {
            this.Code = code;
            this.Success = success;
            this.Msg = msg;
            this.Data = data;
        }
    }
}
