/*
 * Serves as the abstract, singleton-scoped base of the account adapter. Account creation,
 * authorization, lookup by key, login-code and WeChat-code calls are passed on to IAccountService
 * or IAccountSessionService, which are fetched through GetService on each call, so nothing is held
 * here. A subclass must supply the client-app lookups, authorization-code decryption, the captcha
 * image and business session creation. The login message handler uses it by decrypting the
 * sender's authorization code, reading its ClientId and resolving the client app by that id.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;

namespace Torlador.Melbetro.Account.Core
{
	public abstract class BaseAccountAdapterService : BizBaseService, IAccountAdapterService
	{
		public BaseAccountAdapterService() : base(false) { }
		/// <summary>
		/// Every database call of this service runs on the session held by the global Config, which
		/// is read anew on each access.
		/// </summary>
		protected override IDBSession DbSession => Config.GetConfig().DbSession;

		public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;


		public abstract Task<IRequestClientApp> GetClientAppAsync(HttpContext context);
		/// <summary>
		/// Resolves a client app from its id alone; the login handler passes the ClientId read out
		/// of a decrypted authorization code.
		/// </summary>
		public abstract Task<IRequestClientApp> GetClientAppAsync(string unionAppId);


		/// <summary>
		/// 使用账号和密码创建账号
		/// </summary>
		/// <param name="unapp"></param>
		/// <param name="loginName">登录名</param>
		/// <param name="pwd">密码</param>
		/// <returns></returns>
		public IAccount NewAccount(IRequestClientApp unapp, string loginName, string pwd)
		{
			var service = GetService<IAccountService>();
			return service.NewAccount(unapp, loginName, pwd);
		}
		/// <summary>
		/// 从微信创建账号
		/// </summary>
		/// <param name="unapp"></param>
		/// <param name="wxOpenId">微信用户标识</param>
		/// <param name="wxUnionId">微信统一标识</param>
		/// <returns></returns>
		public IAccount NewAccountFromWechat(IRequestClientApp unapp, string wxOpenId, string wxUnionId)
		{
			var service = GetService<IAccountService>();
			return service.NewAccountFromWechat(unapp, wxOpenId, wxUnionId);
		}
		/// <summary>
		/// 从手机号码创建
		/// </summary>
		/// <param name="unapp"></param>
		/// <param name="teleponeNo"></param>
		/// <returns></returns>
		public IAccount NewAccountFromTelephone(IRequestClientApp unapp, string teleponeNo)
		{
			var service = GetService<IAccountService>();
			return service.NewAccountFromPhoneNumber(unapp, teleponeNo);
		}
		/// <summary>
		/// 使用电子邮件创建账号
		/// </summary>
		/// <param name="unapp"></param>
		/// <param name="email"></param>
		/// <returns></returns>
		public IAccount NewAccountFromEmail(IRequestClientApp unapp, string email)
		{
			var service = GetService<IAccountService>();
			return service.NewAccountFromEmail(unapp, email);
		}
		public IAccountAppAuth AccountAuthorize(IRequestClientApp unapp, IAccount account)
		{
			var service = GetService<IAccountService>();
			return service.AccountAuthorize(unapp, account);
		}

		public IAccount GetAccount(string key)
		{
			return GetService<IAccountService>().GetAccount(key);
		}
		public IAccount GetAccount(string loginName, string merchKey)
		{
			// Unlike the other lookups, this queries the Account model directly with no data owner
			// and needs both login name and merchant key to match; it yields whatever GetObject
			// returns when nothing matches.
			return GetObject<Models.Account>(null, obj => obj.LoginName == loginName && obj.MerchKey == merchKey);
		}
		public IAccountAppAuth GetAccountAuth(IRequestClientApp unapp, IAccount account)
		{
			return GetService<IAccountService>().GetAccountAuth(unapp, account);
		}
		/// <summary>
		/// Subclasses decide the format; the login handler reads a string ClientId from the
		/// returned object.
		/// </summary>
		public abstract JsonObject DecryptAuthorizationCode(string code);

		public abstract byte[] GenerateImageCaptcha(string code, int width = 120, int height = 40, int fontSize = 24);

		public string GenerateLoginCode(IAccountAppAuth appAuth)
		{
			return GetService<IAccountSessionService>().GenerateLoginCode(appAuth);
		}
		/// <summary>
		/// 解析用户微信Code
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public IWxUserLoginInfo DecryptWxUserCode(string code)
		{
			var service = GetService<IAccountSessionService>();
			return service.DecryptWxUserCode(code);
		}

		/// <summary>
		/// 授权由接管理关联账户
		/// </summary>
		/// <param name="type"></param>
		/// <param name="account"></param>
		/// <returns></returns>
		public abstract Task<ActionExecuteResult<IAccountSession>> CreateAccountSessionForBiz(IAccountAppAuth account, SessionType type);
	}
}
