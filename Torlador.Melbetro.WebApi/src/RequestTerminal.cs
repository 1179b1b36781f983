/*
 * Holds the per-request client info, data owner and default language, all set once by the
 * constructor; RequestId and FromIp read through ClientInfo and are null when ClientInfo is null.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    class RequestTerminal : IRequestTerminal
    {
        #region 属性
        public string RequestId => ClientInfo?.RequestId;
        public string FromIp => ClientInfo?.ClientIp;
        public LangCode DefaultLang { get; private set; }
        public IRequestClientInfo ClientInfo { get; private set; }
        public IDataOwner DataOwner { get; private set; }
        #endregion

        public RequestTerminal(IRequestClientInfo clientInfo, IDataOwner dataOwner, LangCode lang)
        {
            ClientInfo = clientInfo;
            DataOwner = dataOwner;
            DefaultLang = lang;
        }
    }
}
