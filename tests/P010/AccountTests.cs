using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Tests.P009;
using Tests.P013;
using Torlador.Melbetro.Account;
using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Account.Models;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi.Core;
using Xunit;

namespace Tests.P010;

/// <summary>
/// The Account plug-in (010) as the start program serves it (/Account/... of Server.Account.AccountController), for
/// the first client app of the settings. What a mail, SMS or captcha image would carry is read from the plug-in.
/// </summary>
[Collection(P013App.Name)]
public class AccountTests : IClassFixture<P009Server>
{
    private const string AppId = "a1b2c3d4e5f60718293a4b5c6d7e8f90";
    private const string OtherAppId = "b2c3d4e5f60718293a4b5c6d7e8f90a1";
    private readonly P009Server _server;

    public AccountTests(P009Server server)
    {
        _server = server;
    }

    private JsonElement Post(string url, Dictionary<string, string> form = null, string token = null, HttpContent content = null)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content ?? new FormUrlEncodedContent(form ?? new()) };
        request.Headers.Add("X-Requested-With", "XMLHttpRequest");
        request.Headers.Add("clientId", AppId);
        if (token != null) request.Headers.Add("token", token);
        var text = _server.Client.Send(request).Content.ReadAsStringAsync().Result;
        return text.StartsWith("{") ? JsonDocument.Parse(text).RootElement : JsonDocument.Parse(JsonSerializer.Serialize(text)).RootElement;
    }

    private static IRequestClientApp App(string appId = AppId) => ServicesContainer.GetService<IAccountAdapterService>().GetClientAppAsync(appId).Result;

    private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N");

    /// <summary>what the SMS of GetCaptcha carried</summary>
    private static string SentCaptcha(string channel, string browserId, CaptchaUsageType usage = CaptchaUsageType.MemberUserLogin)
        => ServicesContainer.GetService<IAccountService>().GetCaptcha(App(), usage, channel, browserId).State;

    private string SignInByPhone(string phone)
    {
        var browserId = Unique("browser-");
        Assert.True(Post("Account/GetCaptcha", new() { ["usageType"] = "MemberUserLogin", ["user"] = phone, ["channelType"] = "PhoneNumber", ["browserId"] = browserId }).GetProperty("success").GetBoolean());
        var result = Post("Account/LoginByCaptcha", new() { ["captcha"] = SentCaptcha(phone, browserId), ["captchaChannel"] = phone, ["browserId"] = browserId });
        return result.GetProperty("data").GetProperty("token").GetString();
    }

    private static string NewPhone() => "139" + Random.Shared.Next(10000000, 99999999);

    [Fact]
    public void AnSmsCaptchaSignsInAndMakesTheAccountOnFirstUse()
    {
        var phone = NewPhone();

        Assert.False(string.IsNullOrEmpty(SignInByPhone(phone)));

        var account = ServicesContainer.GetService<IAccountService>().GetAccountByPhoneNumber(phone);
        // the account's code is made on insert (AccountAopService), the sign-in is copied onto it from its log (AccountLogAopService)
        Assert.Matches("^[0-9A-Z]{9}$", account.UnionCode);
        Assert.Equal(AppId, account.LastUnionAppId);
    }

    [Fact]
    public void TheAdminApiAndTheTestActionAskForASession()
    {
        // a client that has signed in nowhere (the server's client keeps the session cookies of the other tests)
        var anonymous = new HttpClient(new HttpClientHandler { UseCookies = false }) { BaseAddress = _server.Client.BaseAddress };
        string Code(HttpMethod method, string url)
        {
            var request = new HttpRequestMessage(method, url);
            request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            return JsonDocument.Parse(anonymous.Send(request).Content.ReadAsStringAsync().Result).RootElement.GetProperty("code").GetString();
        }

        Assert.Equal("W2112", Code(HttpMethod.Post, "account/Admin/Save/p010"));
        Assert.Equal("W2112", Code(HttpMethod.Get, "Account/Test"));
    }

    [Fact]
    public void APasswordWithTheImageCaptchaSignsInAndAWrongOneDoesNot()
    {
        var name = Unique("u");
        ServicesContainer.GetService<IAccountAdapterService>().NewAccount(App(), name, "e10adc3949ba59abbe56e057f20f883e");
        var browserId = Unique("browser-");
        var once = Post("Account/GetCaptcha", new() { ["usageType"] = "MemberUserLogin", ["user"] = name, ["channelType"] = "Default", ["browserId"] = browserId })
            .GetProperty("data").GetProperty("Code").GetString();
        // the characters the image of /Account/ImageCaptcha?once=... shows
        var captcha = MyType.GetObject<AccountCaptcha>(Config.GetConfig().DbSession, null, p => p.Once == once);
        JsonElement Login(string pwd) => Post($"Account/Login?browserId={browserId}",
            new() { ["___data"] = JsonSerializer.Serialize(new { userid = name, pwd, captcha = captcha.State }), ["captchaChannel"] = captcha.Channel });

        Assert.Equal(name, Login("e10adc3949ba59abbe56e057f20f883e").GetProperty("data").GetProperty("XingMing").GetString());
        Assert.Equal("CheckAccountFailed", Login("fcea920f7412b5da7be0cf42b8c93759").GetProperty("code").GetString());
    }

    [Fact]
    public void ModifyPasswordSetsAPasswordThatLoginTakes()
    {
        var name = Unique("u");
        ServicesContainer.GetService<IAccountAdapterService>().NewAccount(App(), name, "old-password");
        JsonElement Login(string pwd)
        {
            var browserId = Unique("browser-");
            var once = Post("Account/GetCaptcha", new() { ["usageType"] = "MemberUserLogin", ["user"] = name, ["channelType"] = "Default", ["browserId"] = browserId })
                .GetProperty("data").GetProperty("Code").GetString();
            var captcha = MyType.GetObject<AccountCaptcha>(Config.GetConfig().DbSession, null, p => p.Once == once);
            var result = Post($"Account/Login?browserId={browserId}", new() { ["___data"] = JsonSerializer.Serialize(new { userid = name, pwd, captcha = captcha.State }), ["captchaChannel"] = captcha.Channel });
            // the user gets the next captcha once this one has expired
            var db = Config.GetConfig().DbSession.DbService;
            db.ExecuteByTransaction(m => { }, "update account_captcha set expired_time = 0 where once = @once", db.CreateParameter("@once", once));
            return result;
        }
        var token = Login("old-password").GetProperty("data").GetProperty("token").GetString();

        // the action's argument rule asks for the session's token among the arguments too
        Assert.Equal("CheckAccountFailed", Post($"Account/ModifyPassword?oldPwd=wrong&newPwd=new-password&token={token}", token: token).GetProperty("code").GetString());
        Assert.True(Post($"Account/ModifyPassword?oldPwd=old-password&newPwd=new-password&token={token}", token: token).GetProperty("success").GetBoolean());

        Assert.Equal(name, Login("new-password").GetProperty("data").GetProperty("XingMing").GetString());
        Assert.Equal("CheckAccountFailed", Login("old-password").GetProperty("code").GetString());
    }

    [Fact]
    public void ASessionIsCheckedAuthorisesAnotherAppAndEndsAtLogout()
    {
        var token = SignInByPhone(NewPhone());

        Assert.True(Post($"Account/CheckSession/{token}", token: token).GetProperty("success").GetBoolean());
        var auth = Post("Account/AppAuthorize?unionAppId=" + OtherAppId, token: token).GetProperty("data");
        Assert.Equal(OtherAppId, auth.GetProperty("UnionAppId").GetString());
        Assert.True(Post("Account/Logout", token: token).GetProperty("success").GetBoolean());
        Assert.Equal("CheckSessionFailed", Post($"Account/CheckSession/{token}", token: token).GetProperty("code").GetString());
    }

    [Fact]
    public void AnEmailAddressIsLinkedWithTheCaptchaSentToIt()
    {
        var phone = NewPhone();
        var token = SignInByPhone(phone);
        var email = Unique("m") + "@mail.example";
        var browserId = Unique("browser-");
        Post("Account/GetCaptcha", new() { ["usageType"] = "BindEmail", ["user"] = email, ["channelType"] = "Email", ["browserId"] = browserId });

        var result = Post("Account/SetEmailAddress?code=" + SentCaptcha(email, browserId, CaptchaUsageType.BindEmail), new() { ["email"] = email }, token);

        Assert.Equal(email, result.GetProperty("data").GetProperty("Email").GetString());
        Assert.Equal(email, ServicesContainer.GetService<IAccountService>().GetAccountByPhoneNumber(phone).Email);
    }

    [Fact]
    public void ALoginCodeSignsInThroughOAuth2AndTheWechatCallbacks()
    {
        var phone = NewPhone();
        SignInByPhone(phone);
        var accounts = ServicesContainer.GetService<IAccountService>();
        var account = accounts.GetAccountByPhoneNumber(phone);
        var code = Uri.EscapeDataString(ServicesContainer.GetService<IAccountAdapterService>().GenerateLoginCode(accounts.GetAccountAuth(App(), account)));

        Assert.False(string.IsNullOrEmpty(Post($"Account/LoginByOAuth2?code={code}&fromIp=127.0.0.1").GetProperty("data").GetProperty("token").GetString()));
        var form = new Dictionary<string, string> { ["code"] = Uri.UnescapeDataString(code), ["fromIp"] = "127.0.0.1", ["state"] = "s" };
        Assert.Equal(account.Id, Post("Account/WxAppLoginCallback", form).GetProperty("data").GetProperty("accountId").GetInt64());
        Assert.Contains("top.postMessage({\"token\":\"", Post("Account/WxWebLoginCallback", form).GetString());
        Assert.Equal(account.Key, Post("Account/WxMpLoginCallback", form).GetProperty("data").GetProperty("acountKey").GetString());
        Assert.Equal("DecryptLoginCodeFailed", Post("Account/LoginByOAuth2?code=bm90LWEtY29kZQ%3D%3D&fromIp=127.0.0.1").GetProperty("code").GetString());
    }

    [Fact]
    public void TheRsaKeysAreHandedOutShiftedAndAClientKeyIsUploadedWithACaptcha()
    {
        var keys = ServicesContainer.GetService<IClientKeyPairService>();
        var pair = keys.GetRsaKeyPair();
        var browserId = Unique("browser-");

        // the browser id's first two characters open the key, so the two after them are shifted
        var keyBrowserId = Uri.EscapeDataString(pair.PublicKey[..2] + browserId);
        var shown = _server.Get($"Account/GetKey?browserId={keyBrowserId}&key={pair.Key}").GetProperty("data").GetString();
        Assert.Equal(pair.PublicKey[..2] + (char)(pair.PublicKey[2] + 1) + (char)(pair.PublicKey[3] + 1) + pair.PublicKey[4..], shown);

        var phone = NewPhone();
        Post("Account/GetCaptcha", new() { ["usageType"] = "UploadPublicKey", ["user"] = phone, ["channelType"] = "PhoneNumber", ["browserId"] = browserId });
        var upload = new MultipartFormDataContent
        {
            { new StringContent(browserId), "browserId" }, { new StringContent(phone), "captchaChannel" },
            { new StringContent(SentCaptcha(phone, browserId, CaptchaUsageType.UploadPublicKey)), "captcha" }, { new StringContent("pub"), "fileName" },
            { new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes("<RSAKeyValue>client</RSAKeyValue>")), "pub", "pub.xml" }
        };
        var key = Post("Account/UploadKey", content: upload).GetProperty("data").GetProperty("Key").GetString();
        Assert.Equal("<RSAKeyValue>client</RSAKeyValue>", keys.GetRsaKeyPair(key).PublicKey);
    }

    [Fact]
    public void RemovingExpiredKeyPairsKeepsTheLiveOnes()
    {
        var keys = ServicesContainer.GetService<IClientKeyPairService>();
        var live = keys.GetRsaKeyPair();

        keys.RemoveExpiredObjects(RsaUsageType.ForRequest);

        Assert.NotNull(keys.GetRsaKeyPair(live.Key));
    }
}
