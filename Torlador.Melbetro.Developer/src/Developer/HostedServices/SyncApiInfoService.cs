/*
 * Startup job that runs once: on a thread-pool thread it gets the develop service from the global
 * container and asks it to sync API information, passing a timestamp taken from the current local
 * time.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;   
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Developer.HostedServices;


/// <summary>
/// 同步API信息到数据表，启动时一次性执行
/// </summary>
[MyClass("同步API信息到数据表，启动时一次性执行", MyClassAttribute.ClassType.Model)]
public class SyncApiInfoService : BackgroundService
{
    #region ========  属性  ========

    #endregion

    #region ========  构造方法  ========

    public SyncApiInfoService()
    {
    }

    #endregion

    #region ========  方法  ========

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        await Task.Run(() =>
        {
            IDevelopService service = ServicesContainer.GetService<IDevelopService>()!;
            
            // The sync call is synchronous inside Task.Run, so ExecuteAsync completes only after
            // it returns.
            service.SyncApiInfo(DateTime.Now.ToLongTimeStamp());
        });
    }
    #endregion

}
