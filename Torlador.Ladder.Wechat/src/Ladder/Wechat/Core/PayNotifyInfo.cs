namespace Torlador.Ladder.Wechat.Core
{
	public class PayNotifyInfo : PayBaseInfo
	{
		/// <summary>
		/// 微信交易号
		/// </summary>
		public string TransactionId { get; set; }

		/// <summary>
		/// 商户订单ID
		/// </summary>
		public string OutTradeNo { get; set; }

		/// <summary>
		/// 总支付金额（单位:分）
		/// </summary>
		public long TotalFee { get; set; }

		/// <summary>
		/// 支付账户
		/// </summary>
		public string OpenId { get; set; }

		/// <summary>
		/// 支付完成时间
		/// </summary>
		public string TimeEnd { get; set; }

		/// <summary>
		/// 支付返回的Xml
		/// </summary>
		public string ReturnXml { get; set; }

		/// <summary>
		/// 通知的Xml数据
		/// </summary>
		public string NotifyXML { get; private set; }

		/// <summary>
		/// 支付是否成功
		/// </summary>
		public bool Success { get; set; }

		/// <summary>
		/// The ORM builds a model's type information through its public parameterless constructor.
		/// </summary>
		public PayNotifyInfo() { }

		/// <summary>
		/// 构造函数
		/// </summary>
		internal PayNotifyInfo(string notifyXml)
		{
			// The notify XML is kept as received, so values keep their spaces.
			this.NotifyXML = notifyXml;
		}
	}
}
