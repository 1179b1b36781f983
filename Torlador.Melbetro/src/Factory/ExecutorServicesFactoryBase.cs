/*
 * Runs a set of inner services that each produce a TResult, choosing which ones run from
 * ExecutePolicy. Both the synchronous and the asynchronous path pick one service through GetMaxOne
 * or GetMinOne, or walk all of them while skipping disabled ones; when several run, the last
 * result wins. The async path goes through the overridable OnInnerServiceExecuteAsync, whose
 * Hangup flag can end the walk early.
 */
namespace Torlador.Melbetro.Factory
{
    /// <summary>
    /// 有执行者的服务集合工厂基类
    /// </summary>
    /// <typeparam name="TInnerService">繁杂召唤师服务</typeparam>
    public abstract class ExecutorServicesFactoryBase<TInnerService,TResult> : ServicesFactoryBase<TInnerService>
        where TInnerService: IExecutorFactoryInnerService<TResult>
    {
        /// <summary>
        /// The services passed in are registered through AddInnerServices right after the base
        /// constructor runs.
        /// </summary>
        public ExecutorServicesFactoryBase(params TInnerService[] innerServices)
            : base(false)
        {
            AddInnerServices(innerServices);
        }

        /// <summary>
        /// 同步执行
        /// </summary>
        /// <param name="action">对服务的处理方式委托</param>
        /// <returns></returns>
        protected TResult ExecuteAction(Func<TInnerService, TResult> action)
        {
            // The result stays default when the chosen service is missing or disabled, or when
            // ExecutePolicy matches no case.
            TResult result = default;
            switch (ExecutePolicy)
            {
                case ServiceExecutePolicy.MaxOnce:
                    TInnerService gmax = GetMaxOne();
                    if (gmax != null && gmax.IsEnable)
                    {
                        result = action(gmax);
                    }
                    break;
                case ServiceExecutePolicy.MinOnce:
                    TInnerService gmin = GetMinOne();
                    if (gmin != null && gmin.IsEnable)
                    {
                        result = action(gmin);
                    }
                    break;
                case ServiceExecutePolicy.All:
                    TInnerService[] gAll = GetAllInnerServices();
                    // Every enabled service runs in order and each result overwrites the previous
                    // one, so only the last enabled service's result is returned.
                    foreach (var item in gAll)
                    {
                        if (item.IsEnable)
                        {
                            result = action(item);
                        }
                    }
                    break;
            }
            return result;
        }

        protected virtual async Task<InnerServiceExecuteResult<TResult>> OnInnerServiceExecuteAsync(TInnerService innerService, params object[] args)
        {
            // The base version passes false as the second argument. An override can wrap the
            // result with Hangup set to stop the All walk after that service.
            return new InnerServiceExecuteResult<TResult>(await innerService.ExecuteAsync(args), false);
        }

        /// <summary>
        /// 异步执行
        /// 执行内部组装的所有繁杂召唤师的执行方法
        /// </summary>
        /// <param name="args">执行方法的参数</param>
        /// <returns>执行所有繁杂召唤师后的结果组合</returns>
        protected virtual async Task<TResult> InnerServiceExecuteAsync(params object[] args)
        {
            TResult result = default;
            switch (ExecutePolicy)
            {
                case ServiceExecutePolicy.MaxOnce:
                    TInnerService gmax = GetMaxOne();
                    if (gmax != null && gmax.IsEnable)
                    {
                        result = (await OnInnerServiceExecuteAsync(gmax, args)).Result;
                    }
                    break;
                case ServiceExecutePolicy.MinOnce:
                    TInnerService gmin = GetMinOne();
                    if (gmin != null && gmin.IsEnable)
                    {
                        result = (await OnInnerServiceExecuteAsync(gmin, args)).Result;
                    }
                    break;
                case ServiceExecutePolicy.All:
                    // Unlike the synchronous path, the args are passed to GetAllInnerServices as
                    // well as to each service.
                    TInnerService[] gAll = GetAllInnerServices(args);
                    foreach (var item in gAll)
                    {
                        if (item != null && item.IsEnable)
                        {
                            // Services run one after another, and each is awaited before the next
                            // starts.
                            var executeResult = await OnInnerServiceExecuteAsync(item, args);
                            result = executeResult.Result;
                            // With enabled services A, B and C where B reports Hangup, A and B
                            // run, C is skipped and B's result is returned. This break leaves only
                            // the foreach, and the case's own break then leaves the switch.
                            if (executeResult.Hangup)
                            {
                                break;
                            }
                        }
                    }
                    break;
            }          
            return result;
        }
    }
}
