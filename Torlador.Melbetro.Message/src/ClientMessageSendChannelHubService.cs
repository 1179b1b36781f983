using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Torlador.Melbetro;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 客户端消息通道中心(由内部机制安全使用)
    /// </summary>
    class ClientMessageSendChannelHubService : BaseService, IClientMessageSendChannelHubService
    {
        /// <summary>
        /// Channels are keyed by ChannelName, so two channels with the same name cannot both be
        /// held.
        /// </summary>
        private ConcurrentDictionary<string, IMessageChannel> _sendChannels = new ConcurrentDictionary<string, IMessageChannel>();

        /// <summary>
        /// 继承实现<see cref="IService.LifeScope"/>
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// 实例化一个新对象
        /// </summary>
        /// <param name="hostKey">主机唯一标识</param>
        public ClientMessageSendChannelHubService(string hostKey) : base(false)
        {
            this.HostKey = hostKey;
        }
        /// <summary>
        /// 继承<see cref="IClientMessageSendChannelHubService.HostKey"/>
        /// </summary>
        public string HostKey { get; private set; }
        /// <summary>
        /// 向消息通道集合添加一个新的对象
        /// </summary>
        /// <param name="sendChannel">发送通道对象</param>
        public void AddChannel(IMessageSendChannel sendChannel)
        {
            // TryAdd keeps the first channel registered under a name; a later channel with the
            // same name is ignored without any error.
            _sendChannels.TryAdd(sendChannel.ChannelName, sendChannel);
        }
        /// <summary>
        /// 继承<see cref="IClientMessageSendChannelHubService.GetChannel(string)"/>
        /// </summary>
        /// <param name="name">唯一名称(<see cref="IMessageChannel.ChannelName"/>)</param>
        /// <returns></returns>
        public IMessageSendChannel? GetChannel(string name)
        {
            // The direct cast throws if the stored channel is not an IMessageSendChannel; a
            // missing name returns null.
            return (IMessageSendChannel?)(_sendChannels.GetValueOrDefault(name));
        }
        /// <summary>
        /// 继承<see cref="IClientMessageSendChannelHubService.GetChannel{T}(string)"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="channelName"></param>
        /// <returns></returns>
        public T? GetChannel<T>(string channelName) where T : IMessageSendChannel
        {
            // Scans every channel instead of doing a key lookup, and yields the default when the
            // named channel exists but is not a T.
            var list = _sendChannels.Values.Where(p => p.ChannelName == channelName && p is T).Select(p => (T)p);
            return list.FirstOrDefault();
        }
        /// <summary>
        /// 继承<see cref="IClientMessageSendChannelHubService.GetClientChannels{T}(ChannelProtocolType)"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="protocolType">协议类型</param>
        /// <returns></returns>
        public T[] GetClientChannels<T>(ChannelProtocolType protocolType) where T : IMessageChannel
        {
            // Filters on protocol and type, so a channel of that protocol that is not a T is
            // skipped.
            return _sendChannels.Values.Where(p => p.ProtocolType == protocolType && p is T).Select(p => (T)p).ToArray();
        }
        /// <summary>
        /// 继承<see cref="IClientMessageSendChannelHubService.GetAllClientChannels()"/>
        /// </summary>
        /// <returns></returns>
        public IMessageChannel[] GetAllClientChannels()
        {
            return _sendChannels.Values.ToArray();
        }
        /// <summary>
        /// 继承<see cref="IService.GetMonitorInfo()"/>
        /// </summary>
        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
