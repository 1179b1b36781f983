/*
 * Builds the job module's plugin configuration once and caches it in a static field. The first
 * call of the parameterized GetConfig registers a JobService, creates the PluginConfig with three
 * model types, a controller and three enums, and stores it for every later call.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Core;
using System.Reflection;

namespace Torlador.Melbetro.Job
{
    public class Config
    {
        static PluginConfig _config;

        /// <summary>
        /// Returns null until the parameterized overload has run once.
        /// </summary>
        public static PluginConfig GetConfig() 
        {
            return _config;
        }

        public static PluginConfig GetConfig(IDBSession dbSession,string hostKey, int heartInterval = 60 * 60, int loadInterval = 60 * 60,string path=null)
        {
            // Only the first call's session, host key, intervals and path take effect; later calls
            // return the cached config and ignore their arguments.
            if (_config == null)
            {
                ServicesContainer.AddService(new JobService(hostKey, heartInterval, loadInterval));

                _config = new PluginConfig(Assembly.GetExecutingAssembly(), path, $"melbetro", dbSession)
                {
                    ErrorCodeStart = 0,
                    ErrorCodeEnd = 9999,
                };
                _config.AddModelType<TimerJobHostModel>();
                _config.AddModelType<TimerJobModel>();
                _config.AddModelType<TimerJobLogModel>();
                
                _config.AddController<Torlador.Melbetro.Job.Controllers.JobController>();
              

                SchemasContainer.InitialEnum<RunHostType>();
                SchemasContainer.InitialEnum<LifeStatus>();
                SchemasContainer.InitialEnum<ProcessStatus>();
                
            }
            return _config;
        }
      
    }
}
