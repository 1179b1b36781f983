using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.SAAS.Entities
{
    /// <summary>
    /// Cached app record; the UnionApp* members just mirror AppId, AppName and AppType, so setting
    /// those changes both views.
    /// </summary>
    internal class UnionApp : IUnionApp
    {
        ///<inheritdoc/>
        public string UnionAppId => this.AppId;

        ///<inheritdoc/>
        public string UnionAppName => this.AppName;

        ///<inheritdoc/>
        public ClientAppType UnionAppType => this.AppType;

        /// <summary>
        /// 密钥识别名
        /// </summary>
        public string Key { get; set; } = "";
        /// <summary>
        /// 商户识别名
        /// </summary>
        public string MerchKey { get; set; } = "";
        /// <summary>
        /// 应用编号
        ///多对一：SAAS_UnionApps.AppId
        /// </summary>
        public string AppId { get; set; } = "";
        /// <summary>
        /// 应用名称
        /// </summary>
        public string AppName { get; set; } = "";

        /// <summary>
        /// 短名称
        /// </summary>
        public string ShortName { get; set; } = "";

        /// <summary>
        /// 头像URL
        /// </summary>
        public string LogoUrl { get; set; } = "";
        /// <summary>
        /// 属主识别名
        /// </summary>
        public string OwnerKey { get; set; } = "";

        /// <summary>
        /// 应用类型
        /// </summary>
        public ClientAppType AppType { get; set; }

        /// <summary>
        /// 状态码
        /// </summary>
        public int AppStatus { get; set; }

        /// <summary>
        /// 授权码
        /// </summary>
        public string RecordNumber { get; set; } = "";
        /// <summary>
        /// 接入权限级别
        /// </summary>
        public ApiAccessLevel AccessLevel { get; set; }

        /// <summary>
        /// 默认语言
        /// </summary>
        public LangCode Lang { get; set; }

        /// <summary>
        /// 允许时长
        /// </summary>
        public int ExpireAt { get; set; }

        /// <summary>
        /// 是否关停
        /// </summary>
        public bool IsClosed { get; set; } = false;

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public long LastUpdateTime { get; set; }

        /// <summary>
        /// 开始时间
        ///格式：180000
        /// </summary>
        public int StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public int EndTime { get; set; }
    }
}
