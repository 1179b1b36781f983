using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.WebApi.Attributes;

namespace Torlador.Melbetro.Developer.Models
{
    /// <summary>
    /// 系统验证码客户端存储 |WEBAPI DESC|
    /// </summary>	
    [Serializable]
    [CURD(ModelCURDFlag.Read, typeof(Torlador.Melbetro.Developer.Controllers.DevopsController), false)]
    [Table("系统验证码", "dev_captcha")]
    class Captcha : BizObjectBase
    {
        #region 属性

        /// <summary>
        /// 应用ID
        /// </summary>
        [StringType("union_appid", "应用ID", 24, 40)]
        [Text("应用ID", LangCode.zh_CN)]
        public string UnionAppId { get; set; } = "";

        /// <summary>
        /// 使用者
        /// </summary>
        [StringType("user", "用户", 25, 100)]
        [Text("用户", LangCode.zh_CN)]
        public string User { get; set; } = "";

        /// <summary>
        /// 生成方式
        /// </summary>
        [StringType("channel", "获取方式", 32, 200)]
        [Text("获取方式", LangCode.zh_CN)]
        public string Channel { get; set; } = "";

        /// <summary>
        /// ACCESS_TOKEN
        /// </summary>
        [StringType("ac_token", "API访问令牌", 22, 40)]
        [Text("API访问令牌", LangCode.zh_CN)]
        public string AccessToken { get; set; } = "";

        /// <summary>
        /// 用途
        /// </summary>
        [StringType("usage", "用途", 26, 40)]
        [Text("用途", LangCode.zh_CN)]
        public string UsageType { get; set; }

        /// <summary>
        /// 展示方式
        /// </summary>
        [StringType("s_format", "展示方式", 28, 40)]
        [Text("展示方式", LangCode.zh_CN)]
        public CaptchaShowFormat ShowFormat { get; set; }

        /// <summary>
        /// 发送渠道
        /// </summary>
        [StringType("c_type", "发送渠道", 30, 40)]
        [Text("发送渠道", LangCode.zh_CN)]
        public string ChannelType { get; set; }

        /// <summary>
        /// 浏览器ID（客户端唯一标识）
        /// </summary>
        [StringType("browser_id", "浏览器ID", 36, 128)]
        [Text("浏览器ID", LangCode.zh_CN)]
        public string BrowserId { get; set; } = "";

        /// <summary>
        /// ONCE CODE
        /// </summary>
        [StringType("once", "Once Code", 38, 40)]
        [Text("Once Code", LangCode.zh_CN)]
        public string Once { get; set; } = "";

        /// <summary>
        /// STATE CODE
        /// </summary>
        [StringType("state", "State Code", 40, 40)]
        [Text("State Code", LangCode.zh_CN)]
        public string State { get; set; } = "";

        /// <summary>
        /// 失效时间
        /// </summary>
        [IntegerType("expired_time", "失效时间", 42, 13)]
        [Text("失效时间", LangCode.zh_CN)]
        public long ExpiredTime { get; set; }

        /// <summary>
        /// 来源IP
        /// </summary>
        [StringType("from_ip", "来源IP", 44, 40)]
        [Text("来源IP", LangCode.zh_CN)]
        public string FromIp { get; set; } = "";
        #endregion


    }
}
