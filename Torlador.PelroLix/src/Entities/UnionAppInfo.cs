using IUnionApp = Torlador.PelroLix.UnionApp.IUnionApp;
using System.Runtime.Serialization;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.WebApi;
using Torlador.PelroLix.UnionApp;

namespace Torlador.PelroLix.Entities;

/// <summary>
/// 企业合作应用（联盟应用）
/// </summary>
[Serializable]
internal class UnionAppInfo : IUnionApp, IClientApp
{
	/// <summary>
	/// Shared by all UnionAppInfo instances and filled lazily by whichever serialization path runs
	/// first.
	/// </summary>
	[NonSerialized]
	private static System.Reflection.PropertyInfo[] _list;

	/// <summary>
	/// 数据最后更新Unix时间戳（用于增量更新）
	/// </summary>
	public long LastUpdateTime { get; set; }

	/// <summary>
	/// 主键
	/// </summary>
	public string Key { get; set; }
	/// <summary>
	/// 商户KEY
	/// </summary>
	public string MerchKey { get; set; }
	/// <summary>
	/// （前端调用ID）
	/// </summary>
	public string UnionAppId { get; set; }
	/// <summary>
	/// 名称
	/// </summary>
	public string UnionAppName { get; set; }
	/// <summary>
	/// 简称
	/// </summary>
	public string ShortName { get; set; }
	/// <summary>
	/// LOGO图片
	/// </summary>
	public string Logo { get; set; }
	/// <summary>
	/// 访问级别（RESTful风格API）
	/// </summary>
	public ApiAccessLevel AccessLevel { get; set; }

	/// <summary>
	/// 应用类型（网站，WebApp,JSSDK,小程序）
	/// </summary>
	public ClientAppType AppType { get; set; }

	/// <summary>
	/// 作用域语言
	/// </summary>
	public LangCode Lang { get; set; }
	/// <summary>
	/// 过期时间
	/// </summary>
	public int ExpireAt { get; set; }

	/// <summary>
	/// 状态（1：正常，2：已暂停，4：删除）
	/// </summary>
	public UnionAppStatus Status { get; set; }


	/// <summary>
	/// 是否已关闭（true：已关闭，false：开启）
	/// </summary>
	public bool IsClosed { get; set; }

	#region Implementation of IClientApp

	/// <summary>
	/// IClientApp reads its id and name from UnionAppId and UnionAppName. Keep them in step with
	/// the IUnionApp members.
	/// </summary>
	string IClientApp.AppId => UnionAppId;

	string IClientApp.AppName => UnionAppName;

	#endregion

	#region ISerializable

	public UnionAppInfo()
	{
	}

	public UnionAppInfo(SerializationInfo info, StreamingContext context)
	{
		// Every public property is included, so each one needs a setter and a stored entry.
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// A missing entry makes GetValue throw, so newly added properties break reading older
			// stored data.
			item.SetValue(this, info.GetValue(item.Name, item.PropertyType));
		}
	}
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// Each value is stored under its property name, the key the constructor looks up.
			info.AddValue(item.Name, item.GetValue(this, null));
		}
	}

	#endregion

}
