/*
 * Reads and writes the WeChat models (config, pay, refund and user records) through one IDBSession
 * given at construction. Config.GetConfig creates it and registers it with ServicesContainer. The
 * static constructor marks four model types for local caching before the type is first used.
 * Writes wrap SaveObject in Logger.InvokeInLog and log their failures instead of throwing them.
 * Reads go through MyType.GetObject, either by key or by a predicate.
 */
using Torlador.Ladder.Wechat.Core;
using Torlador.Ladder.Wechat.Models;
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Web;
using System.Linq.Expressions;
using Torlador.Melbetro;
namespace Torlador.Melbetro.Ladder
{
    /// <summary>
    /// 数据存储服务
    /// </summary>
    class DataStorage : Torlador.Melbetro.Core.BaseService, IWxDbStorage
    {
        /// <summary>
        /// Set once by the constructor; every instance method, including the instance InitialTable
        /// overloads, uses this session.
        /// </summary>
        public IDBSession DBSession { get; private set; }

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        #region 初始化表
        /// <summary>
        /// Runs once, before the first use of DataStorage, so all four model types are marked by
        /// MyType.CacheInLocal before any query.
        /// </summary>
        static DataStorage()
        {
            #region 本地缓存类型
            MyType.CacheInLocal<VxPayInfo>();
            MyType.CacheInLocal<VxRefundInfo>();
            MyType.CacheInLocal<VxUserInfo>();
            MyType.CacheInLocal<VxConfig>();
            #endregion

        }
        /// <summary>
        /// 初始化表
        /// </summary>
        /// <param name="_dbSession"></param>
        /// <param name="drop"></param>
        public static void InitialTable(IDBSession _dbSession, TableExistOperationType drop = TableExistOperationType.Drop)
        {
            // Creates the pay, refund and user tables; VxConfig gets no table here. The drop mode
            // defaults to TableExistOperationType.Drop and is passed to CreateTable unchanged.
            _dbSession.CreateTable(MyType.GetType<VxPayInfo>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<VxRefundInfo>().GetTableSchema(), drop);
            _dbSession.CreateTable(MyType.GetType<VxUserInfo>().GetTableSchema(), drop);
        }

        /// <summary>
        /// 初始化表
        /// </summary>
        /// <param name="drop"></param>
        public static void InitialTable<T>(IDBSession _dbSession, TableExistOperationType drop = TableExistOperationType.Drop) where T : IWechatModel, new()
        {
            // Creates the table for a single model type, which must implement IWechatModel and
            // have a parameterless constructor.
            _dbSession.CreateTable(MyType.GetType<T>().GetTableSchema(), drop);
        }

        /// <summary>
        /// 初始化表
        /// </summary>
        /// <param name="drop"></param>
        public void InitialTable(TableExistOperationType drop = TableExistOperationType.Drop)
        {
            // Forwards to the static overload with the stored session.
            InitialTable(DBSession, drop);
        }

        /// <summary>
        /// 初始化表
        /// </summary>
        /// <param name="drop"></param>
        public void InitialTable<T>(TableExistOperationType drop = TableExistOperationType.Drop) where T : IWechatModel, new()
        {
            InitialTable<T>(DBSession, drop);
        }
        #endregion

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="_dbSession">数据库Sesion</param>
        public DataStorage(IDBSession _dbSession) : base(false)
        {
            DBSession = _dbSession;
        }
        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// 获取微信公众号信息
        /// </summary>
        /// <param name="key">公众号标识Key</param>
        /// <returns></returns>
        public IWechatConfig GetWechatConfig(string key)
        {
            // Looks up a VxConfig by its key; the null argument is passed through to
            // MyType.GetObject as given.
            return MyType.GetObject<VxConfig>(DBSession, null, key);
        }
        /// <summary>
        /// 获取微信公众号信息
        /// </summary>
        /// <param name="appId">微信公众平台AppID</param>
        /// <returns></returns>
        public IWechatConfig GetWechatConfigByAppId(string appId)
        {
            // Looks up a VxConfig whose AppId equals appId.
            return MyType.GetObject<VxConfig>(DBSession, null, obj => obj.AppId == appId);
        }

        #region 支付、订单
        /// <summary>
        /// 新增支付信息
        /// </summary>
        /// <param name="info">支付信息</param>
        public void InsertPayInfo(IWxPayInfo info)
        {
            // Any exception is logged with this.User and swallowed, so the caller cannot tell
            // whether the insert succeeded. An info that is not a VxPayInfo becomes null in the
            // cast, and the resulting exception is caught and logged the same way.
            Logger.InvokeInLog((logger) =>
            {
                try
                {
                    (info as VxPayInfo).SetState(ObjectStateType.Added);
                    // The object is marked Added before SaveObject. The reassignment of info only
                    // changes the local parameter.
                    info = MyType.GetType<VxPayInfo>().SaveObject<VxPayInfo>(DBSession, info as VxPayInfo);
                }
                catch (System.Exception ex)
                {
                    logger.Error("新增支付信息失败：" + ex.Message, this.User, "", OperationType.ModifyData, LogSourceType.System);
                }
                return null;
            });
        }
        /// <summary>
        /// 更新支付信息
        /// </summary>
        /// <param name="info">支付信息</param>
        public void UpdatePayInfo(IWxPayInfo info)
        {
            Logger.InvokeInLog((logger) =>
            {
                try
                {
                    (info as VxPayInfo).SetState(ObjectStateType.Modified);
                    // This is the same SaveObject call as InsertPayInfo; the only difference is
                    // the Modified state set just before it.
                    MyType.GetType<VxPayInfo>().SaveObject<VxPayInfo>(DBSession, info as VxPayInfo);
                }
                catch (System.Exception ex)
                {
                    logger.Error("更新支付信息失败：" + ex.Message, this.User, "", OperationType.ModifyData, LogSourceType.System);
                }
                return null;
            });
        }
        /// <summary>
        /// 获取支付信息
        /// </summary>
        /// <param name="openId">OpenID</param>
        /// <param name="out_trade_no">商户交易流水号</param>
        /// <returns></returns>
        public IWxPayInfo GetPayInfo(string openId, string out_trade_no)
        {
            // Both the openId and the trade number must match.
            return MyType.GetObject<VxPayInfo>(DBSession, null, obj => obj.OpenId == openId && obj.OutTradeNo == out_trade_no);
        }
        #endregion

        #region 退款
        /// <summary>
        /// 新增退款信息
        /// </summary>
        /// <param name="info">支付信息</param>
        public void InsertRefundInfo(IWxRefundInfo info)
        {
            Logger.InvokeInLog((logger) =>
            {
                try
                {
                    (info as VxRefundInfo).SetState(ObjectStateType.Added);
                    // Marked Added before saving, and failures are logged the same way as in
                    // InsertPayInfo.
                    MyType.GetType<VxRefundInfo>().SaveObject<VxRefundInfo>(DBSession, info as VxRefundInfo);
                }
                catch (System.Exception ex)
                {
                    logger.Error("新增退款信息失败：" + ex.Message, this.User, "", OperationType.ModifyData, LogSourceType.System);
                }
                return null;
            });
        }
        /// <summary>
        /// 更新退款信息
        /// </summary>
        /// <param name="info">支付信息</param>
        public void UpdateRefundInfo(IWxRefundInfo info)
        {
            Logger.InvokeInLog((logger) =>
            {
                try
                {
                    (info as VxRefundInfo).SetState(ObjectStateType.Modified);
                    MyType.GetType<VxRefundInfo>().SaveObject<VxRefundInfo>(DBSession, info as VxRefundInfo);
                }
                catch (System.Exception ex)
                {
                    logger.Error("更新退款信息失败：" + ex.Message, this.User, "", OperationType.ModifyData, LogSourceType.System);
                }
                return null;
            });
        }
        /// <summary>
        /// 获取退款信息
        /// </summary>
        /// <param name="out_refund_no">退款流水号</param>
        /// <returns></returns>
        public IWxRefundInfo GetRefundInfo(string out_refund_no)
        {
            // Looks up a refund record by its refund number.
            return MyType.GetObject<VxRefundInfo>(DBSession, null, obj => obj.OutRefundNo == out_refund_no);
        }
        /// <summary>
        /// 根据订单获取退款信息
        /// </summary>
        /// <param name="out_trade_no">订单号</param>
        /// <returns></returns>
        public IWxRefundInfo GetRefundInfoByTradeNo(string out_trade_no)
        {
            // Looks up a refund record by its order number, not by its refund number.
            return MyType.GetObject<VxRefundInfo>(DBSession, null, obj => obj.OutTradeNo == out_trade_no);
        }
        #endregion
    }
}
