namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务内容数据值对象
    /// </summary>
    public interface IJobContentFeeding
    {
        /// <summary>
        /// 任务标识
        /// </summary>
        string JobKey { get; set; }
        /// <summary>
        /// 内容类型
        /// Register 指令 注册指令发送者信息
        /// RegisterResult 指令 注册结果指令
        /// HostAction指令,
        /// OnceAction 指定可执行
        /// JobExecute 指定任务执行
        /// Create 同步任务添加信息
        /// page 普通web页面请求
        /// url 执行URL请求
        /// task.http HTTP请求访问
        /// stream 正文为流数据
        /// message 消息数据
        /// </summary>
        string ContentType { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        string Content { get; set; }
    }
}
