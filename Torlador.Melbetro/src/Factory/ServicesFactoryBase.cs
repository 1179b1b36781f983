/*
 * Keeps a thread-safe registry of inner services, keyed by each service's Key, and hands them out
 * by key, by lowest or highest Priority, or all at once. Services enter at construction or through
 * AddInnerServices, and every lookup reads that same dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Factory
{
    using Exception = System.Exception;
    /// <summary>
    /// 服务容器工厂基类
    /// </summary>
    public abstract class ServicesFactoryBase<T> : BaseService, IServicesFactory<T> where T : IFactoryInnerService
    {
        //代理服务
        private readonly ConcurrentDictionary<string, T> _container = new ConcurrentDictionary<string, T>();

        public abstract ServiceExecutePolicy ExecutePolicy { get; set; }

        public ServicesFactoryBase(bool isDebug = false, params T[] innerServices) : base(isDebug)
        {
            try
            {
                // Runs from the base constructor, so an override runs before the derived
                // constructor body. Any exception is caught and written to the console, so
                // construction still succeeds.
                AddInnerServices(innerServices); //构造完成后，初始化服务
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss fff}【Error】【Services Factory】AddInnerServices Error:{ex}");
            }
        }

        /// <summary>
        /// 添加服务代理
        /// </summary>
        /// <param name="services"></param>
        public virtual void AddInnerServices(params T[] services)
        {
            foreach (var service in services)
            {
                // Skips null services and empty keys, and a key already present keeps its first
                // service. The add itself happens inside this condition, so the body runs only
                // when that TryAdd returns false.
                if (service != null
                    && !string.IsNullOrEmpty(service.Key)
                    && !_container.ContainsKey(service.Key)
                    && !_container.TryAdd(service.Key, service))
                {
                    var success = _container.TryAdd(service.Key, service);
                    if (!success)
                    {
                        Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss fff}【Error】【Services Factory】AddInnerServices 执行失败。");
                    }
                }
            }
        }

        /// <summary>
        /// 根据key获取服务代理
        /// </summary>
        /// <param name="key"></param>
        /// <param name="isNew">是否为指定的key创建新的实例</param>
        /// <returns></returns>
        public virtual T GetInnerService(string key, bool isNew = false)
        {
            // A missing key gives default, and isNew then has no effect.
            T? value = _container.GetValueOrDefault(key);
            if (value != null && isNew)
            {
                // Builds a fresh instance of the stored service's runtime type through its
                // parameterless constructor. The new instance is not added to the container.
                return (T)Activator.CreateInstance(value.GetType());
            }
            return value;
        }

        /// <summary>
        /// 获取List中优先级值最小的一个服务
        /// </summary>
        /// <returns></returns>
        public T GetMinOne() => _container.Values.OrderBy(p => p.Priority).FirstOrDefault();

        /// <summary>
        /// 获取List中优先级值最大的一个服务
        /// </summary>
        /// <returns></returns>
        public T GetMaxOne() => _container.Values.OrderByDescending(p => p.Priority).FirstOrDefault();

        /// <summary>
        /// 返回绑定的所有服务
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public virtual T[] GetAllInnerServices(params object[] args) => _container.Values.ToArray();
    }
}
