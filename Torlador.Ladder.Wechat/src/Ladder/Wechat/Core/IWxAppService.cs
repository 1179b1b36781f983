using System.Drawing;
using System.IO;

using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Ladder;
using Torlador.Hermes.Wechat.Services;


namespace Torlador.Ladder.Wechat.Core
{
    /// <summary>
    /// Every call except GetAccessToken and CopyStream takes the token as an argument, and the
    /// interface holds none. The GetQrCode overloads are chosen by argument types. A call with only
    /// token, page and scene resolves to the first overload, because lineColor is required in the
    /// others. After scene, a string lineColor selects the Image overload, and an int width selects
    /// the Stream overload, which also takes autoColor. In the Image overloads width defaults to
    /// 280, but in the Stream overload it must be given.
    /// </summary>
    public interface IWxAppService : IService
    {
        /// <summary>
        /// 获取微信小程序Token
        /// </summary>
        /// <param name="appID"></param>
        /// <param name="secret"></param>
        /// <returns></returns>
        ApiResult<AccessToken> GetAccessToken(string appID, string secret);

        /// <summary>
        /// 获取微信小程序码
        /// </summary>
        /// <param name="token"></param>
        /// <param name="page"></param>
        /// <param name="scene"></param>
        /// <param name="width"></param>
        /// <param name="isHyaline"></param>
        /// <returns></returns>
        ApiResult<Image> GetQrCode(string token, string page = null, string scene = null, int width = 280, bool isHyaline = false);

        /// <summary>
        /// 获取微信小程序码
        /// </summary>
        /// <param name="token"></param>
        /// <param name="page"></param>
        /// <param name="scene"></param>
        /// <param name="lineColor"></param>
        /// <param name="width"></param>
        /// <param name="isHyaline"></param>
        /// <returns></returns>
        ApiResult<Image> GetQrCode(string token, string page, string scene,  Color lineColor, int width = 280, bool isHyaline = false);

        /// <summary>
        /// 获取微信小程序码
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
        /// 获取小程序码
        /// </summary>
        /// <param name="token"></param>
        /// <param name="page"></param>
        /// <param name="scene"></param>
        /// <param name="width"></param>
        /// <param name="autoColor"></param>
        /// <param name="lineColor"></param>
        /// <param name="isHyaline"></param>
        /// <returns></returns>
        ApiResult<Stream> GetQrCode(string token, string page, string scene, int width, string lineColor, bool autoColor = false, bool isHyaline = false);

        /// <summary>
        /// 发送小程序模板消息
        /// </summary>
        /// <param name="token"></param>
        /// <param name="openId"></param>
        /// <param name="templateId"></param>
        /// <param name="page"></param>
        /// <param name="formId"></param>
        /// <param name="data"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        JsonObject SendWxAppMessage(string token, string openId, string templateId, string page, string formId, JsonObject data, string keyword);

        /// <summary>
        /// 发送公众号模板消息
        /// </summary>
        /// <param name="token"></param>
        /// <param name="openId"></param>
        /// <param name="mpAppid"></param>
        /// <param name="templateId"></param>
        /// <param name="url"></param>
        /// <param name="wxAppId"></param>
        /// <param name="wxAppPage"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        JsonObject SendWxMpMessage(string token, string openId, string mpAppid, string templateId, string url, string wxAppId, string wxAppPage, JsonObject data);

        /// <summary>
        /// 搜索小程序页面
        /// </summary>
        /// <param name="token"></param>
        /// <param name="keyword"></param>
        /// <param name="nextPageInfo"></param>
        /// <returns></returns>
        JsonObject SearchPages(string token, string keyword, string nextPageInfo = "");

        /// <summary>
        /// 提交小程序页面内容至搜索索引
        /// </summary>
        /// <param name="token"></param>
        /// <param name="path"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        JsonObject SubmitPage(string token, string path, string query);

        /// <summary>
        /// 流复制
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        bool CopyStream(Stream source, Stream target);
    }
}
