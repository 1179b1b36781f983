/*
 * Holds the details of a client application attached to a request as a mutable class implementing
 * IRequestClientApp, with every string property starting as an empty string rather than null.
 */
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.SAAS.Entities
{
    class RequestClientApp : IRequestClientApp
    {
        /// <summary>
        /// 获取或设置 应用类型
        /// </summary>
        public ClientAppType AppType { get; set; }

        /// <summary>
        /// Starts as an empty string, so reading an unset key gives "" rather than null.
        /// </summary>
        public string Key { get; set; } = "";

        /// <summary>
        /// 获取或设置 应用所属商户
        /// </summary>
        public string MerchKey { get; set; } = "";

        /// <summary>
        /// 获取或设置 应用标识
        /// </summary>
        public string AppId { get; set; } = "";

        /// <summary>
        /// 获取或设置 应用状态
        /// </summary>
        public int AppStatus { get; set; }

        /// <summary>
        /// 获取或设置 应用名称
        /// </summary>
        public string AppName { get; set; } = "";
        public string ShortName { get; set; } = "";
        public string Logo { get; set; } = "";

        /// <summary>
        /// 获取或设置 访问权限级别
        /// </summary>
        public ApiAccessLevel AccessLevel { get; set; }

        public string OwnerKey { get; set; } = "";
        public string RecordNumber { get; set; } = "";
        public Torlador.Melbetro.Core.LangCode Lang { get; set; }
        /// <summary>
        /// This is a plain int, and this class does no expiry check of its own; IsClosed is a
        /// separate flag and is not derived from it.
        /// </summary>
        public int ExpireAt { get; set; }
        public bool IsClosed { get; set; }
        public long LastUpdateTime { get; set; }
    }
}
