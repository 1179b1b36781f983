namespace Torlador.Ladder.Wechat.Core
{
	public class RefundNotifyInfo : PayBaseInfo
	{
		/// <summary>
		/// 微信交易号
		/// </summary>
		public string TransactionId { get; set; }

		/// <summary>
		/// 商户订单Id
		/// </summary>
		public string OutTradeNo { get; set; }

		/// <summary>
		/// 商户退款单号
		/// </summary>
		public string OutRefundNo { get; set; }

		/// <summary>
		/// 总支付金额（单位:分）
		/// </summary>
		public long TotalFee { get; set; }

		/// <summary>
		/// 退款金额（单位: 分）
		/// </summary>
		public long RefundFee { get; set; }

		/// <summary>
		/// 退款Id
		/// </summary>
		public string RefundId { get; set; }

		/// <summary>
		/// 退款状态
		/// </summary>
		public string RefundStatus { get; set; }

		/// <summary>
		/// 退款成功时间
		/// </summary>
		public string SuccessTime { get; set; }

		/// <summary>
		/// 退款返回报文
		/// </summary>
		public string ReturnXml { get; set; }

		/// <summary>
		/// 通知的Xml数据
		/// </summary>
		public string NotifyXML { get; set; }

		/// <summary>
		/// 退款是否成功
		/// </summary>
		public bool Success { get; set; }


		/// <summary>
		/// The ORM builds a model's type information through its public parameterless constructor.
		/// </summary>
		public RefundNotifyInfo() { }

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="notifyXML"></param>
		internal RefundNotifyInfo(string notifyXML)
		{
			// Every space is stripped, so values that contain spaces, such as time strings, lose
			// them.
			this.NotifyXML = notifyXML.Replace(" ", "");
		}
	}
}
