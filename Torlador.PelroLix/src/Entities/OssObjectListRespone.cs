namespace Torlador.PelroLix.Entities;

/// <summary>
/// Oss目录信息列表
/// </summary>
public class OssObjectListRespone
{
	/// <summary>
	/// Bucket的访问域名，或该Bucket绑定的自定义域名
	/// </summary>
	public string BindDomainName { get; set; }
	
	/// <summary>
	/// Bucket的访问域名
	/// </summary>
	public string ExtranetEndpoint { get; set; }
	
	/// <summary>
	/// Bucket的访问域名(内网访问)
	/// </summary>
	public string IntranetEndpoint { get; set; }
	
	/// <summary>
	/// ObjectKey列表
	/// </summary>
	public string[] ObjectList { get; set; }
}
