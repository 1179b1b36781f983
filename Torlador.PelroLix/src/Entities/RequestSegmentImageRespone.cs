namespace Torlador.PelroLix.Entities;

/// <summary>
/// 图片分割响应
/// </summary>
public class RequestSegmentImageRespone
{
	/// <summary>
	/// 响应状态
	/// </summary>
	public bool Success { get; set; }

	/// <summary>
	/// 响应信息
	/// </summary>
	public string Message { get; set; } = "";
	
	/// <summary>
	/// 响应后的图片URL
	/// </summary>
	public string NewImageUrl { get; set; } = "";

	/// <summary>
	/// 响应状态码
	/// </summary>
	public string ResponeStatus { get; set; } = "";

	/// <summary>
	/// 响应请求Id
	/// </summary>
	public string RequestId { get; set; } = "";
}
