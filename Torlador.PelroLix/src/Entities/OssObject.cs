using System.IO;
using Torlador.Melbetro.SAAS.OSS;

namespace Torlador.PelroLix.Entities;

/// <summary>
/// OSS上传结果
/// </summary>
internal class OssObject:IOssObject
{
	/// <summary>
	/// 内容类型
	/// </summary>
	public string ContentType { get; set; }

	/// <summary>
	/// 对象内容流
	/// </summary>
	public Stream Content { get; set; }

	/// <summary>
	/// 响应状态码
	/// </summary>
	public string ResponeStatus { get; set; }

	/// <summary>
	/// 对象是否已存在
	/// </summary>
	public bool ObjectExists { get; set; } = true;

	/// <summary>
	/// Empty object, left for callers to fill. ObjectExists is already true from its initializer.
	/// </summary>
	public OssObject()
	{
		
	}

	public OssObject(Stream content, string contentType)
	{
		Content = content;
		ContentType = contentType;
		// Repeats the initializer so an object built from content always reports that it exists.
		ObjectExists = true;
	}
}
