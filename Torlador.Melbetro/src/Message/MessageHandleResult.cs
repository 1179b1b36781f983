namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 应用消息处理结果
    /// </summary>
    public class MessageHandleResult : IMessageHandleResult
    {
        /// <summary>
        /// 处理是否成功
        /// </summary>
        public bool Success { get; private set; }

        /// <summary>
        /// 处理相关描述
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        public string MessageType { get; private set; }

        /// <summary>
        /// 回复消息
        /// </summary>
        public IMessageEntity ReplyMessage { get; private set; }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="messageType">消息类型</param>
        /// <param name="success">处理是否成功</param>
        /// <param name="message">处理相关描述</param>
        /// <param name="replyMessage">回复消息</param>
        public MessageHandleResult(string messageType, bool success, string message, IMessageEntity replyMessage = null)
        {
            MessageType = messageType;
            Success = success;
            Message = message;
            ReplyMessage = replyMessage;
        }

        public override string ToString()
        {
            return $"{(Success ? "成功" : "失败")}：{(string.IsNullOrEmpty(Message) ? "<无描述>" : Message)},{((object)ReplyMessage ?? "<无回复消息>")}，消息类型：{MessageType}";
        }
    }

    /// <summary>
    /// 应用消息处理结果
    /// </summary>
    public class MessageHandleResult<T> : MessageHandleResult where T : IMessage
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="success">处理是否成功</param>
        /// <param name="message">处理相关描述</param>
        /// <param name="replyMessage">回复消息</param>
        public MessageHandleResult(bool success = true, string message = "", IMessageEntity replyMessage = null) : base(typeof(T).FullName, success, message, replyMessage)
        {
        }
    }
}
