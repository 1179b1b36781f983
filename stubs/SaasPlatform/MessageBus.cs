// Stand-in for the SAAS platform's side of the message bus: the platform as a client of a message server's HTTP end (017's
// HTTP channel protocol, the one 023's message hosts speak). It connects its channel, giving its callback, and asks the server
// to publish a message to the message type's subscribers. The job server publishes its job action notices (015
// JobActionMessage) this way.
using System.Text;

public static class MessageBus
{
    private const string Channel = "saasplatform";
    private static readonly HttpClient Http = new HttpClient();

    /// <summary>
    /// Connects the platform's channel to the message server (serverEndpoint: its HTTP end, e.g. http://host/message; the
    /// server answers on notifyUrl) and asks it to publish the message, whose fields are given by name, to all subscribers
    /// of contentType. The server's answer to the publish request.
    /// </summary>
    public static async Task<string> PublishAsync(string serverEndpoint, string notifyUrl, string contentType, Dictionary<string, object> message)
    {
        await SendAsync(serverEndpoint, "Torlador.Melbetro.Message.HttpApiClientConnectMessage", new()
        {
            ["ChannelNameInClient"] = Channel, ["NotifyUrl"] = notifyUrl + "/" + Channel, ["AccessToken"] = Guid.NewGuid().ToString("N"),
            ["AuthorizationCode"] = "", ["ClientName"] = "SaasPlatform"
        });
        var key = Guid.NewGuid().ToString();
        message["Key"] = key;
        return await SendAsync(serverEndpoint, "Torlador.Melbetro.Message.ClientPublishMessageRequestMessage", new()
        {
            ["MessageEntity"] = Entity(contentType, key, message), ["MessageType"] = contentType, ["PublishPolicy"] = "All", ["CronExpression"] = ""
        });
    }

    private static async Task<string> SendAsync(string serverEndpoint, string contentType, Dictionary<string, object> message)
    {
        using var form = new MultipartFormDataContent();
        form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(Entity(contentType, Guid.NewGuid().ToString(), message) + Environment.NewLine)), "Client", contentType + ".msg");
        using var response = await Http.PostAsync($"{serverEndpoint.TrimEnd('/')}/{Channel}/{Uri.EscapeDataString(contentType)}", form);
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// A message entity as 017 writes it: its fields as "{Name:value,...}", the body's the same way, each base64.
    /// </summary>
    private static string Entity(string contentType, string key, Dictionary<string, object> message)
    {
        var body = Base64("{" + string.Concat(message.Select(field => $"{field.Key}:{field.Value},")) + "}");
        return Base64($"{{Header:TORLADOR_MSG,Authorization:,MerchId:0,ReplayChannelName:,Receipt:False,MessageId:{key},From:Client,Version:1.0," +
            $"Time:{DateTimeOffset.Now.ToUnixTimeMilliseconds()},Count:1,ContentType:{contentType},BodyFormat:Json,Body:{body},Signature:,End:====}}");
    }

    private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
}
