using Torlador.Melbetro.SAAS.OSS;

namespace Torlador.PelroLix.Entities
{
	/// <summary>
	/// Oss空间信息
	/// </summary>
	internal class OssBucketInfo : IOssBucket
	{
		/// <summary>
		/// 唯一KEY
		/// </summary>
		public string Key { get; set; }

		/// <summary>
		/// Bucket的名称
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// 是否为私有存储
		/// </summary>
		public bool IsPrivatization { get; set; }

		/// <summary>
		/// Kept alongside the extranet and intranet endpoints and the bound domain.
		/// </summary>
		public string EndPoint { get; set; }

		/// <summary>
		/// Bucket的访问域名，或该Bucket绑定的自定义域名
		/// </summary>
		public string ExtranetEndpoint { get; set; }
		
		/// <summary>
		/// Bucket的访问域名(内网访问)
		/// </summary>
		public string IntranetEndpoint { get; set; }
		
		/// <summary>
		/// 已绑定自定义域名
		/// </summary>
		public string BindDomainName { get; set; }

	}
}
