using IUnionApp = Torlador.PelroLix.UnionApp.IUnionApp;
using System.Runtime.Serialization;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.WebApi;
using Torlador.PelroLix.UnionApp;

namespace Torlador.PelroLix.Entities;

/// <summary>
/// 微信公众号Info
/// </summary>
[Serializable]
internal class WxMpInfo:IWxApp, IUnionApp, IClientApp
{
	/// <summary>
	/// Filled on first use and shared across all WxMpInfo instances for both directions of
	/// serialization.
	/// </summary>
	[NonSerialized]
	private static System.Reflection.PropertyInfo[] _list;

	/// <summary>
	/// 应用类型
	/// </summary>
	public ClientAppType AppType => ClientAppType.WxMp;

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
	/// 数据最后更新Unix时间戳（用于增量更新）
	/// </summary>
	public long LastUpdateTime { get; set; }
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
	/// ClientId is the id used for both interfaces. WxAppId is not exposed through them.
	/// </summary>
	string IUnionApp.UnionAppId => ClientId;
	string IUnionApp.UnionAppName => Name;

	#endregion

	#region interface IClientApp

	/// <summary>
	/// The cast performs no range check, so any stored int becomes an ApiAccessLevel.
	/// </summary>
	ApiAccessLevel IClientApp.AccessLevel => (ApiAccessLevel)AccessLevel;
	string IClientApp.AppId => ClientId;
	string IClientApp.AppName => Name;
	/// <summary>
	/// EndTime is exposed as the IClientApp expiry.
	/// </summary>
	int IClientApp.ExpireAt => EndTime;

	#endregion
	#region ISerializable

	public WxMpInfo()
	{
	}

	public WxMpInfo(SerializationInfo info, StreamingContext context)
	{
		// AppType is public and so is in the list; its value is fixed, so it is skipped.
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// A missing name makes GetValue throw, so adding properties breaks reading older
			// serialized data.
			if (!item.CanWrite) continue;
			item.SetValue(this, info.GetValue(item.Name, item.PropertyType));
		}
	}
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// Entries are keyed by property name, matching the lookups in the constructor.
			info.AddValue(item.Name, item.GetValue(this, null));
		}
	}

	#endregion
}
