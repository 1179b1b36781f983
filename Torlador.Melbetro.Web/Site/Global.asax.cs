using System;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using System.Web;
using System.Web.Routing;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.Cache;
using Torlador.Melbetro.ORM.Extensions;
using Torlador.Melbetro.Redis;
using Torlador.Melbetro.Web.Authorization;
using Torlador.Melbetro.Web.Controllers;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Web.Log;

namespace Torlador.Melbetro.Web.Site
{
    /// <summary>
    /// The site's application: registers the project with the core (the licence registration of RegistData), then
    /// WebApplication.Initial; its start callback makes the DB session, the session store, the UI log store and the UI
    /// service from the settings and loads this layer's handlers, the site's own and those of the Plugins setting as
    /// plug-ins. A setting is the appSettings entry of Web.config, or the self-host's --Key=value.
    /// </summary>
    public class Global : HttpApplication
    {
        public static string Setting(string key) => AppDomain.CurrentDomain.GetData("site:" + key) as string ?? ConfigurationManager.AppSettings[key];

        protected void Application_Start(object sender, EventArgs e)
        {
            ConsoleApplication.Create(new ApplicationOption(Setting("Torlador:ProjectId"), Setting("Torlador:ProjectKey"), Setting("Torlador:RegistData"),
                RegistMethodType.RemoteHost, SystemEnvironment.Production, LogLevel.Error | LogLevel.Warn));
            ServicesContainer.GetService<ICacheChannelHubService>().AddCacheChannel("FOR_MYTYPE", MyTypeCacheService.DefaultProvider, "MyType缓存通道");
            ServicesContainer.AddServices(new MyTypeCacheService("FOR_MYTYPE"));
            WebApplication.Initial(this, Start, Setting("Torlador:Title"), Setting("Torlador:LoginUrl"));
            RouteTable.Routes.Add(new Route("UI/{*path}", new UIController()));
        }

        static void Start()
        {
            var connection = new DbConnectionStringBuilder { ConnectionString = Setting("Database:ConnectionString") };
            IDBSession db = new DefaultDBSession(new MySqlService((string)connection["Server"], (string)connection["Port"], (string)connection["Database"],
                (string)connection["Uid"], (string)connection["Pwd"]), Setting("Database:TablePrefix"));
            ServicesContainer.AddServices(db);
            // the log service of the core's start (console, the start's levels) on the site's DB session, whose log lists
            // (Log/GetSysLogList) and log tables (dev/Dev/InitialLogDb) it serves
            ServicesContainer.AddServices(new DbLogService(db, LogLevel.Error | LogLevel.Warn, new ConsoleLogProvider()));

            // sessions: the HttpRuntime cache of this process (Runtime) or the DB memory table memory_session (Db)
            ISessionCacheService sessions = Setting("Session:Store") == "Db" ? new DBMemorySessionCacheService(db, initial: true) : (ISessionCacheService)new SessionCacheService();
            // UI logs: the log_* tables (Db) or Redis lists TORLADOR_UILOG_<project> (Redis)
            LogBaseService uiLog;
            if (Setting("UILog:Store") == "Redis")
            {
                var redis = Setting("Redis:Host").Split(':');
                uiLog = new UILogRedisService(new RedisClientService(redis[0], int.Parse(redis[1])).GetListService(), level: UILogLevelTypes.AllLog);
            }
            else
            {
                UILogDbService.InitialTable(db, UILogLevelTypes.AllLog, TableExistOperationType.Alter);
                uiLog = new UILogDbService(db);
            }
            // the permission service of the Developer plug-in's Perm handler (pages, buttons, roles, APIs), its tables made when missing
            Permission.PermService.InitialTable(db, TableExistOperationType.Alter);
            ServicesContainer.AddServices(sessions, uiLog, new Torlador.Melbetro.UI.Services.WebUIService(Setting("UI:SourceHost"), "UI/", "index.html"), new Permission.PermService(db));

            var web = new PluginConfig(typeof(WebApplication).Assembly, "", "Web", db)
            {
                Controllers = new[] { typeof(DeveloperController), typeof(LogController) }
            };
            var site = new PluginConfig(typeof(Global).Assembly, "", "Site", db)
            {
                Controllers = new[] { typeof(UserController), typeof(MemberController) }
            };
            // more plug-ins: "Namespace.Config, Assembly" names whose static GetConfig(IDBSession, ...) gives their PluginConfig;
            // a further parameter is the setting "Namespace.Config:parameter" (e.g. the route path), else its default
            var plugins = (Setting("Plugins") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(name =>
            {
                var config = Type.GetType(name.Trim(), true);
                var method = config.GetMethods().First(m => m.Name == "GetConfig" && m.GetParameters().FirstOrDefault()?.ParameterType == typeof(IDBSession));
                return (PluginConfig)method.Invoke(null, new object[] { db }.Concat(method.GetParameters().Skip(1).Select(p => Setting(config.FullName + ":" + p.Name) ?? p.DefaultValue)).ToArray());
            });
            WebApplication.LoadPlugins(new[] { web, site }.Concat(plugins).ToArray());
            // the Wechat plug-in (007) when loaded: its tables (vx_config too), the cache of its access tokens, the program's pay hook and image store
            var wechat = ServicesContainer.GetService<Torlador.Ladder.Wechat.Core.IWxDbStorage>();
            if (wechat != null)
            {
                wechat.InitialTable(TableExistOperationType.Alter);
                wechat.InitialTable<Torlador.Ladder.Wechat.Models.VxConfig>(TableExistOperationType.Alter);
                var tokens = new CacheChannelService<ICacheObject>("FOR_WECHAT", new Torlador.Melbetro.Provider.MemoryCacheProvider<CacheObject>(), "微信AccessToken缓存通道");
                ServicesContainer.GetService<ICacheChannelHubService>().AddCacheChannels(tokens);
                ServicesContainer.AddServices(tokens, new Torlador.Ladder.Wechat.Host.PayIntercepter(),
                    new Torlador.Ladder.Wechat.Host.ImageService(System.IO.Path.Combine(HttpRuntime.AppDomainAppPath, "upload"), "/upload"));
            }

            // the job plug-in (015's DB scheduler) when loaded: its tables, this site the job host that runs its jobs (told at Job/Notify)
            var jobs = ServicesContainer.GetService<Torlador.Melbetro.Job.IJobService>();
            if (jobs != null)
            {
                jobs.InitialTable(TableExistOperationType.Alter);
                jobs.RegisterHost(Setting("Url") + "Job/Notify?key={0}&action={1}");
            }
        }

        /// <summary>
        /// The forms-authentication filter: a handler class marked with it answers only a request with a valid forms ticket.
        /// </summary>
        protected void Application_PostMapRequestHandler(object sender, EventArgs e)
        {
            if (Context.Handler == null || !Context.Handler.GetType().IsDefined(typeof(FormAuthenticationFilterAttribute), true)) return;
            var denied = new FormAuthenticationFilterAttribute().Authorization();
            if (denied == null) return;
            Response.StatusCode = (int)denied.StatusCode;
            Response.Write(denied.Content.ReadAsStringAsync().Result);
            CompleteRequest();
        }
    }
}
