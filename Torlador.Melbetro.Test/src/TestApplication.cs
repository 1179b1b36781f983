/*
 * Hosts a unit-test run: it registers the built-in testing services plus any the caller supplies,
 * loads ORM plug-ins and collects their errors, holds an optional database session, and offers
 * shortcuts that create named test actions through the matching testing service. Create keeps one
 * shared instance, exposed by Instance. Plug-ins are registered by assembly name in a first pass
 * and initialised in a second, with logging captured around both.
 */
using System;
using System.Collections.Generic;

using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;

using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.Test.Core;
using Torlador.Melbetro.Test.Services;

namespace Torlador.Melbetro.Test
{
    // the plug-ins of the ORM (008), which cache their model types; 013's MetaPlugin is their base
    using MetaPlugin = Torlador.Melbetro.ORM.OrmMetaPlugin;
    public class TestApplication : ApplicationBase
    {
        /// <summary>
        /// Set by the first Create call and null before it.
        /// </summary>
        private static TestApplication _instance;
        private List<MetaPlugin> _plugins;
        /// <summary>
        /// Keyed by lower-cased assembly name, so two plug-ins whose names differ only in case
        /// count as duplicates.
        /// </summary>
        private Dictionary<string, MetaPlugin> _pluginsMap;
        private IDBSession _dbSession;
        private List<string> _errorList;

        public override ApplicationType ApplicationType => ApplicationType.UnitTest;
        public static TestApplication Instance { get { return _instance; } }

        public MetaPlugin[] Plugins { get { return _plugins.ToArray(); } }
        public IDBSession DbSession => _dbSession;
        public string[] Errors => _errorList.ToArray();

        /// <summary>
        /// Only the first call builds the instance; later calls return it and ignore their option
        /// and services.
        /// </summary>
        public static TestApplication Create(ApplicationOption option, params IService[] services)
        {
            if (!(_instance is null))
                return _instance;

            _instance = new TestApplication(option, services);

            return _instance;
        }

        public TestApplication(ApplicationOption option, params IService[] services) : base(option)
        {
            _plugins = new List<MetaPlugin>();
            _pluginsMap = new Dictionary<string, MetaPlugin>();
            _errorList = new List<string>();

            // Built-in services go in before the caller's; the Create* shortcuts below look them
            // up through their interfaces.
            ServicesContainer.AddServices(new ApiTestingService(), new AutoTestingService(), new IntegrationTestingService(), new OrmTestingService(), new SandBoxTestingService(), new SdkTestingService(), new ServiceTestingService(), new UITestingService(), new ActionTestingService());

            ServicesContainer.AddServices(services);
        }

        public void LoadPlugins(params MetaPlugin[] plugins)
        {
            // The log service is requested from the container with a new Error-level LogService
            // passed in; BeginCapture and CommitCapture bracket both passes.
            var log = ServicesContainer.GetService<ILogService>(new LogService(LogLevel.Error));
            log.BeginCapture("LoadPlguins");

            foreach (var plugin in plugins)
            {
                // Null entries are skipped in both passes.
                if (plugin is null)
                    continue;

                if (!this._pluginsMap.ContainsKey(plugin.AssemblyName.ToLower()))
                {
                    this._pluginsMap.Add(plugin.AssemblyName.ToLower(), plugin);
                    this._plugins.Add(plugin);
                }
                else
                {
                    // A duplicate keeps the first plug-in and logs TW8001 with the assembly name.
                    log.Error(ErrorCodes.TW8001, plugin.AssemblyName);
                }
            }

            // Initialisation waits until every plug-in in the call is registered; only those whose
            // IsReady is false are initialised and then asked to cache model types.
            foreach (var plugin in plugins)
            {
                if (plugin is null)
                    continue;

                if (!plugin.IsReady)
                {
                    plugin.Initial(t =>
                    {
                    }, msg =>
                    {
                        // Plugin errors are recorded on the instance that loads the plugins.
                        this.AddError(msg);
                    });
                    // Model types are cached only after Initial returns.
                    plugin.CacheModelTypes();
                }
            }

            log.CommitCapture();
        }
        public void AddError(string msg)
        {
            this._errorList.Add(msg);
        }

        public void AddService<T>(T service) where T : IService, new()
        {
            ServicesContainer.AddServices(service);
        }

        public T GetService<T>() where T : IService
        {
            return ServicesContainer.GetService<T>();
        }

        /// <summary>
        /// DbSession stays null until this is called; a later call replaces the session.
        /// </summary>
        public void SetDbSession(IDBSession dbSession)
        {
            _dbSession = dbSession;
        }

        /// <summary>
        /// Each Create* shortcut resolves its testing service on every call and returns the action
        /// it registers, which stays reachable through that service's GetAction unless the name was
        /// already used.
        /// </summary>
        public ITestFunc<Tin, TResult> CreateAction<Tin, TResult>(string actionName, Func<Tin, TResult> func)
        {
            return this.GetService<IActionTestingService>().CreateAsyncAction<Tin, TResult>(actionName, func);
        }
        public ITestFunc<TResult> CreateActionNoInput<TResult>(string actionName, Func<TResult> func)
        {
            return this.GetService<IActionTestingService>().CreateAsyncAction<TResult>(actionName, func);
        }
        public ITestFunc<Tin, TResult> CreateServiceAction<T, Tin, TResult>(string actionName, Func<T, Tin, TResult> func) where T : IService
        {
            return this.GetService<IServiceTestingService>().CreateAsyncAction<T, Tin, TResult>(actionName, func);
        }
        public ITestAction CreateServiceActionNoInput<T, TResult>(string actionName, Func<T, TResult> func) where T : IService
        {
            return this.GetService<IServiceTestingService>().CreateAsyncActionNoInput<T, TResult>(actionName, func);
        }
        public ITestFunc<Models.ApiActionArgument, HttpRequestResult> CreateApiAction(string name, string url)
        {
            return this.GetService<IApiTestingService>().CreateAction(name, url);
        }
        public ITestFunc<Tin, TResult> CreateSdkAction<Tin, TResult>(string name, Func<Tin, TResult> func)
        {
            return this.GetService<ISdkTestingService>().CreateAsyncAction(name, func);
        }
    }
}
