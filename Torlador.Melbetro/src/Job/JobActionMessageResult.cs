namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务执行返回消息
    /// </summary>
    public class JobActionMessageResult
    {
        /// <summary>
        /// 状态
        /// </summary>
        public bool Success { get; private set; }
        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; private set; }
        /// <summary>
        /// 数据报文
        /// </summary>
        public object Data { get; private set; }
        /// <summary>
        /// 构造方法
        /// </summary>
        public JobActionMessageResult(bool success, string message, object data = null)
        {
            // The values are set only here; the properties are read-only from outside.
            Success = success;
            Message = message;
            Data = data;

        }
        /// <summary>
        /// 转换为字符串
        /// </summary>
        public override string ToString()
        {
            // A null message becomes an empty string, so ToString never returns null.
            return Message ?? "";
        }
    }
}
