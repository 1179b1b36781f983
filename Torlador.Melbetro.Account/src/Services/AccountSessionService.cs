using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Account.Entities;
using Torlador.Melbetro.Account.Models;
using Torlador.Melbetro.Account.Session;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.Account.Services;

/// <summary>
/// 账户会话服务：登录码、会话的建立、校验与退出
/// </summary>
internal class AccountSessionService : BizBaseService, IAccountSessionService
{
    /// <summary>
    /// 登录码的有效时间(分钟)
    /// </summary>
    private const int LoginCodeMinutes = 5;

    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
    protected override IDBSession DbSession => Config.GetConfig().DbSession;

    public AccountSessionService() : base(false) { }

    public override IMonitorInfo GetMonitorInfo()
    {
        return new MonitorInfo(this);
    }

    /// <summary>
    /// 登录码与微信用户码的AES密钥(由项目ID得出，与SysMonitor的主机信息加密相同)
    /// </summary>
    private static string CodeKey => ServicesContainer.ProjectId.Replace("-", "").PadRight(32, '=')[..32];

    private string Decrypt(string code)
    {
        try
        {
            return GetService<IEncryptService>().AesDecrypt(code, CodeKey);
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    public IWxUserLoginInfo DecryptWxUserCode(string code)
    {
        var json = string.IsNullOrEmpty(code) ? null : Decrypt(code);
        if (json == null || !JsonHelper.IsJsonString(json))
        {
            LogError(ResultCode.DecryptUserCodeFailed, code ?? "", "");
            return null;
        }
        return JsonHelper.FormatJsonString<WxUserLoginInfo>(json);
    }

    /// <summary>
    /// 登录码：应用授权Key与失效时间的密文
    /// </summary>
    public string GenerateLoginCode(IAccountAppAuth appAuth)
    {
        return GetService<IEncryptService>().AesEncrypt(appAuth.Key + "|" + DateTime.Now.AddMinutes(LoginCodeMinutes).ToLongTimeStamp(), CodeKey);
    }

    public AccountAppAuth DecryptLoginCode(string code)
    {
        var text = string.IsNullOrEmpty(code) ? null : Decrypt(code);
        var parts = text?.Split('|');
        if (parts == null || parts.Length != 2 || !long.TryParse(parts[1], out var expireAt) || expireAt < DateTime.Now.ToLongTimeStamp())
        {
            LogError(ResultCode.DecryptLoginCodeFailed, code ?? "");
            return null;
        }
        return GetObject<AccountAppAuth>(null, parts[0]);
    }

    public async Task<ActionExecuteResult<IAccountSession>> CreateAccountSession(IRequestClientApp unapp, IAccount account, SessionType type, IRequestClientInfo clientInfo, string fromIp, string browersId)
    {
        var auth = GetService<IAccountService>().GetAccountAuth(unapp, account);
        if (auth == null)
        {
            return new ActionExecuteResult<IAccountSession>(false, ResultCode.AppNotAuthorized.GetText(LangCode.zh_CN, unapp?.AppId ?? "", account?.Id.ToString() ?? ""));
        }
        var data = new AccountSession()
        {
            Id = account.Id,
            Key = account.Key,
            NickName = account.LoginName,
            LastIp = fromIp ?? "",
            LastTime = DateTime.Now.ToLongTimeStamp(),
            OpenId = auth.OpenId,
            UnionAppId = auth.UnionAppId,
            Status = account.Status,
            SessionType = type
        };
        return await Task.FromResult(new ActionExecuteResult<IAccountSession>(data));
    }

    /// <summary>
    /// 登录：授权应用(首次经该应用登录时)、建立会话并记录登录日志
    /// </summary>
    public async Task<ActionExecuteResult<ISession>> SignIn(IRequestClientApp unapp, IAccount account, SessionType type, int minutes, IRequestClientInfo clientInfo, string fromIp, string browersId)
    {
        if (unapp == null || account == null)
        {
            return new ActionExecuteResult<ISession>(false, ResultCode.CreateSessionFailed.GetText(LangCode.zh_CN, account == null ? "account" : "app"));
        }
        var auth = GetService<IAccountService>().AccountAuthorize(unapp, account);
        if (auth == null)
        {
            return new ActionExecuteResult<ISession>(false, ResultCode.AppAuthorizeFailed.GetText(LangCode.zh_CN, unapp.AppId));
        }
        var data = await CreateAccountSession(unapp, account, type, clientInfo, fromIp, browersId);
        if (!data.Success)
        {
            return new ActionExecuteResult<ISession>(false, data.Message);
        }
        var session = GetService<ISessionCacheService>().AddSession(account.Key, data.Data, fromIp, clientInfo?.Origin ?? "", clientInfo?.Referer ?? "", clientInfo?.UserAgent ?? "", minutes);
        session.BrowserId = browersId ?? "";

        var log = new AccountLog()
        {
            AccountId = account.Id,
            MerchKey = account.MerchKey ?? "",
            UnionCode = account.UnionCode ?? "",
            UnionAppId = unapp.AppId,
            UnionAppName = unapp.AppName ?? "",
            FromIp = fromIp ?? "",
            BrowserId = browersId ?? ""
        };
        log.SetState(ObjectStateType.New);
        SaveObject(null, log);

        return new ActionExecuteResult<ISession>(session);
    }

    public IAccountSession CheckAccessToken(IRequestClientApp unapp, string accessToken, IRequestClientInfo clientInfo)
    {
        var session = string.IsNullOrEmpty(accessToken) ? null : GetService<ISessionCacheService>().GetSessionData<AccountSession>(accessToken);
        if (session == null || unapp == null || session.UnionAppId != unapp.AppId)
        {
            return null;
        }
        return session;
    }

    public void SignOut(IRequestClientApp unapp, string token, IRequestClientInfo clientInfo)
    {
        GetService<ISessionCacheService>().RemoveSession(token);
    }
}
