namespace Torlador.Melbetro.Client
{
    /// <summary>
    /// SDK客户端接口请求结果: 是否成功, 信息, 返回数据 (消息SDK客户端的注册/订阅/发布方法返回此类型)
    /// </summary>
    public class ApiRequestResult
    {
        public ApiRequestResult(bool success, string message, object data = null)
        {
            Success = success;
            Message = message;
            Data = data;
        }
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
    }
}
