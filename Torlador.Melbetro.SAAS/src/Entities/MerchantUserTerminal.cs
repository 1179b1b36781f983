/*
 * Represents a request made under a merchant-user session, adding that user and the merchant to
 * the shared request context from SAASRequestTerminal. The constructor reads a SessionMerchUser
 * from the session once and keeps it in MerchantUser; UserKey, UserId and UserName derive from it.
 * MerchantId and MerchantName derive from Merchant, which has an internal setter and is not set
 * here. Without a session or merchant, these properties return null, 0 or an empty string.
 */
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Session;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.SAAS.Terminals;
using Torlador.Melbetro.SAAS.Session;

namespace Torlador.Melbetro.SAAS.Entities
{
    using Torlador.Melbetro.SAAS.Dto.Member;
    using System;

    [Serializable]
    class MerchantUserTerminal : SAASRequestTerminal, IMerchantUserTerminal
    {
        ISession _session;
        public ISessionMerchUser MerchantUser { get; private set; }
        public IMerchant Merchant { get; internal set; }

        /// <summary>
        /// Because this overrides the base member, code holding an SAASRequestTerminal reference
        /// gets this user's key rather than the base default of null.
        /// </summary>
        public override string UserKey
        {
            get
            {
                return MerchantUser?.Key;
            }
        }

        public long UserId
        {
            get
            {
                if (MerchantUser != null)
                    return MerchantUser.Id;
                return 0;
            }
        }

        public virtual string UserName
        {
            get
            {
                if (MerchantUser != null)
                    return MerchantUser.NickName;
                return "";
            }
        }

        public override long MerchantId
        {
            get
            {
                if (Merchant != null)
                    return Merchant.Id;
                return 0;
            }
        }

        public string MerchantName
        {
            get
            {
                if (Merchant != null)
                    return Merchant.Name;
                return "";
            }
        }

        public MerchantUserTerminal(IApiService apiService, ISession merchUserSession, IRequestClientInfo clientInfo,
            bool checkToken, bool checkAuthorization)
            : base(apiService, clientInfo, checkToken, checkAuthorization)
        {
            this._session = merchUserSession;
            if (this._session != null)
                this.MerchantUser = merchUserSession.GetData<SessionMerchUser>();
        }
    }
}
