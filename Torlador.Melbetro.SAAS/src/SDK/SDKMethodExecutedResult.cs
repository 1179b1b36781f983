namespace Torlador.Melbetro.SDK
{
    /// <summary>
    /// SDK方法执行结果: 是否成功, 失败信息, 方法返回值 (SDKBaseService.InvokeSDKMethod(Async))
    /// </summary>
    public class SDKMethodExecutedResult<TResult>
    {
        public SDKMethodExecutedResult(bool success, string message, TResult result)
        {
            Success = success;
            Message = message;
            Result = result;
        }
        public bool Success { get; }
        public string Message { get; }
        public TResult Result { get; }
    }
}
