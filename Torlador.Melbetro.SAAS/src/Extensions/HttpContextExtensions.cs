/*
 * Resolves per-request data from an HttpContext: authorization info, the union app, merchants
 * found through the union app, the member session or the merchant-user session, and web, WeChat
 * and SDK apps. Each is cached in HttpContext.Items under its own string key, so later calls in
 * the same request skip the lookup. The merchant-by-union-app lookup depends on the cached union
 * app, and the session-based merchant lookups depend on data from GetSessionData.
 * HandleMessageInHostAsync takes a POSTed message file, checks the channel and access token,
 * parses the message and passes it to the reply channel named inside it.
 */
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Session;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Extensions;
using System.Text.Json;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.SAAS.Hosts;
using Torlador.Melbetro.Client.Core;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.Message.Http;
using Torlador.Melbetro.Hook;
using WebApiRequestExtensions = Torlador.Melbetro.WebApi.Extensions.HttpRequestExtensions;
using Torlador.Melbetro.Message.WebSocket;
using Torlador.Melbetro.Message.Core;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Containers;
using WebApiContextExtensions = Torlador.Melbetro.WebApi.Extensions.HttpContextExtensions;
namespace Torlador.Melbetro.SAAS.Extensions;

public static partial class HttpContextExtensions
{
    /// <summary>
    /// 获取客户端请求授权信息
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public static IAuthorizationInfo? GetCurrentAuthorization(this HttpContext context)
    {
        // Caches whatever GetAuthorizationInfo returns, null included, so a request without
        // authorization is not parsed again; the cached object is cast to the concrete
        // AuthorizationInfo.
        object? data = null;
        if (context.Items.ContainsKey("__auth_info"))
        {
            context.Items.TryGetValue("__auth_info", out data);
        }
        else
        {
            data = context.Request.GetAuthorizationInfo();
            context.Items.TryAdd("__auth_info", data);
        }
        return (AuthorizationInfo?)data;
    }

    /// <summary>
    /// 获取客户端请求的联合应用
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public static IUnionApp? GetCurrentUnionApp(this HttpContext context)
    {
        object? data = null;
        if (context.Items.ContainsKey("__unionApp"))
        {
            context.Items.TryGetValue("__unionApp", out data);
        }
        else
        {
            data = context.Request.GetUnionAppByAuthorization();
            // Only a found union app is cached; a null result leaves no entry, so each later call
            // repeats GetUnionAppByAuthorization.
            if (data != null)
            {
                context.Items.TryAdd("__unionApp", data);
            }
        }
        return (IUnionApp?)data;
    }
    /// <summary>
    /// 获取请求的联合应用对应的商户
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public static IMerchant? GetCurrentMerchantByUnionApp(this HttpContext context)
    {
        object? data = null;
        if (context.Items.ContainsKey("__unapp_merchant"))
        {
            context.Items.TryGetValue("__unapp_merchant", out data);
            return (IMerchant?)data;
        }
        // Unlike the member and merchant-user variants, this one also caches a null merchant, so
        // once a union app exists the merchant lookup runs at most once per request; with no union
        // app, nothing is cached.
        var unionApp = context.GetCurrentUnionApp();
        if (unionApp == null)
        {
            return null;
        }
        data = context.Request.GetMerchant(unionApp);
        context.Items.TryAdd("__unapp_merchant", data);
        return (IMerchant)data;
    }
    /// <summary>
    /// 获取请求的应用会员商户(基于会员的商户KEY)
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public static IMerchant? GetCurrentMerchantByMember(this HttpContext context)
    {
        object? data = null;
        if (context.Items.ContainsKey("__member_merchant"))
        {
            context.Items.TryGetValue("__member_merchant", out data);
            return (IMerchant?)data;
        }
        SessionMember? sessionData = context.GetSessionData<SessionMember>();
        // A missing session or an empty MerchKey counts as no merchant, and nothing is cached, so
        // the check repeats on the next call.
        if (sessionData == null || string.IsNullOrEmpty(sessionData.MerchKey))
        {
            return null;
        }
        data = context.Request.GetMerchant(sessionData);
        if (data == null)
        {
            return null;
        }
        context.Items.TryAdd("__member_merchant", data);
        return (IMerchant)data;
    }
    /// <summary>
    /// 获取请求的应用会员商户(基于商户用户的商户KEY)
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public static IMerchant? GetCurrentMerchantByMerchUser(this HttpContext context)
    {
        object? data = null;
        if (context.Items.ContainsKey("__user_merchant"))
        {
            context.Items.TryGetValue("__user_merchant", out data);
            return (IMerchant?)data;
        }
        SessionMerchUser? sessionData = context.GetSessionData<SessionMerchUser>();
        // Same flow as the member variant, but keyed on the merchant user's OwnerMerchKey; null
        // results are not cached.
        if (sessionData == null || string.IsNullOrEmpty(sessionData.OwnerMerchKey))
        {
            return null;
        }
        data = context.Request.GetMerchant(sessionData);
        if (data == null)
        {
            return null;
        }
        context.Items.TryAdd("__user_merchant", data);
        return (IMerchant)data;
    }
    /// <summary>
    /// 获取请求的网页应用
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public static IWebApp? GetCurrentWebApp(this HttpContext context)
    {
        // Caches the result even when it is null, as the Referrer, WeChat and SDK app lookups
        // below also do.
        object? data = null;
        if (context.Items.ContainsKey("__webApp"))
        {
            context.Items.TryGetValue("__webApp", out data);
        }
        else
        {
            data = context.Request.GetWebApp();
            context.Items.TryAdd("__webApp", data);
        }
        return (IWebApp?)data;
    }

    /// <summary>
    /// 获取客户端请求的网页应用(基于请求的Referrer，与正常的GetCurrentWebApp是有区别的)
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public static IWebApp? GetCurrentWebAppByReferrer(this HttpContext context)
    {
        // Uses its own cache key, separate from __webApp, so the Referrer-based lookup and the
        // normal web app lookup never overwrite each other.
        object? data = null;
        if (context.Items.ContainsKey("__webApp_by_refer"))
        {
            context.Items.TryGetValue("__webApp_by_refer", out data);
        }
        else
        {
            data = context.Request.GetWebAppByReferrer();
            context.Items.TryAdd("__webApp_by_refer", data);
        }
        return (IWebApp?)data;
    }
    /// <summary>
    /// 获取请求的微信应用
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public static IWxApp? GetCurrentWxApp(this HttpContext context)
    {
        object? data = null;
        if (context.Items.ContainsKey("__wxApp"))
        {
            context.Items.TryGetValue("__wxApp", out data);
        }
        else
        {
            data = context.Request.GetWxApp();
            context.Items.TryAdd("__wxApp", data);
        }
        return (IWxApp?)data;
    }
    /// <summary>
    /// Looks up the WeChat app through GetWxAppByAppId and caches it under a key separate from
    /// GetCurrentWxApp's.
    /// </summary>
    public static IWxApp? GetCurrentWxAppByWechatAppId(this HttpContext context)
    {
        object? data = null;
        if (context.Items.ContainsKey("__wxApp_by_vxappid"))
        {
            context.Items.TryGetValue("__wxApp_by_vxappid", out data);
        }
        else
        {
            data = context.Request.GetWxAppByAppId();
            context.Items.TryAdd("__wxApp_by_vxappid", data);
        }
        return (IWxApp?)data;
    }
    /// <summary>
    /// 获取客户端请求的SDK应用
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public static ISDKApp? GetCurrentSdkApp(this HttpContext context)
    {
        object? data = null;
        if (context.Items.ContainsKey("__sdkApp"))
        {
            context.Items.TryGetValue("__sdkApp", out data);
        }
        else
        {
            data = context.Request.GetSdkApp();
            context.Items.TryAdd("__sdkApp", data);
        }
        return (ISDKApp?)data;
    }

    /// <summary>
    /// 在消息客户端处理消息
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public static async Task HandleMessageInHostAsync(this HttpContext context)
    {
        //接收消息
        var clientIp = context.Request.GetClientIp();
        // Any method other than POST is answered with NOT_SUPPLY, with the method and client IP in
        // the message, before any service is resolved.
        if (context.Request.Method != "POST")
        {
            await context.ResponseDataAsync("NOT_SUPPLY", false, "该接口不支持" + context.Request.Method + "请求,来自：" + clientIp, new { });
            return;
        }
        IMessageClientHostService httpApiClientService = ServicesContainer.GetService<IMessageClientHostService>();
        // The channel comes from the route and the access token from the query string; the message
        // host service checks both before the form is read.
        var channel = context.Request.RouteValues["channel"].ToString();
        var messageType = context.Request.RouteValues["messagetype"].ToString();
        var accesstoken = context.Request.Query["accesstoken"];
        var requestConfig = httpApiClientService.GetMessageHttpClientConfig();
        if (!httpApiClientService.CheckChannel(channel!))
        {
            await context.ResponseDataAsync("CHANNEL_ERROR", false, "非法通道", new { });
            return;
        }
        if (!httpApiClientService.CheckAccessToken(accesstoken!))
        {
            await context.ResponseDataAsync("TOKEN_ERROR", false, "非法请求", new { });
            return;
        }
        // The request must be form content with at least one file; only the first file, at index
        // 0, is logged and read.
        if (!context.Request.HasFormContentType || context.Request.Form.Files.Count == 0)
        {
            await context.ResponseDataAsync("NOTIFY_ERROR", false, "NO_MESSAGE", new { });
            return;
        }

        // Logs at debug level the trace identifier, the first file's form field name and file
        // name, and the request URL.
        new LogHook<ResultCode>(ResultCode.MessageNotifyFromServer,
                context.TraceIdentifier.ToString(), 
                context.Request.Form.Files[0].Name, 
                context.Request.Form.Files[0].FileName, 
                context.Request.Url()).Debug();
        // The body is awaited, so the final acknowledgement below is written only after this body
        // finishes.
        await Task.Run(async () =>
        {
            var bytes = context.GetUploadFileBytes(0);
            if (bytes.Length == 0)
            {
                await context.ResponseDataAsync("MESSAGE_NO_DATA", false, "消息数据为空", new { });
                Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff") + "-[MESSAGE_NO_DATA] 收到的消息数据为空");
                return;
            }
            // The message is parsed as coming from a client host, and its FromIp is replaced with
            // the IP seen on this request instead of any value carried in the payload.
            MessageEntity message = MessageEntity.Parse(bytes, MessageFromHostType.Client);
            message.FromIp = clientIp;//覆盖FromIp
            var channelHubService = ServicesContainer.GetService<IClientMessageSendChannelHubService>()!;
            // The reply channel named in the message is fetched from the hub as an
            // HttpApiClientMessageChannel and receives the message; the ! operators assume both
            // the hub service and the named channel exist.
            await channelHubService.GetChannel<HttpApiClientMessageChannel>(message.ReplayChannelName!)!.OnReceivedAsync(message);
        });
        await context.ResponseDataAsync("CLIENT_HAS_RECIVED_MESSAGE", true, "消息已收到", new { });
    }

}
