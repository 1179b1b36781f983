/*
 * Gives each managed thread its own concurrent dictionary of exception objects, stored through the
 * base service's GetData and SetData under a key built from the thread id. The first call on a
 * thread creates and stores the dictionary, and later calls on that thread get the same one back.
 */
using Torlador.Melbetro.Core;
using System.Collections.Concurrent;

namespace Torlador.Melbetro.Exception
{
    public class ExceptionObjectContainerService : BaseService, IExceptionObjectContainerService
    {
        /// <summary>
        /// 监控信息
        /// </summary>
        public override Core.IMonitorInfo GetMonitorInfo()
        {
            return new Core.MonitorInfo(this);
        }
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;
        public ExceptionObjectContainerService() : base(false)
        {
            
        }

        public ConcurrentDictionary<string, ExceptionObject> GetContainer()
        {
            // Thread 7 gets the key ex_container_7. Code resumed on another thread after an await
            // therefore sees a different container.
            string key = "ex_container_" + Thread.CurrentThread.ManagedThreadId.ToString();
            ConcurrentDictionary<string, ExceptionObject>? container = GetData<ConcurrentDictionary<string, ExceptionObject>>(key);
            if (container == null)
            {
                container = new ConcurrentDictionary<string, ExceptionObject>();
                SetData(key, container);
            }
            return container;
        }

        public T GetData<T>(string key)
        {
            // The untyped value from the base is cast directly, so a value of another type stored
            // under the key throws InvalidCastException.
            return (T)GetData(key);
        }
        public T GetData<T>(string key,ServiceLifeScope proxcy)
        {
            return (T)GetData(key,proxcy);
        }
    }
}
