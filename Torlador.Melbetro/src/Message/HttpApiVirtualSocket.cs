using System.Net.Http;

namespace Torlador.Melbetro.Message;

/// <summary>
/// Http接口虚拟套接字：把消息以上传文件的方式POST到对端接口
/// 地址为 Endpoint/{消息类型}?accesstoken=AccessToken：通道已在Endpoint中（其{channel}由配置填入），应答通道随消息（ReplayChannelName）发送，
/// 接收端（SAAS/WebApi的HandleMessageIn*Async）只读路由值channel与messagetype
/// </summary>
public class HttpApiVirtualSocket
{
    private static readonly HttpClient _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(60) };

    /// <summary>
    /// 对端接口地址
    /// </summary>
    public string Endpoint { get; private set; }
    /// <summary>
    /// 访问令牌
    /// </summary>
    public string AccessToken { get; private set; }
    /// <summary>
    /// 请求头
    /// </summary>
    public KeyValuePair<string, string>[] Headers { get; private set; }

    public HttpApiVirtualSocket(string endpoint, string accessToken, params KeyValuePair<string, string>[] headers)
    {
        Endpoint = endpoint;
        AccessToken = accessToken;
        Headers = headers ?? new KeyValuePair<string, string>[] { };
    }

    /// <summary>
    /// 发送消息，返回对端的应答结果
    /// </summary>
    public async Task<SendMessageResult> SendMessageAsync(IMessageEntity message, MessageFromHostType from, bool encrypt = false)
    {
        var url = $"{Endpoint.TrimEnd('/')}/{Uri.EscapeDataString(message.ContentType)}?accesstoken={Uri.EscapeDataString(AccessToken ?? "")}";
        using var form = new MultipartFormDataContent();
        form.Add(new ByteArrayContent(message.GetBytes(encrypt)), from.ToString(), message.ContentType + ".msg");
        using var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = form };
        foreach (var header in Headers)
        {
            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
        }
        using var response = await _client.SendAsync(request);
        var text = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            return new SendMessageResult(false, $"{(int)response.StatusCode}:{text}");
        }
        try
        {
            // The reply is the JSON data result of the receiving interface: success, message/msg.
            using var doc = JsonDocument.Parse(text);
            bool success = false;
            string msg = "";
            foreach (var p in doc.RootElement.EnumerateObject())
            {
                if (p.Name.Equals("success", StringComparison.OrdinalIgnoreCase))
                    success = p.Value.ValueKind == JsonValueKind.True;
                else if (p.Name.Equals("message", StringComparison.OrdinalIgnoreCase) || p.Name.Equals("msg", StringComparison.OrdinalIgnoreCase))
                    msg = p.Value.ToString();
            }
            return new SendMessageResult(success, msg, text);
        }
        catch (JsonException)
        {
            return new SendMessageResult(false, text);
        }
    }
}
