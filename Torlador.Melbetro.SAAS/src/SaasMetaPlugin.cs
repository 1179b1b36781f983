/*
 * Adapts the ApiMetaPlugin hooks to the hosted apps. The synchronous subscribe and
 * publisher-register overrides block on the async calls of HostedApp.Instance. Template loading
 * goes to the static workflow HostedApp.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.WebApi;
using System;
using System.Reflection;

namespace Torlador.Melbetro.SAAS
{
    public class SaasMetaPlugin : ApiMetaPlugin
    {
        /// <summary>
        /// Both constructors only forward their arguments to ApiMetaPlugin. This one defaults to an
        /// empty category, no session and a non-framework plugin.
        /// </summary>
        public SaasMetaPlugin(Assembly assembly, string category = "", IDBSession dbSession = null, bool isFramework = false) 
            : base(assembly,category,dbSession,isFramework) 
        {

        }
        public SaasMetaPlugin(Assembly assembly, string category, IDBSession dbSession, bool isFramework, Type modelInterfaceBase, Type controllerInterfaceBase) 
            : base(assembly, category, dbSession, isFramework, modelInterfaceBase, controllerInterfaceBase)
        {

        }

        public override void Subscribe<THandler>()
        {
            // Wait blocks the calling thread until the subscription finishes, and any failure
            // surfaces as an AggregateException wrapping the original error.
            HostedApp.Instance.SubscribeAsync<THandler>().Wait();
        }

        public override void PublisherRegister<TMessage>()
        {
            // Blocks the same way as Subscribe, until the publisher registration completes.
            HostedApp.Instance.PublisherRegisterAsync<TMessage>().Wait();
        }

        public override void LoadLocalTemplate<TData>()
        {
            // Fully qualified to reach the workflow HostedApp, which is called statically, unlike
            // the Instance calls above.
            Torlador.Melbetro.Workflow.HostedApp.LoadLocalTemplate<TData>();
        }
    }
}
