/*
 * Presents one web request as a terminal: it keeps the caller's client info and source IP, and
 * takes its default language from the first Accept-Language entry.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.ClientLogger.Entities;

public class RequestTerminal : IRequestTerminal, ITerminal
{
    public LangCode DefaultLang { get; private set; }

    public IRequestClientInfo ClientInfo { get; private set; }

    public string FromIp { get; private set; }

    public string RequestId => ClientInfo?.RequestId;

    public IDataOwner DataOwner => null;

    public RequestTerminal(IRequestClientInfo clientInfo, string fromIp)
    {
        ClientInfo = clientInfo;
        FromIp = fromIp;
        if (clientInfo != null && clientInfo.AcceptLanguage.Length != 0)
        {
            // Only the first entry counts. For example, "zh-CN" becomes "zh_CN" before conversion
            // to LangCode. With no entries or no client info, DefaultLang keeps its default.
            DefaultLang = clientInfo.AcceptLanguage[0].Replace('-', '_').ConvertTo<LangCode>();
        }
    }
}
