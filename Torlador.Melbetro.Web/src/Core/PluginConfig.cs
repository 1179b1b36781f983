using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torlador.Melbetro.Web.Controllers;

namespace Torlador.Melbetro.Web.Core
{
    /// <summary>
    /// 插件配置：插件程序集的模型类型与控制器（WebApplication.LoadPlugins 挂载，启动时初始化、缓存模型、注册路由）。
    /// </summary>
    public class PluginConfig
    {
        private readonly List<Type> _models = new List<Type>();
        private readonly List<Type> _controllers = new List<Type>();

        public Assembly Assembly { get; private set; }

        /// <summary>
        /// 控制器路由前缀（空则为控制器名，如 Job/{action}）
        /// </summary>
        public string ControllerPath { get; set; }

        public IDBSession DbSession { get; private set; }

        public int ErrorCodeStart { get; set; }

        public int ErrorCodeEnd { get; set; }

        public Type[] ModelTypes
        {
            get { return _models.ToArray(); }
            set { _models.Clear(); _models.AddRange(value ?? new Type[0]); }
        }

        public Type[] Controllers
        {
            get { return _controllers.ToArray(); }
            set { _controllers.Clear(); _controllers.AddRange(value ?? new Type[0]); }
        }

        public PluginConfig(Assembly assembly, string path, string category, IDBSession dbSession = null)
        {
            Assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
            ControllerPath = path;
            DbSession = dbSession;
        }

        public void AddModelType<T>() where T : IBizObject
        {
            _models.Add(typeof(T));
        }

        public void AddController<T>() where T : BaseHttpHandler
        {
            _controllers.Add(typeof(T));
        }

        /// <summary>
        /// 初始化插件：登记程序集中的公共枚举（模型与接口描述读取其文本）。
        /// </summary>
        public void Initial()
        {
            foreach (var type in Assembly.GetTypes().Where(t => t.IsEnum && t.IsPublic))
            {
                EnumsContainer.InitialEnum(type);
            }
        }

        /// <summary>
        /// 缓存模型类型信息
        /// </summary>
        public void CacheModelTypes()
        {
            foreach (var type in _models)
            {
                MyType.GetType(type, false);
            }
        }

        /// <summary>
        /// 注册控制器路由：{path/}控制器名/{action}
        /// </summary>
        public void RegistControllers(string path)
        {
            foreach (var type in _controllers)
            {
                string name = type.Name;
                if (name.EndsWith("Controller", StringComparison.OrdinalIgnoreCase))
                {
                    name = name.Substring(0, name.Length - 10);
                }
                WebApplication.RegistController(string.IsNullOrEmpty(path) ? name : path.Trim('/') + "/" + name, type);
            }
        }
    }
}
