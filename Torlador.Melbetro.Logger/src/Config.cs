/*
 * Builds the logger plug-in once and then hands the same instance out. Initial registers enum
 * descriptions, the API log and log-delete services, and a database log provider, then stores the
 * plug-in in a static field that GetConfig reads. GetConfig returns null until Initial has run,
 * and ApiDbLogService reads its session through it.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Logger.Services;
using Torlador.Melbetro.ORM;
using System.Reflection;

namespace Torlador.Melbetro.Logger
{
    // the plug-in the web application loads (009 LoadPlugins takes ApiMetaPlugin); 013's MetaPlugin is abstract
    using MetaPlugin = Torlador.Melbetro.WebApi.ApiMetaPlugin;

    public class Config
    {
        static MetaPlugin _config;

        public static MetaPlugin GetConfig()
        {
            return _config;
        }

        public static MetaPlugin Initial(IDBSession dbSession, bool isDebug = false)
        {
            // Only the first call does the setup. Later calls return the stored plug-in and ignore
            // their dbSession and isDebug arguments.
            if (_config == null)
            {
                MyType.InitialEnum<LogSource>(LangCode.zh);
                MyType.InitialEnum<LogLevel>(LangCode.zh);
                ServicesContainer.AddServices(new ApiDbLogService(), new LogDeleteService(dbSession));
                ServicesContainer.GetService<ILogService>().AddInnerServices(new DbLogProvider(dbSession, isDebug));
                // Error codes 0 to 999 are reserved for this plug-in.
                _config = new MetaPlugin(Assembly.GetExecutingAssembly(), "日志服务", dbSession, true) { ErrorCodeStart = 0, ErrorCodeEnd = 999 };
            }
            return _config;
        }
    }
}
