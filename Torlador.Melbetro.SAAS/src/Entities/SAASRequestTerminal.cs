/*
 * Base request context for the member and merchant-user terminals. It records the API service, the
 * client info, whether token and authorization checks are on, and a default language taken from
 * the client's first accepted language. The merchant and union-app sources are assigned later
 * through internal setters, and their getters throw unless authorization checking was enabled. The
 * Id and UnionAppId shortcuts return 0 or an empty string instead of throwing when checking is
 * off.
 */
using System;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Session;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.SAAS.Terminals;
using Torlador.Melbetro.SAAS.Session;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.SAAS.Entities
{
    [Serializable]
    public class SAASRequestTerminal : ISAASRequestTerminal
    {
        IMerchant _merch;
        IUnionApp _unionApp;

        public IApiService ApiService { get; private set; }

        public bool IsCheckToken { get; private set; }
        public bool IsCheckAuthorization { get; private set; }

        public LangCode DefaultLang { get; protected set; }

        public IMerchant FromMerchant
        {
            get
            {
                // Throws for terminals built with checkAuthorization false; FromMerchantId returns
                // 0 in that case instead.
                if (!IsCheckAuthorization)
                    throw new Exception("需要访问FromMerchant时，API必须未开启Authorization验证");
                return _merch;
            }
            internal set
            {
                _merch = value;
            }
        }

        public IUnionApp FromUnionApp
        {
            get
            {
                if (!IsCheckAuthorization)
                    throw new Exception("需要访问FromUnionApp时，API必须未开启Authorization验证");
                return _unionApp;
            }
            internal set
            {
                _unionApp = value;
            }
        }
        
        public IRequestClientInfo ClientInfo { get; protected set; }

        public string FromIp
        {
            get
            {
                return ClientInfo.ClientIp;
            }
        }

        public string FromUnionAppId
        {
            get
            {
                if (!IsCheckAuthorization)
                    return "";
                return FromUnionApp.UnionAppId;
            }
        }

        public long FromMerchantId
        {
            get 
            {
                if (!IsCheckAuthorization)
                    return 0;
                return FromMerchant.Id;
            }
        }

        /// <summary>
        /// The base versions are get-only auto-properties that nothing here assigns, so they return
        /// null and 0; MemberTerminal and MerchantUserTerminal override both.
        /// </summary>
        public virtual string UserKey { get; }

        public virtual long MerchantId { get; }

        public SAASRequestTerminal(IApiService apiService, IRequestClientInfo clientInfo,
            bool checkToken, bool checkAuthorization)
        {
            this.ApiService = apiService;
            this.IsCheckToken = checkToken;
            this.IsCheckAuthorization = checkAuthorization;
            this.ClientInfo = clientInfo;
            // Only the first Accept-Language entry is used. Each '-' becomes '_' before
            // conversion, so "zh-CN" turns into "zh_CN", and LangCode.en_US is passed as the
            // second argument. With no client info or no entries, DefaultLang keeps the enum's
            // default value.
            if (clientInfo != null && clientInfo.AcceptLanguage.Length > 0)
            {
                this.DefaultLang = clientInfo.AcceptLanguage[0].Replace('-','_').ConvertTo<LangCode>(LangCode.en_US);
            }          
        }
    }

}
