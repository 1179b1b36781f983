/*
 * Represents a request made by a logged-in member, adding member and merchant details to the
 * shared request context from SAASRequestTerminal. The constructor reads a SessionMember from the
 * session once, and every member-facing property then reads from that cached object. Merchant is
 * not set here; it is assigned afterwards through its internal setter. Without a session or a
 * merchant, the User* and Merchant* properties fall back to null, 0 or an empty string.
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
    class MemberTerminal: SAASRequestTerminal, IMemberTerminal
    {
        ISession _session;
        public ISessionMember Member { get; private set; }
        public IMerchant Merchant { get; internal set; }

        /// <summary>
        /// Reads Member directly, with no fallback like UserKey and UserId below, so it expects the
        /// session to have produced member data.
        /// </summary>
        public string MemberKey
        {
            get
            {
                return this.Member.Key;
            }
        }

        public long MemberId
        {
            get
            {
                return this.Member.Id;
            }
        }

        /// <summary>
        /// Overrides the base get-only property, which would otherwise return null; the
        /// null-conditional also yields null when no member was loaded.
        /// </summary>
        public override string UserKey
        {
            get
            {
                return Member?.Key;
            }
        }

        public long UserId
        {
            get
            {
                if (Member != null)
                    return Member.Id;
                return 0;
            }
        }

        public virtual string UserName
        {
            get 
            {
                if (Member != null)
                    return Member.NickName;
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

        public MemberTerminal(IApiService apiService, ISession memberSession, IRequestClientInfo clientInfo,
            bool checkToken, bool checkAuthorization)
            : base(apiService, clientInfo, checkToken, checkAuthorization)
        {
            this._session = memberSession;
            // Skipping GetData on a null session leaves Member null, and the guarded getters above
            // turn that into default values.
            if(this._session!=null)
                this.Member = this._session.GetData<SessionMember>();
        }
    }
}
