/*
 * Exposes three mini-program API actions: generating a mini-program code image and returning its
 * URL, searching mini-program pages, and submitting a page to the search index. Each action first
 * gets an access token the same way. It looks the token up in the cache channel under the app id
 * and drops the entry if it is past its expiry. Otherwise, or after dropping it, it requests a
 * fresh token from IWxAppService and caches it. If no token results, the action returns the B0015
 * error without calling the service.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Ladder;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Web.Prama;
using Torlador.Melbetro.Web.Service;

using Torlador.Hermes.Wechat.Services;

using Torlador.Ladder.Wechat.Core;

namespace Torlador.Ladder.Wechat.Controllers
{
    /// <summary>
    /// The app id from GetWxAppId doubles as the cache key for the token, so all three actions
    /// share one cached token per app.
    /// </summary>
    public class WxAppController : WxBaseController
    {
        #region 生成小程序码
        /// <summary>
        /// 获取微信小程序码
        /// </summary>
        /// <param name="logService"></param>
        /// <param name="wxAppService"></param>
        /// <param name="imageService"></param>
        /// <param name="cacheService">缓存服务</param>
        /// <param name="merchId">商户ID</param>
        /// <param name="page">小程序页面</param>
        /// <param name="param">小程序页面参数</param>
        /// <param name="color">小程序码颜色，可以是颜色名或者16进制的颜色值（可省略前面的#）</param>
        /// <returns></returns>
        [ApiService("生成小程序码", false, apiLogEnable: true)]
        [PramaRule("merchId", "商户ID", Min = 0, Max = 99999999, NotEmpty = false)]
        [PramaRule("page", "微信小程序页面", Min = 6, Max = 300, NotEmpty = true)]
        [PramaRule("param", "微信小程序页面参数", Min = 1, Max = 32, NotEmpty = false)]
        [PramaRule("color", "小程序码颜色", Min = 1, Max = 32, NotEmpty = true, DefauleValue = "000000")]
        public object GetWxAppCode(
            [Logger] ILogService logService,
            [Service] IWxAppService wxAppService,
            [Service] IImageService imageService,
            [Service] ICacheChannelService cacheService, 
            int merchId,string page,string param, string color)
        {
            // The token stays empty on a cache miss or an expired entry, and that is what triggers
            // the fetch below.
            var token = "";
            var appId = GetWxAppId();
            //从缓存中读取Token
            if (cacheService.Contains(appId))
            {
                var cache = cacheService.Get(appId);
                // An entry still present but past ExpireAt is removed here and then refetched
                // below.
                if (cache.ExpireAt > DateTime.Now)
                {
                    token = cache.GetData<string>();
                }
                else
                {
                    cacheService.Remove(appId);
                }
            }
            if (string.IsNullOrEmpty(token))
            {
                var accessToken = wxAppService.GetAccessToken(appId, GetWxAppKey());
                token = accessToken.ReturnData.Token;
                // The cache entry expires 15 minutes before the token does. A token valid for 120
                // minutes is served from cache for 105, so a cached token is never handed out in
                // its last 15 minutes.
                cacheService.PutData(appId, token, accessToken.ReturnData.ExpiresAt.AddMinutes(-15));
            }
            // An empty token here means the freshly fetched token was empty as well, so the action
            // stops with B0015.
            if (string.IsNullOrEmpty(token))
            {
                return new ErrorResult<ResultCode>(ResultCode.B0015);
            }
            // imgUrl stays empty when the code request fails, and the result then carries only the
            // message.
            var imgUrl = "";
            var colorKonwn = Color.FromName(color);
            // Named colors become six hex digits, so "Red" gives R=255, G=0, B=0 and thus
            // "FF0000". Any other string, such as the default "000000", is not a known name and is
            // passed on unchanged.
            var colorValue = colorKonwn.IsKnownColor ? $"{colorKonwn.R:X2}{colorKonwn.G:X2}{colorKonwn.B:X2}" : color;
            // Four arguments select the overload taking a string line color, so width stays at 280
            // and the background is not transparent. param is sent as the scene value.
            var qrCode = wxAppService.GetQrCode(token, page, param, colorValue);
            if(!qrCode.Success || !qrCode.ReturnSuccess)
            {
                // A failed request is only logged. The action still returns normally, with an
                // empty imgUrl.
                logService.Error(ResultCode.B0014, "", qrCode.ReturnMessage);
            }
            else 
            { 
                var image = qrCode.ReturnData;
                var stream = new MemoryStream();
                // The image is written into memory in its own RawFormat, and that stream is handed
                // to the upload under the merchant id.
                image.Save(stream, image.RawFormat);
                // The upload returns a storage key, which GetImageUrl resolves to the URL sent
                // back to the client.
                var key  = imageService.UploadWxAppCode(merchId, stream);
                imgUrl = imageService.GetImageUrl(key);
            }
            // ReturnMessage is included in both outcomes, so a client can show the service's
            // message when imgUrl is empty.
            return new { qrCode.ReturnMessage, imgUrl };
        }
        #endregion

        #region 小程序内容搜索
        /// <summary>
        /// 小程序内容搜索
        /// </summary>
        /// <param name="wxAppService"></param>
        /// <param name="cacheService">缓存服务</param>
        /// <param name="keyword">小程序页面</param>
        /// <param name="nextPage">小程序页面参数</param>
        /// <returns></returns>
        [ApiService("小程序内容搜索", false, apiLogEnable: true)]
        [PramaRule("keyword", "微信小程序页面", Min = 1, Max = 300, NotEmpty = true)]
        [PramaRule("nextPage", "微信小程序页面参数", Min = 1, Max = 300, NotEmpty = true)]
        public object Search(
            [Service] IWxAppService wxAppService, 
            [Service] ICacheChannelService cacheService, 
            string keyword, string nextPage)
        {
            // This is the same cache-then-fetch token sequence as in GetWxAppCode, keyed by app
            // id, with the same 15-minute early expiry.
            var token = "";
            var appId = GetWxAppId();
            
            //从缓存中读取Token
            if (cacheService.Contains(appId))
            {
                var cache = cacheService.Get(appId);
                if (cache.ExpireAt > DateTime.Now)
                {
                    token = cache.GetData<string>();
                }
                else
                {
                    cacheService.Remove(appId);
                }
            }
            if (string.IsNullOrEmpty(token))
            {
                var accessToken = wxAppService.GetAccessToken(appId, GetWxAppKey());
                token = accessToken.ReturnData.Token;
                cacheService.PutData(appId, token, accessToken.ReturnData.ExpiresAt.AddMinutes(-15));
            }
            if (string.IsNullOrEmpty(token))
            {
                return new ErrorResult<ResultCode>(ResultCode.B0015);
            }
            // The service's JSON is returned unchanged. nextPage is passed as the nextPageInfo
            // argument.
            return wxAppService.SearchPages(token,keyword, nextPage);
        }

        /// <summary>
        /// 添加小程序内页面至微信搜索索引
        /// </summary>
        /// <param name="wxAppService"></param>
        /// <param name="cacheService">缓存服务</param>
        /// <param name="page">小程序页面</param>
        /// <param name="args">小程序页面参数</param>
        /// <returns></returns>
        [ApiService("添加小程序内同搜索索引", false, apiLogEnable: true)]
        [PramaRule("page", "微信小程序页面", Min = 6, Max = 300, NotEmpty = true)]
        [PramaRule("args", "微信小程序页面参数", Min = 1, Max = 300, NotEmpty = true)]
        public object AddSEO(
            [Service] IWxAppService wxAppService,
            [Service] ICacheChannelService cacheService,
            string page, string args)
        {
            // The token sequence repeats here, and a token cached by any of the three actions is
            // reused by the others.
            var token = "";
            var appId = GetWxAppId();

            //从缓存中读取Token
            if (cacheService.Contains(appId))
            {
                var cache = cacheService.Get(appId);
                if (cache.ExpireAt > DateTime.Now)
                {
                    token = cache.GetData<string>();
                }
                else
                {
                    cacheService.Remove(appId);
                }
            }
            if (string.IsNullOrEmpty(token))
            {
                var accessToken = wxAppService.GetAccessToken(appId, GetWxAppKey());
                token = accessToken.ReturnData.Token;
                cacheService.PutData(appId, token, accessToken.ReturnData.ExpiresAt.AddMinutes(-15));
            }
            if (string.IsNullOrEmpty(token))
            {
                return new ErrorResult<ResultCode>(ResultCode.B0015);
            }
            // page is sent as the path and args as the query value, and the JSON result is
            // returned unchanged.
            return wxAppService.SubmitPage(token, page, args);
        }
        #endregion
    }
}
