using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// SAAS所使用请求终端增加对所属开放应用及商户的支持
    /// </summary>
    public interface ISAASRequestTerminal : IRequestTerminal
    {
        /// <summary>
        /// 所属商户的标识
        /// </summary>
        long FromMerchantId { get; }

        /// <summary>
        /// 所属商户的对象信息
        /// </summary>
        IMerchant FromMerchant { get; }
        /// <summary>
        /// 所属开放应用的标识
        /// </summary>
        string FromUnionAppId { get; }
        /// <summary>
        /// 所属开放应用的对象信息
        /// </summary>
        IUnionApp FromUnionApp { get; }
    }
}
