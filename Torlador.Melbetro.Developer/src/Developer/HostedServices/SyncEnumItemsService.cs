/*
 * Startup job that runs once: on a thread-pool thread it gets the language service from the global
 * container and asks it to sync enum items.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;   
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Developer.HostedServices;


/// <summary>
/// 同步枚举信息到数据表，启动时一次性执行
/// </summary>
[MyClass("同步枚举信息到数据表，启动时一次性执行", MyClassAttribute.ClassType.Model)]
public class SyncEnumItemsService : BackgroundService
{
    #region ========  属性  ========

    #endregion

    #region ========  构造方法  ========

    public SyncEnumItemsService()
    {
    }

    #endregion

    #region ========  方法  ========

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        await Task.Run(() =>
        {
            ILangService service = ServicesContainer.GetService<ILangService>()!;

            // An exception thrown here faults the awaited task and so propagates out of
            // ExecuteAsync.
            service.SyncEnumItems();
        });
    }
    #endregion

}
