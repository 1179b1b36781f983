namespace Torlador.Melbetro.Core;

/// <summary>
/// This is the non-generic form, carrying object data. The success/message constructor leaves Data
/// null.
/// </summary>
public class ActionExecuteResult : ActionExecuteResult<object>
{
    /// <summary>
    /// Defaults to success with an empty message.
    /// </summary>
    public ActionExecuteResult() : base(true, "")
    {
    }

    public ActionExecuteResult(bool success, string message) : base(null, success, message)
    {
    }

    public ActionExecuteResult(object data, bool success = true, string message = "") : base(data, success, message)
    {
    }
}

/// <summary>
/// 方法执行结果
/// </summary>
/// <typeparam name="T"></typeparam>
public class ActionExecuteResult<T>
{
    /// <summary>
    /// 返回数据
    /// </summary>
    public T Data { get; set; }
    /// <summary>
    /// 是否执行成功
    /// </summary>
    public bool Success { get; set; } = false;
    /// <summary>
    /// 消息提示
    /// </summary>
    public string Message { get; set; } = "";

    /// <summary>
    /// 实例化方法执行结果对象
    /// </summary>
    /// <param name="success">是否成功</param>
    /// <param name="message">提示信息</param>
    public ActionExecuteResult(bool success = true, string message = "")
    {
        // Data keeps the default value of T in this constructor.
        this.Success = success;
        this.Message = message;
    }
    /// <summary>
    /// 实例化对象
    /// </summary>
    /// <param name="data"></param>
    /// <param name="success"></param>
    /// <param name="message"></param>
    public ActionExecuteResult(T data, bool success = true, string message = "")
    {
        this.Data = data;
        this.Success = success;
        this.Message = message;
    }
}
