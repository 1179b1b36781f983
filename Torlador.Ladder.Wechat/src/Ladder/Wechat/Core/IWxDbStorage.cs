using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.BizModel;
using Torlador.Ladder.Wechat.Models;

namespace Torlador.Ladder.Wechat.Core
{
    /// <summary>
    /// Both InitialTable overloads default to TableExistOperationType.Drop. A call with no argument
    /// therefore takes the Drop path for tables that already exist, so pass another member
    /// explicitly when that is not wanted. GetPayInfo needs both openId and out_trade_no.
    /// GetRefundInfoByTradeNo returns a single record, so if one trade number has several refunds
    /// it yields at most one of them.
    /// </summary>
    public interface IWxDbStorage : IService
    {
        #region 字段预留地址

        /// <summary>
        /// 数据交换主库接口
        /// </summary>
        IDBSession DBSession { get; }

        #endregion

        #region 初始化
        /// <summary>
        /// 初始化微信扩展数据表
        /// </summary>
        /// <param name="drop"></param>
        void InitialTable(TableExistOperationType drop = TableExistOperationType.Drop);

        /// <summary>
        /// 初始化微信扩展数据表（单表）
        /// </summary>
        /// <param name="drop"></param>
        void InitialTable<T>(TableExistOperationType drop = TableExistOperationType.Drop) where T:IWechatModel,new();
        #endregion

        #region 配置
        /// <summary>
        /// 取得公众号配置信息
        /// </summary>
        /// <param name="key">公众号编号或者应该编号（授权）</param>
        /// <returns></returns>
        IWechatConfig GetWechatConfig(string key);

        /// <summary>
        /// 取得公众号配置信息（由AppId）
        /// </summary>
        /// <param name="appId"></param>
        /// <returns></returns>
        IWechatConfig GetWechatConfigByAppId(string appId);
        #endregion

        #region 微信支付
 
        /// <summary>
        /// 插入微信统一支付信息
        /// </summary>
        /// <param name="info"></param>
        void InsertPayInfo(IWxPayInfo info);

        /// <summary>
        /// 更新微信统一支付信息
        /// </summary>
        /// <param name="info"></param>
        void UpdatePayInfo(IWxPayInfo info);

        /// <summary>
        /// 取得微信统一支付信息
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="out_trade_no"></param>
        /// <returns></returns>
        IWxPayInfo GetPayInfo(string openId, string out_trade_no);
        #endregion

        #region 微信退款

        /// <summary>
        /// 插入微信退款信息
        /// </summary>
        /// <param name="info"></param>
        void InsertRefundInfo(IWxRefundInfo info);

        /// <summary>
        /// 更新微信退款信息
        /// </summary>
        /// <param name="info"></param>
        void UpdateRefundInfo(IWxRefundInfo info);

        /// <summary>
        /// 取得微信退款信息
        /// </summary>
        /// <param name="out_refund_no"></param>
        /// <returns></returns>
        IWxRefundInfo GetRefundInfo(string out_refund_no);

        /// <summary>
        /// 取得微信退款信息
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <returns></returns>
        IWxRefundInfo GetRefundInfoByTradeNo(string out_trade_no);
        #endregion


    }
}
