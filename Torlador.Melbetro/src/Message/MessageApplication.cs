/*
 * Holds per-application state for the messaging layer, with one class for the client side and one
 * for the server side. Each class wraps a private Container<object> that acts as a key-value
 * store, with upsert, typed read and remove methods. A client gets a random GUID key when it is
 * created, while a server's key is read from its HostKey.
 */
using System;
using System.Collections.Generic;
using Torlador.Melbetro.Containers;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 消息客户端持有的业务
    /// </summary>
    public class MessageClientApplication : IMessageClientApplication
    {
        /// <summary>
        /// Key is generated once per instance and can only be set inside the class, so it is
        /// independent of Name and HostKey.
        /// </summary>
        public string Key { get; private set; } = Guid.NewGuid().ToString();
        public string Name { get; set; } = "None";
        public string HostKey { get; set; } = "None";
        public ApplicationType Type => ApplicationType.Client;


        public string AuthorizationCode { get; set; } = "";
        public long MerchId { get; set; }

        public bool IsLoggedIn { get; set; }

        public long LastLoggedinTime { get; set; }

        public string FromIp { get; set; } = "None";

        public long ExpireAt { get; set; }

        /// <summary>
        /// 键值容器
        /// </summary>
        private Container<object> _container = new Container<object>("MessageClientApplication", true);

        public MessageClientApplication()
        {
        }

        /// <summary>
        /// Acts as an upsert: an existing key is overwritten through the indexer and a new key is
        /// added, so two calls with the same key leave one entry holding the latest data.
        /// </summary>
        public void AddData<T>(string key, T data)
        {
            if (_container.ContainsKey(key))
            {
                _container[key] = data;
            }
            else
            {
                _container.Add(key, data);
            }
        }

        /// <summary>
        /// The stored object is cast to T, so asking for a type other than the one stored fails at
        /// the cast instead of converting the value.
        /// </summary>
        public T GetData<T>(string key)
        {
            return (T)_container.Get(key);
        }
        public void RemoveData(string key)
        {
            _container.Remove(key);
        }
    }

    /// <summary>
    /// 消息服务端持有的业务
    /// </summary>
    public class MessageServerApplication : IMessageServerApplication
    {
        /// <summary>
        /// Key has no storage of its own, so changing HostKey changes Key; with the parameterless
        /// constructor both are "None".
        /// </summary>
        public string Key => HostKey;
        public string Name { get; set; } = "None";
        public string HostKey { get; set; } = "None";
        public string[] ServerIds { get; set; } = new string[0];
        public ApplicationType Type => ApplicationType.Server;
        public bool IsStarted => true;
        /// <summary>
        /// 消息上下文
        /// </summary>
        private Container<object> _container = new Container<object>("MessageServerApplication", true);

        public MessageServerApplication()
        {
        }

        /// <summary>
        /// ServerIds becomes a one-element array holding serverId, and hostKey defaults to an empty
        /// string here rather than the property's "None".
        /// </summary>
        public MessageServerApplication(string serverId, string name, string hostKey = "")
        {
            ServerIds = new string[] { serverId };
            Name = name;
            HostKey = hostKey;
        }

        public void AddData<T>(string key, T data)
        {
            if (_container.ContainsKey(key))
            {
                _container[key] = data;
            }
            else
            {
                _container.Add(key, data);
            }
        }

        public T GetData<T>(string key)
        {
            return (T)_container.Get(key);
        }

        public void RemoveData(string key)
        {
            _container.Remove(key);
        }
    }
}
