/*
 * Hosted service that starts every registered message server through the server manager, resolved
 * when the host runs it.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.Workers
{
    /// <summary>
    /// PipeServer服务端管理程序
    /// 使用服务:
    /// PipeServerManageService
    /// </summary>
    [MyClass("PipeServer服务管理程序,内部使用了PipeServerManageService 服务 ，需要先注册PipeServerManageService服务", MyClassAttribute.ClassType.HostedService)]
    public class PipeServerHostedWorker : BackgroundService
    {

        public PipeServerHostedWorker()
        {

        }


        protected override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var serverMgr = ServicesContainer.GetService<IServerManageService>();

            // Completes once StartAll has queued each server's start, not when the servers are
            // running.
            return Task.Run(() => { serverMgr.StartAll(); });
        }



    }
}
