namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// 节点执行返回结果
    /// </summary>
    public class ActionInvokeReturn
    {
        /// <summary>
        /// 调用参数
        /// </summary>
        public ActionInvokeArgument InvokeArgument { get; set; }

        /// <summary>
        /// 是否处理成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 额外信息
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; } = "";

        /// <summary>
        /// 返回结果
        /// </summary>
        /// <param name="argument">处理原始参数</param>
        /// <param name="data">返回额外数据</param>
        /// <param name="success">处理是否成功</param>
        /// <param name="message">错误信息</param>
        public ActionInvokeReturn(ActionInvokeArgument argument, object data, bool success = true, string message = "")
        {
            // Message defaults to an empty string rather than null, and success defaults to true.
            this.InvokeArgument = argument;
            this.Data = data;
            this.Message = message;
            this.Success = success;
        }
    }
}
