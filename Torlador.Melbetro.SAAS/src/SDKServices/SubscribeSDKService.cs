/*
 * Publishes a message through an SDK client type found by name, calling its generic Publish method
 * by reflection. The whole InvokeSDKMethod result is returned as object rather than the value
 * Publish produced, so callers must inspect it for success themselves.
 */
using System;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.Core;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.SDK;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    using Exception = System.Exception;
    /// <summary>
    /// 主题订阅SDK服务
    /// </summary>
    public class SubscribeSDKService : SDKBaseService
    {
        #region 生命周期

        public override Torlador.Melbetro.Core.ServiceLifeScope LifeScope => Torlador.Melbetro.Core.ServiceLifeScope.Singleton;

        public SubscribeSDKService()
        {
        }

        #endregion

        #region 客户端方法

        /// <summary>
        /// 推送消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="fromUnApp"></param>
        /// <param name="fromIp"></param>
        /// <returns></returns>
        public virtual object PublishMessage<T>(T message, IUnionApp fromUnApp, string fromIp) where T : IMessage
        {
            var clientTypeName = "Torlador.SDK.Message.Client";
            var clientType = this.GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception($"客户端类型{clientTypeName}未注册");
            }
            // A null message is rejected only after the client type is found, so an unregistered
            // client is reported first.
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            // Publish is closed over T, the compile-time type, so a message passed as a base type
            // is published under that base type.
            var method = clientType.GetMethod("Publish").MakeGenericMethod(typeof(T));
            return InvokeSDKMethod<object>(clientType, method, new object[] { message });
        }

        #endregion
    }
}
