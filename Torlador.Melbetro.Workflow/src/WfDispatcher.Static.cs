/*
 * Keeps process-wide registries of workflow dispatchers and workflow entities. Each key is
 * lowercased before it is stored or looked up, so lookups ignore case. An entity is stored twice:
 * once as itself and once as an anonymous snapshot of display fields, which GetWfEntityList
 * returns. GetEngine turns an entity into a dispatcher, either from the registry or by building a
 * new WfDispatcher<T> for the entity's model type, from a template source or from the model
 * class's attributes. The business-entity helpers go from an ActionEntityBase key to its
 * registered entity and then through GetEngine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlador.Melbetro.AOP;
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.Workflow.Core;
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// 工作流处理程序
    /// </summary>
    public class WfDispatcher
    {
        /// <summary>
        /// 获取当前工作流引擎列表
        /// </summary>
        /// <returns></returns>
        public static object[] GetWfEntityList()
        {
            // Returns the snapshots, not the entities. Their State and StartTime strings were
            // captured when the entity was added, so later changes to the entity do not show here.
            return _entity_copies.Values.ToArray();
        }

        public static bool ExistsWfEntity(string key)
        {
            return _cache_entity.ContainsKey(key.ToLower());
        }

        public static void AddWfEntity(string key, IWfEntity entity)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            // A second entity under the same key, in any letter case, is rejected with an
            // exception rather than replacing the first.
            if (_cache_entity.ContainsKey(key.ToLower()))
            {
                throw new Exception("对象(" + key + ")对应的工作流实体已存在。");
            }

               

            _cache_entity.Add(key.ToLower(), entity);
            // The snapshot uses the same lowercased key, so RemoveWfEntity drops both entries
            // together. StartTime is formatted with the yyyy-MM-dd HH:mm:ss pattern, a 24-hour
            // clock.
            _entity_copies.Add(key.ToLower(), new
            {
                entity.Id,
                Parent=entity.ParentId,
                StartTime= entity.StartTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss"),
                State= entity.State.ToString(),
                Templete= entity.TemplateCode,
                ModelClass=entity.ModelType.FullName,
            });
        }

        public static IWfEntity GetWfEntity(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            // An unknown key returns null rather than throwing; GetEngineByBizEntity and
            // GetEngineByEntity rely on this to return null themselves.
            if(_cache_entity.ContainsKey(key.ToLower()))
            {
                return _cache_entity[key.ToLower()];
            }
            return null;
        }

        public static void RemoveWfEntity(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            // Removing a key that is not present does nothing, in either dictionary.
            if (_cache_entity.ContainsKey(key.ToLower()))
            {
                _cache_entity.Remove(key.ToLower());
            }
            if (_entity_copies.ContainsKey(key.ToLower()))
            {
                _entity_copies.Remove(key.ToLower());
            }
        }
        #region Dispatcher

        /// <summary>
        /// Dispatchers keyed by their lowercased Key; the two dictionaries below hold entities and
        /// their display snapshots under the same lowercased entity key.
        /// </summary>
        private static Dictionary<string, IWfDispatcher> _cache = new Dictionary<string, IWfDispatcher>();
        private static Dictionary<string, IWfEntity> _cache_entity = new Dictionary<string, IWfEntity>();
        private static Dictionary<string, object> _entity_copies = new Dictionary<string, object>();

        /// <summary>
        /// The engine key is stored lowercased, as RemoveEngine and GetEngine look it up. A duplicate
        /// key throws from Dictionary.Add.
        /// </summary>
        public static void AddEngine(IWfDispatcher dispatcher)
        {
            if (dispatcher == null)
            {
                throw new System.ArgumentNullException("dispatcher");
            }
            _cache.Add(dispatcher.Key.ToLower(), dispatcher);
        }

        public static void RemoveEngine(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            if (_cache.ContainsKey(key.ToLower()))
            {
                // Removing a dispatcher also unregisters the entity whose key the dispatcher
                // reports, before the dispatcher itself is dropped.
                RemoveWfEntity(_cache[key.ToLower()].GetEntityKey());
                _cache.Remove(key.ToLower()); }
        }


        public static IWfDispatcher<T> GetEngine<T>(IWfEntity entity) where T : ActionEntityBase
        {
            if (entity == null)
            {
                throw new System.ArgumentNullException("entity");
            }
            // The model type must be exactly T; a subclass of T also fails, because this is a test
            // for type equality, not assignability.
            if (entity.ModelType != typeof(T))
            {
                throw new Exception("泛型参数类【" + typeof(T).FullName + "】与entity要求的类【" + entity.ModelType.FullName + "】不一致。");
            }
            return (IWfDispatcher<T>)GetEngine(entity);
        }

        public static IWfDispatcher GetEngine(IWfEntity entity)
        {
            if (entity == null)
            {
                throw new System.ArgumentNullException("entity");
            }
            // A dispatcher registered under this entity's key takes precedence over building a new
            // one.
            if (_cache.ContainsKey(entity.Key.ToLower()))
            {
                return _cache[entity.Key.ToLower()];
            }

            // With a template code, the dispatcher is built from a fixed source string and the
            // entity, and the model class's attributes are not read.
            if (!string.IsNullOrEmpty(entity.TemplateCode))
            {
                var modelType = entity.ModelType;
                var source = "从模板容器中获取模板";
                // MakeGenericType closes WfDispatcher<> over the model type at run time, because
                // the type is only known from the entity. Activator picks the constructor that
                // matches a string and the entity.
                return (IWfDispatcher)Activator.CreateInstance(typeof(WfDispatcher<>).MakeGenericType(modelType), source, entity);
            }

            Type type = entity.ModelType;
            // Only the first WfStateInterpreterAttribute found is used, though several are
            // allowed; inherited attributes count because of the true flag.
            var atts = type.GetCustomAttributes<WfStateInterpreterAttribute>(true);
            if (atts.Length == 0)
            {
                throw new Exception("类【" + type.FullName + "】未设置WfStateInterpreterAttribute");
            }
            object interpreter = WfStateInterpreter.BuildEnumStateInterpreter(atts[0].EnumType);
            var actionEntityAtts = type.GetCustomAttributes<WfActionEntityAttribute>(true);
            if (actionEntityAtts.Length == 0)
            {
                throw new Exception("类【" + type.FullName + "】未设置WfActionEntityAttribute");
            }
            // A null ActionClass means the model class itself supplies the action methods.
            Type actionClass = actionEntityAtts[0].ActionClass;
            if (actionClass == null)
            {
                actionClass = type;
            }
            dynamic actionEntity = WfActionEntity.BuildActionEntity(type, actionClass);
            var t = typeof(WfDispatcher<>);
            t = t.MakeGenericType(type);

            // On this path a new dispatcher is created on each call and is not added to _cache;
            // only AddEngine registers dispatchers.
            dynamic dispatcher = Activator.CreateInstance(t, interpreter, actionEntity, entity);
            return (IWfDispatcher)dispatcher;
        }

        /// <summary>
        /// BizEntity要继承ActionEntityBase，以获取Key进行检索
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static IWfDispatcher GetEngineByBizEntity(object data)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException("data");
            }
            if (!(data is ActionEntityBase))
            {
                throw new System.Exception("参数data必须继承ActionEntityBase");
            }
            // The key from the business object selects its registered entity; if none is
            // registered, the method returns null instead of throwing.
            IWfEntity entity = WfDispatcher.GetWfEntity(((ActionEntityBase)data).GetKey());
            if (entity == null)
            {
                return null;
            }
            return WfDispatcher.GetEngine(entity);
        }

        /// <summary>
        /// 多实体处理策略已经调整，不再通过wfEntity来实现，而是直接将BizEntity和dispatcher绑定
        /// 单据本质上是一个过程性的东西，单据发展过程中的办理状态需要记录在其实体里面
        /// 该函数查找与data相同【实体类型&&key（包括业务实体ID和Unique）】的WfDispatcher
        /// 在没有使用AOP拦截器的时候，WfDispatcher属性会自动设置到BizEntity.WfDispatcher
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        public static IWfDispatcher<T> GetEngineByEntity<T>(T data) where T : ActionEntityBase
        {
            if (data == null)
            {
                throw new System.ArgumentNullException("data");
            }

            IWfEntity entity = GetWfEntity(data.GetKey());
            if (entity == null)
            {
                return null;
            }
            // The result is cast to the concrete WfDispatcher<T>, so a registered dispatcher of
            // any other class would throw InvalidCastException here.
            return (WfDispatcher<T>)GetEngine(entity);
        }

        public static object GetBizEntity(string key)
        {
            if(string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            // An unknown key gives a null entity, which GetEngine rejects with
            // ArgumentNullException.
            return GetEngine(GetWfEntity(key)).Entity;
        }

        public static IWfDispatcher<T> NewMemoryEngine<T>() where T : ActionEntityBase
        {
            return GetEngine<T>(new WfEntity(typeof(T)));
        }

        #endregion

        #region Dispatcher

        public static IWfDispatcher<T> NewEngine<T>(IWfStateInterpreter interpreter, IActionEntity<T> actions) where T : ActionEntityBase
        {
            // Builds a dispatcher with no entity from the given interpreter and actions, without
            // touching either registry.
            return new WfDispatcher<T>(interpreter, actions, null);
        }

        public static WfDispatcher<T> NewEngine<T, T1>(IActionEntity<T> actions) where T : ActionEntityBase where T1 : struct
        {
            // T1 is the enum type whose attributes define the states; the interpreter is built
            // from it directly.
            return new WfDispatcher<T>(WfStateInterpreter.BuildEnumStateInterpreter<T1>(), actions, null);
        }

        

        #endregion
    }
}
