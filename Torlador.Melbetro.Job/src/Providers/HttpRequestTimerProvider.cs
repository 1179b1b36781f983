/*
 * Job provider that turns an HttpRequestJob's url, method and form data into one HTTP call and
 * records the outcome in the job log. Run casts the content and passes it to ExecuteHttpRequest.
 * That method checks the url, runs the blocking HttpRequest on a thread-pool task, and logs either
 * the response body or the exception. HttpRequest is a public static helper built on WebRequest;
 * it throws on a bad url or a transport error.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Job.Contents;

namespace Torlador.Melbetro.Job.Providers
{
    using Exception = System.Exception;
    [MyClass(description: "API请求程序", type: MyClassAttribute.ClassType.JobProvider, mode: MyClassAttribute.UsingMode.NotSetting)]
    public class HttpRequestTimerProvider : BaseTimerProvider<HttpRequestJob>
    {
        public HttpRequestTimerProvider()
        {
        }


        protected override async Task<JobResult> Run(IJobContent jobContent)
        {
            // A direct cast throws InvalidCastException for any other content type, while null
            // content passes through to the check below.
            var content = (HttpRequestJob)jobContent;
            if (content == null)
            {
                return new JobResult(false, "job content is null");
            }

            string url = content.Url;
            string method = content.Method;
            string formData = content.FormData;
            return await this.ExecuteHttpRequest(url, method, formData);
        }

        /// <summary>
        /// Only an invalid url produces a failed JobResult. Request errors are caught and logged,
        /// so the returned result reports success even when the call itself failed.
        /// </summary>
        private Task<JobResult> ExecuteHttpRequest(string url, string method = "GET", string formData = "")
        {
            return Task.Run(() =>
            {
                if (!url.IsUrl())
                {
                    this.AddJobLog($"Api请求失败：[{url}]不是有效的Uri地址。");
                    return new JobResult(false, "ApiJob的Url值不是有效的Uri地址。", new { url });
                }
                try
                {
                    string responseJson = HttpRequest(url, method, formData);
                    this.AddJobLog("API请求返回:" + responseJson);
                }
                catch (Exception ex)
                {
                    this.AddJobLog(string.Format("请求api({0})失败:{1}", url, ex.ToString()));
                }
                return new JobResult(true, "Api请求已提交异步执行(Api请求返回结果，请查看日志)。", "Api请求异步执行,执行结果请查看日志");
            });
        }


        /// <summary>
        /// 以HTTP协议请求api
        /// </summary>
        /// <param name="url">要请求的api地址</param>
        /// <param name="method">请求方式POST/GET</param>
        /// <param name="formData">请求的表单数据DOMString</param>
        /// <returns>api响应的内容</returns>
        /// <exception cref="Exception">处理请求时发生的异常</exception>
        public static string HttpRequest(string url, string method="GET", string formData = "")
        {
            // The url is checked again here because this public static method can be called
            // directly, not only through ExecuteHttpRequest.
            if (!url.IsUrl())
            {
                throw new Exception("参数的Url(" + url + ")值不是有效的Uri地址");
            }

            string responseContent = "";
            var httpWebRequest = WebRequest.Create(url);
            // A null or empty method becomes POST, not GET. The GET default applies only when the
            // argument is omitted, and Run always passes content.Method.
            httpWebRequest.Method = string.IsNullOrEmpty(method) ? "POST" : method; //请求方式是Post还是Get
            httpWebRequest.ContentType = "application/x-www-form-urlencoded"; //请求的http协议消息主体的类型
            // 300000 ms is five minutes.
            httpWebRequest.Timeout = 300000; //请求超时时间  

            //Post请求方式下在请求中附加上表单数据
            if (httpWebRequest.Method.ToUpper() == "POST")
            {
                // Only POST, in any letter case because of ToUpper, sends a body; other methods
                // ignore formData. Null form data becomes an empty body with ContentLength 0.
                byte[] formDataBytes = Encoding.UTF8.GetBytes((formData ?? "").ToString()); //将表单数据转成字节数组
                httpWebRequest.ContentLength = formDataBytes.Length; //表单数据长度
                using (var requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(formDataBytes, 0, formDataBytes.Length);  //将表单数据附加到请求消息上
                    requestStream.Close(); //关闭请求
                }
            }

            //以流对方式获取api响应数据
            using (var streamReader = new System.IO.StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream(), Encoding.UTF8))
            {
                // The body is decoded as UTF-8 whatever charset the response declares.
                responseContent = streamReader.ReadToEnd();
            }
            return responseContent;
        }
    }
}
