/*
 * Runs enabled inner services according to ExecutePolicy. MaxOnce runs only the service from
 * GetMaxOne, MinOnce only the one from GetMinOne, and All runs every enabled service in the order
 * GetAllInnerServices yields them. The sync path applies a caller-supplied action, while the async
 * path forwards arguments through the overridable OnInnerServiceExecuteAsync.
 */
namespace Torlador.Melbetro.Factory
{
    /// <summary>
    /// 执行器服务工厂
    /// </summary>
    public abstract class ExecutorServicesFactoryBase<T> :ServicesFactoryBase<T>
        , IServicesFactory<T> where T : IExecutorFactoryInnerService
    {
        #region 构造函数
        /// <summary>
        /// The base is built with no services, and the supplied ones are registered afterwards
        /// through AddInnerServices.
        /// </summary>
        public ExecutorServicesFactoryBase(params T[] innerServices)
            : base(false, Array.Empty<T>())
        {
            AddInnerServices(innerServices);
        }
        #endregion

        #region 执行服务
        /// <summary>
        /// A policy outside the three cases does nothing. A null or disabled max or min pick is
        /// skipped with no fallback to another service.
        /// </summary>
        protected void InnerServiceExecute(Action<T> action)
        {
            var executePolicy = ExecutePolicy;
            switch (executePolicy)
            {
                case ServiceExecutePolicy.MaxOnce:
                    {
                        var maxOne = GetMaxOne();
                        if (maxOne is not null && maxOne.IsEnable) action(maxOne);
                        break;
                    }
                case ServiceExecutePolicy.MinOnce:
                    {
                        var minOne = GetMinOne();
                        if (minOne is not null && minOne.IsEnable) action(minOne);
                        break;
                    }
                case ServiceExecutePolicy.All:
                    foreach (var innerService in GetAllInnerServices())
                    {
                        if (innerService.IsEnable) action(innerService);
                    }
                    break;
                default:
                    return;
            }
        }
        /// <summary>
        /// Each selected service gets the same args unchanged. Under All, services are awaited one
        /// after another, so an exception stops the remaining services from running.
        /// </summary>
        protected async Task InnerServiceExecuteAsync(params object?[] args)
        {
            var executePolicy = ExecutePolicy;
            switch (executePolicy)
            {
                case ServiceExecutePolicy.MaxOnce:
                    {
                        var maxOne = GetMaxOne();
                        if (maxOne is not null && maxOne.IsEnable)
                            await OnInnerServiceExecuteAsync(maxOne, args);
                        break;
                    }
                case ServiceExecutePolicy.MinOnce:
                    {
                        var minOne = GetMinOne();
                        if (minOne is not null && minOne.IsEnable)
                            await OnInnerServiceExecuteAsync(minOne, args);
                        break;
                    }
                case ServiceExecutePolicy.All:
                    foreach (var innerService in GetAllInnerServices())
                    {
                        if (innerService is not null && innerService.IsEnable)
                            await OnInnerServiceExecuteAsync(innerService, args);
                    }
                    break;
                default:
                    return;
            }
        }
        /// <summary>
        /// By default this forwards args directly to ExecuteAsync; overriding it changes how every
        /// selected service is invoked.
        /// </summary>
        protected virtual async Task OnInnerServiceExecuteAsync(T innerService, params object?[] args)
        {
            await innerService.ExecuteAsync(args);
        }
        #endregion
    }
}
