/*
 * Holds the single ApiMetaPlugin for this assembly, which InitialConfig builds once while also
 * registering localized enum text and the service instances. The services read their database
 * session back through GetConfig, so InitialConfig must run before any of them touches the
 * database. Until then both GetConfig overloads return null.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.DBServices;

using Torlador.Melbetro.Developer.Models;
using Torlador.Melbetro.Developer.Services;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.WebApi.Security;


namespace Torlador.Melbetro.Developer
{
    /// <summary>
    /// 配置类
    /// </summary>
    public class Config
    {
        private static ApiMetaPlugin _config;
        /// <summary>
        /// 获取API插件配置
        /// </summary>
        /// <returns></returns>
        public static ApiMetaPlugin GetConfig()
        {
            return _config;
        }

        /// <summary>
        /// 获取插件配置(指定类型)
        /// </summary>
        public static T GetConfig<T>() where T : class
        {
            // Yields null when the plugin has not been set up yet or is not of type T, rather than
            // throwing.
            return _config as T;
        }

        /// <summary>
        /// 系统初始化配置
        /// </summary>
        /// <param name="dbSession">数据库会话</param>
        /// <param name="systemConfigCacheChannelName"></param>
        /// <returns></returns>
        public static ApiMetaPlugin InitialConfig(IDBSession dbSession, string systemConfigCacheChannelName)
        {
            // Later calls skip all setup and return the first plugin, so the dbSession and channel
            // name passed to them are ignored.
            if (_config == null)
            {
                //一些枚举类型的的默认本地化设置
                MyType.InitialEnum<DbObjectType>(LangCode.zh_CN);

                MyType.InitialEnum<DeleteType>(LangCode.zh_CN);
                MyType.InitialEnum<NameObfuscateType>(LangCode.zh_CN); //名字隐藏方式，这是数据库模型的大小写用的类
                MyType.InitialEnum<EnvVersion>(LangCode.zh_CN);

                // Each service is created once here and handed to the container; DevelopService is
                // the only one given the cache channel name.
                ServicesContainer.AddServices(
                    new DevelopService(systemConfigCacheChannelName),
                    new ObrorenPageBuildService(),
                    new ModelPageCacheService(),
                    new AccessTokenService(), 
                    new ApiRsaKeyPairService(), 
                    new LangService(),
                    new ImageCaptchaService()
                );

                // The plugin is built over this executing assembly and keeps dbSession, which the
                // services' DbSession properties read back.
                ApiMetaPlugin p = new ApiMetaPlugin(System.Reflection.Assembly.GetExecutingAssembly(), "开发辅助", dbSession);
                p.ErrorCodeStart = 0;
                p.ErrorCodeEnd = 999;

                _config = p;
            }

            return _config;
        }
    }
}
