/*
 * Exposes three API services that each relay one request to an external WeChat login service and
 * hand back its reply. Each one first reads the configId app setting and loads that config through
 * the injected IWxDbStorage. When a row is found, its AgentId and AgentKey replace the default
 * credentials. The reply is returned as formatted JSON when FormatJsonString succeeds, and as the
 * raw response string otherwise.
 */
using Torlador.Melbetro;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ModelProvider;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Controllers;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Web.Prama;
using Torlador.Melbetro.Web.Service;
using Torlador.Ladder.Wechat;
using Torlador.Ladder.Wechat.Core;
using Torlador.Ladder.Wechat.Models;
using System;
using System.Web;
using Exception = System.Exception;


namespace Torlador.Ladder.Wechat.Controllers
{
	/// <summary>
	/// Api请求控制器
	/// </summary>
	public class WxApiController : WxBaseController
	{
		/// <summary>
		/// Returns the JS-SDK config for pageUrl: the page URL goes in a JSON body, while the
		/// credentials travel in the query string.
		/// </summary>
		[PramaRule("pageUrl", "页面url【pageUrl】", 6, 1000, true)]
		[ApiService("获取WxJsSdk签名")]
		public object GetWxJsSdkSgin([ServiceAttribute]IWxDbStorage wxDbSession, string pageUrl)
		{
			var agentId = "YOUR_AGENT_ID";
			var agentKey = "YOUR_AGENT_KEY";
			// A missing or empty configId ends the call with error code -1 before any storage
			// lookup or HTTP request; the other two services check it the same way.
			var configId = this.GetAppSetting("configId");
			if (string.IsNullOrEmpty(configId))
			{
				return new ErrorResult(-1, "请配置configId", new { });
			}
			// If no config matches configId, the default values set above are sent unchanged; the
			// call is not rejected.
			var config = wxDbSession.GetWechatConfig(configId);
			if (config != null)
			{
				agentId = config.AgentId;
				agentKey = config.AgentKey;
			}
			

			var postUrl = WechatHosts.Url($"https://loginapi.yungouos.com/wxJsApi/getJsApiConfig?appId={agentId}&appKey={agentKey}");


			var postData = new JsonObject();
			postData.Add("url", pageUrl);

			// The third argument is passed empty; the whole response text is kept in result.
			var result = this.HttpRequest(postUrl, postData.ToString(), "", "POST", "application/json");
			object data = result;
			// Any exception from FormatJsonString is swallowed, so a reply that is not JSON comes
			// back as the raw string instead of failing the request.
			try
			{
				data = result.FormatJsonString(); ;
			}
			catch (Exception)
			{
			}
			return data;
		}


		[PramaRule("args", "参数【args】", 6, 1000, false)]
		[ApiService("获取WxMpRedirectUrl")]
		public object GetWxMpRedirectUrl([ServiceAttribute]IWxDbStorage wxDbSession, string args)
		{
			var agentId = "YOUR_AGENT_ID";
			var agentKey = "YOUR_AGENT_KEY";
			var configId = this.GetAppSetting("configId");
			if (string.IsNullOrEmpty(configId))
			{
				return new ErrorResult(-1, "请配置configId", new { });
			}
			var config = wxDbSession.GetWechatConfig(configId);
			if (config != null)
			{
				agentId = config.AgentId;
				agentKey = config.AgentKey;
			}

			// Unlike the JS-SDK call, this one sends the credentials in the POST body together
			// with args, which goes out as the param field.
			var postUrl = WechatHosts.Url($"https://loginapi.yungouos.com/v2/wxLogin/getBaseUrl");

			var postData = new JsonObject();
			postData.Add("appId", agentId);
			postData.Add("appKey", agentKey);
			postData.Add("param", args);

			var result = this.HttpRequest(postUrl, postData.ToString(), "", "POST", "application/json");
			object data = result;
			try
			{
				data =result.FormatJsonString();;
			}
			catch (Exception)
			{
			}
			return data;
		}



		[PramaRule("code", "参数【code】", 10, 500, true)]
		[ApiService("获取WxMpOpenId")]
		public object GetWxMpOpenId([ServiceAttribute]IWxDbStorage wxDbSession, string code)
		{
			var agentId = "YOUR_AGENT_ID";
			var agentKey = "YOUR_AGENT_KEY";
			var configId = this.GetAppSetting("configId");
			if (string.IsNullOrEmpty(configId))
			{
				return new ErrorResult(-1, "请配置configId", new { });
			}
			var config = wxDbSession.GetWechatConfig(configId);
			if (config != null)
			{
				agentId = config.AgentId;
				agentKey = config.AgentKey;
			}

			// Exchanges code for an openid with a GET request: code and the credentials are placed
			// straight into the query string, and no body is sent.
			var postUrl = WechatHosts.Url($"https://loginapi.yungouos.com//wxUser/v2/getOpenId?appId={agentId}&appKey={agentKey}&code={code}");
			
			var result = this.HttpRequest(postUrl, "", "", "GET", "application/json");
			object data = result;
			try
			{
				data =result.FormatJsonString();
			}
			catch (Exception)
			{
			}
			return data;
		}

	}
}
