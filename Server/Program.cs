using System;
using System.IO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Torlador.Melbetro;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;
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

            // plug-ins, each with its Config.InitialConfig(dbSession, ...) as its part comes into the build
            app.LoadPlugins();

            // Controller.GetDes reads the API description channel, which the application never adds
            app.AddCacheChannel(app.ApiDescriptionCacheChannelName, new MemoryCacheProvider<CacheObject>(ExtendAbility.None), "API描述缓存通道");

            app.Build(null);
            app.WebHostBuilder.UseUrls(settings["Urls"] ?? "http://127.0.0.1:5000");
            return app;
        }

        /// <summary>
        /// The DB session over the DB service the settings name (Database:Service).
        /// </summary>
        private static IDBSession CreateDbSession(IConfigurationSection database)
        {
            switch (database["Service"])
            {
                // "MySql" (MariaDB, the default): 019's MySqlService over Database:ConnectionString,
                // joined here once 019 is in the build.
                default:
                    return null;
            }
        }
    }
}
