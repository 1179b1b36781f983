/*
 * Enumerations with display text attached through the Text attribute: ResultCode lists outcomes
 * and errors of app authorization and middleware checks, LengthUnit and WeightUnit name
 * measurement units, ProductStatus gives product life-cycle stages and MerchUserStatus gives
 * merchant user states. Each ResultCode text is a heading and a detail separated by a pipe, and
 * the detail carries numbered placeholders such as {0} and {1}.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.Attributes;

namespace Torlador.PelroLix.Core
{
    /// <summary>
    /// Internal, so these codes are visible only inside this assembly; values run from 0 to 18 with
    /// no gaps.
    /// </summary>
    internal enum ResultCode
    {
        [Text("服务不存在|{0}")]
        ServiceNotExists = 0,
        [Text("缺少必要到Service服务|缺少服务：{0}")]
        RequiredServiceMissing = 1,
        [Text("客户端应用缓存信息不存在|UnionAppId:{0}")]
        UnionAppNotInCache = 2,

        [Text("未知应用类型|UnionAppId:{0}")]
        UnknownUnionAppType = 3,
        /// <summary>
        /// Two placeholders: {0} is the UnionAppId and {1} the app's type.
        /// </summary>
        [Text("客户端类型错误|UnionAppId:{0}，类型：{1}")]
        UnionAppTypeError = 4,

        /// <summary>
        /// The detail names the middleware in {0} and the request URL in {1} on a second line, and
        /// says AppAuthorizationMiddleWare must be enabled before it.
        /// </summary>
        [Text("中间件启动顺序错误|启用中间{0}时,必须在其之前启用AppAuthorizationMiddleWare中间件\r\nURL:{1}")]
        AppAuthorizationMiddleWareNotUsing = 5,
        [Text("请求被拒绝|客户端没有授权的Controller，请求被拒绝")]
        NoAuthorizedControllers = 6,
        /// <summary>
        /// {0} is the refused controller and {1} the list of authorized controllers, placed on its
        /// own line.
        /// </summary>
        [Text("请求被拒绝|{0}未授权，请求被拒绝。\r\n授权清单：{1}")]
        ControllerNotAuthorization = 7,

        /// <summary>
        /// Takes four arguments in order: client, method, app and, after the arrow, a fourth value.
        /// </summary>
        [Text("SDK客户端方法执行返回失败|客户端:{0},方法:{1}\r\n应用:{2}\r\n==>{3}")]
        SDKClientInvokeMethodReturnFailed = 8,

        [Text("SDK客户端不存在或未授权|{0}")]
        SdkAppNotEixsts = 9,
        [Text("获取SdkApp发生异常|{0}")]
        GetSdkAppFailed = 10,
        [Text("Sdk客户端({0})注册失败|{1}")]
        RegisterSDKFailed = 11,
        [Text("非法请求，微信小程序不存在| UnionAppId:{0}")]
        WxAppNotExists = 12,
        [Text("Web应用不存在或未授权|{0}")]
        WebAppNotExists = 13,
        /// <summary>
        /// {0} is the source IP and {1} the URL, on separate lines.
        /// </summary>
        [Text("非法请求|域名未授权(来自IP：{0})\r\nURL：{1}")]
        WebAppDomainNameNotAuthorized = 14,
        /// <summary>
        /// 客户端授权已过期
        /// </summary>
        [Text("客户端授权已过期|{0}(ClientId:{1})授权已过期")]
        AppAuthExpired = 15,
        /// <summary>
        /// Unlike AppAuthExpired it takes four arguments: name, ClientId and two more values joined
        /// by a hyphen on a second line.
        /// </summary>
        [Text("客户端授权无效|{0}(ClientId:{1})授权已过期\r\n{2}-{3}")]
        AppAuthNotInPeriod = 16,

        [Text("小程序验证失败|{0}")]
        WxAppCheckedFailed = 17,

        [Text("中间件调试|{0}")]
        Debug_MiddleWare = 18,


    }

    /// <summary>
    /// 尺寸测量特征
    /// </summary>
    public enum LengthUnit
    {
        /// <summary>
        /// Zero is the default of any enum field, so an unset length unit reads as None; the other
        /// members count up from 1 to 5 as distinct codes, not bits to combine (Inch is 3, the same
        /// number as MM and CM ORed).
        /// </summary>
        [Text("未设置")]
        None = 0,

        /// <summary>
        /// 毫米
        /// </summary>
        [Text("毫米")]
        MM = 0b000_0001,
        /// <summary>
        /// 厘米
        /// </summary>
        [Text("厘米")]
        CM = 0b000_0010,
        /// <summary>
        /// 英寸
        /// </summary>
        [Text("英寸")]
        Inch = 0b000_0011,
        /// <summary>
        /// 米
        /// </summary>
        [Text("米")]
        M = 0b000_0100,
        /// <summary>
        /// 千米
        /// </summary>
        [Text("千米")]
        KM = 0b000_0101
    }

    /// <summary>
    /// 重量测量特征
    /// </summary>
    public enum WeightUnit
    {
        /// <summary>
        /// As with LengthUnit, zero marks an unset unit and the members run 1 to 6 as plain codes.
        /// </summary>
        [Text("未设置")]
        None = 0,

        /// <summary>
        /// 毫克
        /// </summary>
        [Text("毫克")]
        Milligram = 0b000_0001,
        /// <summary>
        /// 盎司
        /// </summary>
        [Text("盎司")]
        Ounces = 0b000_0010,
        /// <summary>
        /// 磅
        /// </summary>
        [Text("磅")]
        Pound = 0b000_0011,
        /// <summary>
        /// 克
        /// </summary>
        [Text("克")]
        Gram = 0b000_0100,
        /// <summary>
        /// 千克
        /// </summary>
        [Text("千克")]
        Kilogram = 0b000_0101,
        /// <summary>
        /// 吨
        /// </summary>
        [Text("吨")]
        Tonne = 0b000_0110
    }

    /// <summary>
    /// 产品特征：16进制，前4为基数，后4为细分类
    /// 0x0000
    /// </summary>
    public enum ProductStatus
    {
        /// <summary>
        /// 开发
        /// </summary>
        [Text("开发")]
        Introduction = 0x0000,
        /// <summary>
        /// 成长
        /// </summary>
        [Text("成长")]
        Growth = 0x0001,
        /// <summary>
        /// 成熟
        /// </summary>
        [Text("成熟")]
        Maturity = 0x0002,
        /// <summary>
        /// 衰退
        /// </summary>
        [Text("衰退")]
        Decline = 0x0003,
        /// <summary>
        /// 退市
        /// </summary>
        [Text("退市")]
        Off = 0x0004
    }

    /// <summary>
    /// 用户状态
    /// </summary>
    public enum MerchUserStatus
    {
        /// <summary>
        /// 被禁用
        /// </summary>
        [Text("禁用")]
        Black = -1,

        /// <summary>
        /// 正常状态
        /// </summary>
        [Text("正常")]
        Normal = 0,

        /// <summary>
        /// 审核中
        /// </summary>
        [Text("待审核")]
        Uncheck = 1,
        /// <summary>
        /// 活跃中
        /// </summary>
        [Text("活跃")]
        Effective = 2,
        /// <summary>
        /// 被停用
        /// </summary>
        [Text("被停用")]
        Stop = 3
    }
}
