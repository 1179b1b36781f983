using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job.Providers;
using Torlador.Melbetro.SAAS.Hosts;

namespace Server.Hosts
{
    /// <summary>
    /// The program's job host (023 JobHostHostedService starts 015's HostedApp and then initialises it through this service):
    /// 015's providers run the jobs of their content type, the C# script, HTTP request and GC jobs the job server hands out;
    /// 017's publish job worker publishes the message server's scheduled messages.
    /// </summary>
    public class JobHostService : JobClientHostServiceBase
    {
        public override IMonitorInfo GetMonitorInfo() => null;

        public override Task InitialJobHost()
        {
            AddJobProvider<CodeExecuteTimerProvider>();
            AddJobProvider<HttpRequestTimerProvider>();
            AddJobProvider<GCTimerProvider>();
            AddJobWorker<Torlador.Melbetro.Message.Workers.PublishMessageJobWorker>();
            return Task.CompletedTask;
        }
    }
}
