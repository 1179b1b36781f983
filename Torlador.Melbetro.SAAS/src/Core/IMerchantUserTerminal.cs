using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// SAAS平台商户管理用户的的请求方的接口终端信息接口
    /// </summary>
    public interface IMerchantUserTerminal : ISAASRequestTerminal
    {
        /// <summary>
        /// 返回商户管理用户的Key
        /// </summary>
        string UserKey { get; }
        /// <summary>
        /// 返回商户管理用户的基本信息
        /// </summary>
        IMerchantUser MerchantUser { get; }
        /// <summary>
        /// 返回商户管理用户的所在的商户
        /// </summary>
        IMerchant Merchant { get; }
    }
}
