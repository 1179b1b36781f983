using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Account.Models;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.Account.Services;

/// <summary>
/// 账户服务：账户、密码、验证码与应用授权的存储
/// </summary>
internal class AccountService : BizBaseService, IAccountService
{
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
    protected override IDBSession DbSession => Config.GetConfig().DbSession;

    public AccountService() : base(false) { }

    public override IMonitorInfo GetMonitorInfo()
    {
        return new MonitorInfo(this);
    }

    private Models.Account NewAccount(IRequestClientApp unapp, ChannelType channel, Action<Models.Account> set)
    {
        var account = new Models.Account()
        {
            MerchKey = unapp?.MerchKey ?? "",
            Channel = channel,
            FirstUnionAppId = unapp?.AppId ?? "",
            FirstTime = DateTime.Now.ToLongTimeStamp()
        };
        set(account);
        account.SetState(ObjectStateType.New);
        return SaveAndGetObject(null, account);
    }

    public IAccount NewAccount(IRequestClientApp unapp, string loginName, string pwd)
    {
        var account = NewAccount(unapp, ChannelType.Default, p => p.LoginName = loginName);
        if (account != null)
        {
            SetPassword(unapp, account, pwd);
        }
        return account;
    }

    public IAccount NewAccountFromWechat(IRequestClientApp unapp, string wxOpenId, string wxUnionId)
    {
        return NewAccount(unapp, ChannelType.Wechat, p => { p.WxOpenId = wxOpenId; p.WxUnionId = wxUnionId; });
    }

    public IAccount NewAccountFromPhoneNumber(IRequestClientApp unapp, string teleponeNo)
    {
        return NewAccount(unapp, ChannelType.PhoneNumber, p => p.PhoneNumber = teleponeNo);
    }

    public IAccount NewAccountFromEmail(IRequestClientApp unapp, string email)
    {
        return NewAccount(unapp, ChannelType.Email, p => p.Email = email);
    }

    /// <summary>
    /// 账户的敏感信息加密密钥(已有未弃置的密钥时不再生成)
    /// </summary>
    public void InitialAccountEncrypt(Models.Account account)
    {
        // right after the insert the object may not hold its new id yet
        if (account != null && account.Id == 0)
        {
            account = GetObject<Models.Account>(null, account.Key);
        }
        if (account == null || GetObject<AccountEncrypt>(null, p => p.AccountId == account.Id && p.IsAbandoned == 0) != null)
        {
            return;
        }
        var key = GetService<IEncryptService>().GeneratRASKeyPair(2048);
        var encrypt = new AccountEncrypt()
        {
            AccountId = account.Id,
            NoteMemo = "account",
            PrivateKey = key.PrivateKey,
            PrivateKeyFormat = key.PrivateKeyFormat,
            PublicKey = key.PublicKey,
            PublicKeyFormat = key.PublicKeyFormat,
            HmacSHA256Key = StringHelper.GetRandomString(64),
            AESKey = StringHelper.GetRandomString(32)
        };
        encrypt.SetState(ObjectStateType.New);
        SaveObject(null, encrypt);
    }

    public int RemoveAccountEncrypt(Models.Account account)
    {
        return DeleteObjects<AccountEncrypt>(null, p => p.AccountId == account.Id);
    }

    public IAccount GetAccount(string key)
    {
        return GetObject<Models.Account>(null, key);
    }

    public IAccount GetAccountByUserName(string userName)
    {
        return GetObject<Models.Account>(null, p => p.LoginName == userName);
    }

    public IAccount GetAccountByEmail(string email)
    {
        return GetObject<Models.Account>(null, p => p.Email == email);
    }

    public IAccount GetAccountByPhoneNumber(string phoneNumber)
    {
        return GetObject<Models.Account>(null, p => p.PhoneNumber == phoneNumber);
    }

    public void DeleteAccount(Models.Account account)
    {
        DeleteObject(null, account, DeleteType.Physical);
    }

    /// <summary>
    /// 密码以HmacSHA256(密码, 系统盐+账户盐)保存
    /// </summary>
    public void SetPassword(IRequestClientApp unapp, Models.Account account, string pwd, string salt = "")
    {
        account.Salt = string.IsNullOrEmpty(salt) ? StringHelper.GetRandomString(16) : salt;
        account.Password = GetService<IEncryptService>().HmacSHA256(pwd ?? "", GetSysSalt(unapp) + account.Salt);
        account.SetState(ObjectStateType.Update);
        SaveObject(null, account);
    }

    public bool CheckPassword(IRequestClientApp unapp, IAccount account, string pwd)
    {
        var stored = account == null ? null : GetObject<Models.Account>(null, account.Key);
        if (stored == null || string.IsNullOrEmpty(stored.Password) || string.IsNullOrEmpty(pwd))
        {
            return false;
        }
        return stored.Password == GetService<IEncryptService>().HmacSHA256(pwd, GetSysSalt(unapp) + stored.Salt);
    }

    /// <summary>
    /// 生成验证码：图形验证码返回取图用的一次性码(Once)，其他返回验证码本身
    /// </summary>
    public string GenerateCaptcha(IRequestClientApp unapp, string user, CaptchaUsageType usageType, CaptchaShowFormat showFormat,
        ChannelType channelType, string channel, string browserId, string fromIp, int duration = 90)
    {
        var account = channelType switch
        {
            ChannelType.PhoneNumber => GetAccountByPhoneNumber(user),
            ChannelType.Email => GetAccountByEmail(user),
            _ => GetAccountByUserName(user)
        };
        var captcha = new AccountCaptcha()
        {
            AccountId = account?.Id ?? 0,
            UnionAppId = unapp?.AppId ?? "",
            User = user ?? "",
            UsageType = usageType,
            ShowFormat = showFormat,
            Channel = channel ?? "",
            ChannelType = channelType,
            FromIp = fromIp ?? "",
            BrowserId = browserId ?? "",
            ExpiredTime = DateTime.Now.AddSeconds(duration).ToLongTimeStamp(),
            Once = Guid.NewGuid().ToString("N"),
            State = showFormat == CaptchaShowFormat.Image ? StringHelper.GetRandomString(4, true, false, true) : StringHelper.GetRandomString(6, true, false, false)
        };
        captcha.SetState(ObjectStateType.New);
        SaveObject(null, captcha);
        return showFormat == CaptchaShowFormat.Image ? captcha.Once : captcha.State;
    }

    public AccountCaptcha GetCaptcha(IRequestClientApp unapp, CaptchaUsageType usageType, string channel, string browserId)
    {
        var appId = unapp?.AppId ?? "";
        var now = DateTime.Now.ToLongTimeStamp();
        return GetObject<AccountCaptcha>(null, p => p.UnionAppId == appId && p.UsageType == usageType && p.Channel == channel && p.BrowserId == browserId && p.ExpiredTime > now);
    }

    public bool CheckCaptcha(AccountCaptcha captcha, string code, bool ignoreCase = true)
    {
        return captcha != null && !string.IsNullOrEmpty(code) && captcha.ExpiredTime > DateTime.Now.ToLongTimeStamp() &&
            string.Equals(captcha.State, code, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
    }

    public int ClearExpiredCaptchas()
    {
        var now = DateTime.Now.ToLongTimeStamp();
        return DeleteObjects<AccountCaptcha>(null, p => p.ExpiredTime < now);
    }

    /// <summary>
    /// 系统盐：应用所属商户的Key(同一商户的应用共用账户)
    /// </summary>
    public string GetSysSalt(IRequestClientApp unapp)
    {
        return unapp?.MerchKey ?? "";
    }

    public AccountAppAuth AccountAuthorize(IRequestClientApp unapp, IAccount account)
    {
        var auth = GetAccountAuth(unapp, account);
        if (auth != null || unapp == null || account == null)
        {
            return auth;
        }
        auth = new AccountAppAuth()
        {
            AccountId = account.Id,
            MerchKey = unapp.MerchKey ?? "",
            UnionAppId = unapp.AppId,
            UnionAppName = unapp.AppName ?? ""
        };
        // the account's id in the app is the key of its authorisation (the controllers read the authorisation by it)
        auth.OpenId = auth.Key;
        auth.SetState(ObjectStateType.New);
        return SaveAndGetObject(null, auth);
    }

    public AccountAppAuth GetAccountAuth(IRequestClientApp unapp, IAccount account)
    {
        if (unapp == null || account == null)
        {
            return null;
        }
        var accountId = account.Id;
        var appId = unapp.AppId;
        return GetObject<AccountAppAuth>(null, p => p.AccountId == accountId && p.UnionAppId == appId);
    }

    public void DeleteAccountAuth(IRequestClientApp unapp, IAccount account)
    {
        var accountId = account.Id;
        var appId = unapp.AppId;
        DeleteObjects<AccountAppAuth>(null, p => p.AccountId == accountId && p.UnionAppId == appId);
    }
}
