namespace Torlador.Ladder.Wechat.Core
{
	/// <summary>
	/// 微信密匙
	/// </summary>
	public class WxSession
	{
		/// <summary>
		/// 开放Id
		/// </summary>
		public string OpenId { get; set; }

		/// <summary>
		/// 会话密匙
		/// </summary>
		public string SessionKey { get; set; }

		/// <summary>
		/// 统一Id
		/// </summary>
		public string UnionId { get; set; }

		/// <summary>
		/// 错误码
		/// </summary>
		public int ErrCode { get; set; }

		/// <summary>
		/// 错误信息
		/// </summary>
		public string ErrMsg { get; set; }
	}
}
