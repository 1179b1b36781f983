/*
 * Builds the admin plug-in once and hands it out. InitialConfig registers enum metadata and the
 * admin services, then creates one plug-in object and holds it in a static field. GetConfig
 * returns that field, which is how the services reach the database session. GetConfig returns null
 * until InitialConfig has run.
 */
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.Admin.Services;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM;
using System.Reflection;

namespace Torlador.Melbetro.Admin
{
    // the plug-in the web application loads (009 LoadPlugins takes ApiMetaPlugin); 013's MetaPlugin is abstract
    using MetaPlugin = Torlador.Melbetro.WebApi.ApiMetaPlugin;

    public class Config
    {
        private static MetaPlugin _config;

        public static MetaPlugin GetConfig() => _config;

        public static MetaPlugin InitialConfig(IDBSession dbSession, IAdminAdapterService adapterService, string sdkReferenceCacheChannelName, params Assembly[] sdkAssemblyList)
        {
            // Only the first call does any work. Later calls return the existing plug-in and
            // ignore their arguments, so a different session or assembly list passed later has no
            // effect.
            if (_config == null)
            {
                MyType.InitialEnum<FormPositionType>();
                MyType.InitialEnum<Core.PageType>();
                MyType.InitialEnum<DbObjectType>();
                MyType.InitialEnum<ConfigGroupType>();
                MyType.InitialEnum<GenderType>();

                // These services read DbSession through GetConfig when they use it. They must not
                // touch the database until _config is assigned below.
                ServicesContainer.AddServices(adapterService, new SystemUserService(), new PermService(), new PageService(), new SDKReferenceService(sdkReferenceCacheChannelName, sdkAssemblyList));
                _config = new MetaPlugin(Assembly.GetExecutingAssembly(), "后台管理服务", dbSession, true)
                {
                    ErrorCodeStart = 0,
                    ErrorCodeEnd = 7,
                };
            }
            return _config;
        }
    }
}
