/*
 * Formats ErrorCodes into text and submits them to the registered IExceptionService, and adds thin
 * wrappers over ServicesContainer plus a cookie-to-JSON converter. Every Submit overload funnels
 * into the four-argument SubmitError and differs only in the operation type and log source it
 * defaults to.
 */
using System;
using System.Web;
using System.Web.Services;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.BizModel;
namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// 核心扩展类
    /// </summary>
    public static class ExtendMethods
    {
        #region Exception

        /// <summary>
        /// 获取结果文本
        /// </summary>
        internal static string GetText(this ErrorCodes code, params string[] args)
        {

            return ErrorCodesContainer.FormatErrorText<ErrorCodes>(code, args);
        }

        internal static void SubmitInfo(this ErrorCodes code, params string[] args)
        {
            // Info defaults to the NET log source, whereas the error overloads default to Local.
            SubmitError(code, OperationType.Info, LogSourceType.NET, args);
        }

        internal static void SubmitWarn(this ErrorCodes code, LogSourceType sourceType, params string[] args)
        {
            SubmitError(code, OperationType.Warn, sourceType, args);
        }

        internal static void SubmitError(this ErrorCodes code, params string[] args)
        {
            SubmitError(code, OperationType.Exception, LogSourceType.Local, args);
        }

        internal static void SubmitError(this ErrorCodes code, OperationType type, params string[] args)
        {
            SubmitError(code, type, LogSourceType.Local, args);
        }

        internal static void SubmitError(this ErrorCodes code, OperationType type, LogSourceType sourceType, params string[] args)
        {
            string errorText = code.GetText(args);

            // Only the Throw type raises MyException; any other type is logged and the method
            // returns normally.
            if (type == OperationType.Throw)
                throw new MyException(code.ToString(), errorText);

            string title = "操作失败";
            string content = errorText;
            //获取第一行为title
            string[] list = errorText.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Multi-line text is split into a title and a body, so "A\r\nB" gives title "A" and
            // content "B". Single-line text keeps the fixed default title and uses the whole text
            // as content.
            if (list.Length > 1)
            {
                title = list[0];
                // Adding 2 skips the CRLF that follows the title line.
                content = errorText.Substring(title.Length + 2);
            }
            var ex = ServicesContainer.GetService<IExceptionService>();
            ex.Submit(code.ToString(), (int)code, title, content, type, sourceType);//不应该主动输出。
        }
        #endregion

        #region Service

        /// <summary>
        /// 获取服务 4.0.3支持
        /// </summary>
        public static T GetService<T>(this WebService service, T defaultValue = default(T), string user = "") where T : IService
        {
            // The WebService instance only anchors the extension; the lookup goes to the shared
            // ServicesContainer with a null middle argument.
            return ServicesContainer.GetService<T>(defaultValue, null, user);
        }
        /// <summary>
        /// 添加服务
        /// </summary>
        public static void AddService(this WebService service, IService s)
        {
            ServicesContainer.AddService(s);
        }
        #endregion

        /// <summary>
        /// 获取json格式的cookie
        /// </summary>
        public static JsonObject ToJson(this HttpCookieCollection cookies)
        {
            JsonObject json = new JsonObject("cookies", StringFormatType.None);
            foreach(string key in cookies.AllKeys)
            {
                // Each cookie name becomes a JSON property holding that cookie's string value.
                json.Set(key, cookies.Get(key).Value);
            }
            return json;
        }
    }
}
