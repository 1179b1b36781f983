using Torlador.PelroLix.Core;

namespace Torlador.PelroLix.Entities;

/// <summary>
/// 企业域名授权Info
/// </summary>
public class MpDomainAuthorizationInfo : IMpDomainAuthorization
{
	/// <summary>
	/// 域名
	/// </summary>
	public string DomainName { get; set; }

	/// <summary>
	/// Txt文件全名
	/// </summary>
	public string TxtFileName { get; set; }

	/// <summary>
	/// Txt文件内容
	/// </summary>
	public string Content { get; set; }
}
