/*
 * Builds the plug-in object the web application loads, once. On the first Initial call it prepares
 * ClientLogType for the zh_CN language code and puts two services into the service container, both
 * sharing the given database session: one that writes client logs and one that deletes them. It
 * then wraps the executing assembly in a MetaPlugin. Later calls return that object unchanged, and
 * GetConfig returns null until Initial has run.
 */
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.ClientLogger.Services;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using System.Linq;
using System.Reflection;

namespace Torlador.Melbetro.ClientLogger
{
    // the plug-in the web application loads (009 LoadPlugins takes ApiMetaPlugin); 013's MetaPlugin is abstract
    using MetaPlugin = Torlador.Melbetro.WebApi.ApiMetaPlugin;

    /// <summary>
    /// 插件配置类
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Set by the first Initial call and returned by both methods after that.
        /// </summary>
        static MetaPlugin _config = null;

        /// <summary>
        /// 获取插件配置对象
        /// </summary>
        /// <returns></returns>
        public static MetaPlugin GetConfig()
        {
            return _config;
        }
        /// <summary>
        /// 插件初始化
        /// </summary>
        /// <param name="dbSession">数据库会话对象</param>
        /// <param name="uilevel">客户端日志等级</param>
        /// <param name="pageLogLevel">页面日志等级</param>
        /// <returns></returns>
        public static MetaPlugin Initial(IDBSession dbSession, ClientLogType uilevel = ClientLogType.All, PageActionType pageLogLevel = PageActionType.Warn | PageActionType.Error)
        {
            // Later calls skip all setup, so the dbSession and log levels they pass are ignored.
            if (_config == null)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();

                MyType.InitialEnum<ClientLogType>(LangCode.zh_CN);

                // Both services share dbSession, but only the writing service receives the two
                // level masks.
                var services = new IService[] { new ClientLogDbService(dbSession, uilevel, pageLogLevel), new ClientLogDeleteDbService(dbSession) };

                ServicesContainer.AddServices(services);

                // The final argument is true, and this plug-in's error codes are bounded to the
                // range 0 to 999.
                _config = new MetaPlugin(assembly, "前端日志服务", dbSession, true)
                {
                    ErrorCodeStart = 0,
                    ErrorCodeEnd = 999
                };
            }

            return _config;
        }
    }
}
