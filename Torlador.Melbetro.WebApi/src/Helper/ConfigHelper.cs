/*
 * Reads settings from appsettings.json in the current working directory through one static
 * configuration root that the static constructor builds once; the file is optional and is reloaded
 * when it changes.
 */
using System.IO;
using Microsoft.Extensions.Configuration;

namespace Torlador.Melbetro.WebApi.Helper
{
    public class ConfigHelper
    {
        private static IConfigurationRoot _configuration;
        static ConfigHelper() {
            _configuration = new ConfigurationBuilder()
                .SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("appsettings.json", optional: true, reloadOnChange: true)
            .Build();
        }

        private ConfigHelper() {
        }

        /// <summary>
        /// 获取配置
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T GetValue<T>(string key) {
            // Returns default(T) when the key is absent, which is also what a missing file gives.
            return _configuration.GetValue<T>(key);
        }
    }
}
