using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Ladder.Core;
using Torlador.Melbetro.Ladder.Wechat;
using Torlador.Melbetro.ORM.Cache;
using Xunit;

namespace Tests.P002;

/// <summary>
/// The storage 002's pay service resolves from the container, holding its orders in memory.
/// </summary>
public class P002LadderDbSession : BaseService, ILadderDbSession
{
    public P002LadderDbSession() : base(false) { }
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;
    public override IMonitorInfo GetMonitorInfo() => null;
    public readonly System.Collections.Generic.List<PayInfo> Orders = new();
    public void InitialTable(TableExistOperationType drop = TableExistOperationType.Return) { }
    public void InitialTable<T>(TableExistOperationType drop = TableExistOperationType.Return) where T : ILadderModel, new() { }
    public IDBSession DBSession => null;
    public WxAppConfig GetWxAppConfig(string key) => null;
    public WxAppConfig GetWxAppConfigByAppId(string appId) => null;
    public WxMpConfig GetWxMpConfig(string key) => null;
    public WxMpConfig GetWxMpConfigByAppId(string appId) => null;
    public void InsertPayInfo(PayInfo info) => Orders.Add(info);
    public void UpdatePayInfo(PayInfo info) { }
    public PayInfo GetPayInfo(string openId, string out_trade_no) => Orders.FirstOrDefault(o => o.OpenId == openId && o.OutTradeNo == out_trade_no);
    public void InsertRefundInfo(RefundInfo info) { }
    public void UpdateRefundInfo(RefundInfo info) { }
    public RefundInfo GetRefundInfo(string out_refund_no) => null;
    public RefundInfo GetRefundInfoByTradeNo(string out_trade_no) => null;
}

[Collection(Tests.P013.P013App.Name)]
public class PayServiceTests
{
    [Fact]
    public void APayNoticeIsVerifiedWithTheMerchantKeyOfItsOrderAndRecorded()
    {
        // the MyType cache, as an ORM application registers it
        var hub = ServicesContainer.GetService<ICacheChannelHubService>();
        if (hub.GetCacheChannel("FOR_MYTYPE") == null)
        {
            hub.AddCacheChannel("FOR_MYTYPE", MyTypeCacheService.DefaultProvider, "MyType缓存通道");
            ServicesContainer.AddServices(new MyTypeCacheService("FOR_MYTYPE"));
        }
        var storage = new P002LadderDbSession();
        ServicesContainer.AddServices(storage);
        var service = new PayService("p002mch", "p002-service-key", "wxp002");
        // an order under the service's own merchant, and one placed through an overload under another merchant key
        foreach (var (orderSn, merchId, payKey) in new[] { ("P002-1", "p002mch", "p002-service-key"), ("P002-2", "p002other", "p002-order-key") })
        {
            storage.Orders.Add(new PayInfo(merchId, payKey, "wxp002", "o002", orderSn, 100, "p002 order", "http://127.0.0.1/notify", "", "127.0.0.1"));
            var fields = new[] { ("appid", "wxp002"), ("mch_id", merchId), ("openid", "o002"), ("out_trade_no", orderSn), ("result_code", "SUCCESS"),
                ("return_code", "SUCCESS"), ("total_fee", "100"), ("transaction_id", "4200" + orderSn) };
            var sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => $"{f.Item1}={f.Item2}")) + "&key=" + payKey)));
            var xml = new XElement("xml", fields.Select(f => new XElement(f.Item1, f.Item2)), new XElement("sign", sign)).ToString();

            var notice = service.SetPayNotifyInfo(xml);

            Assert.True(notice.Success, notice.GetReturnXml());
            Assert.Equal("4200" + orderSn, storage.GetPayInfo("o002", orderSn).TransactionId);
        }
    }
}
