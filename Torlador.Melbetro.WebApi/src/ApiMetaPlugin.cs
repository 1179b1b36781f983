/*
 * Extends the ORM metadata plugin so that, while an assembly is scanned, concrete types
 * implementing the controller interface are collected as controllers instead of going through the
 * base type handling. InitialTypeAync sends each visited type either into the controller list or
 * on to the base class, never both. Controllers returns a copy of the collected list.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.WebApi.Core;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// API元数据插件
    /// </summary>
    public class ApiMetaPlugin : OrmMetaPlugin
    {
        /// <summary>
        /// Controller types in the order they were visited.
        /// </summary>
        List<Type> _c_list = new List<Type>();

        Type _controllerInterfaceBase = null;
        /// <summary>
        /// 获取控制器列表
        /// </summary>
        public Type[] Controllers
        {
            get
            {
                // ToArray returns a snapshot, so callers cannot change the collected list through
                // it.
                return this._c_list.ToArray();
            }
        }

        /// <summary>
        /// Defaults the model base to IBizObject and the controller base to IApiController.
        /// </summary>
        public ApiMetaPlugin(Assembly assembly, string category = "", IDBSession dbSession = null, bool isFramework = false)
            : this(assembly, category, dbSession, isFramework, typeof(IBizObject), typeof(IApiController))
        {

        }

        public ApiMetaPlugin(Assembly assembly, string category, IDBSession dbSession, bool isFramework, Type modelInterfaceBase, Type controllerInterfaceBase)
            : base(assembly, category, dbSession, isFramework, modelInterfaceBase)
        {
            this._controllerInterfaceBase = controllerInterfaceBase;
        }

        protected override async Task InitialTypeAync(Type type)
        {
            // The match uses the interface's full name through GetInterface. When no controller
            // interface was given, every type goes to the base handler.
            if ((this._controllerInterfaceBase != null) && (!type.IsAbstract) && (type.GetInterface(this._controllerInterfaceBase.FullName) != null))
            {
                this._c_list.Add(type);
            }
            else
            {
                await base.InitialTypeAync(type);
                return;
            }
        }
    }
}
