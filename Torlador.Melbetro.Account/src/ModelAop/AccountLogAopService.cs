/*
 * After an account log row is inserted, copies its app id, IP and the current time onto the owning
 * account, then copies the IP and time onto the account's authorization for that app.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
// ModelAopService hands the data owner (IDataOwner, an IOwner) to its hooks
using IOwner = Torlador.Melbetro.ORM.Core.IDataOwner;

namespace Torlador.Melbetro.Account.ModelAop
{
    class AccountLogAopService : ORM.AOP.ModelAopService<Models.AccountLog>
    {

        protected override IDBSession DbSession => Config.GetConfig().DbSession;

        public override IMonitorInfo GetMonitorInfo()
        {
            return new MonitorInfo(this);
        }

        /// <summary>
        /// 插入后执行
        /// </summary>
        public override void OnInserted(IOwner owner, Models.AccountLog obj)
        {
            base.OnInserting(owner, obj);
            var srv = GetService<Account.Core.IAccountService>();
            {//更新核心账号
                var unacc = GetObject<Models.Account>(owner, p => p.Id == obj.AccountId);
                if (unacc == null)
                {
                    // A missing account ends the hook, so the app authorization is then not
                    // touched either.
                    return;
                }
                unacc.LastUnionAppId = obj.UnionAppId;
                unacc.LastIp = obj.FromIp;
                unacc.LastTime = System.DateTime.Now.ToLongTimeStamp();
                // The account is marked modified before saving, while the authorization below is
                // saved in the normal state.
                unacc.SetState(ORM.BizModel.ObjectStateType.Modify);
                this.SaveObject(owner,unacc,true);
            }

            {//更新关联账户
                // Matches on both account and app id, so only the authorization for the app named
                // in the log is updated.
                var unauth = GetObject<Models.AccountAppAuth>(owner, p => p.AccountId == obj.AccountId && p.UnionAppId == obj.UnionAppId);
                if (unauth == null)
                {
                    return;
                }
                unauth.LastIp = obj.FromIp;
                unauth.LastTime = DateTime.Now.ToLongTimeStamp();
                unauth.SetState(ORM.BizModel.ObjectStateType.Normal);
                this.SaveObject(owner, unauth, true);
            }
        }
    }
}
