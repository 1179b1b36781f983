/*
 * Represents the terminal behind a web request, holding the client info and source IP, and picks a
 * default language from the client's first Accept-Language entry.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.WebApi.Core;
using System;

namespace Torlador.Melbetro.Logger.Entities
{
    public class RequestTerminal : IRequestTerminal
    {
        public IRequestClientInfo ClientInfo { get; private set; }
        public LangCode DefaultLang { get; private set; } = LangCode.zh_CN;
        public string FromIp { get; private set; }
        public string RequestId => ClientInfo?.RequestId;
        public IDataOwner DataOwner => null;

        public RequestTerminal(IRequestClientInfo clientInfo, string fromIp)
        {
            this.ClientInfo = clientInfo;
            this.FromIp = fromIp;
            // Only the first entry is used: "en-US" is tried as en_US, with zh_CN passed as the
            // fallback for a value ConvertTo cannot map.
            if (clientInfo != null && clientInfo.AcceptLanguage.Length > 0)
            {
                DefaultLang = clientInfo.AcceptLanguage[0].Replace('-', '_').ConvertTo<LangCode>(LangCode.zh_CN);
            }
        }
    }
}
