using Torlador.Melbetro.SAAS.OSS;

namespace Torlador.PelroLix.Entities
{
	/// <summary>
	/// Oss存储成功响应体
	/// </summary>
	internal class OssObjectPutResponse:IOssObjectPutResponse
	{
		/// <summary>
		/// Oss存储KEY（可访问URL全路径）
		/// </summary>
		public string ObjKey { get; set; }

		/// <summary>
		/// 真实的Oss请求KEY，用于删除文件
		/// </summary>
		public string OssKey { get; set; }

		/// <summary>
		/// 资源文件的MD5值，可用MODIFY方法更新MD5字段值
		/// </summary>
		public string OssMd5 { get; set; }

		/// <summary>
		/// 文件类型
		/// </summary>
		public string FileType { get; set; }

		/// <summary>
		/// 文件名（不含扩展名）
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// 文件大小（单位：字节）
		/// </summary>
		public long Size { get; set; }
	}
}
