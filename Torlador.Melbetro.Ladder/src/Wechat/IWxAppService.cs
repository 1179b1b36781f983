using System.Drawing;
using System.IO;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Ladder.Core;

namespace Torlador.Melbetro.Ladder.Wechat
{
    /// <summary>
    /// Mini-program platform calls: access tokens, QR codes, template messages and page search.
    /// </summary>
    public interface IWxAppService:IService
    {
        /// <summary>
        /// 用accessToken的方式获得
        /// </summary>
        /// <param name="appID"></param>
        /// <param name="secret"></param>
        /// <returns></returns>
        ApiResult<AccessToken> GetAccessToken(string appID, string secret);

        /// <summary>
        /// 用StreamWite 返回image无LineColor
        /// </summary>
        /// <param name="token"></param>
        /// <param name="page"></param>
        /// <param name="scene"></param>
        /// <param name="width"></param>
        /// <param name="isHyaline"></param>
        /// <returns></returns>
        ApiResult<Image> GetQrCode(string token, string page = null, string scene = null, int width = 280, bool isHyaline = false);

        /// <summary>
        /// 以Json格式返回Image
        /// </summary>
        /// <param name="token"></param>
        /// <param name="page"></param>
        /// <param name="scene"></param>
        /// <param name="lineColor"></param>
        /// <param name="width"></param>
        /// <param name="isHyaline"></param>
        /// <returns></returns>
        ApiResult<Image> GetQrCode(string token, string page,string scene, Color lineColor, int width = 280, bool isHyaline = false);

        /// <summary>
        /// 以Json格式返回
        /// </summary>
        /// <param name="token"></param>
        /// <param name="page"></param>
        /// <param name="scene"></param>
        /// <param name="lineColor"></param>
        /// <param name="width"></param>
        /// <param name="isHyaline"></param>
        /// <returns></returns>
        ApiResult<Image> GetQrCode(string token, string page, string scene, string lineColor, int width = 280, bool isHyaline = false);

        /// <summary>
        /// 得到Stream
        /// </summary>
        /// <param name="token"></param>
        /// <param name="page"></param>
        /// <param name="scene"></param>
        /// <param name="width"></param>
        /// <param name="lineColor"></param>
        /// <param name="autoColor"></param>
        /// <param name="isHyaline"></param>
        /// <returns></returns>
        ApiResult<Stream> GetQrCode(string token, string page, string scene,int width,string lineColor, bool autoColor = false, bool isHyaline = false);

        /// <summary>
        /// Sends a mini-program template message; formId comes from a form the user submitted.
        /// </summary>
        JsonObject SendWxAppMessage(string token, string openId, string templateId, string page, string formId, JsonObject data, string keyword);

        /// <summary>
        /// Sends an official-account template message that can open a mini-program page through
        /// wxAppId and wxAppPage.
        /// </summary>
        JsonObject SendWxMpMessage(string token, string openId, string mpAppid, string templateId, string url, string wxAppId, string wxAppPage, JsonObject data);


        /// <summary>
        /// 查询页面Path
        /// </summary>
        /// <param name="token"></param>
        /// <param name="keyword"></param>
        /// <param name="nextPageInfo"></param>
        /// <returns></returns>
        JsonObject SearchPages(string token, string keyword,string nextPageInfo="" );
        /// <summary>
        /// Submits a page path with its query string to the platform.
        /// </summary>
        JsonObject SubmitPage(string token, string path, string query);

        /// <summary>
        /// Copies source into target; the bool reports whether the copy succeeded.
        /// </summary>
        bool CopyStream(Stream source, Stream target);

    }
}
