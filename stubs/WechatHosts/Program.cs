// Stand-in for the outside hosts the Wechat plug-in (007) calls, which its settings Wechat:ApiHost, Wechat:PayHost and
// Wechat:LoginHost point here. It answers the calls the plug-in makes and keeps what it hands out in memory:
// - the Wechat API (api.weixin.qq.com): access tokens of an app (GET /cgi-bin/token; any app id and secret), checked on
//   every call; mini program codes, a QR code of page and scene in the asked colour (POST /wxa/getwxacodeunlimit, QRCoder);
//   template messages (accepted); the pages an app submits for search and the search over them; the login code exchange
//   (GET /sns/jscode2session: an open id of app and code, a fresh session key).
// - Wechat Pay (api.mch.weixin.qq.com): a unified order gets a prepay id and stays unpaid, as nothing is paid here; a
//   refund is refused, since no order was paid.
// - the login broker (loginapi.yungouos.com): the JS-SDK config of a page (signed with the app's ticket of this stand-in),
//   the authorisation URL, which here gives a code, and the open id of such a code.
// Start: dotnet run --project stubs/WechatHosts -- --urls http://127.0.0.1:5090
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using QRCoder;

var app = WebApplication.CreateBuilder(args).Build();
var tokens = new ConcurrentDictionary<string, (string AppId, DateTime ExpireAt)>();
var pages = new ConcurrentDictionary<string, ConcurrentDictionary<string, JsonObject>>();
var orders = new ConcurrentDictionary<string, string>();
var tickets = new ConcurrentDictionary<string, string>();
var codes = new ConcurrentDictionary<string, string>();
string Random(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLower();
string Hash(string text) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLower();
string OpenId(string appId, string user) => "o" + Hash(appId + ":" + user)[..27];
async Task<string> Body(HttpRequest request) => await new StreamReader(request.Body).ReadToEndAsync();
IResult WxError(int code, string msg) => Results.Json(new { errcode = code, errmsg = msg });
string AppOf(HttpRequest request) =>
    tokens.TryGetValue(request.Query["access_token"].ToString(), out var t) && t.ExpireAt > DateTime.Now ? t.AppId : null;
IResult Broker(object data) => Results.Json(new { code = 0, msg = "成功", data });

// the login broker calls one path with a doubled slash
app.Use((context, next) =>
{
    context.Request.Path = new PathString(Regex.Replace(context.Request.Path.Value ?? "", "/{2,}", "/"));
    return next();
});
app.UseRouting();

// the Wechat API
app.MapGet("/cgi-bin/token", (string appid, string secret) =>
{
    if (string.IsNullOrEmpty(appid) || string.IsNullOrEmpty(secret)) return WxError(41002, "appid missing");
    var token = Random(32);
    tokens[token] = (appid, DateTime.Now.AddSeconds(7200));
    return Results.Json(new { access_token = token, expires_in = 7200 });
});
app.MapPost("/wxa/getwxacodeunlimit", async (HttpRequest request) =>
{
    if (AppOf(request) == null) return WxError(40001, "invalid credential, access_token is invalid or not latest");
    var body = JsonNode.Parse(await Body(request));
    var scene = body["scene"]?.ToString();
    if (string.IsNullOrEmpty(scene)) return WxError(41030, "invalid scene");
    var line = body["line_color"];
    byte[] dark = line == null || (bool?)body["auto_color"] == true
        ? new byte[] { 0, 0, 0, 255 }
        : new[] { (byte)(int)line["r"], (byte)(int)line["g"], (byte)(int)line["b"], (byte)255 };
    byte[] light = (bool?)body["is_hyaline"] == true ? new byte[] { 255, 255, 255, 0 } : new byte[] { 255, 255, 255, 255 };
    using var data = new QRCodeGenerator().CreateQrCode($"{body["page"]}?scene={scene}", QRCodeGenerator.ECCLevel.M);
    int width = (int?)body["width"] ?? 430;
    return Results.Bytes(new PngByteQRCode(data).GetGraphic(Math.Max(1, width / data.ModuleMatrix.Count), dark, light), "image/png");
});
app.MapPost("/cgi-bin/message/wxopen/template/uniform_send", (HttpRequest request) =>
    AppOf(request) == null ? WxError(40001, "invalid credential") : WxError(0, "ok"));
app.MapPost("/wxa/search/wxaapi_submitpages", async (HttpRequest request) =>
{
    var appId = AppOf(request);
    if (appId == null) return WxError(40001, "invalid credential");
    var list = pages.GetOrAdd(appId, _ => new ConcurrentDictionary<string, JsonObject>());
    foreach (var page in JsonNode.Parse(await Body(request))["pages"]?.AsArray() ?? new JsonArray())
    {
        list[$"{page["path"]}?{page["query"]}"] = new JsonObject { ["path"] = page["path"]?.ToString(), ["query"] = page["query"]?.ToString() };
    }
    return WxError(0, "ok");
});
app.MapPost("/wxa/sitesearch", async (HttpRequest request) =>
{
    var appId = AppOf(request);
    if (appId == null) return WxError(40001, "invalid credential");
    var keyword = JsonNode.Parse(await Body(request))["keyword"]?.ToString() ?? "";
    var items = pages.GetOrAdd(appId, _ => new ConcurrentDictionary<string, JsonObject>())
        .Where(p => p.Key.Contains(keyword, StringComparison.OrdinalIgnoreCase)).Select(p => p.Value.DeepClone()).ToArray();
    return Results.Json(new { errcode = 0, errmsg = "ok", items, has_next_page = 0, next_page_info = "" });
});
app.MapGet("/sns/jscode2session", (string appid, string secret, string js_code) =>
    string.IsNullOrEmpty(js_code) ? WxError(40029, "invalid code")
        : Results.Json(new { openid = OpenId(appid, js_code), session_key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16)) }));

// Wechat Pay (XML)
string Xml(params (string Name, string Value)[] fields) =>
    new XElement("xml", fields.Where(f => f.Value != null).Select(f => new XElement(f.Name, new XCData(f.Value)))).ToString();
app.MapPost("/pay/unifiedorder", async (HttpRequest request) =>
{
    var order = XElement.Parse(await Body(request));
    string F(string name) => order.Element(name)?.Value;
    var missing = new[] { "appid", "mch_id", "nonce_str", "sign", "body", "out_trade_no", "total_fee", "spbill_create_ip", "notify_url", "trade_type" }
        .FirstOrDefault(name => string.IsNullOrEmpty(F(name)));
    if (missing != null) return Results.Text(Xml(("return_code", "FAIL"), ("return_msg", missing + "参数缺失")), "text/xml");
    var prepayId = orders.GetOrAdd(F("mch_id") + ":" + F("out_trade_no"), _ => "wx" + Random(16));
    return Results.Text(Xml(("return_code", "SUCCESS"), ("return_msg", "OK"), ("appid", F("appid")), ("mch_id", F("mch_id")),
        ("nonce_str", Random(16)), ("result_code", "SUCCESS"), ("prepay_id", prepayId), ("trade_type", F("trade_type"))), "text/xml");
});
app.MapPost("/secapi/pay/refund", () =>
    Results.Text(Xml(("return_code", "SUCCESS"), ("result_code", "FAIL"), ("err_code", "NOTPAY"), ("err_code_des", "订单未支付")), "text/xml"));

// the login broker
app.MapPost("/wxJsApi/getJsApiConfig", async (HttpRequest request, string appId, string appKey) =>
{
    var url = JsonNode.Parse(await Body(request))["url"]?.ToString();
    if (string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(appKey) || string.IsNullOrEmpty(url)) return Results.Json(new { code = 1, msg = "参数不全" });
    var ticket = tickets.GetOrAdd(appId, _ => Random(32));
    var nonceStr = Random(8);
    var timestamp = DateTimeOffset.Now.ToUnixTimeSeconds();
    return Broker(new { appId, timestamp, nonceStr, signature = Hash($"jsapi_ticket={ticket}&noncestr={nonceStr}&timestamp={timestamp}&url={url}") });
});
app.MapPost("/v2/wxLogin/getBaseUrl", async (HttpRequest request) =>
{
    var body = JsonNode.Parse(await Body(request));
    var appId = body["appId"]?.ToString();
    if (string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(body["appKey"]?.ToString())) return Results.Json(new { code = 1, msg = "参数不全" });
    return Broker($"{request.Scheme}://{request.Host}/wxLogin/authorize?appId={Uri.EscapeDataString(appId)}&state={Uri.EscapeDataString(body["param"]?.ToString() ?? "")}");
});
app.MapGet("/wxLogin/authorize", (string appId, string state) =>
{
    var code = Random(16);
    codes[code] = appId;
    return Results.Json(new { code, state });
});
app.MapGet("/wxUser/v2/getOpenId", (string appId, string appKey, string code) =>
    code != null && codes.TryRemove(code, out var codeApp) && codeApp == appId
        ? Broker(new { openId = OpenId(appId, code) })
        : Results.Json(new { code = 1, msg = "code无效" }));

app.Run();
