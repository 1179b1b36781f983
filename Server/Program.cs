using System;
using System.IO;
using System.Threading;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Developer.HostedServices;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.Provider;
using Torlador.Melbetro.WebApi;

namespace Server
{
    /// <summary>
    /// The start program: reads appsettings.json (and --Key=value arguments), makes the web
    /// application of 009 with the plug-ins in the build and runs it.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The id of the message server's HTTP end.
        /// </summary>
        public const string MessageHttpServerId = "http";

        public static void Main(string[] args)
        {
            Create(args).Run<Startup>();
        }

        /// <summary>
        /// Makes and builds the application; Run&lt;Startup&gt; starts it.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            IConfiguration settings = new ConfigurationBuilder()
                .SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("appsettings.json", false)
                .AddCommandLine(args)
                .Build();

            // project id and key, and the registration URL (the licence server; on this machine, 127.0.0.1)
            IConfigurationSection project = settings.GetSection("Torlador");
            var option = new WebApplicationOption(project["Title"], project["ProjectId"], project["ProjectKey"], project["RegistData"],
                RegistMethodType.RemoteHost, Enum.Parse<SystemEnvironment>(project["Environment"] ?? "Production"))
            {
                Code = project["Code"],
                LoginUrl = project["LoginUrl"]
            };
            var app = WebApplication.Create(option, args);

            // the DB session the plug-ins work on
            IDBSession dbSession = CreateDbSession(settings.GetSection("Database"));

            // the Logger plug-in's tables, made before its Config.Initial sends the log to them: every plug-in writes its
            // start messages there
            var logTables = new ApiMetaPlugin(typeof(Torlador.Melbetro.Logger.Config).Assembly, "", dbSession, true);
            logTables.Initial(type => { }, error => app.AddError(error));
            logTables.InitialTablesAndViewsAsync().Wait();

            // plug-ins, each with its Config.InitialConfig(dbSession, ...) as its part comes into the build
            app.LoadPlugins(Torlador.Melbetro.Developer.Config.InitialConfig(dbSession, app.ApplicationInnerCacheChannelName),
                Torlador.Melbetro.Logger.Config.Initial(dbSession),
                // no host user system here to adapt (IAdminAdapterService) and no SDK client assemblies
                Torlador.Melbetro.Admin.Config.InitialConfig(dbSession, null, app.ApplicationInnerCacheChannelName),
                // the Account plug-in, with this program's adapter over the client apps of the settings (Account:ClientApps)
                Torlador.Melbetro.Account.Config.InitialConfig(dbSession, new Server.Account.AccountAdapterService(settings.GetSection("Account:ClientApps").Get<Server.Account.ClientApp[]>())),
                Torlador.Melbetro.ClientLogger.Config.Initial(dbSession),
                // the Workflow plug-in: its wf_* tables and the DB state logger its engines write their lifecycle steps to
                Torlador.Melbetro.Workflow.Config.GetConfig(dbSession));

            // the Obroren template services (022): its V8 engine, file static and template services, and the template log table
            var obroren = Torlador.Melbetro.Obroren.Config.Initial(dbSession);
            obroren.Initial(type => { }, error => app.AddError(error));
            obroren.InitialTablesAndViewsAsync().Wait();

            // the plug-ins' model tables, made (or altered) before the start jobs below write to them
            foreach (var plugin in app.Plugins)
            {
                plugin.Initial(type => { }, error => app.AddError(error));
                plugin.InitialTablesAndViewsAsync().Wait();
            }

            // the Logger plug-in's jobs: the monthly log tables, the daily purge at 03:00
            app.AddHostedService<Torlador.Melbetro.Logger.HostedServices.DbLogTableInitialService>();
            app.AddHostedService<Torlador.Melbetro.Logger.HostedServices.LogClearService>();
            // the ClientLogger plug-in's daily purge of the browser logs at 03:00
            app.AddHostedService<Torlador.Melbetro.ClientLogger.HostedServices.DbLogClearService>();
            // the Account plug-in's jobs: expired captchas every 30 minutes, expired RSA key pairs at start and daily at midnight
            app.AddHostedService<Torlador.Melbetro.Account.HostedServices.RemoveCaptchaHostedService>();
            app.AddHostedService<Torlador.Melbetro.Account.HostedServices.RemoveEncryptConfigHostedService>();

            // Controller.GetDes reads the API description channel, which the application never adds
            app.AddCacheChannel(app.ApiDescriptionCacheChannelName, new MemoryCacheProvider<CacheObject>(ExtendAbility.None), "API描述缓存通道");

            // the message server (017 ServerApp) and the SAAS CORS / source-IP checks (023):
            // the server adapter keeps the clients' registrations and publish schedules and feeds the publish job; the
            // CORS and source-IP middlewares of Startup find their check services in ServicesContainer
            var messageServerAdapter = new Torlador.Melbetro.SAAS.Services.MessageServerAdapterService();
            ServicesContainer.AddServices(messageServerAdapter, new Torlador.Melbetro.SAAS.Services.RequestCorsCheckService(),
                new Torlador.Melbetro.SAAS.Services.RequestSourceIpCheckService());
            ServerApp.Instance.StartAsync(messageServerAdapter, CancellationToken.None).Wait();
            // the HTTP server end (Startup maps message/{channel}/{messagetype} to it) and the WebSocket server (009's
            // middleware takes the sockets) are looked up in ServicesContainer; the pipe server listens on Message:PipeHost/PipePort
            ServerApp.Instance.UseHttpApiServer(MessageHttpServerId, true, false, server => ServicesContainer.AddServices(server)).Wait();
            ServerApp.Instance.UseWebSocketsServer("websocket", true, false, server => ServicesContainer.AddServices(server)).Wait();
            ServerApp.Instance.UsePipeServer("pipe", settings["Message:PipeHost"] ?? "127.0.0.1", int.Parse(settings["Message:PipePort"] ?? "5301"),
                true, false, server => { }).Wait();

            app.Build(null);
            // the Developer plug-in's start jobs: DB cache tables, API info, model schemas, enum texts; the API info is
            // read from the app's endpoint routing, so they are added after the web host's service and start once it runs
            app.HostBuilder.ConfigureServices((context, services) =>
            {
                // as hosts did before .NET 6: a start job that throws is logged and the application goes on
                services.Configure<HostOptions>(options => options.BackgroundServiceExceptionBehavior = BackgroundServiceExceptionBehavior.Ignore);
                services.AddHostedService<InitialCacheDbService>();
                services.AddHostedService<SyncApiInfoService>();
                services.AddHostedService<SyncModelSchemasService>();
                services.AddHostedService<SyncEnumItemsService>();
                services.AddHostedService<SyncPagesService>();
            });
            AddSaasHosts(app, settings);
            app.WebHostBuilder.UseUrls(settings["Urls"] ?? "http://127.0.0.1:5000");
            return app;
        }

        /// <summary>
        /// The hosts of 015 (jobs), 017 (message client) and 027 (workflow), joined to the SAAS platform by 023's hosted
        /// services through its SDK services: the SDK clients (Torlador.SDK, handed to 011, whose SDK reference service is
        /// the ISDKClientService) log in with the settings Saas:LoginUrl, ClientId and Authorization; the job host initialises
        /// with the program's JobHostService; the message client host starts when MessageClient:ServerEndpoint names a
        /// message server (its HTTP channel's settings are read from the inner cache, where they are written here).
        /// </summary>
        private static void AddSaasHosts(WebApplication app, IConfiguration settings)
        {
            IConfigurationSection saas = settings.GetSection("Saas");
            var sdkReferences = ServicesContainer.GetService<Torlador.Melbetro.SDK.ISDKReferenceService>();
            sdkReferences.AddSDKReferences(typeof(Torlador.SDK.Job.Client).Assembly);
            sdkReferences.SyncSDKReferences(Torlador.Melbetro.Extensions.DateTimeExtension.ToLongTimeStamp(DateTime.Now));
            var sdkClients = ServicesContainer.GetService<Torlador.Melbetro.SDK.ISDKClientService>();
            foreach (var clientType in sdkClients.GetClientTypes())
            {
                sdkClients.SetSDKReference(clientType, saas["LoginUrl"], saas["ClientId"], saas["Authorization"]);
            }
            ServicesContainer.AddServices(new Torlador.Melbetro.SAAS.SDKServices.JobSDKClientService(),
                new Torlador.Melbetro.SAAS.SDKServices.MessageSDKClientService(), new Torlador.Melbetro.SAAS.Hosts.MessageClientHostService());
            var jobHost = new Server.Hosts.JobHostService();
            app.HostBuilder.ConfigureServices((context, services) => services.AddSingleton<Torlador.Melbetro.SAAS.Hosts.IJobClientHostService>(jobHost));
            app.AddHostedService<Torlador.Melbetro.SAAS.HostedServices.SDKClientRegisterHostedService>();
            app.AddHostedService<Torlador.Melbetro.SAAS.HostedServices.JobHostHostedService>();
            app.AddHostedService<Torlador.Melbetro.SAAS.HostedServices.WorkflowHostHostedService>();
            if (!string.IsNullOrEmpty(settings["MessageClient:ServerEndpoint"]))
            {
                WebApplication.PutDataToCache(app.ApplicationInnerCacheChannelName, "MessageClient:ServerEndpoint", settings["MessageClient:ServerEndpoint"], DateTime.MaxValue);
                WebApplication.PutDataToCache(app.ApplicationInnerCacheChannelName, "MessageClient:ClientCallbackUrl", settings["MessageClient:ClientCallbackUrl"], DateTime.MaxValue);
                // after the web host's service (as the start jobs above): its HTTP channel connects to a message end that may be
                // this program's own, which then has to listen already
                app.HostBuilder.ConfigureServices((context, services) => services.AddHostedService<Torlador.Melbetro.SAAS.HostedServices.MessageHostWithHttpChannelHostedService>());
            }
        }

        /// <summary>
        /// The DB session over the DB service the settings name (Database:Service).
        /// </summary>
        private static IDBSession CreateDbSession(IConfigurationSection database)
        {
            var log = ServicesContainer.GetService<ILogService>();
            switch (database["Service"])
            {
                // "MsSqlServer": 025's MsSqlServerService over Database:ConnectionString (SQL Server 2012 or later)
                case "MsSqlServer":
                    return new DefaultDBSession(new MsSqlServerService(database["ConnectionString"], MsSqlServerService.VersionType.V2012, log), database["TablePrefix"]);
                // "MySql" (MariaDB, the default): 019's MySqlService over Database:ConnectionString
                default:
                    var connection = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = database["ConnectionString"] };
                    var service = new MySqlService((string)connection["Server"], (string)connection["Port"], (string)connection["Database"], (string)connection["Uid"], (string)connection["Pwd"]);
                    return new DefaultDBSession(service, database["TablePrefix"]);
            }
        }
    }
}
