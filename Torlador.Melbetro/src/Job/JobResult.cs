using System;
using System.Text.Json;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// Job执行结果
    /// </summary>
    public class JobResult
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; set; } = "无消息";
        /// <summary>
        /// 数据内容
        /// </summary>
        public Object Data { get; set; }
        /// <summary>
        /// 构造
        /// </summary>
        public JobResult() { }
        /// <summary>
        /// 构造
        /// </summary>
        public JobResult(bool success, string msg, Object data = null)
        {
            Success = success;
            Message = msg;
            Data = data;
        }
        /// <summary>
        /// 序列化
        /// </summary>
        public override string ToString()
        {
            // Serializes every public property, including Data, with the default System.Text.Json
            // options.
            return JsonSerializer.Serialize(this);
        }
    }
}
