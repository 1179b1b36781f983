/*
 * Startup job that runs once: on a thread-pool thread it gets the develop service from the global
 * container and asks it to sync model schemas, passing a timestamp taken from the current local
 * time.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;   
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Developer.HostedServices;


/// <summary>
/// 同步对象模型信息程序，启动时一次性执行
/// </summary>
[MyClass("同步对象模型信息程序，启动时一次性执行", MyClassAttribute.ClassType.Model)]
public class SyncModelSchemasService : BackgroundService
{
    #region ========  属性  ========

    #endregion

    #region ========  构造方法  ========

    public SyncModelSchemasService()
    {
    }

    #endregion

    #region ========  方法  ========

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        await Task.Run(() =>
        {
            IDevelopService service = ServicesContainer.GetService<IDevelopService>()!;
            
            // Runs synchronously inside Task.Run, so the hosted task completes only once the
            // schema sync returns.
            service.SyncModelSchemas(DateTime.Now.ToLongTimeStamp());
        });
    }
    #endregion

}
