/*
 * Calls the WeChat mini-program server API: it obtains an access token, generates unlimited-scene
 * mini-program codes, sends uniform template messages and submits or searches pages. The other API
 * calls take the token from GetAccessToken as an argument; the class keeps no token of its own.
 * Code requests all go through GetQrCodeStream, which posts a JSON body and returns the open
 * response stream. The GetQrCode overloads either pass that stream back or decode it as an image,
 * fetching again to read the error JSON when decoding fails.
 */
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Ladder.AliyunMarket;
using Torlador.Melbetro.Ladder.Core;
using Torlador.Melbetro.ORM;
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Torlador.Melbetro.Ladder.Wechat
{
    using Exception = System.Exception;
    /// <summary>
    /// 微信小程序服务
    /// </summary>
    public class WxAppService : BaseService, IWxAppService
    {
        /// <summary>
        /// 服务访问代理
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public WxAppService() : base(false)
        {
        }

        /// <summary>
        /// 获取访问令牌
        /// </summary>
        /// <param name="appID"></param>
        /// <param name="secret"></param>
        /// <returns></returns>
        public ApiResult<AccessToken> GetAccessToken(string appID, string secret)
        {
            // Starts as a failed result, so an empty appID or secret returns Success false with
            // ReturnData and ReturnJson null and no request made.
            var result = new ApiResult<AccessToken>(false);
            if (string.IsNullOrEmpty(appID) || string.IsNullOrEmpty(secret))
            {
                return result;
            }

            var longUrl = $"https://api.weixin.qq.com/cgi-bin/token?grant_type=client_credential&appid={appID}&secret={secret}";
            var jobj = JsonHelper.FormatJsonString(HttpGetAsync(longUrl).Result.Respone);
            // The result is marked successful only when an access token is returned; an error reply still
            // lands in ReturnJson, with Token and ExpiresIn at whatever Get yields for absent
            // keys.
            result.Success = !string.IsNullOrEmpty(jobj.Get<string>("access_token"));
            result.ReturnJson = jobj;
            result.ReturnSuccess = result.Success;
            // ExpiresAt uses local time and whole minutes, because expires_in is integer-divided
            // by 60. A reply of 7200 gives two hours from now and 7199 gives 119 minutes, rounding
            // down.
            result.ReturnData = new AccessToken
            {
                ExpiresIn = jobj.Get<int>("expires_in"),
                Token = jobj.Get<string>("access_token"),
                ExpiresAt = DateTime.Now.AddMinutes(jobj.Get<int>("expires_in") / 60)
            };

            return result;
        }

        /// <summary>
        /// 获取小程序码
        /// </summary>
        /// <param name="token"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public ApiResult<Image> GetQrCode(string token, string page = null, string scene = null, int width = 280, bool isHyaline = false)
        {
            // Uses automatic line color. Success stays true whatever happens, and only
            // ReturnSuccess tells an image from an error. An empty scene makes GetQrCodeStream
            // throw ArgumentNullException before the try block, so it reaches the caller.
            var result = new ApiResult<Image>(true);
            Stream stream = GetQrCodeStream(token, page, scene, width, null, true, isHyaline);
            Image image = null;
            var isImage = true;
            try
            {
                // Image.FromStream throws when the reply is not image data; that is how an error
                // reply is detected.
                image = Image.FromStream(stream);
                result.ReturnData = image;
                result.ReturnSuccess = true;
            }
            catch (Exception ex)
            {
                isImage = false;
            }

            if (!isImage)
            {
                result.ReturnSuccess = false;
                // The first stream was consumed by the failed decode and cannot be rewound, so the
                // code is requested a second time and that reply is read as JSON.
                stream = GetQrCodeStream(token, page, scene, width, null, true, isHyaline);
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    result.ReturnJson = JsonHelper.FormatJsonString(reader.ReadToEnd());
                    result.Message = "获取小程序码失败(未发布小程序，不可设置page参数)";
                }
            }
            return result;
        }

        /// <summary>
        /// 获取小程序码
        /// </summary>
        /// <param name="token"></param>
        /// <param name="page"></param>
        /// <param name="scene"></param>
        /// <param name="width"></param>
        /// <param name="lineColor"></param>
        /// <param name="isHyaline"></param>
        /// <returns></returns>
        public ApiResult<Image> GetQrCode(string token, string page, string scene, Color lineColor, int width = 280, bool isHyaline = false)
        {
            // Drops alpha and formats each channel as two upper-case hex digits, so
            // Color.FromArgb(255, 0, 128) becomes "FF0080". It then defers to the string-color
            // overload, which sends the color with auto color off.
            var color = lineColor.R.ToString("X2") + lineColor.G.ToString("X2") + lineColor.B.ToString("X2");
            return GetQrCode(token, page, scene, color, width, isHyaline);
        }

        /// <summary>
        /// 获取小程序码
        /// </summary>
        /// <param name="token"></param>
        /// <param name="page"></param>
        /// <param name="scene"></param>
        /// <param name="width"></param>
        /// <param name="lineColor"></param>
        /// <param name="isHyaline"></param>
        /// <returns></returns>
        public ApiResult<Image> GetQrCode(string token, string page, string scene, string lineColor, int width = 280, bool isHyaline = false)
        {
            var result = new ApiResult<Image>(true);
            // Same flow as the automatic-color overload, but autoColor is false so lineColor is
            // sent.
            Stream stream = GetQrCodeStream(token, page, scene, width, lineColor, false, isHyaline);
            Image image = null;
            var isImage = true;
            try
            {
                image = Image.FromStream(stream);
                result.ReturnData = image;
                result.ReturnSuccess = true;
            }
            catch (Exception ex)
            {
                isImage = false;
            }

            if (!isImage)
            {
                result.ReturnSuccess = false;
                stream = GetQrCodeStream(token, page, scene, width, lineColor, false, isHyaline);
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    result.ReturnJson = JsonHelper.FormatJsonString(reader.ReadToEnd());
                    result.Message = "获取小程序码失败(未发布小程序，不可设置page参数)";
                }
            }
            return result;
        }

        /// <summary>
        /// 获取小程序码
        /// </summary>
        /// <param name="token"></param>
        /// <param name="width"></param>
        /// <param name="lineColor">如指定颜色，需传值autoColor=false</param>
        /// <param name="autoColor"></param>
        /// <param name="page"></param>
        /// <param name="scene"></param>
        /// <returns></returns>
        public ApiResult<Stream> GetQrCode(string token, string page, string scene, int width, string lineColor, bool autoColor = false, bool isHyaline = false)
        {
            // Returns the response stream without checking whether it holds an image or error
            // JSON; the caller owns the stream and must close it.
            Stream stream = GetQrCodeStream(token, page, scene, width, lineColor, autoColor, isHyaline);
            return new ApiResult<Stream>(true) { ReturnData = stream };
        }

        /// <summary>
        /// 获取小程序码
        /// </summary>
        /// <param name="token"></param>
        /// <param name="width"></param>
        /// <param name="lineColor">如指定颜色，需传值autoColor=false</param>
        /// <param name="autoColor"></param>
        /// <param name="page"></param>
        /// <param name="scene"></param>
        /// <returns></returns>
        private Stream GetQrCodeStream(string token, string page, string scene, int width, string lineColor, bool autoColor = false, bool isHyaline = false)
        {
            // scene is the only required field. page is optional and sent without leading slashes,
            // so "/pages/index" becomes "pages/index".
            if (string.IsNullOrEmpty(scene))
            {
                throw new ArgumentNullException(nameof(scene));
            }

            var bodyObj = new JsonObject();
            bodyObj.Add("scene", scene);
            if (!string.IsNullOrEmpty(page))
            {
                bodyObj.Add("page", page.TrimStart('/'));
            }
            // Width is clamped to 280–1280: 200 is sent as 280, 1500 as 1280 and 430 unchanged.
            bodyObj.Add("width", width < 280 ? 280 : (width > 1280 ? 1280 : width));

            if (!autoColor && !string.IsNullOrEmpty(lineColor)) //如果指定颜色，则autoColor必须为false
            {
                var hex = lineColor;
                // A color shorter than six characters falls back to black, and longer strings use
                // only their first six characters as three hex pairs, so "FF0080" gives r 255, g
                // 0, b 128. The characters must be bare hex digits, because a prefix such as "#"
                // makes int.Parse throw FormatException.
                if (hex.Length < 6)
                {
                    hex = "000000";
                }
                int r = int.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                int g = int.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                int b = int.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
                var colorObj = new JsonObject();
                colorObj.Add("r", r);
                colorObj.Add("g", g);
                colorObj.Add("b", b);
                bodyObj.Add("line_color", colorObj);
            }
            // auto_color and is_hyaline are always sent, while line_color appears only when a
            // non-empty color came with autoColor false.
            bodyObj.Add("auto_color", autoColor);
            bodyObj.Add("is_hyaline", isHyaline);

            LogDebug(Log.LogLevel.Debug, "小程序码生成，参数：" + bodyObj.ToString());

            WebRequest WebReq = WebRequest.Create("https://api.weixin.qq.com/wxa/getwxacodeunlimit?access_token=" + token);
            WebReq.Method = "post";
            WebReq.ContentType = "application/x-www-form-urlencoded";
            var data = Encoding.UTF8.GetBytes(bodyObj.ToString());
            WebReq.ContentLength = data.Length;
            using (Stream reqStream = WebReq.GetRequestStream())
            {
                reqStream.Write(data, 0, data.Length);
                reqStream.Close();
            }
            // GetResponse throws WebException on an HTTP error status. On success the stream is
            // returned unread and open, and closing it is left to whoever consumes it.
            HttpWebResponse WebResp = (HttpWebResponse)WebReq.GetResponse();

            Stream stream = WebResp.GetResponseStream();
            return stream;
        }

        /// <summary>
        /// 发送小程序消息
        /// </summary>
        /// <param name="token"></param>
        /// <param name="openId"></param>
        /// <param name="templateId"></param>
        /// <param name="page"></param>
        /// <param name="formId"></param>
        /// <param name="data"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public JsonObject SendWxAppMessage(string token, string openId, string templateId, string page, string formId, JsonObject data, string keyword)
        {
            // Posts {touser, weapp_template_msg: {template_id, page, form_id, data,
            // emphasis_keyword}} and blocks on the reply. The parsed JSON is returned as is, for
            // the caller to inspect.
            var reqUrl = "https://api.weixin.qq.com/cgi-bin/message/wxopen/template/uniform_send?access_token=" + token;

            var reqBody = new JsonObject();
            reqBody.Add("touser", openId);
            var mpObj = new JsonObject();
            mpObj.Add("template_id", templateId);
            mpObj.Add("page", page);
            mpObj.Add("form_id", formId);
            mpObj.Add("data", data);
            mpObj.Add("emphasis_keyword", keyword);
            reqBody.Add("weapp_template_msg", mpObj);

            return JsonHelper.FormatJsonString(HttpPostAsync(reqUrl, reqBody.ToString()).Result.Respone);
        }

        /// <summary>
        /// 发送公众号消息
        /// </summary>
        /// <param name="token"></param>
        /// <param name="openId"></param>
        /// <param name="mpAppid"></param>
        /// <param name="url">公众号地址</param>
        /// <param name="templateId"></param>
        /// <param name="wxAppId"></param>
        /// <param name="wxAppPage"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public JsonObject SendWxMpMessage(string token, string openId, string mpAppid, string templateId, string url,
            string wxAppId, string wxAppPage, JsonObject data)
        {
            // Uses the same endpoint as SendWxAppMessage but nests the template under
            // mp_template_msg. The linked mini-program's appid and page path sit in a miniprogram
            // object inside it.
            var reqUrl = "https://api.weixin.qq.com/cgi-bin/message/wxopen/template/uniform_send?access_token=" + token;

            var reqBody = new JsonObject();
            reqBody.Add("touser", openId);
            var mpObj = new JsonObject();
            mpObj.Add("appid", mpAppid);
            mpObj.Add("template_id", templateId);
            mpObj.Add("url", url);
            var wxObj = new JsonObject();
            wxObj.Add("appid", wxAppId);
            wxObj.Add("pagepath", wxAppPage);
            mpObj.Add("miniprogram", wxObj);
            mpObj.Add("data", data);
            reqBody.Add("mp_template_msg", mpObj);

            return JsonHelper.FormatJsonString(HttpPostAsync(reqUrl, reqBody.ToString()).Result.Respone);
        }

        /// <summary>
        /// 站内搜索
        /// </summary>
        /// <param name="keyword"></param>
        /// <param name="nextPageInfo"></param>
        /// <returns></returns>
        public JsonObject SearchPages(string token, string keyword, string nextPageInfo = "")
        {
            var reqUrl = "https://api.weixin.qq.com/wxa/sitesearch?access_token=" + token;

            var reqBody = new JsonObject();
            reqBody.Add("keyword", keyword);
            // next_page_info is always sent, as an empty string unless the caller passes a value.
            reqBody.Add("next_page_info", nextPageInfo);

            return JsonHelper.FormatJsonString(HttpPostAsync(reqUrl, reqBody.ToString()).Result.Respone);
        }

        /// <summary>
        /// 提交待检索的页面path，可批量提交
        /// </summary>
        /// <param name="path"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public JsonObject SubmitPage(string token, string path, string query)
        {
            // Sends exactly one page per call, as a one-element "pages" array holding an anonymous
            // object with path and query members.
            var reqUrl = "https://api.weixin.qq.com/wxa/search/wxaapi_submitpages?access_token=" + token;

            var reqBody = new JsonObject();
            //接口文档的示例值传参一直异常，所以自己构造
            //pages=[{\"path\":\"pages\/page1\",\"query\":\"id=1\"}]
            reqBody.Add("pages", new[] { new { path, query } });

            return JsonHelper.FormatJsonString(HttpPostAsync(reqUrl, reqBody.ToString()).Result.Respone);
        }

        public object GetPaidUnionId()
        {
            return null;
        }

        /// <summary>
        /// 复制流   
        /// </summary>
        /// <param name="source">源流</param> 
        /// <param name="target">目标流</param>
        public bool CopyStream(Stream source, Stream target)
        {
            // Copies source from its start into target in 1024-byte chunks, then rewinds target so
            // it can be read at once. Both streams must support Position, and source must also
            // support Length.
            int bufferLength = 1024;//流分片的大小,可以根据需要自己修改  
            int count = 0;
            source.Position = 0;
            if (bufferLength < source.Length)
            {
                byte[] buffer = new byte[bufferLength];
                long length = 0;
                // The loop runs while a whole chunk remains and the tail is copied afterwards. A
                // 2500-byte source copies 1024 and 1024, then 452; a 2048-byte source copies two
                // chunks and a zero-length tail.
                while (length <= (source.Length - bufferLength))
                {
                    count = source.Read(buffer, 0, bufferLength);
                    source.Flush();
                    target.Write(buffer, 0, bufferLength);
                    target.Flush();
                    // Keeps target's position in step with source after each chunk.
                    target.Position = source.Position;
                    length += count;
                }
                int leftLength = (int)(source.Length - length);
                //读取剩余的字节  
                count = source.Read(buffer, 0, leftLength);
                source.Flush();
                target.Write(buffer, 0, leftLength);
                target.Flush();
            }
            else
            {
                // A source of at most 1024 bytes is copied through one buffer of its exact length.
                byte[] buffer = new byte[source.Length];
                source.Read(buffer, 0, buffer.Length);

                source.Flush();
                target.Write(buffer, 0, buffer.Length);
                target.Flush();
            }
            target.Position = 0;
            return true;
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
