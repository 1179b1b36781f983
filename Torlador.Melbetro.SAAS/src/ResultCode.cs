/*
 * Internal numeric result codes, each paired with Chinese display text through a Text attribute.
 * Values are set explicitly, so reordering members changes nothing, but reusing a number makes two
 * names alias one value. Many texts hold a title and a detail part split by '|', with placeholders
 * such as {0} and {1} that expect their arguments in that order.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS
{
    internal enum ResultCode
    {
        /// <summary>
        /// The 33xx block starts here and runs without gaps to 3320 (MerchantNotFoundFromCache),
        /// after which numbering drops to 2777.
        /// </summary>
        [Text("商户未注册|商户信息不存在，请先完成商户信息登记", LangCode.zh_CN)]
        MerchNotExists = 3300,

        [Text("配置错误|类型【{0}】不存在。", LangCode.zh_CN)]
        ModelNotExists = 3301,

        [Text("服务不存在|{0}", LangCode.zh_CN)]
        ServiceNotExists = 3302,

        [Text("对象不存在|类型：{0}", LangCode.zh_CN)]
        ObjectNotExists = 3303,

        [Text("客户端不存在", LangCode.zh_CN)]
        NoClient = 3304,       


        /// <summary>
        /// RequestNoAuthorization, SdkAppNoAuthorization and WebAppNoAuthorization share one text,
        /// with {0} as the caller IP and {1} as the URL, so only the numeric code tells them apart.
        /// </summary>
        [Text("非法请求|未设置授权信息(来自IP：{0})\r\nURL:{1}", LangCode.zh_CN)]
        RequestNoAuthorization = 3305,

        [Text("非法请求|未设置授权信息(来自IP：{0})\r\nURL:{1}", LangCode.zh_CN)]
        SdkAppNoAuthorization = 3306,

        [Text("非法请求|未设置授权信息(来自IP：{0})\r\nURL:{1}", LangCode.zh_CN)]
        WebAppNoAuthorization = 3307,

        [Text("非法请求|域名未授权(来自IP：{0})\r\nURL：{1}", LangCode.zh_CN)]
        WebAppDomainNameNotAuthorized = 3308,

        /// <summary>
        /// Same wording as the three above, except that {1} stands alone without the URL label.
        /// </summary>
        [Text("非法请求|未设置授权信息(来自IP：{0})\r\n{1}", LangCode.zh_CN)]
        WxAppNoAuthorization = 3309,

        [Text("非法请求|访问的Host未授权(来自IP：{0})\r\nHost：{1}", LangCode.zh_CN)]
        HostAccessNotAuthorized = 3310,

        /// <summary>
        /// Takes three arguments: {0} the IP, {1} the URL and {2} the parse error.
        /// </summary>
        [Text("非法请求|授权信息解析失败(来自IP：{0})\r\nUrl:{1}\r\n错误：{2}", LangCode.zh_CN)]
        AuthorizationError = 3311,

        /// <summary>
        /// Its text is identical to IllegalAuthorizationWebSocket below, and only the code
        /// distinguishes the two.
        /// </summary>
        [Text("非法请求|授权信息不合法(来自IP：{0})\r\nURL:{1}", LangCode.zh_CN)]
        IllegalAuthorization = 3312,

        [Text("非法请求|授权信息不合法(来自IP：{0})\r\nURL:{1}", LangCode.zh_CN)]
        IllegalAuthorizationWebSocket = 3313,


        [Text("非法请求", LangCode.zh_CN)]
        IllegalRequestStateError = 3314,

        [Text("非法请求:{0}", LangCode.zh_CN)]
        IllegalRequestSessionError = 3315,

        /// <summary>
        /// Both placeholders name session fields; the text reads as "{0} is empty, or {1} is
        /// empty".
        /// </summary>
        [Text("Session信息不全|{0}为空,或{1}为空", LangCode.zh_CN)]
        SessionInfoError = 3316,


        [Text("缺少必要到Service服务|缺少服务：{0}", LangCode.zh_CN)]
        RequiredServiceMissing = 3317,

        /// <summary>
        /// {0} is the session data for which no merchant user was returned.
        /// </summary>
        [Text("未获取到对应商户用户|Session信息:{0}", LangCode.zh_CN)]
        GetMerchUserReturnNullBySession = 3318,


        [Text("访问被拒绝,API未授权。|{0}", LangCode.zh_CN)]
        ApiNotAuthorized = 3319,

        [Text("商户不存在|从缓存中未获取到商户信息，Key:{0}。", LangCode.zh_CN)]
        MerchantNotFoundFromCache = 3320,

        /// <summary>
        /// Numbering restarts at 2777 here and runs without gaps to 2846; giving a new member 2847
        /// keeps every value unique.
        /// </summary>
        [Text("您没有商户操作权限，请先注册。", LangCode.zh_CN)]
        MerchantRegistFirst = 2777,

        [Text("商户不存在|商户未注册，请联系客服。", LangCode.zh_CN)]
        MerchantNotFound = 2778,


        [Text("非法请求|Session与应用信息不一致", LangCode.zh_CN)]
        SessionNotFromUnionApp = 2779,

        [Text("非法请求|Session与所属商户不一致", LangCode.zh_CN)]
        SessionNotFromMerchant = 2780,


        [Text("API权限检查不通过，访问被拒绝", LangCode.zh_CN)]
        ApiPermissionCheckFailed = 2781,

        [Text("请求被拒绝|应用已关闭，UnionAppId:{0}", LangCode.zh_CN)]
        UnionAppIsClosed = 2782,

        [Text("非法请求|应用不存在，请求被拒绝(来自Ip:{0})，URL:{1}", LangCode.zh_CN)]
        UnionAppNotExists = 2783,

        [Text("请求被拒绝|非法客户端，UnionAppId:{0}", LangCode.zh_CN)]
        UnionAppNotFoundByAuthorization = 2784,

        [Text("应用授权验证失败|请求被拒绝(来自Ip:{0})，URL:{1}", LangCode.zh_CN)]
        UnionAppNotAuthorized = 2785,


        [Text("客户端授权审核中|UnionAppId:{0}", LangCode.zh_CN)]
        UnionAppNoExpireDate = 2786,

        [Text("客户端权限不足|客户端未被授权访问该接口，UnionAppId:{0}", LangCode.zh_CN)]
        UnionAppNotAllowedAccess = 2787,

        [Text("客户端类型错误|UnionAppId:{0}，类型：{1}", LangCode.zh_CN)]
        UnionAppTypeError = 2788,

        /// <summary>
        /// {0} is the UnionAppId and {1} the expiry date, on separate lines in the detail part.
        /// </summary>
        [Text("客户端授权已到期|UnionAppId:{0}\r\n到期日期：{1}", LangCode.zh_CN)]
        UnionAppAuthorizationExpired = 2789,

        [Text("客户端应用缓存信息不存在|UnionAppId:{0}", LangCode.zh_CN)]
        UnionAppNotInCache = 2790,

        
        [Text("未知应用类型|UnionAppId:{0}", LangCode.zh_CN)]
        UnknownUnionAppType = 2791,


        [Text("获取App时发送异常|{0}", LangCode.zh_CN)]
        GetAppException = 2792,


        [Text("非法请求，微信小程序不存在| UnionAppId:{0}", LangCode.zh_CN)]
        WxAppNotExists = 2793,


        /// <summary>
        /// 2794, 2795 and 2808 describe events rather than failures: startup registration and
        /// login, and a client execution log.
        /// </summary>
        [Text("SDK客户端在应用启动时注册并登录|{0}", LangCode.zh_CN)]
        SDKClientRegisterAndLoginOnStartup = 2794,

        [Text("SDK客户端在应用启动时登录|客户端{0}，{1}", LangCode.zh_CN)]
        SDKClientLoginOnStartup = 2795,

        [Text("SDK客户端在应用启动时登录异常|客户端{0}，{1}", LangCode.zh_CN)]
        SDKClientLoginError = 2796,

        [Text("SDK客户端获取配置信息失败|客户端{0}，远程返回空值", LangCode.zh_CN)]
        SDKClientGetSDKReferenceIsNull = 2797,

        [Text("SDK客户端未设置配置信息|ClientType:{0}", LangCode.zh_CN)]
        SDKClientNoSetting = 2798,
        
        [Text("SDK客户端配置信息有误|ClientType:{0},{1}", LangCode.zh_CN)]
        SDKClientSettingError = 2799,

        [Text("SDK客户端未设置登录地址|ClientType:{0}", LangCode.zh_CN)]
        SDKClientLoginUrlNotSetting = 2800,

        [Text("SDK客户端未设置客户端ID|ClientType:{0}", LangCode.zh_CN)]
        SDKClientIdNotSetting = 2801,

        [Text("SDK客户端未设置密钥|ClientType:{0}", LangCode.zh_CN)]
        SDKClientSecretNotSetting = 2802,

        [Text("SDK客户端未设置授权信息|ClientType:{0}", LangCode.zh_CN)]
        SDKClientAuhtorizationNotSetting = 2803,

        [Text("SDK客户端实例不存在|客户端：{0}", LangCode.zh_CN)]
        SDKClientInstanceNotFound = 2804,

        [Text("SDK客户端创建失败|客户端：{0}", LangCode.zh_CN)]
        SDKClientCreateFailure = 2805,

        /// <summary>
        /// Takes five arguments in order: SDK, login URL, ClientId, application, and a trailing
        /// detail after '==&gt;'. 2807 uses the same layout for exceptions.
        /// </summary>
        [Text("SDK客户端连接API服务器失败|客户端登录失败(SDK:{0})\r\n登录地址:{1}\r\nClientId:{2}\r\n应用:{3}\r\n==>{4}", LangCode.zh_CN)]
        SDKClientConnectApiHostFailed = 2806,

        [Text("SDK客户端连接API服务器发生异常|客户端登录异常(SDK:{0})\r\n登录地址:{1}\r\nClientId:{2}\r\n应用:{3}\r\n==>{4}", LangCode.zh_CN)]
        SDKClientConnectApiHostError = 2807,

        [Text("SDK客户端执行日志|内容:{0}\r\nURL:{1}\r\n客户端:{2}\r\nfrom ip{3}", LangCode.zh_CN)]
        SDKClientLog = 2808,

        [Text("SDK客户端不存在方法|{0}.{1}\r\n位置:{2}", LangCode.zh_CN)]
        SDKClientMethodNotEixsts = 2809,

        /// <summary>
        /// The text names the signature ConnectAsync(string loginUrl, string clientId, string
        /// clientSecret) whose absence it reports, and {0} adds context.
        /// </summary>
        [Text("SDK客户端代码错误|不存在方法：ConnectAsync(string loginUrl, string clientId, string clientSecret),{0}", LangCode.zh_CN)]
        SDKClientConnectAsyncMethodNotEixsts = 2810,

        [Text("SDK客户端方法执行返回失败|客户端:{0},方法:{1}\r\n应用:{2}\r\n==>{3}", LangCode.zh_CN)]
        SDKClientInvokeMethodReturnFailed = 2811,

        /// <summary>
        /// Argument order differs from 2811: here {0} is the exception message, followed by client,
        /// method and application.
        /// </summary>
        [Text("SDK客户端方法执行发生异常|异常信息：{0}\r\n客户端：{1},方法:{2}\r\n应用:{3}", LangCode.zh_CN)]
        SDKClientInvokeMethodError = 2812,

        [Text("SDK客户端方法执行返回空值|客户端：{0},方法:{1}执行,返回空值。应用:{2}", LangCode.zh_CN)]
        SDKClientInvokeMethodReturnNull = 2813,

        [Text("SDK客户端不存在或未授权|{0}", LangCode.zh_CN)]
        SdkAppNotEixsts = 2814,

        [Text("获取SdkApp发生异常|{0}", LangCode.zh_CN)]
        GetSdkAppFailed = 2815,

        [Text("Sdk客户端({0})注册失败|{1}", LangCode.zh_CN)]
        RegisterSDKFailed = 2816,

        

        [Text("Web应用不存在或未授权|{0}", LangCode.zh_CN)]
        WebAppNotExists = 2817,

        [Text("客户端授权已过期|{0}(ClientId:{1})授权已过期", LangCode.zh_CN)]
        AppAuthExpired = 2818,

        [Text("客户端授权验证失败|{0}(ClientId:{1})", LangCode.zh_CN)]
        AppAuthCheckFailed = 2819,

        /// <summary>
        /// Takes four arguments: name, ClientId, then two values printed as {2}-{3} on the next
        /// line.
        /// </summary>
        [Text("客户端授权无效|{0}(ClientId:{1})授权已过期\r\n{2}-{3}", LangCode.zh_CN)]
        AppAuthNotInPeriod = 2820,


        [Text("小程序验证失败|{0}", LangCode.zh_CN)]
        WxAppCheckedFailed = 2821,


        [Text("请求被拒绝|客户端没有授权的Controller，请求被拒绝", LangCode.zh_CN)]
        NoAuthorizedControllers = 2822,

        [Text("请求被拒绝|{0}未授权，请求被拒绝。\r\n授权清单：{1}", LangCode.zh_CN)]
        ControllerNotAuthorization = 2823,


        [Text("请求被拒绝|客户端不是SDKApp类型。\r\nUnionAppId：{0}", LangCode.zh_CN)]
        ClientIsNotSdkApp = 2824,


        /// <summary>
        /// 2825–2828 report middleware order. The text for 2825 requires AppAuthorizationMiddleWare
        /// to be enabled before the middleware named in {0}. 2826–2828 report that the SdkApp,
        /// WebApp or WxApp middleware is not enabled for the controller in {0}.
        /// </summary>
        [Text("中间件启动顺序错误|启用中间{0}时,必须在其之前启用AppAuthorizationMiddleWare中间件\r\nURL:{1}", LangCode.zh_CN)]
        AppAuthorizationMiddleWareNotUsing = 2825,

        [Text("中间件启动顺序错误|未启用SdkAppMiddleWare中间件\r\nController:{0}", LangCode.zh_CN)]
        SdkAppMiddleWareNotUsing = 2826,

        [Text("中间件启动顺序错误|未启用WebAppMiddleWare中间件\r\nController:{0}", LangCode.zh_CN)]
        WebAppMiddleWareNotUsing = 2827,

        [Text("中间件启动顺序错误|未启用WxAppMiddlerWare中间件\r\nController:{0}", LangCode.zh_CN)]
        WxAppMiddleWareNotUsing = 2828,

        [Text("克隆对象数据是发生异常|属性：{0}，错误：{1}", LangCode.zh_CN)]
        CloneObjectError = 2829,

        [Text("服务执行失败|执行服务{0}方法{1}失败\r\n{2}", LangCode.zh_CN)]
        AdapterServiceError = 2830,


        [Text("Bucket不存在({0})", LangCode.zh_CN)]
        BucketNotExsit = 2831,

        BucketProviderNoBucketKey = 2832,

        BucketProviderNotSupport = 2833,

        /// <summary>
        /// 2834–2837 report messaging failures with one detail argument each. 2838–2842 log
        /// messaging events: subscriptions, publisher registration, publish requests and inbound
        /// notifications.
        /// </summary>
        [Text("服务端开始接收消息发送异常|{0}", LangCode.zh_CN)]
        StartReceiveMessageError = 2834,

        [Text("消息类型注册失败|{0}", LangCode.zh_CN)]
        MessageTypeRegisterFailed = 2835,
        [Text("发布者注册失败|{0}", LangCode.zh_CN)]
        PublisherRegisterFailed = 2836,
        [Text("订阅者注册失败|{0}", LangCode.zh_CN)]
        SubscriberRegisterFailed = 2837,

        [Text("订阅消息|通道：{0}，消息处理程序：{1}", LangCode.zh_CN)]
        SubscriberRegister = 2838,

        [Text("发布者注册|通道：{0}，消息类型{1}，说明:{2}", LangCode.zh_CN)]
        PusblisherRregister = 2839,

        /// <summary>
        /// Takes five arguments: description, message type, message key, publish schedule and
        /// submission result.
        /// </summary>
        [Text("提交消息发布请求|描述：{0}\r\n===>详细信息：消息类型{1}，消息Key:{2}，发布计划:{3}\r\n===>提交结果:{4}", LangCode.zh_CN)]
        RequestPublishMessage = 2840,

        /// <summary>
        /// 2841 and 2842 share a four-argument layout whose last argument is the HTTP channel; only
        /// the source, server or client, differs.
        /// </summary>
        [Text("收到服务端消息报文|【{0}】Name：{1},FileName：{2}，\r\n  ==> By Channel（HTTP通道）:{3}", LangCode.zh_CN)]
        MessageNotifyFromServer = 2841,

        [Text("收到客户端消息报文|【{0}】Name：{1},FileName：{2}，\r\n  ==> By Channel（HTTP通道）:{3}", LangCode.zh_CN)]
        MessageNotifyFromClient = 2842,


        /// <summary>
        /// The last four codes carry Info_, Warn_ and Debug_ prefixes. The Debug_Value_Watch
        /// template {0}={1} renders the arguments "count" and 3 as "count=3".
        /// </summary>
        [Text("客户端登录|{0}", LangCode.zh_CN)]
        Info_LoginFromClient = 2843,

        [Text("功能未实现|{0}", LangCode.zh_CN)]
        Warn_NotImplemented = 2844,

        [Text("{0}={1}", LangCode.zh_CN)]
        Debug_Value_Watch = 2845,

        [Text("中间件调试|{0}", LangCode.zh_CN)]
        Debug_MiddleWare = 2846,

    }
}
