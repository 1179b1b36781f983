/*
 * Holds one API authorization record (app ID, host, controller, URL pattern, source IP and result)
 * and copies each public property by name into and out of a SerializationInfo through reflection.
 */
using System.Runtime.Serialization;
using Torlador.PelroLix.UnionApp;

namespace Torlador.PelroLix.Entities;

/// <summary>
/// Api授权记录Info（存储到微软动态表）
/// </summary>
[Serializable]
public class UnionAppApiAuthInfo : IUnionAppApiAuth
{
	/// <summary>
	/// Public property list, filled on first use and shared by the deserializing constructor and
	/// GetObjectData; it is itself excluded from serialization.
	/// </summary>
	[NonSerialized]
	private static System.Reflection.PropertyInfo[] _list;

	/// <summary>
	/// 数据最后更新Unix时间戳（用于增量更新）
	/// </summary>
	public long LastUpdateTime { get; set; }

	/// <summary>
	/// （前端调用ID）
	/// </summary>
	public string UnionAppId { get; set; }

	/// <summary>
	/// 主机地址
	/// </summary>
	public string HostAddress { get; set; }

	/// <summary>
	/// 控制器名
	/// </summary>
	public string ControllerName { get; set; }

	/// <summary>
	/// URL
	/// </summary>
	public string UrlPattern { get; set; }

	/// <summary>
	/// 来自IP
	/// </summary>
	public string FromIp { get; set; }

	/// <summary>
	/// 授权结果
	/// </summary>
	public UnionAppAuthorizationResult ResultStatus { get; set; }

	#region ISerializable

	public UnionAppApiAuthInfo()
	{
	}

	public UnionAppApiAuthInfo(SerializationInfo info, StreamingContext context)
	{
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// GetValue throws if a name is absent from info, so data must carry every public
			// property; no CanWrite check is needed because every property here has a setter.
			item.SetValue(this, info.GetValue(item.Name, item.PropertyType));
		}
	}
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// Each value is stored under its property name, the key the deserializing constructor
			// reads back.
			info.AddValue(item.Name, item.GetValue(this, null));
		}
	}

	#endregion

}
