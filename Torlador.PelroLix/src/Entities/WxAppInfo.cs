using IUnionApp = Torlador.PelroLix.UnionApp.IUnionApp;
using System.Runtime.Serialization;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.WebApi;
using Torlador.PelroLix.UnionApp;

namespace Torlador.PelroLix.Entities;

/// <summary>
/// 微信小程序信息
/// </summary>
[Serializable]
internal class WxAppInfo: IWxApp, IUnionApp, IClientApp
{
	/// <summary>
	/// Shared by all WxAppInfo instances and filled lazily by either serialization path.
	/// </summary>
	[NonSerialized]
	private static System.Reflection.PropertyInfo[] _list;

	/// <summary>
	/// Fixed value for this type, included in the reflected property list because it is public.
	/// </summary>
	public ClientAppType AppType => ClientAppType.WxMp;
	/// <summary>
	/// 数据最后更新Unix时间戳（用于增量更新）
	/// </summary>
	public long LastUpdateTime { get; set; }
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
	/// 微信APP ID 
	/// </summary>
	public string WxAppId { get; set; }

	/// <summary>
	/// ClientId（前端调用ID）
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
	/// LOGO图片
	/// </summary>
	public string Logo { get; set; }
	/// <summary>
	/// 作用域语言
	/// </summary>
	public LangCode Lang { get; set; }
	/// <summary>
	/// 是否已关闭
	/// </summary>
	public bool IsClosed { get; set; }

	/// <summary>
	/// 访问级别
	/// </summary>
	public int AccessLevel { get; set; }
	/// <summary>
	/// 生效时间
	/// </summary>
	public int StartTime { get; set; }
	/// <summary>
	/// 过期时间
	/// </summary>
	public int EndTime { get; set; }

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
	/// 状态
	/// </summary>
	public UnionAppStatus Status { get; set; }
	#region interface IUnionApp
	/// <summary>
	/// ClientId and Name back both interfaces' id and name. WxAppId is not exposed through them.
	/// </summary>
	string IUnionApp.UnionAppId => ClientId;
	string IUnionApp.UnionAppName => Name;

	#endregion

	#region interface IClientApp

	/// <summary>
	/// The int is cast directly, so undefined levels pass through unchanged.
	/// </summary>
	ApiAccessLevel IClientApp.AccessLevel => (ApiAccessLevel)AccessLevel;
	string IClientApp.AppId => ClientId;
	string IClientApp.AppName => Name;
	/// <summary>
	/// EndTime is the value IClientApp reports as expiry.
	/// </summary>
	int IClientApp.ExpireAt => EndTime;

	#endregion

	#region ISerializable

	public WxAppInfo()
	{
	}

	public WxAppInfo(SerializationInfo info, StreamingContext context)
	{
		// Only public instance properties are included, so explicit interface members are not
		// stored.
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// Every listed property needs a stored entry or GetValue throws during load.
			if (!item.CanWrite) continue;
			item.SetValue(this, info.GetValue(item.Name, item.PropertyType));
		}
	}
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// Property names are the storage keys, so renaming one breaks reading earlier data.
			info.AddValue(item.Name, item.GetValue(this, null));
		}
	}

	#endregion

}
