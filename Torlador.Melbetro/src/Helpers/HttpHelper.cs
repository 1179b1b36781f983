using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Helpers
{
    /// <summary>
    /// HTTP请求帮助类（HttpClient）
    /// <para>Transport failures (connection refused, timeout, non-2xx status) come back as a result
    /// with Success false and the reason in Message; the reply body, if any, is in Respone.</para>
    /// </summary>
    public static class HttpHelper
    {
        private static readonly HttpClient _client = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>
        /// URL编码
        /// </summary>
        public static string UrlEncode(string str, Encoding? encoding = null)
        {
            return HttpUtility.UrlEncode(str ?? "", encoding ?? Encoding.UTF8);
        }

        /// <summary>
        /// 获取HTTP请求数据：JSON类型时为JSON字符串，否则为x-www-form-urlencoded字符串
        /// </summary>
        public static string GetHttpPostString(KeyValuePair<string, object>[] data, string contentType = "application/x-www-form-urlencoded", Encoding? encoding = null, bool toUnioncode = true)
        {
            data ??= Array.Empty<KeyValuePair<string, object>>();
            if (!string.IsNullOrEmpty(contentType) && contentType.Contains("json", StringComparison.OrdinalIgnoreCase))
            {
                return new JsonObject(data).ToString(toUnioncode);
            }
            return string.Join("&", data.Select(p => UrlEncode(p.Key, encoding) + "=" + UrlEncode(p.Value?.ToString() ?? "", encoding)));
        }

        /// <summary>
        /// 发起HTTP的POST请求（数据按内容类型编码）
        /// </summary>
        public static async Task<HttpRequestResult> HttpPostAsync(string url, KeyValuePair<string, object>[] data, int timeout = 60, string contentType = "application/x-www-form-urlencoded", Encoding? encoding = null, params KeyValuePair<string, string>[] headers)
        {
            return await HttpPostAsync(url, GetHttpPostString(data, contentType, encoding), null, timeout, contentType, encoding, headers);
        }

        /// <summary>
        /// 发起HTTP的POST请求，可带客户端证书
        /// </summary>
        public static async Task<HttpRequestResult> HttpPostAsync(string url, string data, X509Certificate? certificate, int timeout = 60, string contentType = "application/x-www-form-urlencoded", Encoding? encoding = null, params KeyValuePair<string, string>[] headers)
        {
            encoding ??= Encoding.UTF8;
            var content = new StringContent(data ?? "", encoding);
            SetContentType(content, contentType);
            if (certificate == null)
            {
                return await SendAsync(_client, url, HttpMethod.Post, content, timeout, encoding, headers);
            }
            using var handler = new HttpClientHandler();
            handler.ClientCertificates.Add(certificate);
            using var client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
            return await SendAsync(client, url, HttpMethod.Post, content, timeout, encoding, headers);
        }

        /// <summary>
        /// 发起multipart/form-data的POST请求
        /// </summary>
        public static async Task<HttpRequestResult> HttpPostFormDataAsync(string url, KeyValuePair<string, object>[] data, int timeout = 60, Encoding? encoding = null, params KeyValuePair<string, string>[] headers)
        {
            encoding ??= Encoding.UTF8;
            return await SendAsync(_client, url, HttpMethod.Post, GetFormData(data, encoding), timeout, encoding, headers);
        }

        /// <summary>
        /// 以multipart/form-data上传文件（可附带表单数据）
        /// </summary>
        public static async Task<HttpRequestResult> HttpPostFileAsync(string url, string fileKey, string fileName, Stream fileContent, KeyValuePair<string, object>[] data, int timeout = 60, Encoding? encoding = null, params KeyValuePair<string, string>[] headers)
        {
            encoding ??= Encoding.UTF8;
            var content = GetFormData(data, encoding);
            var file = new StreamContent(fileContent);
            file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            content.Add(file, fileKey, fileName);
            return await SendAsync(_client, url, HttpMethod.Post, content, timeout, encoding, headers);
        }

        /// <summary>
        /// 发起HTTP请求（GET/HEAD不发送请求体）
        /// </summary>
        public static async Task<HttpRequestResult> HttpRequestAsync(string url, string method = "GET", Stream? postStream = null, int timeout = 60, string contentType = "application/x-www-form-urlencoded", Encoding? encoding = null, params KeyValuePair<string, string>[] headers)
        {
            encoding ??= Encoding.UTF8;
            var httpMethod = new HttpMethod(string.IsNullOrEmpty(method) ? "GET" : method.ToUpper());
            return await SendAsync(_client, url, httpMethod, GetStreamContent(httpMethod, postStream, contentType), timeout, encoding, headers);
        }

        /// <summary>
        /// 发起HTTP请求，返回响应的字节；传输失败时抛出异常
        /// </summary>
        public static async Task<byte[]> HttpRequestByteAsync(string url, string method = "GET", Stream? postStream = null, int timeout = 60, string contentType = "application/x-www-form-urlencoded", params KeyValuePair<string, string>[] headers)
        {
            var httpMethod = new HttpMethod(string.IsNullOrEmpty(method) ? "GET" : method.ToUpper());
            using var request = CreateRequest(url, httpMethod, GetStreamContent(httpMethod, postStream, contentType), headers);
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout));
            using var response = await _client.SendAsync(request, cts.Token);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync(cts.Token);
        }

        private static HttpContent? GetStreamContent(HttpMethod method, Stream? postStream, string contentType)
        {
            if (postStream == null || method == HttpMethod.Get || method == HttpMethod.Head)
            {
                return null;
            }
            var content = new StreamContent(postStream);
            SetContentType(content, contentType);
            return content;
        }

        private static MultipartFormDataContent GetFormData(KeyValuePair<string, object>[] data, Encoding encoding)
        {
            var content = new MultipartFormDataContent();
            foreach (var item in data ?? Array.Empty<KeyValuePair<string, object>>())
            {
                content.Add(new StringContent(item.Value?.ToString() ?? "", encoding), item.Key);
            }
            return content;
        }

        private static void SetContentType(HttpContent content, string contentType)
        {
            if (!string.IsNullOrEmpty(contentType))
            {
                var charset = content.Headers.ContentType?.CharSet;
                content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                if (charset != null && content.Headers.ContentType.CharSet == null)
                {
                    content.Headers.ContentType.CharSet = charset;
                }
            }
        }

        private static HttpRequestMessage CreateRequest(string url, HttpMethod method, HttpContent? content, KeyValuePair<string, string>[] headers)
        {
            var request = new HttpRequestMessage(method, url) { Content = content };
            foreach (var header in headers ?? Array.Empty<KeyValuePair<string, string>>())
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return request;
        }

        private static async Task<HttpRequestResult> SendAsync(HttpClient client, string url, HttpMethod method, HttpContent? content, int timeout, Encoding encoding, KeyValuePair<string, string>[] headers)
        {
            try
            {
                using var request = CreateRequest(url, method, content, headers);
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout));
                using var response = await client.SendAsync(request, cts.Token);
                var body = encoding.GetString(await response.Content.ReadAsByteArrayAsync(cts.Token));
                var result = response.IsSuccessStatusCode
                    ? new HttpRequestResult(true, "", body)
                    : new HttpRequestResult(false, $"{(int)response.StatusCode} {response.ReasonPhrase}", body);
                result.ContentType = response.Content.Headers.ContentType?.ToString();
                return result;
            }
            catch (System.Exception ex) when (ex is HttpRequestException || ex is OperationCanceledException || ex is UriFormatException || ex is InvalidOperationException)
            {
                return new HttpRequestResult(false, ex.Message);
            }
        }
    }
}
