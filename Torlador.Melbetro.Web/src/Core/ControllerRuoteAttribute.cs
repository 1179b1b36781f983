using System;
using System.Web;

namespace Torlador.Melbetro.Web.Core
{
    /// <summary>
    /// 路由注册
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class ControllerRuoteAttribute : Attribute
    {
        /// <summary>
        /// Path
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 路由注册
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        public ControllerRuoteAttribute(string path = "", string name = "")
        {
            // Both values are stored exactly as passed; omitted arguments default to empty
            // strings, and a caller can still pass null explicitly since nothing here checks it.
            this.Path = path;
            this.Name = name;
        }
    }
}
