using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using System;

namespace Torlador.Melbetro.SAAS.Terminals
{
    /// <summary>
    /// 请求终端
    /// </summary>
    public interface ISAASRequestTerminal : IRequestTerminal
    {
        /// <summary>
        /// 来自商户标识（BusinessKey）
        /// </summary>
        long FromMerchantId { get; }

        /// <summary>
        /// 来自商户
        /// </summary>
        IMerchant FromMerchant { get; }

        /// <summary>
        /// Union应用标识（对外AppId）
        /// </summary>
        string FromUnionAppId { get; }

        /// <summary>
        /// 来自应用
        /// </summary>
        IUnionApp FromUnionApp { get; }

        /// <summary>
        /// API Action 写入数据库维护接口
        /// </summary>
        IApiService ApiService { get; }

    }
}
