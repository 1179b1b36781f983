using System;
using System.Xml;

namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// 提供web.config节点访问支持
    /// </summary>
    public class ConfigHelper
    {
        /// <summary>
        /// A single document is loaded once for the process. It is not reloaded if the file changes
        /// later.
        /// </summary>
        static XmlDocument _default;

        private ConfigHelper()
        {
        }
        static ConfigHelper()
        {
            _default = new XmlDocument();
            // A null resolver stops the loader from fetching external entities or DTDs named in
            // the file.
            _default.XmlResolver = null;
            // The file is the application domain's configuration file: the site's web.config, by
            // full path.
            _default.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
        }
        public static string GetNodeValue(string path)
        {
            // If the path matches no node, node is null and the next line throws
            // NullReferenceException.
            var node = _default.SelectSingleNode(path);
            return node.Value;
        }

        /// <summary>
        /// 获取配置属性
        /// </summary>
        /// <param name="path">节点xpath</param>
        /// <param name="propertyName">属性名</param>
        /// <returns></returns>
        public static string GetConfigProperty(string path, string propertyName)
        {
            // The value comes from the named attribute of the node that path selects.
            var value = _default.SelectSingleNode(path);
            return value.Attributes[propertyName].Value;
        }

        /// <summary>
        /// 获取数据库连接串
        /// </summary>
        /// <param name="name">链接名称名称</param>
        /// <returns></returns>
        public static string GetConnectionString(string name)
        {
            // The name selects the add element by its name attribute, for example
            // "/configuration/connectionStrings/add[@name='Main']".
            return GetConfigProperty("/configuration/connectionStrings/add[@name='" + name + "']", "connectionString");
        }
    }
}
