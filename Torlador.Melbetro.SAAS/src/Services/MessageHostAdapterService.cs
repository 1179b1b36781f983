/*
 * Implements the host's message adapter on top of an IMessageSDKService that is resolved once at
 * construction. Each registration, subscription and publish call forwards to the SDK with the
 * stored host key as its first argument. Message type registration builds a schema and reads the
 * MyClass description, then appends the SDK's result message to a daily log file. The three
 * registration methods catch every exception and print it to the console, so their callers see no
 * failure. GetMessageKeyList, Subscribe and Publish let exceptions through and reduce the SDK
 * results to a bool or a list.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Client;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.SAAS.Core;

namespace Torlador.Melbetro.SAAS.Services
{
    internal class MessageHostAdapterService : BaseService, IMessageHostAdapterService
    {
        private readonly IMessageSDKService _sdkMessageClient;

        /// <summary>
        /// 服务生命周期域，单实例
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;

        /// <summary>
        /// Set once in the constructor and sent as the host identifier on every SDK call.
        /// </summary>
        private string _hostKey = "";

        public MessageHostAdapterService(string hostKey):base(false)
        {
            _hostKey = hostKey;

            _sdkMessageClient = GetService<IMessageSDKService>(null);
        }

        /// <summary>
        /// 消息类型注册，下层应用订阅端服务
        /// </summary>
        /// <typeparam name="T">消息类型</typeparam>
        /// <param name="scope">授权类型，可否被发布</param>
        /// <returns></returns>
        public async Task MessageTypeRegister<T>(AuthorizationScope scope) where T : MessageBase
        {
            // The generic overload only turns T into a Type, so both overloads send the same data.
            var msgType = typeof(T);

            await MessageTypeRegister(msgType, scope);
        }


        /// <summary>
        /// 消息类型注册，下层应用订阅端服务
        /// </summary>
        /// <param name="msgType">消息类型</param>
        /// <param name="scope">授权类型，可否被发布</param>
        /// <returns></returns>
        public async Task MessageTypeRegister(Type msgType, AuthorizationScope scope)
        {
            try
            {
                var schema = MessageEntity.GetMessageSchema(msgType);

                //获取消息类型描述（备注）
                var desc = msgType.GetCustomAttribute<MyClassAttribute>()?.Description;

                // Sends the host key, the full type name, Type.GUID as a string, the scope enum's
                // name, the schema, and the description, which is null when the type has no
                // MyClass attribute.
                ApiRequestResult result = await _sdkMessageClient.MessageTypeRegister( _hostKey,msgType.FullName, msgType.GUID.ToString(),
                    scope.ToString(), schema, desc);

                // The SDK's result message is logged whether the call succeeded or not.
                await WriteLogAsync(result.Message, result.Success);
            }
            catch (Exception ex)
            {
                // Catches failures from schema building, the SDK call and log writing alike and
                // prints them; nothing is returned or rethrown.
                Console.WriteLine("Invoke Method MessageTypeRegister occured Exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// 消息发布者注册
        /// </summary>
        /// <typeparam name="T">消息类型</typeparam>
        /// <param name="channelName">频道名称</param>
        /// <param name="description">消息说明</param>
        /// <returns>结果</returns>
        public async Task PublisherRegister<T>(string channelName, string description) where T : MessageBase
        {

            try
            {
                await _sdkMessageClient.PublisherRegister(_hostKey, channelName, typeof(T).FullName, description);
            }
            catch (Exception ex)
            {
                Console.WriteLine("PublisherRegister occured Exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// 消息订阅者注册
        /// </summary>
        /// <param name="channelName">频道名称</param>
        /// <param name="handler">消息处理实例</param>
        /// <returns></returns>
        public async Task SubscriberRegister(string channelName, IMessageHandlerService handler)
        {
            // GetType runs before the try, so a null handler throws to the caller instead of being
            // printed.
            var type = handler.GetType();
            try
            {
                var subKey = handler.Key;
                var subTypeName = type.FullName;
                var msgTypeFullName = handler.MessageTypeFullName;
                var isEnable = handler.IsEnable;
                // HostType is sent as its enum name string.
                var hostType = handler.HostType.ToString();

                // Null when the handler type has no MyClass attribute; the SDK gets null then.
                var desc = type.GetCustomAttribute<MyClassAttribute>()?.Description;

                await _sdkMessageClient.SubscriberRegister(_hostKey, channelName, subKey,
                    subTypeName,msgTypeFullName, isEnable,
                    hostType, desc);

            }
            catch (Exception ex)
            {
                Console.WriteLine("SubscriberRegister occured Exception:" + ex.ToString());

            }
        }

        /// <summary>
        /// 获取消息对应的消息类型键码列表
        /// </summary>
        /// <returns></returns>
        public async Task<string[]> GetMessageKeyList()
        {
            return await _sdkMessageClient.GetMessageKeyList(_hostKey);
        }

        /// <summary>
        /// 消息订阅
        /// </summary>
        /// <param name="desc">订阅描述</param>
        /// <returns></returns>
        public async Task<bool> Subscribe<T>(string desc) where T : MessageBase
        {
            // Only the Success flag is passed back; the rest of the SDK result is dropped.
            var result = await _sdkMessageClient.Subscribe<T>(_hostKey, desc);
            return result.Success;
        }

        /// <summary>
        /// 消息发布
        /// </summary>
        /// <typeparam name="T">消息类型</typeparam>
        /// <param name="msg">消息内容</param>
        /// <param name="msgKey">消息标识</param>
        /// <param name="desc">消息发布描述</param>
        /// <returns></returns>
        public async Task<bool> Publish<T>(T msg, string msgKey, string desc) where T : MessageBase
        {
            // As with Subscribe, a failed publish comes back as false, while an exception from the
            // SDK propagates.
            var result = await _sdkMessageClient.Publish<T>(_hostKey, msg, msgKey, desc);
            return result.Success;
        }

        /// <summary>
        /// The relative "logs" directory resolves against the process's working directory. Messages
        /// for each local day go to one file named yyyyMMdd.txt. Each line starts with a local
        /// "yyyy-MM-dd HH:mm:ss - " timestamp and ends in CRLF.
        /// </summary>
        public async Task WriteLogAsync(string msg, bool success = true)
        {
            string _log_path = "logs";
            //如果目录不存在，则创建目录
            if (!Directory.Exists(_log_path))
            {
                Directory.CreateDirectory(_log_path);
            }

            string _log_file_name = _log_path + "/" + DateTime.Now.ToString("yyyyMMdd") + ".txt";

            //将传进来的字符串，写到日志文件中
            await File.AppendAllTextAsync(_log_file_name, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + msg + "\r\n");
        }

        public override object GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
