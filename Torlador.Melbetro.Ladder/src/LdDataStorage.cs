/*
 * Stores and reads WeChat payment records, refund records and app configurations through one
 * injected IDBSession. The static constructor registers type information for five model types with
 * MyType before any instance exists, and every read and save below goes through MyType. Writes
 * first set the model's object state to New or Modified, then call SaveObject inside InvokeInLog,
 * so a failure is logged under the current User and then rethrown. Reads fetch one object by key
 * or by a predicate on its fields.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Ladder.Core;
using Torlador.Melbetro.Ladder.Wechat;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ModelProvider;
using System;
using System.Linq.Expressions;

namespace Torlador.Melbetro.Ladder
{
    public class LdDataStorage : BaseService, ILadderDbSession
    {
        /// <summary>
        /// Set only by the constructor and shared by every query and save in this class.
        /// </summary>
        public IDBSession DBSession { get; private set; }

        public override ServiceProxcy Proxcy => ServiceProxcy.Local;

        #region Private
        /// <summary>
        /// Creates tables for the three record types; the two config types registered below get no
        /// table here. This static form takes an explicit session, so it can run without an
        /// instance. drop is passed straight to CreateTable and defaults to Drop.
        /// </summary>
        public static void InitialTable(IDBSession _dbSession, TableExistOperationType drop = TableExistOperationType.Drop)
        {
            _dbSession.CreateTable(MyType.GetType<PayInfo>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<RefundInfo>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<UserInfo>().GetTableSchema(), drop);
        }
        /// <summary>
        /// Creates the table for a single ladder model type.
        /// </summary>
        public static void InitialTable<T>(IDBSession _dbSession, TableExistOperationType drop = TableExistOperationType.Drop) where T : ILadderModel, new()
        {
            _dbSession.CreateTable(MyType.GetType<T>().GetTableSchema(), drop);
        }
        /// <summary>
        /// The instance forms forward to the static ones with this object's own session.
        /// </summary>
        public void InitialTable(TableExistOperationType drop = TableExistOperationType.Drop)
        {
            InitialTable(DBSession, drop);
        }
        public void InitialTable<T>(TableExistOperationType drop = TableExistOperationType.Drop) where T : ILadderModel, new()
        {
            InitialTable<T>(DBSession, drop);
        }
        #endregion
        /// <summary>
        /// Runs once, before the class is first used, so the calls below always act on model types
        /// already registered with MyType.
        /// </summary>
        static LdDataStorage()
        {
            MyType.CacheInLocal<PayInfo>();
            MyType.CacheInLocal<RefundInfo>();
            MyType.CacheInLocal<UserInfo>();
            MyType.CacheInLocal<WxAppConfig>();
            MyType.CacheInLocal<WxMpConfig>();
        }

        public LdDataStorage(IDBSession _dbSession):base(false)
        {
            this.DBSession = _dbSession;
        }

        /// <summary>
        /// Reports no monitor data; callers receive null.
        /// </summary>
        public override object GetMonitorInfo()
        {
            return null;
        }

        #region wechat
        #region Config
        /// <summary>
        /// Looks a config up by its key; GetWxAppConfigByAppId filters on the WxAppId field
        /// instead.
        /// </summary>
        public WxAppConfig GetWxAppConfig(string key)
        {
            return MyType.GetObject<WxAppConfig>(DBSession, key);
        }
        public WxAppConfig GetWxAppConfigByAppId(string appId)
        {
            return MyType.GetObject<WxAppConfig>(DBSession, obj => obj.WxAppId == appId);
        }
        public WxMpConfig GetWxMpConfig(string key)
        {
            return MyType.GetObject<WxMpConfig>(DBSession, key);
        }
        /// <summary>
        /// Filters on the AppId field, whereas the app config lookup above filters on WxAppId.
        /// </summary>
        public WxMpConfig GetWxMpConfigByAppId(string appId)
        {
            return MyType.GetObject<WxMpConfig>(DBSession, obj => obj.AppId == appId);
        }
        #endregion
        #region PayInfo

        /// <summary>
        /// Failures are logged and then rethrown to the caller. The returned saved object is
        /// assigned only to the local parameter, so the caller's reference is not replaced.
        /// </summary>
        public void InsertPayInfo(PayInfo info)
        {
            InvokeInLog(logger =>
            {
                try
                {
                    // New makes SaveObject insert this record.
                    info.SetState(ObjectStateType.New);

                    info = MyType.GetType<PayInfo>().SaveObject<PayInfo>(DBSession, info);
                }
                catch (System.Exception ex)
                {
                    logger.Error("新增支付信息失败：" + ex.Message, User, "", OperationType: Melbetro.Exception.OperationType.Post, SourceType: LogSourceType.CloudPlatform);
                    // throw; keeps the original exception and stack trace, so the caller sees the
                    // database error itself.
                    throw;
                }

                // InvokeInLog takes a function; this void method discards its null result.
                return null;
            });
        }

        /// <summary>
        /// Marks the record Modified so SaveObject updates rather than inserts. Errors are logged
        /// and rethrown, as with the insert.
        /// </summary>
        public void UpdatePayInfo(PayInfo info)
        {
            InvokeInLog(logger =>
            {
                try
                {
                    info.SetState(ObjectStateType.Modified);

                    MyType.GetType<PayInfo>().SaveObject<PayInfo>(DBSession, info);
                }
                catch (System.Exception ex)
                {
                    logger.Error("更新支付信息失败：" + ex.Message, User, "", OperationType: Melbetro.Exception.OperationType.Post, SourceType: LogSourceType.CloudPlatform);
                    throw;
                }

                return null;
            });
        }

        /// <summary>
        /// Both the payer's OpenId and the trade number must match, so a trade number stored under
        /// another payer is not found by this call.
        /// </summary>
        public PayInfo GetPayInfo(string openId, string out_trade_no)
        {
            return MyType.GetObject<PayInfo>(DBSession, obj => obj.OpenId == openId && obj.OutTradeNo == out_trade_no);
        }
        /// <summary>
        /// Refund insert and update work like the pay versions: state is set first, and failures
        /// are logged with a refund message and rethrown.
        /// </summary>
        public void InsertRefundInfo(RefundInfo info)
        {
            InvokeInLog(logger =>
            {
                try
                {
                    info.SetState(ObjectStateType.New);

                    MyType.GetType<RefundInfo>().SaveObject<RefundInfo>(DBSession, info);
                }
                catch (System.Exception ex)
                {
                    logger.Error("新增退款信息失败：" + ex.Message, User, "", OperationType: Melbetro.Exception.OperationType.Post, SourceType: LogSourceType.CloudPlatform);
                    throw;
                }

                return null;
            });
        }

        public void UpdateRefundInfo(RefundInfo info)
        {
            InvokeInLog(logger =>
            {
                try
                {
                    info.SetState(ObjectStateType.Modified);

                    MyType.GetType<RefundInfo>().SaveObject<RefundInfo>(DBSession, info);
                }
                catch (System.Exception ex)
                {
                    logger.Error("更新退款信息失败：" + ex.Message, User, "", OperationType: Melbetro.Exception.OperationType.Post, SourceType: LogSourceType.CloudPlatform);
                    throw;
                }

                return null;
            });
        }

        /// <summary>
        /// Finds a refund by its own refund number; the method below searches by the originating
        /// trade number.
        /// </summary>
        public RefundInfo GetRefundInfo(string out_refund_no)
        {
            return MyType.GetObject<RefundInfo>(this.DBSession, obj => obj.OutRefundNo == out_refund_no);
        }

        public RefundInfo GetRefundInfoByTradeNo(string out_trade_no)
        {
            return MyType.GetObject<RefundInfo>(this.DBSession, obj => obj.OutTradeNo == out_trade_no);
        }
        #endregion
        #endregion
    }
}
