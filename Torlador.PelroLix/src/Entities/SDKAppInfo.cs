using IUnionApp = Torlador.PelroLix.UnionApp.IUnionApp;
using System.Runtime.Serialization;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.WebApi;
using Torlador.PelroLix.UnionApp;

namespace Torlador.PelroLix.Entities;

/// <summary>
/// SDK接入配置信息
/// </summary>
[Serializable]
internal class SDKAppInfo : ISDKApp, IUnionApp, IClientApp
{
	/// <summary>
	/// Filled on first use by either serialization path and shared by all SDKAppInfo instances.
	/// </summary>
	[NonSerialized]
	private static System.Reflection.PropertyInfo[] _list;
	/// <summary>
	/// 数据最后更新Unix时间戳（用于增量更新）
	/// </summary>
	public long LastUpdateTime { get; set; }
	/// <summary>
	/// 接入类型
	/// </summary>
	public ClientAppType AppType => ClientAppType.SDKApp;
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
	/// SDK全称
	/// </summary>
	public string SDKFullName { get; set; }
	/// <summary>
	/// 访问级别
	/// </summary>
	public int AccessLevel { get; set; }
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
	/// （前端调用ID）
	/// </summary>
	public string ClientId { get; set; }
	/// <summary>
	///开始时间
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
	/// 作用域语言
	/// </summary>
	public LangCode Lang { get; set; }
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
	/// Through IClientApp, EndTime is the expiry value. StartTime is not exposed through this
	/// interface.
	/// </summary>
	int IClientApp.ExpireAt => EndTime;
	/// <summary>
	/// Through IUnionApp, ClientId is the app id and Name the app name, the same pair IClientApp
	/// exposes.
	/// </summary>
	string IUnionApp.UnionAppId => ClientId;
	string IUnionApp.UnionAppName => Name;

	#endregion

	#region interface IClientApp

	/// <summary>
	/// The stored int is cast straight to ApiAccessLevel with no range check. Any int, including
	/// undefined values, passes through.
	/// </summary>
	ApiAccessLevel IClientApp.AccessLevel => (ApiAccessLevel)AccessLevel;
	string IClientApp.AppId => ClientId;
	string IClientApp.AppName => Name;

	#endregion

	#region ISerializable

	public SDKAppInfo()
	{
	}

	public SDKAppInfo(SerializationInfo info, StreamingContext context)
	{
		// AppType is public and therefore in the list; having no setter, it is skipped.
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// A missing name in the stored data makes GetValue throw. Renaming or adding
			// properties breaks reading older data.
			if (!item.CanWrite) continue;
			item.SetValue(this, info.GetValue(item.Name, item.PropertyType));
		}
	}
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// Values are stored by property name, so renaming a property changes the stored key.
			info.AddValue(item.Name, item.GetValue(this, null));
		}
	}

	#endregion

}
