using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;
using Tests.P001;
using Xunit;

namespace Tests.P007;

/// <summary>
/// 001's site as Web.config has it, which loads the Wechat plug-in (007), with the Wechat hosts' stand-in
/// (stubs/WechatHosts) where Web.config points them (started here when it does not answer there) and the vx_config row
/// of Web.config's configId. The plug-in reads these settings from Web.config itself, so they are not given on the
/// command line.
/// </summary>
public sealed class P007Site : P001Site, IDisposable
{
    public const string AppId = "wxp007", AppKey = "p007-app-secret", MerchId = "p007mch", PayKey = "p007-pay-key", AgentId = "p007-agent";
    public readonly string WechatHost;
    private readonly Process _hosts;

    public P007Site()
    {
        var settings = XDocument.Load(Path.Combine(Root, "Torlador.Melbetro.Web/Site/Web.config")).Descendants("appSettings").Elements("add")
            .ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"));
        WechatHost = settings["Wechat:ApiHost"];
        if (!Answers())
        {
            _hosts = Process.Start(new ProcessStartInfo("dotnet", $"{Path.Combine(Root, "stubs/WechatHosts/bin/Debug/net10.0/WechatHosts.dll")} --urls {WechatHost}")
                { RedirectStandardOutput = true, RedirectStandardError = true });
            WaitFor(Answers);
        }
        Scalar<object>("replace into web_vx_config (`key`, app_id, app_key, merch_id, pay_key, agent_id, agent_key) values (@k, @a, @ak, @m, @p, @g, 'p007-agent-key')",
            ("@k", settings["configId"]), ("@a", AppId), ("@ak", AppKey), ("@m", MerchId), ("@p", PayKey), ("@g", AgentId));
    }

    private bool Answers()
    {
        try { return new HttpClient().GetAsync(WechatHost + "/cgi-bin/token").Result != null; }
        catch (Exception) { return false; }
    }

    /// <summary>
    /// An action of the mini program (its requests name it in their Referer), of a signed-in user when a session is given.
    /// </summary>
    public JsonElement WxApp(string url, string session = null) =>
        Get(url + (session == null ? "" : $"&___key={session}"), $"https://servicewechat.com/{AppId}/1/page-frame.html");

    /// <summary>
    /// An unpaid order of the program for an open id: the plug-in's pay record, as the program stores it.
    /// </summary>
    public static string Order(string openId, string payKey = PayKey)
    {
        var orderSn = "P007-" + Guid.NewGuid().ToString("N").Substring(0, 12);
        Scalar<object>("insert into web_vx_pay_info (`key`, openid, outtradeno, totalfee, body, notifyurl, clientip, appid, merchid, paykey) " +
            "values (uuid(), @o, @n, 100, 'p007 order', 'http://127.0.0.1/WxPay/PayNotify', '127.0.0.1', @a, @m, @p)",
            ("@o", openId), ("@n", orderSn), ("@a", AppId), ("@m", MerchId), ("@p", payKey));
        return orderSn;
    }

    public static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));

    public new void Dispose()
    {
        if (_hosts != null && !_hosts.HasExited) _hosts.Kill(true);
        base.Dispose();
    }
}

[Collection("P001 sites")]
public class WechatTests : IClassFixture<P007Site>
{
    private readonly P007Site _site;

    public WechatTests(P007Site site) => _site = site;

    [Fact]
    public void TheJsApiPayInfoIsSignedWithThePrepayIdOfWechatPay()
    {
        var openId = "o" + Guid.NewGuid().ToString("N");
        var orderSn = P007Site.Order(openId);
        var pay = _site.WxApp($"WxPay/GetWxJsApiPayInfo?ordersn={orderSn}", _site.Login(openId)).GetProperty("data");

        var prepayId = P001Site.Scalar<string>("select prepayid from web_vx_pay_info where outtradeno = @n", ("@n", orderSn));
        Assert.StartsWith("wx", prepayId);
        Assert.Equal("prepay_id=" + prepayId, pay.GetProperty("package").GetString());
        Assert.Equal(P007Site.Md5($"appId={P007Site.AppId}&nonceStr={pay.GetProperty("nonceStr")}&package=prepay_id={prepayId}" +
            $"&signType=MD5&timeStamp={pay.GetProperty("timeStamp")}&key={P007Site.PayKey}"), pay.GetProperty("paySign").GetString());
    }

    [Fact]
    public void APayNoticeSignedWithTheMerchantKeyMarksTheOrderPaid()
    {
        var openId = "o" + Guid.NewGuid().ToString("N");
        var orderSn = P007Site.Order(openId);
        var fields = new SortedDictionary<string, string>(StringComparer.Ordinal)
        {
            ["appid"] = P007Site.AppId, ["mch_id"] = P007Site.MerchId, ["openid"] = openId, ["out_trade_no"] = orderSn, ["total_fee"] = "100",
            ["transaction_id"] = "4200" + Guid.NewGuid().ToString("N").Substring(0, 12), ["time_end"] = "20261213220000",
            ["nonce_str"] = "p007", ["return_code"] = "SUCCESS", ["result_code"] = "SUCCESS"
        };
        string Notify(string key)
        {
            var sign = P007Site.Md5(string.Join("&", fields.Select(f => $"{f.Key}={f.Value}")) + "&key=" + key);
            var xml = new XElement("xml", fields.Select(f => new XElement(f.Key, f.Value)), new XElement("sign", sign)).ToString();
            return _site.Text("WxPay/PayNotify", post: new StringContent(xml, Encoding.UTF8, "text/xml"));
        }

        Assert.Contains("FAIL", Notify("another-key"));
        Assert.Null(P001Site.Scalar<string>("select transactionid from web_vx_pay_info where outtradeno = @n", ("@n", orderSn)));

        Assert.Contains("<return_code><![CDATA[SUCCESS]]>", Notify(P007Site.PayKey));
        Assert.Equal(fields["transaction_id"], P001Site.Scalar<string>("select transactionid from web_vx_pay_info where outtradeno = @n", ("@n", orderSn)));
        var paid = _site.WxApp($"WxPay/GetWxJsApiPayInfo?ordersn={orderSn}", _site.Login(openId));
        Assert.Equal("104", paid.GetProperty("code").GetString());
        Assert.Equal($"订单({orderSn})已支付。", paid.GetProperty("msg").GetString());

        // an order placed under a merchant key of its own is paid with that key
        orderSn = fields["out_trade_no"] = P007Site.Order(openId, "p007-order-key");
        Assert.Contains("<return_code><![CDATA[SUCCESS]]>", Notify("p007-order-key"));
        Assert.Equal(fields["transaction_id"], P001Site.Scalar<string>("select transactionid from web_vx_pay_info where outtradeno = @n", ("@n", orderSn)));
    }

    [Fact]
    public void APayNoticeWhoseValuesHoldSpacesMarksTheOrderPaid()
    {
        var openId = "o" + Guid.NewGuid().ToString("N");
        var orderSn = P007Site.Order(openId);
        var fields = new SortedDictionary<string, string>(StringComparer.Ordinal)
        {
            ["appid"] = P007Site.AppId, ["attach"] = "gift box", ["mch_id"] = P007Site.MerchId, ["openid"] = openId, ["out_trade_no"] = orderSn,
            ["total_fee"] = "100", ["transaction_id"] = "4200" + Guid.NewGuid().ToString("N").Substring(0, 12), ["time_end"] = "20261213220000",
            ["nonce_str"] = "p007", ["return_code"] = "SUCCESS", ["result_code"] = "SUCCESS"
        };
        var sign = P007Site.Md5(string.Join("&", fields.Select(f => $"{f.Key}={f.Value}")) + "&key=" + P007Site.PayKey);
        var xml = new XElement("xml", fields.Select(f => new XElement(f.Key, f.Value)), new XElement("sign", sign)).ToString();

        Assert.Contains("<return_code><![CDATA[SUCCESS]]>", _site.Text("WxPay/PayNotify", post: new StringContent(xml, Encoding.UTF8, "text/xml")));
        Assert.Equal(fields["transaction_id"], P001Site.Scalar<string>("select transactionid from web_vx_pay_info where outtradeno = @n", ("@n", orderSn)));
    }

    [Fact]
    public void ARefundNoticeOfAClosedRefundLeavesTheRefundUnfinished()
    {
        var refundNo = "P007R-" + Guid.NewGuid().ToString("N").Substring(0, 12);
        P001Site.Scalar<object>("insert into web_vx_refund_info (`key`, appid, merchid, paykey, outrefundno, totalfee, refundfee, refundstatus) " +
            "values (uuid(), @a, @m, @p, @r, 100, 50, 'Submit')", ("@a", P007Site.AppId), ("@m", P007Site.MerchId), ("@p", P007Site.PayKey), ("@r", refundNo));
        using var aes = Aes.Create();
        aes.Key = Encoding.UTF8.GetBytes(P007Site.Md5(P007Site.PayKey).ToLower());
        var info = $"<root><out_refund_no>{refundNo}</out_refund_no><refund_status>REFUNDCLOSE</refund_status><refund_fee>50</refund_fee><total_fee>100</total_fee></root>";
        var xml = new XElement("xml", new XElement("return_code", "SUCCESS"), new XElement("appid", P007Site.AppId), new XElement("mch_id", P007Site.MerchId),
            new XElement("req_info", Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes(info), PaddingMode.PKCS7)))).ToString();

        Assert.Contains("<return_code><![CDATA[SUCCESS]]>", _site.Text("WxPay/RefundNotify", post: new StringContent(xml, Encoding.UTF8, "text/xml")));
        Assert.Equal("Submit", P001Site.Scalar<string>("select refundstatus from web_vx_refund_info where outrefundno = @r", ("@r", refundNo)));
    }

    [Fact]
    public void APageAddedForSearchIsFound()
    {
        var page = "pages/p007/" + Guid.NewGuid().ToString("N");
        Assert.Equal(0, _site.WxApp($"WxApp/AddSEO?page={page}&args=id=7").GetProperty("data").GetProperty("errcode").GetInt32());
        var found = _site.WxApp($"WxApp/Search?keyword={page}&nextPage=1").GetProperty("data").GetProperty("items");
        Assert.Equal("id=7", found.EnumerateArray().Single().GetProperty("query").GetString());
    }

    [Fact]
    public void AMiniProgramCodeIsWrittenAsAnImageOfTheSite()
    {
        // more calls than the two connections allowed to the Wechat host: each call's connection is given back
        foreach (var merchId in new[] { 7, 8, 7 })
        {
            var url = _site.WxApp($"WxApp/GetWxAppCode?merchId={merchId}&page=pages/p007/index&param=id7&color=red").GetProperty("data").GetProperty("imgUrl").GetString();
            Assert.StartsWith($"/upload/wxappcode/{merchId}/", url);
            var file = Path.Combine(_site.Root, "Torlador.Melbetro.Web/Site", url.TrimStart('/'));
            try
            {
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4));
                Assert.Equal(File.ReadAllBytes(file), _site.Client.GetByteArrayAsync(url.TrimStart('/')).Result);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    [Fact]
    public void TheLoginRedirectGivesACodeWhoseOpenIdTheBrokerGives()
    {
        var session = _site.Login("p007-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        var redirect = _site.Get($"WxApi/GetWxMpRedirectUrl?args=state-p007&___key={session}").GetProperty("data").GetProperty("data").GetString();
        // the broker's agent is that of the vx_config row of configId
        Assert.Contains($"appId={P007Site.AgentId}&", redirect);
        // the user signs in at the broker's page, which sends the browser back with a code
        var code = JsonDocument.Parse(new HttpClient().GetStringAsync(redirect).Result).RootElement.GetProperty("code").GetString();

        var openId = _site.Get($"WxApi/GetWxMpOpenId?code={code}&___key={session}").GetProperty("data").GetProperty("data").GetProperty("openId").GetString();
        Assert.StartsWith("o", openId);
    }
}
