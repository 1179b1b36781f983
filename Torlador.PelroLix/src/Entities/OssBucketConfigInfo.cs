using Torlador.Melbetro.SAAS.OSS;

namespace Torlador.PelroLix.Entities
{
	/// <summary>
	/// Oss空间配置信息
	/// </summary>
	internal class OssBucketConfigInfo : IOssBucketConfig
	{
		/// <summary>
		/// 唯一KEY
		/// </summary>
		public string Key { get; set; }

		/// <summary>
		/// OSS提供商
		/// </summary>
		public OssServiceCode ProviderCode { get; set; }

		/// <summary>
		/// 空间KEY值
		/// </summary>
		public string BucketKey { get; set; }

		/// <summary>
		/// 目录名（以正斜杠结尾）
		/// </summary>
		public string Directory { get; set; }

	}
}
