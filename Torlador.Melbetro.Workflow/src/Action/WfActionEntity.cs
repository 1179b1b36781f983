/*
 * Finds a class's workflow action methods and holds them by name, and supplies the attribute that
 * ties an action class to a workflow entity type and a proxy type. The static WfActionEntity
 * factory builds a WfActionEntity<T> through reflection, so callers that know the model type only
 * at run time can still get one. WfActionEntity<T> scans its action class for methods marked with
 * WfActionAttribute and wraps each through WfAction.BuildAction<T>. It caches them in a dictionary
 * keyed by lowercased method name for GetAction. WfActionProxy reads WfActionEntityAttribute to
 * choose which entity type to create when a proxied object is constructed.
 */
using Torlador.Melbetro.AOP;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Torlador.Melbetro.Workflow.Action
{
    public class WfActionEntityAttribute : ActionClassAttribute
    {
        public Type WfEntityType { get; private set; }
        public Type ActionClass { get; private set; }
        /// <summary>
        /// The entity type is checked with a case-insensitive interface name lookup and must
        /// implement IWfEntity, otherwise construction throws. actionClass may be null.
        /// </summary>
        public WfActionEntityAttribute(Type actionClass, Type wfEntityType, Type proxyType) : base(proxyType)
        {
            if (wfEntityType.GetInterface(typeof(IWfEntity).FullName, true) == null)
            {
                throw new Exception("wfEntityType 必须是继承" + typeof(IWfEntity).FullName + "的类");
            }
            this.WfEntityType = wfEntityType;
            this.ActionClass = actionClass;
        }
        /// <summary>
        /// The shorter forms default the proxy to WfActionProxy, and the parameterless form also
        /// defaults the entity type to WfEntity.
        /// </summary>
        public WfActionEntityAttribute(Type actionClass, Type wfEntityType) : this(actionClass, wfEntityType, typeof(WfActionProxy))
        {
        }
       
        public WfActionEntityAttribute(Type wfEntityType) : this(null, wfEntityType, typeof(WfActionProxy))
        {
        }
       
        public WfActionEntityAttribute() : this(null, typeof(WfEntity), typeof(WfActionProxy))
        {
        }

    }

    public static class WfActionEntity
    {
        public static WfActionEntity<T> BuildActionEntity<T>() where T : class
        {
            return (WfActionEntity<T>)BuildActionEntity(typeof(T));
        }

        public static WfActionEntity<T> BuildActionEntity<T>(Type actionClass) where T : class
        {
            return (WfActionEntity<T>)BuildActionEntity(typeof(T), actionClass);
        }
        /// <summary>
        /// Uses the model type as its own action class, so the result has ActionInSelf set.
        /// </summary>
        public static dynamic BuildActionEntity(Type modelType)
        {
            return BuildActionEntity(modelType, modelType);
        }
        /// <summary>
        /// Closes WfActionEntity&lt;&gt; over modelType and calls its Type constructor. The result
        /// is dynamic because the closed type is known only at run time, and the generic overloads
        /// above cast it back.
        /// </summary>
        public static dynamic BuildActionEntity(Type modelType, Type actionClass)
        {
            return Activator.CreateInstance(typeof(WfActionEntity<>).MakeGenericType(modelType), actionClass);
        }
    }

    public class WfActionEntity<T> : IActionEntity<T> where T : class
    {
        /// <summary>
        /// Filled by GetAllActions. Its keys are lowercased method names, which makes GetAction
        /// case-insensitive.
        /// </summary>
        private Dictionary<string, IWfAction<T, object[]>> _list;
        public bool ActionInSelf { get; private set; }
        public bool IsService { get; set; }
        public Type ActionClass { get; private set; }

        public WfActionEntity() : this(typeof(T))
        {
        }
        public WfActionEntity(Type actionClass)
        {
            ActionClass = actionClass;
            ActionInSelf = actionClass == typeof(T);
            IsService = actionClass.GetInterface(typeof(IService).FullName) != null;
        }

        public IWfAction<T, object[]>[] GetAllActions(bool inherit = true)
        {

            // The cache is rebuilt on every call, so a later call with inherit false replaces what
            // GetAction sees.
            _list = new Dictionary<string, IWfAction<T, object[]>>();
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
            if (!inherit)
            {
                flags |= BindingFlags.DeclaredOnly;
            }

            foreach (MethodInfo method in ActionClass.GetMethods(flags))
            {
                // Two marked methods whose names are equal ignoring case, such as overloads, make
                // Dictionary.Add throw ArgumentException.
                if (method.GetCustomAttributes<WfActionAttribute>(true).Length > 0)
                {
                    _list.Add(method.Name.ToLower(), WfAction.BuildAction<T>(method));
                }
            }
            return _list.Values.ToArray();
        }

        public IWfAction<T, object[]> GetAction(string actionName)
        {
            // The first lookup loads the cache lazily with inherit true.
            if (_list == null)
            {
                GetAllActions();
            }
            if (string.IsNullOrEmpty(actionName))
            {
                throw new ArgumentNullException("actionName");
            }
            if (!_list.ContainsKey(actionName.ToLower()))
            {
                throw new Exception("未找到名称为【" + actionName + "】的Action。");
            }
            return _list[actionName.ToLower()];
        }
    }
}
