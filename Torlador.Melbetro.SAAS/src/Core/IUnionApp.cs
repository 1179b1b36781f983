using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 开放平台应用的定义
    /// </summary>
    public interface IUnionApp
    {
        /// <summary>
        /// Key
        /// </summary>
        string Key { get; }
        /// <summary>
        /// 上次更新时间
        /// </summary>
        long LastUpdateTime { get; set; }
        /// <summary>
        /// 所属商家的标识
        /// </summary>
        string MerchKey { get; }
        /// <summary>
        /// 应用标识(WebAppId,WxAppId...)
        /// </summary>
        string UnionAppId { get; }

        /// <summary>
        /// 当前开放平台应用对名称
        /// </summary>
        string UnionAppName { get; }

        /// <summary>
        /// 应用类型
        /// </summary>
        UnionAppType UnionAppType { get; }
        /// <summary>
        /// 接入等级
        /// </summary>
        ApiAccessLevel AccessLevel { get; }
        /// <summary>
        /// 语言代码，SDK标示与指定语言文件相关的名称及密钥
        /// </summary>
        LangCode Lang { get; }

        /// <summary>
        /// 截止时间
        /// </summary>
        int ExpireAt { get; }

        /// <summary>
        /// 应用状态
        /// </summary>
        UnionAppStatus Status { get; }

        /// <summary>
        /// 关闭状态
        /// </summary>
        bool IsClosed { get; }
    }
}
