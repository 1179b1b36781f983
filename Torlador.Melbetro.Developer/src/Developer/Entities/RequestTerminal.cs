using Torlador.Melbetro.Core;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.Developer.Entities
{
    /// <summary>
    /// 开发辅助接口的请求终端：开发者（可为空）、客户端信息与来源IP
    /// </summary>
    public class RequestTerminal : IRequestTerminal
    {
        public IDeveloper Developer { get; private set; }
        public IRequestClientInfo ClientInfo { get; private set; }
        public LangCode DefaultLang { get; private set; } = LangCode.zh_CN;
        public string FromIp { get; private set; }
        public string RequestId => ClientInfo?.RequestId;
        public IDataOwner DataOwner => null;

        public RequestTerminal(IDeveloper developer, IRequestClientInfo clientInfo, string fromIp)
        {
            this.Developer = developer;
            this.ClientInfo = clientInfo;
            this.FromIp = fromIp;
            // the first Accept-Language entry, e.g. "en-US" becomes en_US; anything else keeps zh_CN
            if (clientInfo != null && clientInfo.AcceptLanguage.Length > 0)
            {
                DefaultLang = clientInfo.AcceptLanguage[0].Replace('-', '_').ConvertTo<LangCode>(LangCode.zh_CN);
            }
        }
    }
}
