namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message.Entities;

/// <summary>
/// 合作端消息管理服务
/// </summary>
internal interface IServersCollectionManageService : IService
{
    /// <summary>
    /// 新增合作端服务
    /// </summary>
    /// <param name="messageServer">合作端服务</param>
    void AddServer(IMessageServerService messageServer);

    /// <summary>
    /// 获取所有合作端服务
    /// </summary>
    /// <returns></returns>
    IMessageServerService[] GetAllServers();

    /// <summary>
    /// 获取合作端服务
    /// </summary>
    /// <param name="serverId">服务端id</param>
    /// <returns></returns>
    IMessageServerService GetServer(string serverId);

    /// <summary>
    /// 获取消息订阅者
    /// </summary>
    /// <param name="hostKey">客户端主机key</param>
    /// <returns></returns>
    ISubscriber[] GetSubscribers(string hostKey);

    /// <summary>
    /// 获取所有消息的订阅者
    /// </summary>
    /// <returns></returns>
    ISubscriber[] GetAllSubscribers();

    /// <summary>
    /// 获取消息发布者
    /// </summary>
    /// <param name="hostKey"></param>
    /// <returns></returns>
    IPublisher[] GetPublishers(string hostKey);

    /// <summary>
    /// 获取所有消息的发布者
    /// </summary>
    /// <returns></returns>
    IPublisher[] GetAllPublishers();

    /// <summary>
    /// 合作端请求注册(已有则更新)消息类型，需要商户授权
    /// </summary>
    /// <param name="hostKey">客户端主机Key</param>
    /// <param name="msgSchemaTypeName">消息范式类型名</param>
    /// <param name="msgSchemaKey">消息范式key</param>
    /// <param name="scope">注册申请授权范围</param>
    /// <param name="schema">schema内容</param>
    /// <param name="description">描述说明</param>
    /// <returns>返回schema的key</returns>
    string MessageTypeRegister(string hostKey, string msgSchemaTypeName, string msgSchemaKey, AuthorizationScope scope, string schema, string description);

    /// <summary>
    /// 合作端请求订阅消息，需要合作端授权
    /// </summary>
    /// <param name="serverId">服务端id</param>
    /// <param name="messageType">消息类型</param>
    /// <param name="handlerType">消息处理类型</param>
    /// <param name="desc">描述说明</param>
    /// <param name="channel">客户端通道</param>
    /// <returns></returns>
    ISubscriber SubscribeMessage(string serverId, string messageType, string handlerType, string desc, IMessageSendChannel channel);

    /// <summary>
    /// 合作端请求注册成为消息发布者
    /// </summary>
    /// <param name="serverId">服务端id</param>
    /// <param name="messageType"></param>
    /// <param name="desc"></param>
    /// <param name="channel"></param>
    /// <returns></returns>
    IPublisher PublisherRegister(string serverId, string messageType, string desc, IMessageSendChannel channel);

    /// <summary>
    /// 提交发布请求
    /// </summary>
    /// <param name="serverId">服务端id</param>
    /// <param name="entity">消息实体</param>
    /// <param name="publishPolicy"></param>
    /// <param name="cron"></param>
    /// <param name="channel"></param>
    /// <returns></returns>
    IMessageSchedule SubmitPublishMessageSchedule(string serverId, MessageEntity entity, MessagePublishPolicy publishPolicy, string cron, IMessageSendChannel channel);

    /// <summary>
    /// 发布消息
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="publishPolicy"></param>
    /// <returns></returns>
    Task<SendMessageResult[]> PublishMessage(MessageEntity entity, MessagePublishPolicy publishPolicy);

    /// <summary>
    /// 获取消息发送通道
    /// </summary>
    /// <param name="serverId">服务端id</param>
    /// <param name="channelName"></param>
    /// <returns></returns>
    IMessageSendChannel GetSendChannel(string serverId, string channelName);
}
