/*
 * At host startup, sets up the database tables and views for each cache channel whose provider is
 * a database-backed memory cache. Channels with other providers are skipped, and channels are
 * handled one after another.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;  
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.Cache;

namespace Torlador.Melbetro.Developer.HostedServices;


/// <summary>
/// 初始化缓存数据库程序
/// </summary>
[MyClass("初始化缓存数据库程序", MyClassAttribute.ClassType.Model)]
public class InitialCacheDbService : BackgroundService
{
    #region ========  属性  ========
     
    /// <summary>
    /// Static, so one setting covers every instance, and it must be changed before the host starts
    /// the service. The default drops and recreates existing tables.
    /// </summary>
    public static TableExistOperationType OperationType { get; set; } = TableExistOperationType.DROP_AND_RECREATE;
    #endregion

    #region ========  构造方法  ========

    public InitialCacheDbService()
    {
    }

    #endregion
     

    #region ========  方法  ========

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)  
    {
         await Task.Run(async () =>
        {
            ICacheChannelHubService hub = ServicesContainer.GetService<ICacheChannelHubService>()!;

            ICacheChannelService[] services = hub.GetAllChannels();

            foreach (var service in services)
            {
                if (service.CacheProvider is IDBMemoryCacheProvider)
                {
                    // Awaited inside the loop, so each channel finishes before the next one
                    // begins.
                    await ((IDBMemoryCacheProvider)service.CacheProvider).InitialTableAndViewAsync(service.ChannelName, OperationType);
                }
            }
        });
    }

    #endregion

}
