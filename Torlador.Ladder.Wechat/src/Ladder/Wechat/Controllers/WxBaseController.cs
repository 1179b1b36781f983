/*
 * Base controller that reads the current request's WeChat app id and looks up the matching stored
 * config through the IWxDbStorage taken from the service container. GetWxAppKey and
 * GetWechatAppConfig both call GetWxAppId first, so overriding that one method changes what both
 * of them return.
 */
using Torlador.Melbetro;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ModelProvider;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Controllers;
using Torlador.Melbetro.Web.Core;
using Torlador.Ladder.Wechat;
using Torlador.Ladder.Wechat.Core;
using System;
using System.Web;

namespace Torlador.Ladder.Wechat.Controllers
{
	/// <summary>
	/// WebApi基类
	/// </summary>
	public abstract class WxBaseController : BaseController
	{
		/// <summary>
		/// 可以重写这个方法
		/// </summary>
		/// <returns></returns>
		protected virtual string GetWxAppId()
		{
			string appId = this.Context.Request.GetWechatAppId();
			if (string.IsNullOrEmpty(appId))
			{
				// An empty app id throws here, so both lookups below fail with this same
				// exception.
				throw new NotImplementedException("获取公众号的appId");
			}
			return appId;
		}


		/// <summary>
		/// 获取微信公众号的key
		/// </summary>
		/// <returns></returns>
		protected virtual string GetWxAppKey()
		{
			var appId = this.GetWxAppId();

			var appServ = ServicesContainer.GetService<IWxDbStorage>();

			//以appId 查找公众号配置
			var wechatInfo = appServ.GetWechatConfigByAppId(appId);
			if(wechatInfo==null)
			{
				// A missing config yields an empty key, not null.
				return "";
			}
			return wechatInfo.AppKey;
		}

		/// <summary>
		/// 可以重写这个方法
		/// </summary>
		/// <returns></returns>
		protected virtual IWechatConfig GetWechatAppConfig()
		{
			var appId = this.GetWxAppId();

			var appServ = ServicesContainer.GetService<IWxDbStorage>();

			//以appId 查找公众号配置
			var mpConfig = appServ.GetWechatConfigByAppId(appId);

			// Unlike GetWxAppKey, a missing config comes back as null, so callers must check for
			// it.
			return mpConfig;
		}
	}
}
