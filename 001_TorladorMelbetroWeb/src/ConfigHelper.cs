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
            // The relative path is resolved against the process's current directory, which need
            // not be the site root.
            _default.Load("web.config");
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
            // propertyName is not used. The value comes only from the node that path selects.
            var value = _default.SelectSingleNode(path);
            return value.Value;
        }

        /// <summary>
        /// 获取数据库连接串
        /// </summary>
        /// <param name="name">链接名称名称</param>
        /// <returns></returns>
        public static string GetConnectionString(string name)
        {
            // The name is added to the path as an element step, for example
            // "connectionStrings/Main".
            var path = "connectionStrings/" + name;
            var value = _default.SelectSingleNode(path);
            return value.Value;
        }
    }
}
