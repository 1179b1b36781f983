using IUnionApp = Torlador.PelroLix.UnionApp.IUnionApp;
using System.Runtime.Serialization;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.OSS;
using Torlador.Melbetro.WebApi;
using Torlador.PelroLix.UnionApp;

namespace Torlador.PelroLix.Entities;

/// <summary>
/// WebApp站点设置信息
/// </summary>
[Serializable]
internal class WebAppInfo : IWebApp, IUnionApp, IClientApp
{
	/// <summary>
	/// Filled lazily and shared by all WebAppInfo instances. Both serialization paths iterate it.
	/// </summary>
	[NonSerialized]
	private static System.Reflection.PropertyInfo[] _list;
	/// <summary>
	/// 数据最后更新Unix时间戳（用于增量更新）
	/// </summary>
	public long LastUpdateTime { get; set; }

	/// <summary>
	/// Fixed to WebApp for this type. It is public, so it is also part of the reflected property
	/// list.
	/// </summary>
	public ClientAppType AppType => ClientAppType.Web;
	/// <summary>
	/// 主键号
	/// </summary>
	public long Id { get; set; }
	/// <summary>
	/// 主键
	/// </summary>
	public string Key { get; set; }

	/// <summary>
	/// 商户KEY
	/// </summary>
	public string MerchKey { get; set; }

	/// <summary>
	/// ClientId（web访问ID:网址站点ID为REDSITEWWWID,商城站点ID默认取值SITENO的值）
	/// </summary>
	public string ClientId { get; set; }
	/// <summary>
	/// 名称
	/// </summary>
	public string Name { get; set; }
	/// <summary>
	/// 简称
	/// </summary>
	public string ShortName { get; set; }

	/// <summary>
	/// The ClientId comment above describes it as defaulting to this value for shop sites.
	/// </summary>
	public string SiteNo { get; set; }

	/// <summary>
	/// LOGO图片
	/// </summary>
	public string Logo { get; set; }

	/// <summary>
	/// 作用域语言
	/// </summary>
	public LangCode Lang { get; set; }

	/// <summary>
	/// 访问级别
	/// </summary>
	public int AccessLevel { get; set; }
	/// <summary>
	/// 授权域名（本站项目地址域名）
	/// </summary>
	public string AuthDomain { get; set; }

	/// <summary>
	/// 模板KEY（指当前站点采用的模板，取值对应子目录名或者URL路径参数）
	/// </summary>
	public string TemplateKey { get; set; }

	/// <summary>
	/// 开始时间
	/// </summary>
	public int StartTime { get; set; }

	/// <summary>
	/// 过期时间
	/// </summary>
	public int EndTime { get; set; }

	/// <summary>
	/// 站点版本号(默认GUID)
	/// </summary>
	public string Version { get; set; }

	/// <summary>
	/// 发布时间（十位时间戳）
	/// </summary>
	public long PublishTime { get; set; }

	/// <summary>
	/// 启用CDN
	/// </summary>
	public bool CDNEnabled { get; set; }

	/// <summary>
	/// 全局JS(用于统计分析)
	/// </summary>
	public string GlobalJs { get; set; }

	/// <summary>
	/// 版权信息
	/// </summary>
	public string Copyright { get; set; }
	/// <summary>
	/// OSS提供商
	/// </summary>
	public OssServiceCode OssProvider { get; set; }
	/// <summary>
	/// 空间KEY值
	/// </summary>
	public string BucketKey { get; set; }
	/// <summary>
	/// 是否检查IP
	/// </summary>
	public bool CheckIp { get; set; }
	/// <summary>
	/// 是否检查Controller（true检查Authorize特性中的controller名，否则检查url中的controller值）
	/// </summary>
	public bool CheckController { get; set; }
	/// <summary>
	/// IP白名单
	/// </summary>
	public string[] IpList { get; set; }
	/// <summary>
	/// 授权的Controller列表
	/// </summary>
	public string[] AuthControllers { get; set; }

	/// <summary>
	/// 是否已关闭
	/// </summary>
	public bool IsClosed { get; set; }

	/// <summary>
	/// 状态
	/// </summary>
	public UnionAppStatus Status { get; set; }

	#region interface IUnionApp
	/// <summary>
	/// ClientId and Name serve as the id and name for both IUnionApp and IClientApp.
	/// </summary>
	string IUnionApp.UnionAppId => ClientId;
	string IUnionApp.UnionAppName => Name;

	#endregion

	#region interface IClientApp

	/// <summary>
	/// The int is cast without validation, so out-of-range values reach ApiAccessLevel unchanged.
	/// </summary>
	ApiAccessLevel IClientApp.AccessLevel => (ApiAccessLevel)AccessLevel;
	string IClientApp.AppId => ClientId;
	string IClientApp.AppName => Name;
	/// <summary>
	/// EndTime is what callers see as expiry through IClientApp.
	/// </summary>
	int IClientApp.ExpireAt => EndTime;

	#endregion

	#region ISerializable

	public WebAppInfo()
	{
	}

	public WebAppInfo(SerializationInfo info, StreamingContext context)
	{
		// The list holds only public instance properties, so explicit interface members are
		// skipped.
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// Each listed property must have a stored entry. Otherwise GetValue throws and the
			// whole object fails to load.
			if (!item.CanWrite) continue;
			item.SetValue(this, info.GetValue(item.Name, item.PropertyType));
		}
	}
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// Stored keys are the property names, so renaming one breaks reading data written
			// before the rename.
			info.AddValue(item.Name, item.GetValue(this, null));
		}
	}

	#endregion

}
