using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Torlador.Melbetro.Helpers;

namespace Torlador.Melbetro.Net
{
    /// <summary>
    /// 一次HTTP请求的内容
    /// </summary>
    public class HttpRequestData
    {
        public string Url { get; set; }
        public string Method { get; set; } = "POST";
        public string ContentType { get; set; } = "application/json";
        public string Data { get; set; } = "";
    }

    /// <summary>
    /// 发出HTTP请求并返回响应文本（由核心的 HttpHelper 发出）
    /// </summary>
    public class HttpRequest
    {
        public string GoSearch(string url, string method, string contentType, string data, string authorization = "")
        {
            var headers = string.IsNullOrEmpty(authorization) ? new KeyValuePair<string, string>[0] : new[] { new KeyValuePair<string, string>("Authorization", authorization) };
            var result = HttpHelper.HttpRequestAsync(url, method, new MemoryStream(Encoding.UTF8.GetBytes(data ?? "")), 60, contentType, Encoding.UTF8, headers).Result;
            return result.Success ? result.Respone : result.Message;
        }

        public string GoSearch(string url, string method, string contentType, KeyValuePair<string, object>[] data) => GoSearch(url, method, contentType, new Core.JsonObject(data.ToDictionary(x => x.Key, x => x.Value)).ToString());
    }
}
