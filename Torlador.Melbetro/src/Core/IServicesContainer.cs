/*
 * Internal registry of IService instances keyed by type, also usable as a standard
 * IServiceProvider.
 */
using System;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 服务集合
    /// </summary>
    internal interface IServicesContainer : IServiceProvider
    {
        string SessionId { get; }

        void Add(IService service);

        void Remove(Type type);

        void Clear();

        /// <summary>
        /// The nullable result means a type that was never added yields null.
        /// </summary>
        IService? Get(Type type);
        T? Get<T>() where T : IService;
        bool Exist(Type type);
    }
}
