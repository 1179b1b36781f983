using Torlador.Melbetro.SAAS.OSS;

namespace Torlador.PelroLix.Entities;

/// <summary>
/// Oss目录信息
/// </summary>
public class OssObjectSummary : IOssObjectSummary
{
	/// <summary>
	/// 空间名称
	/// </summary>
	public string BucketName { get; set; }
	/// <summary>
	/// Oss存储KEY（可访问URL全路径）
	/// </summary>
	public string Key { get; set; }
	/// <summary>
	/// ETag是对于一个object内容的唯一标识
	/// </summary>
	public string ETag { get; set; }
	/// <summary>
	/// 文件长度（单位：字节）
	/// </summary>
	public long Size { get; set; }
	/// <summary>
	/// 最后创建文件时间（Unix秒级时间戳）
	/// </summary>
	public long LastModified { get; set; }
	/// <summary>
	/// 存储类型
	/// </summary>
	public string StorageClass { get; set; }
	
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
}
