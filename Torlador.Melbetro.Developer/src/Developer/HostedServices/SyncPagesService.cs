using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Developer.HostedServices;


/// <summary>
/// 同步组件、控制器及其页面、模型页面信息到数据表，启动时一次性执行
/// </summary>
[MyClass("同步组件、控制器及其页面、模型页面信息到数据表，启动时一次性执行", MyClassAttribute.ClassType.Model)]
public class SyncPagesService : BackgroundService
{
    #region ========  构造方法  ========

    public SyncPagesService()
    {
    }

    #endregion

    #region ========  方法  ========

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // In this order: controller pages attach to the controller rows written before them, model pages of an
        // abstract controller type look up those rows, and the page data is read into the controller pages last.
        await Task.Run(() =>
        {
            IDevelopService service = ServicesContainer.GetService<IDevelopService>()!;
            long publishTime = DateTime.Now.ToLongTimeStamp();

            service.SyncMetaPlugins(publishTime);
            service.SyncControllers(publishTime);
            service.SyncControllerPages(publishTime);
            service.SyncModelPages(publishTime);
            service.SyncControllerPageDataFromCache();
        });
    }
    #endregion

}
