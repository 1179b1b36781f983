using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.Developer.Messages
{
    /// <summary>
    /// API 节点上线消息模式
    /// </summary>
    [MessageSchema("ApiHostNodeMessage", "向网管 发送一个 API 节点上线 消息")]

    interface IApiHostNodeMessageSchema:IMessage
    {
        /// <summary>
        /// 获取或设置主机地址
        /// </summary>
        string HostAddress { get; set; }

        /// <summary>
        /// 获取或设置系统代码
        /// </summary>
        string SystemCode { get; set; }

        /// <summary>
        /// 获取或设置保持活动类型
        /// </summary>
        HostKeepAliveType KeepAliveType { get; set; }

      
    }
}
