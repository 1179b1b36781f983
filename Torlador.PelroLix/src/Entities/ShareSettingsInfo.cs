using Torlador.PelroLix.Core;

namespace Torlador.PelroLix.Entities;

/// <summary>
/// 企业端 - 分享设置Info（用于页面管理）
/// </summary>
public class ShareSettingsInfo : IShareSettings
{
	/// <summary>
	/// 商户KEY
	/// </summary>
	public string MerchantKey { get; set; }

	/// <summary>
	/// 状态值
	/// </summary>
	public string State { get; }

	/// <summary>
	/// 标识token
	/// </summary>
	public string AccessToken { get; set; }

	/// <summary>
	/// 分享标题
	/// </summary>
	public string Title { get; set; }
	
	/// <summary>
	/// 分享描述
	/// </summary>
	public string Description { get; set; }

	/// <summary>
	/// 微信应用的key
	/// </summary>
	public string WxMpAppKey { get; set; }

	/// <summary>
	/// 图片封面
	/// </summary>
	public string CoverImage { get; set; }

	/// <summary>
	/// OSS配置：内容类型
	/// </summary>
	public string ContentType { get; set; }

	/// <summary>
	/// OSS配置：对象KEY
	/// </summary>
	public string ObjectKey { get; set; }

	/// <summary>
	///  OSS配置：文件下载服务
	/// </summary>
	public string DownloadService { get; set; }

	/// <summary>
	/// 过期时间（10位到期时间戳）
	/// </summary>
	public long ExpireAt { get; set; }

	/// <summary>
	/// 内容访问URL（扫码后的访问地址）
	/// </summary>
	public string ViewContentUrl { get; set; }

	/// <summary>
	/// 客服URL地址
	/// </summary>
	public string KfUrl { get; set; }

	/// <summary>
	/// 客服二维码图片地址
	/// </summary>
	public string KfImg { get; set; }
}
