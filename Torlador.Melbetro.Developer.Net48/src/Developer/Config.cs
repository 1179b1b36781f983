/*
 * Builds and caches the plugin configuration. The overload that takes a database session creates
 * it once from the executing assembly, sets error codes 0 to 999 and registers three controllers.
 * The parameterless overload returns null until that has run.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Developer.Controllers;
using Torlador.Melbetro.Web.Core;
using System.Reflection;

namespace Torlador.Melbetro.Developer
{
    /// <summary>
    /// 描述配置类，插件开发必须添加
    /// </summary>
    public class Config
    {
        private static PluginConfig _config;
        /// <summary>
        /// 获取配置
        /// </summary>
        /// <returns></returns>
        public static PluginConfig GetConfig()
        {
            return _config;
        }
        /// <summary>
        /// 获取当前配置
        /// </summary>
        /// <returns></returns>
        public static PluginConfig GetConfig(IDBSession dbSession, string path = null)
        {
            // Later calls return the first instance and ignore the new dbSession and path.
            if (_config != null)
                return _config;

            _config = new PluginConfig(Assembly.GetExecutingAssembly(), path, "melbetro", dbSession){
                ErrorCodeStart = 0,
                ErrorCodeEnd = 999
            };
            _config.AddController<DevController>();
            _config.AddController<PermController>();
            _config.AddController<TestController>();

            return _config;
        }
    }
}
