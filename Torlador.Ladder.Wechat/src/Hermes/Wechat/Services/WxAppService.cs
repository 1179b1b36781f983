/*
 * Wraps the WeChat mini program HTTP APIs: access tokens, unlimited mini program codes, uniform
 * template messages, site search and page submission. Most public methods build a JsonObject, send
 * it with the BaseService HttpGetAsync or HttpPostAsync helper, block on Result, and parse the
 * reply with JsonHelper.FormatJsonString. The code images go another way: every GetQrCode overload
 * calls the private GetQrCodeStream, which posts through WebRequest and returns the raw response
 * stream. The image overloads then try to decode that stream and fall back to reading it as a JSON
 * error. The token from GetAccessToken is passed back in as the token argument of the other calls,
 * and the service keeps no state between calls.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Ladder;
using Torlador.Ladder.Wechat.Core;
namespace Torlador.Hermes.Wechat.Services
{
    public class WxAppService : Torlador.Melbetro.Core.BaseService, IWxAppService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public WxAppService() : base(false)
        {
        }

        public ApiResult<AccessToken> GetAccessToken(string appID, string secret)
        {
            // The result is built as failed, so an empty appID or secret returns it at once with
            // no request made and ReturnData left null.
            ApiResult<AccessToken> result = new ApiResult<AccessToken>(false);
            if (string.IsNullOrEmpty(appID) || string.IsNullOrEmpty(secret))
            {
                return result;
            }
            string url = WechatHosts.Url($"https://api.weixin.qq.com/cgi-bin/token?grant_type=client_credential&appid={appID}&secret={secret}");
            // Result blocks the calling thread until the GET completes, so a transport failure
            // surfaces here as an AggregateException rather than as a failed ApiResult.
            JsonObject json = Torlador.Melbetro.Helpers.JsonHelper.FormatJsonString(HttpGetAsync(url).Result.Respone);
            // Success is set only when the reply holds an access token; an error body still
            // lands in ReturnJson.
            result.Success = !string.IsNullOrEmpty(json.Get<string>("access_token"));
            result.ReturnJson = json;
            result.ReturnSuccess = result.Success;
            // ReturnData is filled even when Success is false, so callers must check Success
            // before using Token. ExpiresAt counts whole minutes from local time: expires_in 7200
            // gives now plus 120 minutes, and 7259 also gives 120 because the integer division
            // drops the leftover 59 seconds.
            result.ReturnData = new Torlador.Hermes.Wechat.Services.AccessToken()
            {
                ExpiresIn = json.Get<int>("expires_in"),
                Token = json.Get<string>("access_token"),
                ExpiresAt = DateTime.Now.AddMinutes(json.Get<int>("expires_in") / 60)
            };
            return result;
        }

        /// <summary>
        /// Requests the code with auto_color on and no line color, then decodes it into an Image.
        /// If decoding fails, the network stream has already been partly read and cannot be
        /// rewound, so a second identical request is sent just to read the error body as JSON. The
        /// Message is the same fixed text whatever the error was.
        /// </summary>
        public ApiResult<System.Drawing.Image> GetQrCode(string token, string page = null, string scene = null, int width = 280, bool isHyaline = false)
        {
            // The result is created as successful; ReturnSuccess is what tells the caller whether
            // an image came back.
            ApiResult<System.Drawing.Image> result = new ApiResult<System.Drawing.Image>(true);
            Stream net_stream = GetQrCodeStream(token, page, scene, width, null, true, isHyaline);
            System.Drawing.Image wx_stream = null;
            bool img_success = true;
            try
            {
                // The Image is returned still backed by net_stream, and Image.FromStream needs
                // that stream to stay open for the image's lifetime, so the stream is not disposed
                // on this path.
                wx_stream = System.Drawing.Image.FromStream(net_stream);
                result.ReturnData = wx_stream;
                result.ReturnSuccess = true;
            }
            catch
            {
                img_success = false;
            }
            if (!img_success)
            {
                result.ReturnSuccess = false;
                net_stream.Dispose();
                net_stream = GetQrCodeStream(token, page, scene, width, null, true, isHyaline);
                using (StreamReader reader = new StreamReader(net_stream, Encoding.UTF8))
                {
                    result.ReturnJson = Torlador.Melbetro.Helpers.JsonHelper.FormatJsonString(reader.ReadToEnd());
                    result.Message = "获取小程序码失败(未发布小程序，不可设置page参数)";
                }
            }
            return result;
        }
        /// <summary>
        /// Converts the color to six hex digits of red, green and blue, and the alpha channel is
        /// dropped. For example, Color.FromArgb(255, 128, 0) becomes "FF8000", which
        /// GetQrCodeStream parses back into r=255, g=128, b=0.
        /// </summary>
        public ApiResult<System.Drawing.Image> GetQrCode(string token, string page, string scene, System.Drawing.Color lineColor, int width = 280, bool isHyaline = false)
        {
            string lc = lineColor.R.ToString("X2") + lineColor.G.ToString("X2") + lineColor.B.ToString("X2");
            return GetQrCode(token, page, scene, lc, width, isHyaline);
        }
        /// <summary>
        /// auto_color is sent as false here, so the line color, if given, is applied.
        /// </summary>
        public ApiResult<System.Drawing.Image> GetQrCode(string token, string page, string scene, string lineColor, int width = 280, bool isHyaline = false)
        {
            ApiResult<System.Drawing.Image> result = new ApiResult<System.Drawing.Image>(true);
            // The image is read from a copy, so the response (and its connection) is closed here.
            Stream net_stream = new MemoryStream();
            using (Stream wx_response = GetQrCodeStream(token, page, scene, width, lineColor, false, isHyaline)) { wx_response.CopyTo(net_stream); }
            // The copy must be rewound after CopyTo, or FromStream would start reading at its end.
            net_stream.Position = 0;
            System.Drawing.Image wx_stream = null;
            bool img_success = true;
            try
            {
                wx_stream = System.Drawing.Image.FromStream(net_stream);
                result.ReturnData = wx_stream;
                result.ReturnSuccess = true;
            }
            catch
            {
                img_success = false;
            }
            if (!img_success)
            {
                result.ReturnSuccess = false;
                // Because the buffered copy can be rewound, the error JSON is read from the same
                // bytes and no second request is needed.
                net_stream.Position = 0;
                using (StreamReader reader = new StreamReader(net_stream, Encoding.UTF8))
                {
                    result.ReturnJson = Torlador.Melbetro.Helpers.JsonHelper.FormatJsonString(reader.ReadToEnd());
                    result.Message = "获取小程序码失败(未发布小程序，不可设置page参数)";
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the response stream unread and marks the result successful whether the bytes are
        /// an image or a JSON error. Nothing here disposes the stream, so the caller has to.
        /// </summary>
        public ApiResult<Stream> GetQrCode(string token, string page, string scene, int width, string lineColor, bool autoColor = false, bool isHyaline = false)
        {
            Stream stream = GetQrCodeStream(token, page, scene, width, lineColor, autoColor, isHyaline);
            return new ApiResult<Stream>(true) { ReturnData = stream };
        }

        private Stream GetQrCodeStream(string token, string page, string scene, int width, string lineColor, bool autoColor = false, bool isHyaline = false)
        {
            // scene is required and is checked before any request, so every GetQrCode overload
            // throws ArgumentNullException instead of returning a failed ApiResult.
            if (string.IsNullOrEmpty(scene)) { throw new ArgumentNullException("scene"); }
            JsonObject param = new JsonObject();
            param.Add("scene", scene);
            if (!string.IsNullOrEmpty(page))
            {
                // Leading slashes are removed, so "/pages/index" is sent as "pages/index".
                param.Add("page", page.TrimStart('/'));
            }
            // Width is clamped to the range 280 to 1280: 100 becomes 280, 2000 becomes 1280, and
            // 430 is sent unchanged.
            param.Add("width", width < 280 ? 280 : (width > 1280 ? 1280 : width));
            if (!autoColor && !string.IsNullOrEmpty(lineColor))
            {
                string lc = lineColor;
                // A color shorter than six characters falls back to black, and a longer one uses
                // only its first six. Non-hex digits make int.Parse throw FormatException.
                if (lc.Length < 6) { lc = "000000"; }
                int r = int.Parse(lc.Substring(0, 2),
                System.Globalization.NumberStyles.HexNumber);
                int g = int.Parse(lc.Substring(2, 2),
                System.Globalization.NumberStyles.HexNumber);
                int b = int.Parse(lc.Substring(4, 2),
                System.Globalization.NumberStyles.HexNumber);
                JsonObject lineObj = new JsonObject();
                lineObj.Add("r", r);
                lineObj.Add("g", g);
                lineObj.Add("b", b);
                param.Add("line_color", lineObj);
            }
            // auto_color and is_hyaline are always sent, whatever the other arguments are.
            param.Add("auto_color", autoColor);
            param.Add("is_hyaline", isHyaline);
            Logger.Debug("小程序码生成，参数：" + param.ToString(), 0, LogSource.System);
            var req = WebRequest.Create(WechatHosts.Url($"https://api.weixin.qq.com/wxa/getwxacodeunlimit?access_token={token}"));
            req.Method = "post";
            req.ContentType = "application/x-www-form-urlencoded";
            byte[] data = Encoding.UTF8.GetBytes(param.ToString());
            req.ContentLength = data.Length;
            using (var rs = req.GetRequestStream())
            {
                rs.Write(data, 0, data.Length);
                rs.Close();
            }
            // A non-success HTTP status makes GetResponse throw WebException out of every
            // GetQrCode overload. The returned stream carries the response, so disposing the
            // stream releases it.
            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            return response.GetResponseStream();
        }

        /// <summary>
        /// Puts the template fields in a weapp_template_msg object beside touser and posts them to
        /// uniform_send. The parsed reply is returned as is, without checking any error field.
        /// </summary>
        public JsonObject SendWxAppMessage(string token, string openId, string templateId, string page, string formId, JsonObject data, string keyword)
        {
            string uri = WechatHosts.Url($"https://api.weixin.qq.com/cgi-bin/message/wxopen/template/uniform_send?access_token={token}");
            JsonObject param = new JsonObject();
            param.Add("touser", openId);
            JsonObject obj = new JsonObject();
            obj.Add("template_id", templateId);
            obj.Add("page", page);
            obj.Add("form_id", formId);
            obj.Add("data", data);
            obj.Add("emphasis_keyword", keyword);
            param.Add("weapp_template_msg", obj);
            string ret = HttpPostAsync(uri, param.ToString(), contentType: "application/x-www-form-urlencoded").Result.Respone;
            return Torlador.Melbetro.Helpers.JsonHelper.FormatJsonString(ret);
        }
        /// <summary>
        /// Posts to the same uniform_send endpoint as SendWxAppMessage, but wraps the fields in
        /// mp_template_msg with a nested miniprogram object made of appid and pagepath.
        /// </summary>
        public JsonObject SendWxMpMessage(string token, string openId, string mpAppid, string templateId, string url, string wxAppId, string wxAppPage, JsonObject data)
        {
            string uri = WechatHosts.Url($"https://api.weixin.qq.com/cgi-bin/message/wxopen/template/uniform_send?access_token={token}");
            JsonObject param = new JsonObject();
            param.Add("touser", openId);
            JsonObject obj = new JsonObject();
            obj.Add("appid", mpAppid);
            obj.Add("template_id", templateId);
            obj.Add("url", url);
            JsonObject minapp = new JsonObject();
            minapp.Add("appid", wxAppId);
            minapp.Add("pagepath", wxAppPage);
            obj.Add("miniprogram", minapp);
            obj.Add("data", data);
            param.Add("mp_template_msg", obj);
            string ret = HttpPostAsync(uri, param.ToString(), contentType: "application/x-www-form-urlencoded").Result.Respone;
            return Torlador.Melbetro.Helpers.JsonHelper.FormatJsonString(ret);
        }

        /// <summary>
        /// next_page_info is always sent, as an empty string unless a value is given.
        /// </summary>
        public JsonObject SearchPages(string token, string keyword, string nextPageInfo = "")
        {
            string uri = WechatHosts.Url($"https://api.weixin.qq.com/wxa/sitesearch?access_token={token}");
            JsonObject param = new JsonObject();
            param.Add("keyword", keyword);
            param.Add("next_page_info", nextPageInfo);
            string ret = HttpPostAsync(uri, param.ToString(), contentType: "application/x-www-form-urlencoded").Result.Respone;
            return Torlador.Melbetro.Helpers.JsonHelper.FormatJsonString(ret);
        }

        /// <summary>
        /// Submits one page, as an array of a single object made of path and query.
        /// </summary>
        public JsonObject SubmitPage(string token, string path, string query)
        {
            string uri = WechatHosts.Url($"https://api.weixin.qq.com/wxa/search/wxaapi_submitpages?access_token={token}");
            JsonObject param = new JsonObject();
            param.Add("pages", new[] { new { path = path, query = query } });
            string ret = HttpPostAsync(uri, param.ToString(), contentType: "application/x-www-form-urlencoded").Result.Respone;
            return Torlador.Melbetro.Helpers.JsonHelper.FormatJsonString(ret);
        }

        public object GetPaidUnionId()
        {
            return null;
        }

        /// <summary>
        /// 资源流转换为另一资源流
        /// </summary>
        /// <param name="source">源资源</param>
        /// <param name="target">目标资源</param>
        /// <returns></returns>
        public bool CopyStream(System.IO.Stream source, System.IO.Stream target)
        {
            // Rewinds the source, then copies it in 1024-byte chunks when it is longer than one
            // buffer, or in a single read otherwise. The source must support Position and Length.
            int bufferLenth = 1024; //缓冲区大小
            int distLenth = 0;
            source.Position = 0;
            if (bufferLenth < source.Length)
            {
                byte[] buffer = new Byte[bufferLenth];
                long totalLenth = 0;
                // With a source of 2500 bytes, the loop runs while no more than 1476 bytes have
                // been copied: it copies up to 1024 bytes, then 2048, then stops. The tail step
                // then copies the last 452 bytes.
                while (totalLenth <= (source.Length - bufferLenth))
                {
                    distLenth = source.Read(buffer, 0, bufferLenth);
                    source.Flush();
                    target.Write(buffer, 0, bufferLenth);
                    target.Flush();
                    target.Position = source.Position;
                    totalLenth += distLenth;
                }
                // For a length that is an exact multiple of 1024, such as 2048, the loop copies
                // everything and lastLenth is 0.
                int lastLenth = (int)(source.Length - totalLenth);
                distLenth = source.Read(buffer, 0, lastLenth);
                source.Flush();
                target.Write(buffer, 0, lastLenth);
                target.Flush();
            }
            else
            {
                // Covers sources of up to 1024 bytes, including an empty source, which allocates a
                // zero-length array and writes nothing.
                byte[] data = new byte[source.Length];
                source.Read(data, 0, data.Length);
                source.Flush();
                target.Write(data, 0, data.Length);
                target.Flush();
            }
            // The target is rewound so the caller can read it from the start. Every path that
            // completes returns true, and exceptions from Read or Write propagate.
            target.Position = 0;
            return true;
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
