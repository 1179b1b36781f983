/*
 * Records the SDK client classes found in registered assemblies and logs SDK client logins. The
 * constructor and AddSDKReferences collect assemblies and skip ones already held.
 * SyncSDKReferences scans them by reflection for classes directly derived from BaseClient and
 * upserts one row per assembly and client type. A shared CancellationTokenSource lets UpdateCache
 * cancel the token handed out by GetSleepCancelationToken, which issues a fresh one after a cancel
 * only when asked to reset.
 */
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.SDK;
using Torlador.Melbetro.WebApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Torlador.Melbetro.Admin.Services
{
    partial class SDKReferenceService : BizBaseService, ISDKReferenceService
    {
        public override ServiceLifeScope LifeScope
        {
            get
            {
                return ServiceLifeScope.AppDomain;
            }
        }

        protected override IDBSession DbSession
        {
            get
            {
                return Config.GetConfig().DbSession;
            }
        }

        public string CacheChannelName { get; private set; }
        private List<Assembly> _sdkAssemblyList = new List<Assembly>();
        /// <summary>
        /// Cancelled by UpdateCache and replaced only by GetSleepCancelationToken with reset set.
        /// Holders of an older token keep that token after a replacement.
        /// </summary>
        private CancellationTokenSource cancellationToken = new CancellationTokenSource();

        public SDKReferenceService(string sdkReferenceCacheChannelName, params Assembly[] sdkAssemblyList) : base(false)
        {
            CacheChannelName = sdkReferenceCacheChannelName;
            AddSDKReferences(sdkAssemblyList);
        }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public void UpdateCache()
        {
            // Once cancelled, the source stays cancelled until a caller resets it, so repeated
            // calls before that change nothing.
            if (cancellationToken != null && !cancellationToken.IsCancellationRequested)
            {
                cancellationToken.Cancel();
            }
        }

        public CancellationToken GetSleepCancelationToken(bool reset = false)
        {
            // A new source is made only when the old one was cancelled and reset is true.
            // Otherwise the same token is returned, so after UpdateCache a caller without reset
            // gets an already-cancelled token.
            if (cancellationToken.IsCancellationRequested && reset)
            {
                cancellationToken = new CancellationTokenSource();
            }

            return cancellationToken.Token;
        }

        public void AddSDKReferences(params Assembly[] assemblies)
        {
            // Null or empty input does nothing. Assemblies already in the list are not added
            // again.
            if (assemblies == null || assemblies.Length == 0)
            {
                return;
            }
            var sdkAssemblyList = assemblies.Where(item => !_sdkAssemblyList.Contains(item));
            _sdkAssemblyList.AddRange(sdkAssemblyList);
        }
        public ISDKReference[] SyncSDKReferences()
        {
            List<SDKReference> references = new List<SDKReference>();
            foreach (var item in _sdkAssemblyList)
            {
                if (item != null)
                {
                    var assemblyName = item.GetName().Name;
                    var titleAttr = item.GetCustomAttribute<AssemblyTitleAttribute>();
                    var versionAttr = item.GetCustomAttribute<AssemblyVersionAttribute>();
                    var productAttr = item.GetCustomAttribute<AssemblyProductAttribute>();
                    // An exception from GetTypes ends the whole sync, and nothing is saved because
                    // saving happens only after the scan.
                    var clientTypes = item.GetTypes();

                    foreach (var clientType in clientTypes)
                    {
                        var baseType = clientType.BaseType;
                        // Matches only classes whose immediate base type has this full name. A
                        // class deriving from BaseClient through an intermediate class is not
                        // recorded.
                        if (clientType.IsClass && baseType != null && baseType.FullName == "Torlador.Melbetro.Client.BaseClient")
                        {
                            // Existing rows are matched by project, assembly name and client type,
                            // so rerunning the sync modifies those rows instead of adding new
                            // ones.
                            var reference = GetObject<SDKReference>(obj => obj.ProjectId == WebApplication.Instance.ProjectId &&
                            obj.AssemblyName == assemblyName && obj.SDKClientType == clientType.FullName);
                            if (reference == null)
                            {
                                reference = new SDKReference()
                                {
                                    AssemblyName = assemblyName
                                };
                                reference.SetState(ObjectStateType.Create);
                            }
                            else
                            {
                                reference.SetState(ObjectStateType.Modify);
                            }
                            reference.SDKClientType = clientType.FullName;

                            if (titleAttr != null)
                            {
                                reference.AssemblyTitle = titleAttr.Title;
                            }
                            if (productAttr != null)
                            {
                                reference.ProductName = productAttr.Product;
                            }
                            // An AssemblyVersionAttribute value is preferred. Otherwise the
                            // version comes from the assembly name, such as 1.2.0.0.
                            if (versionAttr != null)
                            {
                                reference.AssemblyVersion = versionAttr.Version;
                            }
                            else
                            {
                                reference.AssemblyVersion = item.GetName().Version!.ToString();
                            }
                            references.Add(reference);
                        }
                    }
                }
            }

            // All references found across every assembly are saved in one call, and what
            // SaveObjects returns is passed back.
            return SaveObjects(references.ToArray());
        }

        public ISDKReference[] GetSDKReferenceList()
        {
            return GetObjects<SDKReference>();
        }

        public ISDKReference? GetSDKReference(string assemblyName, string clientType)
        {
            // Null or empty arguments return null without a query. Unlike the lookup in the sync,
            // this one does not filter by project.
            if (string.IsNullOrEmpty(assemblyName) || string.IsNullOrEmpty(clientType))
            {
                return null;
            }

            return GetObject<SDKReference>(obj => obj.AssemblyName == assemblyName && obj.SDKClientType == clientType);
        }

        public void AddSDKClientLog(ISDKReference sdkRef, string appName, long loginTime, string fromIp)
        {
            // A null reference is ignored. Otherwise a new row is always created, so each logged
            // login adds one row.
            if (sdkRef == null)
            {
                return;
            }

            // The client type and version are copied from the reference as it stands at call time.
            SDKAppInstance appInstance = new SDKAppInstance()
            {
                SDKReferenceId = sdkRef.Id,
                SDKName = sdkRef.SDKClientType,
                SDKVersion = sdkRef.AssemblyVersion,
                InstanceName = appName,
                LoginIp = fromIp,
                LoginTime = loginTime
            };
            appInstance.SetState(ObjectStateType.Create);
            SaveObject(appInstance);
        }
    }
}
