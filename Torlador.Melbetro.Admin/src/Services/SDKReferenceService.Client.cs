using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.SDK;

namespace Torlador.Melbetro.Admin.Services
{
    /// <summary>
    /// ISDKClientService: the SDK clients of the references this service keeps, logged in with their reference
    /// (login address and authorization, as SysController.TestSDKClient does) and kept once logged in.
    /// </summary>
    partial class SDKReferenceService : ISDKClientService
    {
        // the references read, and the clients logged in, by client type
        private readonly ConcurrentDictionary<Type, ISDKReference> _referenceCache = new ConcurrentDictionary<Type, ISDKReference>();
        private readonly ConcurrentDictionary<Type, object> _clients = new ConcurrentDictionary<Type, object>();

        /// <summary>
        /// The client types of the SDK assemblies: classes deriving directly from BaseClient, as SyncSDKReferences finds them.
        /// </summary>
        public Type[] GetClientTypes()
        {
            return _sdkAssemblyList.Where(item => item != null).SelectMany(item => item.GetTypes())
                .Where(type => type.IsClass && type.BaseType != null && type.BaseType.FullName == "Torlador.Melbetro.Client.BaseClient").ToArray();
        }

        public Type GetClientType(string typeName)
        {
            return GetClientTypes().FirstOrDefault(type => type.FullName == typeName);
        }

        public ISDKReference GetSDKReference(Type type)
        {
            var reference = GetSDKReference(type.Assembly.GetName().Name, type.FullName);
            if (reference != null)
            {
                _referenceCache[type] = reference;
            }
            return reference;
        }

        public ISDKReference GetSDKReferenceFromCache(Type sdkClientType)
        {
            return _referenceCache.TryGetValue(sdkClientType, out var reference) ? reference : null;
        }

        /// <summary>
        /// Writes the login address, client id and authorization to the client type's reference; its client logs in anew.
        /// </summary>
        public void SetSDKReference(Type clientType, string loginUrl, string clientId, string auhtorization)
        {
            var assemblyName = clientType.Assembly.GetName().Name;
            var reference = GetObject<SDKReference>(obj => obj.AssemblyName == assemblyName && obj.SDKClientType == clientType.FullName);
            if (reference == null)
            {
                return;
            }
            reference.LoginUrl = loginUrl;
            reference.ClientId = clientId;
            reference.Authorization = auhtorization;
            reference.SetState(ObjectStateType.Modified);
            SaveObject(reference);
            RemoveSDKReference(clientType);
        }

        public void SetSDKReference<TClient>(string loginUrl, string clientId, string auhtorization)
        {
            SetSDKReference(typeof(TClient), loginUrl, clientId, auhtorization);
        }

        public void RemoveSDKReference(Type type)
        {
            _referenceCache.TryRemove(type, out _);
            _clients.TryRemove(type, out _);
        }

        /// <summary>
        /// The client logged in before, or a new one logged in with ConnectAsync(loginUrl, authorization) of its reference;
        /// null when the reference has no login address or the login is refused (msg tells why).
        /// </summary>
        public object SDKClientLogin(Type clientType, out string msg)
        {
            // one login at a time: the hosts ask for their clients together at start
            lock (_clients)
            {
                return Login(clientType, out msg);
            }
        }

        private object Login(Type clientType, out string msg)
        {
            if (_clients.TryGetValue(clientType, out var client))
            {
                msg = "";
                return client;
            }
            var reference = GetSDKReference(clientType);
            if (reference == null || string.IsNullOrEmpty(reference.LoginUrl))
            {
                msg = $"SDK客户端({clientType.FullName})未设置登录地址";
                return null;
            }
            client = Activator.CreateInstance(clientType, true);
            var connect = clientType.GetMethods().First(p => p.Name == "ConnectAsync" && p.GetParameters().Length == 2);
            var task = (Task)connect.Invoke(client, new object[] { reference.LoginUrl.FormatUrl("appname", Assembly.GetEntryAssembly().GetName().Name), reference.Authorization });
            task.Wait();
            var result = task.GetType().GetProperty("Result").GetValue(task);
            if (result == null)
            {
                msg = $"SDK客户端({clientType.FullName})登录被拒绝";
                return null;
            }
            msg = "";
            return _clients[clientType] = client;
        }

        public TClient SDKClientLogin<TClient>(out string msg)
        {
            return (TClient)SDKClientLogin(typeof(TClient), out msg);
        }
    }
}
