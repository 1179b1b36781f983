using System.Runtime.Serialization;
using Torlador.Melbetro.SAAS;
using Torlador.PelroLix.Core;

namespace Torlador.PelroLix.Entities;

/// <summary>
/// 商户用户Info，本类型主要用于企业合作方用户登录拉取
/// </summary>
[Serializable]
internal class MerchantUserInfo : IMerchantUser
{
	/// <summary>
	/// Property list shared by every instance and filled on first use. Both serialization paths
	/// read and write exactly the public instance properties it holds.
	/// </summary>
	[NonSerialized]
	private static System.Reflection.PropertyInfo[] _list;

	/// <summary>
	/// 主键号
	/// </summary>
	public long Id { get; set; }

	/// <summary>
	/// 唯一KEY
	/// </summary>
	public string Key { get; set; }

	/// <summary>
	/// 所属服务商KEY（由于系统架构为一商户，一平台，所以本属性需服务端去做旁路设置）
	/// </summary>
	public string OwnerMerchKey { get; set; }

	/// <summary>
	/// 用户ID
	/// </summary>
	public long MemberId { get; set; }

	/// <summary>
	/// 用户微信平台的唯一OPENID
	/// </summary>
	public string OpenId { get; set; }

	/// <summary>
	/// 商户角色号（非全局唯一值）
	/// </summary>
	public long RoleId { get; set; }

	/// <summary>
	/// 昵称
	/// </summary>
	public string NickName { get; set; }

	/// <summary>
	/// 头像
	/// </summary>
	public string Avatar { get; set; }

	/// <summary>
	/// 手机号
	/// </summary>
	public string MobileNo { get; set; }

	/// <summary>
	/// 个人权限
	/// </summary>
	public string Perms { get; set; }

	/// <summary>
	/// 是否为商户创始人
	/// </summary>
	public bool IsFounder { get; set; }

	/// <summary>
	/// 上次登录IP
	/// </summary>
	public string LastIp { get; set; }

	/// <summary>
	/// 上次登录时间
	/// </summary>
	public long LastTime { get; set; }

	/// <summary>
	/// 商户用户账号状态状态（enabled|disabled|reject）
	/// </summary>
	public MerchUserStatus Status { get; set; }

	/// <summary>
	/// 商户用户账号状态状态（0|1|2）
	/// </summary>
	int IMerchantUser.Status => (int)Status;

	#region ISerializable

	public MerchantUserInfo()
	{
	}

	public MerchantUserInfo(SerializationInfo info, StreamingContext context)
	{
		// Only public instance properties are used, so the explicit IMerchantUser.Status is not
		// stored. Its value comes back from the public Status.
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// Every property name must be present in the stored data, or GetValue throws. Adding a
			// property therefore stops older serialized data from loading.
			item.SetValue(this, info.GetValue(item.Name, item.PropertyType));
		}
	}
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		_list ??= GetType().GetProperties();
		foreach (var item in _list)
		{
			// Each value is written under its property name, which is the key the constructor
			// reads back.
			info.AddValue(item.Name, item.GetValue(this, null));
		}
	}

	#endregion
}
