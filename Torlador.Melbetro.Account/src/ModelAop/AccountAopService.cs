/*
 * Hooks into the Account model's save and delete cycle. Before an insert or update it fills an
 * empty UnionCode. After either, it has IAccountService set up the account's encryption, and after
 * a delete it has that service remove it.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
// ModelAopService hands the data owner (IDataOwner, an IOwner) to its hooks
using IOwner = Torlador.Melbetro.ORM.Core.IDataOwner;
using Torlador.Melbetro.Helpers;

namespace Torlador.Melbetro.Account.ModelAop
{
    class AccountAopService : ORM.AOP.ModelAopService<Models.Account>
    {
        /// <summary>
        /// UnionCode时间前缀的起算时间戳（秒）
        /// </summary>
        private const int _TIME = 1742908577;//"2025-03-25 13:16:17 UTC"

        protected override IDBSession DbSession => Config.GetConfig().DbSession;

        public override IMonitorInfo GetMonitorInfo()
        {
            return new MonitorInfo(this);
        }

        public override bool OnInserting(IOwner owner, Models.Account obj)
        {
            if (string.IsNullOrEmpty(obj.UnionCode))
            {
                // The short timestamp minus _TIME is turned to text by ToBase36 and four random
                // characters from StringHelper are appended; an existing code is never replaced.
                var v = (System.DateTime.Now.ToShortTimeStamp() - _TIME).ToBase36();
                obj.UnionCode = v + StringHelper.GetRandomString(4,true,false,true,false);
            }
            return base.OnInserting(owner, obj);
        }
        public override bool OnUpdating(IOwner owner, Models.Account obj)
        {
            // Updates fill an empty code the same way, so rows saved without one gain it on their
            // next save.
            if (string.IsNullOrEmpty(obj.UnionCode))
            {
                var v = (System.DateTime.Now.ToShortTimeStamp() - _TIME).ToBase36();
                obj.UnionCode = v + StringHelper.GetRandomString(4, true, false, true, false);
            }
            return base.OnUpdating(owner, obj);
        }
        /// <summary>
        /// 插入后执行
        /// </summary>
        public override void OnInserted(IOwner owner, Models.Account obj)
        {
            base.OnInserted(owner,obj);

            var srv = GetService<Account.Core.IAccountService>();
            // The encryption data is set up after the base hook, here on insert and again on every
            // update below.
            srv.InitialAccountEncrypt(obj);
        }
        public override void OnUpdated(IOwner owner, Models.Account obj)
        {
            base.OnUpdated(owner, obj);
            var srv = GetService<Account.Core.IAccountService>();
            srv.InitialAccountEncrypt(obj);
        }
        public override void OnDeleted(IOwner owner, Models.Account obj)
        {
            base.OnDeleted(owner, obj);
            var srv = GetService<Account.Core.IAccountService>();
            srv.RemoveAccountEncrypt(obj);
        }
    }
}
