/*
 * Data-access contract for this layer: it creates tables, looks up WxAppConfig and WxMpConfig by
 * key or app id, and inserts, updates and fetches pay and refund records.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Ladder.Wechat;

namespace Torlador.Melbetro.Ladder.Core
{
    public interface ILadderDbSession : IService
    {
        /// <summary>
        /// With no argument, TableExistOperationType.Return is used; the generic overload accepts
        /// only ILadderModel types with a parameterless constructor.
        /// </summary>
        void InitialTable(TableExistOperationType drop = TableExistOperationType.Return);
        void InitialTable<T>(TableExistOperationType drop = TableExistOperationType.Return) where T : ILadderModel, new();
        IDBSession DBSession { get; }
        WxAppConfig GetWxAppConfig(string key);
        WxAppConfig GetWxAppConfigByAppId(string appId);
        WxMpConfig GetWxMpConfig(string key);
        WxMpConfig GetWxMpConfigByAppId(string appId);
        void InsertPayInfo(PayInfo info);
        void UpdatePayInfo(PayInfo info);
        PayInfo GetPayInfo(string openId, string out_trade_no);
        void InsertRefundInfo(RefundInfo info);
        void UpdateRefundInfo(RefundInfo info);
        RefundInfo GetRefundInfo(string out_refund_no);
        RefundInfo GetRefundInfoByTradeNo(string out_trade_no);
    }
}
