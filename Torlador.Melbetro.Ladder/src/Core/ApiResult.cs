/*
 * Carries the outcome of an external API call. Success reports whether the call went through, and
 * the Return* members hold the remote system's own code, message, success flag and data.
 * ReturnJson keeps the parsed raw reply. ApiResult is the string-data form that the CDN service
 * builds from reply text.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Ladder.Core
{
    /// <summary>
    /// 返回值格式
    /// </summary>
    public class ApiResult : ApiResult<string>
    {
        public ApiResult(bool success = true)
        {
            Success = success;
        }

        public ApiResult(string data, bool success = true)
        {
            ReturnData = data;
            Success = success;
        }
    }

    /// <summary>
    /// 返回值格式
    /// </summary>
    public class ApiResult<T>
    {
        /// <summary>
        /// 帮助地址
        /// </summary>
        public string HelpUrl { get; internal set; }

        /// <summary>
        /// 访问接口是否成功
        /// </summary>
        public bool Success { get; internal set; }

        /// <summary>
        /// 访问接口的返回结果提示信息
        /// </summary>
        public string Message { get; internal set; }

        /// <summary>
        /// 接口的系统级提示信息
        /// </summary>
        public string ReturnMessage { get; internal set; }

        /// <summary>
        /// 接口的系统级返回码
        /// </summary>
        public string ReturnCode { get; internal set; }

        /// <summary>
        /// 接口的系统级执行结果
        /// </summary>
        public bool ReturnSuccess { get; internal set; }

        /// <summary>
        /// 接口的系统级返回数据
        /// </summary>
        public T ReturnData { get; internal set; }

        /// <summary>
        /// 请求返回的原始Json
        /// </summary>
        public JsonObject ReturnJson { get; set; }

        public ApiResult(bool success = true)
        {
            Success = success;
        }

        /// <summary>
        /// Leaves every other member at its default. Only code in this assembly can set those
        /// later, since their setters are internal, while ReturnJson has a public setter.
        /// </summary>
        public ApiResult(T data, bool success = true)
        {
            ReturnData = data;
            Success = success;
        }
    }
}
