/*
 * Describes the caller of a request by pairing an account with its client info, exposing IP,
 * request id and names through null-tolerant getters and taking a default language from the
 * client's Accept-Language list.
 */
using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.WebApi.Core;
using LangCode = Torlador.Melbetro.Core.LangCode;

namespace Torlador.Melbetro.Account.Entities
{
    public class RequestTerminal : IRequestTerminal
    {
        public IAccount Account { get; private set; }
        public IRequestClientInfo ClientInfo { get; private set; }
        public LangCode DefaultLang { get; private set; }
        public string FromIp => ClientInfo?.ClientIp;
        public string RequestId => ClientInfo?.RequestId;
        public string LoginName => Account?.Key!;
        public string UserName => Account?.UnionCode!;

        /// <summary>
        /// 账户终端不做数据权限检查
        /// </summary>
        public IDataOwner DataOwner => null;

        /// <summary>
        /// 指定语言的终端
        /// </summary>
        public RequestTerminal(IAccount account, IRequestClientInfo clientInfo, LangCode lang) : this(account, clientInfo)
        {
            // The two-argument constructor runs first, so an explicit language overwrites whatever
            // it derived from the headers.
            this.DefaultLang = lang;
        }

        public RequestTerminal(IAccount account, IRequestClientInfo clientInfo)
        {
            this.Account = account;
            this.ClientInfo = clientInfo;
            if (clientInfo != null && clientInfo.AcceptLanguage.Length > 0)
            {
                // Only the first language is used, with hyphens turned to underscores (en-US
                // becomes en_US) and zh_CN passed to ConvertTo as its default argument; without
                // client info or languages DefaultLang keeps the enum default.
                this.DefaultLang = clientInfo.AcceptLanguage[0].Replace('-', '_').ConvertTo<LangCode>(LangCode.zh_CN);
            }
        }
    }
}
