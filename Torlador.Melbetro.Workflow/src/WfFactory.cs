/*
 * Keeps the workflow layer's registries in static dictionaries: templates by template key,
 * dispatchers by business entity key, and registered business entities by lowercased key with a
 * display snapshot for each. Local templates are keyed by the GUID of the entity type named in the
 * data type's WfTemplateAttribute, while templates from template info keep their own key.
 * NewEngine builds and loads a WfDispatcher, registers its entity and caches it; RemoveEngine
 * undoes both, and the getters read the caches, returning null on a miss.
 */
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.State;
using System.Reflection;

namespace Torlador.Melbetro.Workflow
{
    using Exception = System.Exception;
    /// <summary>
    /// 工作流工厂。
    /// </summary>
    internal class WfFactory
    {
        /// <summary>
        /// Static field initializers run before this body, so _cache_tpls exists when the WfSelf
        /// template is loaded, and that template is cached before any other WfFactory member runs.
        /// </summary>
        static WfFactory()
        {
            LoadLocalTemplate<WfSelf>();
        }

        /// <summary>
        /// 工作流表
        /// </summary>
        private static Dictionary<string, IWfTemplate> _cache_tpls = new Dictionary<string, IWfTemplate>();

        /// <summary>
        /// 工作流引擎表
        /// </summary>
        private static Dictionary<string, IWfDispatcher> _cache_engines = new Dictionary<string, IWfDispatcher>();

        /// <summary>
        /// 工作流实体表
        /// </summary>
        private static Dictionary<string, IWfEntity> _cache_entities = new Dictionary<string, IWfEntity>();
        /// <summary>
        /// Display snapshots returned by GetWfEntityList, kept under the same lowercased keys as
        /// _cache_entities and captured once at registration, so they do not follow later state
        /// changes.
        /// </summary>
        private static Dictionary<string, object> _entity_copies = new Dictionary<string, object>();


        /// <summary>
        /// 获取工作流加载的实体列表
        /// </summary>
        public static object[] GetWfEntityList()
        {
            return _entity_copies.Values.ToArray();
        }

        /// <summary>
        /// 是否存在工作流实体
        /// </summary>
        public static bool ExistsWfEntity(string key)
        {
            return _cache_entities.ContainsKey(key.ToLower());
        }

        /// <summary>
        /// 添加工作流实体
        /// </summary>
        private static void AddWfEntity(IWfEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }
            // Keys are compared lowercased: registering Order-1 after order-1 throws.
            if (_cache_entities.ContainsKey(entity.Key.ToLower()))
            {
                throw new Exception("对象(" + entity.Key + ")对应的工作流实体已存在。");
            }
            _cache_entities.Add(entity.Key.ToLower(), entity);
            // The snapshot records the registration time as text, the entity's state as a string
            // and the full type name of its data.
            _entity_copies.Add(entity.Key.ToLower(), new { Key = entity.Key, ParentId = entity.ParentId, Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), State = entity.State.ToString(), Data = entity.GetData().GetType().FullName });
        }

        /// <summary>
        /// 移除工作流实体
        /// </summary>
        private static void RemoveWfEntity(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Missing keys are ignored, so a second removal of the same key does nothing.
            if (_cache_entities.ContainsKey(key.ToLower()))
            {
                _cache_entities.Remove(key.ToLower());
            }
            if (_entity_copies.ContainsKey(key.ToLower()))
            {
                _entity_copies.Remove(key.ToLower());
            }
        }

        /// <summary>
        /// 获取工作流实体
        /// </summary>
        /// <param name="key">标识</param>
        public static IWfEntity GetWfEntity(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (_cache_entities.ContainsKey(key.ToLower()))
            {
                return _cache_entities[key.ToLower()];
            }
            return null;
        }

        /// <summary>
        /// 创建新的工作流引擎
        /// </summary>
        /// <typeparam name="TEntity">工作流类型</typeparam>
        /// <param name="entity">工作流实体</param>
        public static IWfDispatcher<TEntity> NewEngine<TEntity>(TEntity entity) where TEntity : class, IWfEntity
        {
            // Load runs first, so the template lookup and the Loaded lifecycle step happen before
            // registration; if registration throws, the engine is not cached.
            var engine = new WfDispatcher<TEntity>();
            engine.Load(entity);

            // The entity is registered before the engine is cached, so an entity key that already
            // exists throws before any engine is cached.
            AddWfEntity(entity);
            // Engines are keyed by the exact Key, entities by its lowercased form: an entity
            // Order-1 is found by GetWfEntity("order-1") but its engine only by
            // GetEngine("Order-1").
            _cache_engines.Add(engine.Key, engine);

            return engine;
        }

        /// <summary>
        /// 移除工作流引擎
        /// </summary>
        /// <param name="key">工作流引擎标识</param>
        public static void RemoveEngine(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (_cache_engines.ContainsKey(key))
            {
                // The entity removed is the business entity NewEngine added under the engine's key.
                RemoveWfEntity(_cache_engines[key].Key);
                _cache_engines.Remove(key);
            }
        }

        /// <summary>
        /// 获取工作流引擎
        /// </summary>
        /// <param name="entity">工作流实体</param>
        public static IWfDispatcher GetEngine(IWfEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }
            if (string.IsNullOrEmpty(entity.Key))
            {
                throw new ArgumentNullException("key");
            }

            return GetEngine(entity.Key);
        }

        /// <summary>
        /// 获取工作流引擎
        /// </summary>
        /// <param name="key">工作流引擎key</param>
        public static IWfDispatcher GetEngine(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (_cache_engines.ContainsKey(key))
            {
                return _cache_engines[key];
            }
            return null;
        }

        /// <summary>
        /// 获取工作流引擎
        /// </summary>
        /// <param name="data">工作流实体</param>
        public static IWfDispatcher GetEngineByBizEntity(IWfData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Goes from data to engine through the entity registry, whose lookup ignores case, and
            // then through the exact-case engine key; data with no registered entity gives null.
            var entity = GetWfEntity(data.Key);
            if (entity == null)
            {
                return null;
            }

            return GetEngine(entity);
        }

        /// <summary>
        /// 加载本地工作流模板。
        /// </summary>
        /// <typeparam name="TData">工作流数据类型</typeparam>
        public static void LoadLocalTemplate<TData>() where TData : class, IWfData
        {
            // The data type must carry WfTemplateAttribute and its entity type
            // WfStateInterpreterAttribute, or a null reference throws. The key is that entity
            // type's GUID string, so data types naming the same entity type share one template.
            var type = typeof(TData).GetCustomAttribute<WfTemplateAttribute>().WfEntityType;
            var key = type.GUID.ToString();

            // A template already loaded under this key is kept, and repeated calls return here.
            if (_cache_tpls.ContainsKey(key))
            {
                return;
            }

            var stateInterpreterAttr = type.GetCustomAttribute<WfStateInterpreterAttribute>();
            var template = new WfTemplate<TData>(key, stateInterpreterAttr.Name);

            _cache_tpls.Add(template.Key, template);
        }

        /// <summary>
        /// 加载工作流模板。
        /// </summary>
        /// <param name="template">工作流模板信息</param>
        public static void LoadTemplate(IWfTemplateInfo template)
        {
            var tpl = new WfTemplate<WfCommonData>(template.Key, template.Name);
            tpl.StateMachine.AddPath();
            tpl.StateMachine.AddState();

            // Unlike LoadLocalTemplate, a key already present makes Dictionary.Add throw
            // ArgumentException.
            _cache_tpls.Add(template.Key, tpl);
        }

        /// <summary>
        /// 获取工作流模板
        /// </summary>
        /// <typeparam name="TData">工作流数据类型</typeparam>
        public static IWfTemplate GetTemplate<TData>() where TData : class, IWfData
        {
            // Builds the same GUID key as LoadLocalTemplate, so a template loaded for TData is
            // found; otherwise null.
            var key = typeof(TData).GetCustomAttribute<WfTemplateAttribute>().WfEntityType.GUID.ToString(); ;

            if (_cache_tpls.ContainsKey(key))
            {
                return _cache_tpls[key];
            }
            return null;
        }

        /// <summary>
        /// 获取工作流模板
        /// </summary>
        /// <param name="data">工作流数据</param>
        public static IWfTemplate GetTemplate(IWfData data)
        {
            // Keyed from the runtime type of data, so the concrete data class must resolve a
            // WfTemplateAttribute or this line throws.
            var key = data.GetType().GetCustomAttribute<WfTemplateAttribute>().WfEntityType.GUID.ToString();

            if (_cache_tpls.ContainsKey(key))
            {
                return _cache_tpls[key];
            }
            return null;
        }

        /// <summary>
        /// 获取工作流模板
        /// </summary>
        /// <param name="key">模板标识code</param>
        public static IWfTemplate GetWfTemplate(string key)
        {
            // Looks a template up by its exact key, such as the GUID string a local template is
            // stored under or the key given in template info.
            if (_cache_tpls.ContainsKey(key))
            {
                return _cache_tpls[key];
            }
            return null;
        }

        /// <summary>
        /// 获取工作流模板
        /// </summary>
        /// <param name="entity">工作流实体</param>
        public static IWfTemplate GetTemplate(IWfEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }
            return GetTemplate(entity.GetData());
        }
    }
}
