/*
 * Keeps before- and after-action handlers for Web API requests in four concurrent dictionaries,
 * one pair keyed by normalized request path and one pair keyed by controller and action name.
 * Handlers arrive either through direct calls to the OnExecuting/OnExecuted overloads or by
 * reflecting over IApiAopService objects whose class carries ApiAopAttribute and whose methods
 * carry ApiAopActionNameAttribute. At request time, GetExecutingActions and GetExecutedActions
 * read the same dictionaries and return path-keyed handlers first, then controller-keyed ones. The
 * service declares a singleton lifetime, so handlers added at startup stay visible to every later
 * request.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.WebApi.AOP
{
    /// <summary>
    /// ApiAop工厂服务
    /// </summary>
    public class ApiAopFactoryService : BaseService, IApiAopFactoryService
    {
        /// <summary>
        /// 生命周期
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// 存储aop方法
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, object>>> _beforeAopByPath = new ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, object>>>();

        /// <summary>
        /// 控制器-前置
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, object>>> _beforeAopByController = new ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, object>>>();

        /// <summary>
        /// 存储aop方法
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentQueue<Action<ActionExecutedContext>>> _afterAopByPath = new ConcurrentDictionary<string, ConcurrentQueue<Action<ActionExecutedContext>>>();

        /// <summary>
        /// 控制器-后置
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentQueue<Action<ActionExecutedContext>>> _afterAopByController = new ConcurrentDictionary<string, ConcurrentQueue<Action<ActionExecutedContext>>>();


        /// <summary>
        /// 构造ApiAop工厂服务
        /// </summary>
        public ApiAopFactoryService() : base(false)
        {
        }

        /// <summary>
        /// 添加ApiAop服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void AddApiAopService<T>() where T : class, IApiAopService, new()
        {
            // Creates one instance through the parameterless constructor, so every delegate found
            // on it is bound to that single shared object.
            AddApiAopServices(new T());
        }

        /// <summary>
        /// 添加ApiAop服务
        /// </summary>
        public void AddApiAopServices(params IApiAopService[] services)
        {
            foreach (var service in services)
            {
                // Null entries in the params array are skipped rather than failing the whole call.
                if (service == null)
                {
                    continue;
                }

                // Types without ApiAopAttribute add no handlers, even if their methods carry
                // ApiAopActionNameAttribute.
                var apiaopAttr = service.GetType().GetCustomAttribute<ApiAopAttribute>();
                if (apiaopAttr != null)
                {
                    // DeclaredOnly limits the scan to public instance methods written on the
                    // service type itself, so handlers inherited from a base class are not found.
                    var methods = service.GetType().GetMethods(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                    foreach (var method in methods)
                    {
                        if (method.IsPublic)
                        {
                            var actionAttr = method.GetCustomAttribute<ApiAopActionNameAttribute>();
                            if (actionAttr != null)
                            {
                                switch (actionAttr.Type)
                                {
                                    case ApiAopActionExecuteType.Executing:
                                        // CreateDelegate binds the method to this service instance
                                        // and throws ArgumentException if its signature is not
                                        // (ActionExecutingContext) returning object.
                                        var func = method.CreateDelegate<Func<ActionExecutingContext, object>>(service);
                                        // The key joins the class route and the action name with
                                        // one slash, e.g. "aop/ctrl/" and "init" give
                                        // "aop/ctrl/init"; OnExecutingAction then lowercases it
                                        // and trims slashes.
                                        OnExecutingAction(apiaopAttr.Path.TrimEnd('/') + "/" + actionAttr.ActionName, func);
                                        // continue goes on to the next method of the same service.
                                        continue;
                                    case ApiAopActionExecuteType.Executed:
                                        // An after-handler that returns a value is skipped without
                                        // error instead of reaching CreateDelegate, which would
                                        // throw for an Action<ActionExecutedContext> target.
                                        if (method.ReturnType != typeof(void))
                                        {
                                            continue;
                                        }
                                        Action<ActionExecutedContext> ac = method.CreateDelegate<Action<ActionExecutedContext>>(service);
                                        // Built the same way as the before-handler key, so
                                        // "aop/ctrl" with "handle" registers under
                                        // "aop/ctrl/handle".
                                        OnExecutedAction(apiaopAttr.Path.TrimEnd('/') + "/" + actionAttr.ActionName, ac);
                                        continue;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 添加aop方法
        /// </summary>
        /// <param name="path">请求路径-samples_ctrl/get-test</param>  
        /// <param name="action">方法</param>
        public void OnExecutingAction(string path, Func<ActionExecutingContext, object> action)
        {
            ConcurrentQueue<Func<ActionExecutingContext, object>> beforActionQueue = null;
            // Normalizes the path the same way the lookup does, e.g. "/Samples_Ctrl/Get-Test/"
            // becomes "samples_ctrl/get-test", so case and surrounding slashes do not affect
            // matching.
            string key = path.ToLower().Trim('/');

            // An existing queue for the key is reused, so several handlers on one path accumulate
            // and are later returned in the order they were enqueued.
            if (_beforeAopByPath.ContainsKey(key))
            {
                _beforeAopByPath.TryGetValue(key, out beforActionQueue);
            }
            else
            {
                beforActionQueue = new ConcurrentQueue<Func<ActionExecutingContext, object>>();
                _beforeAopByPath.TryAdd(key, beforActionQueue);
            }
            beforActionQueue.Enqueue(action);
        }

        /// <summary>
        /// 添加aop方法
        /// </summary>
        /// <param name="path">请求路径-samples_ctrl/get-test</param>
        /// <param name="action">方法</param>
        public void OnExecutedAction(string path, Action<ActionExecutedContext> action)
        {
            ConcurrentQueue<Action<ActionExecutedContext>> afterActionQueue = null;
            // Uses the same normalization as the before-handler key and as GetExecutedActions,
            // e.g. "/Aop/Ctrl/Handle" becomes "aop/ctrl/handle".
            string key = path.ToLower().Trim('/');

            if (_afterAopByPath.ContainsKey(key))
            {
                _afterAopByPath.TryGetValue(key, out afterActionQueue);
            }
            else
            {
                afterActionQueue = new ConcurrentQueue<Action<ActionExecutedContext>>();
                _afterAopByPath.TryAdd(key, afterActionQueue);
            }
            afterActionQueue.Enqueue(action);
        }

        /// <summary>
        /// 添加aop方法
        /// </summary>
        /// <param name="controllerFullName">控制器全名</param>
        /// <param name="actionName">方法名称</param>
        /// <param name="action">方法</param>
        public void OnExecutingAction(string controllerFullName, string actionName, Func<ActionExecutingContext, object> action)
        {
            ConcurrentQueue<Func<ActionExecutingContext, object>> beforActionQueue = null;
            // The key is the two names joined by a dot and lowercased, e.g. "Samples" and "Get"
            // give "samples.get". The lookup builds its key from the descriptor's ControllerName
            // and ActionName, so the names registered here must use that same form to match.
            string key = (controllerFullName + "." + actionName).ToLower();

            if (_beforeAopByController.ContainsKey(key))
            {
                _beforeAopByController.TryGetValue(key, out beforActionQueue);
            }
            else
            {
                beforActionQueue = new ConcurrentQueue<Func<ActionExecutingContext, object>>();
                _beforeAopByController.TryAdd(key, beforActionQueue);
            }
            beforActionQueue.Enqueue(action);
        }

        /// <summary>
        /// 添加aop方法
        /// </summary>
        /// <param name="controllerName">控制器全名</param>
        /// <param name="actionName">方法名称</param>
        /// <param name="action">方法</param>
        public void OnExecutedAction(string controllerName, string actionName, Action<ActionExecutedContext> action)
        {
            ConcurrentQueue<Action<ActionExecutedContext>> afterActionQueue = null;
            // The key is built like the before-handler controller key, so it matches the one that
            // GetExecutedActions derives from the action descriptor.
            string key = (controllerName + "." + actionName).ToLower();

            if (_afterAopByController.ContainsKey(key))
            {
                _afterAopByController.TryGetValue(key, out afterActionQueue);
            }
            else
            {
                afterActionQueue = new ConcurrentQueue<Action<ActionExecutedContext>>();
                _afterAopByController.TryAdd(key, afterActionQueue);
            }
            afterActionQueue.Enqueue(action);
        }


        /// <summary>
        /// 获取请求在应用该调用的方法
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public Func<ActionExecutingContext, object>[] GetExecutingActions(ActionExecutingContext context)
        {
            List<Func<ActionExecutingContext, object>> actionList = new List<Func<ActionExecutingContext, object>>();
            ConcurrentQueue<Func<ActionExecutingContext, object>>? methodQueue = null;

            // 根据请求路径查找
            string path = context.HttpContext.Request.Path.Value.ToLower().Trim('/');
            // TryGetValue leaves methodQueue null when the path has no handlers, and the null
            // check below relies on that.
            _beforeAopByPath.TryGetValue(path, out methodQueue);
            if (methodQueue != null)
            {
                // ToArray takes a snapshot, so handlers enqueued while the request is running do
                // not change this request's list.
                actionList.AddRange(methodQueue.ToArray());
            }

            // 根据控制器和方法名查找
            var controllerActionDescriptor = context.HttpContext.GetControllerActionDescriptor();
            // Reuses the path variable for the controller key, e.g. controller "Samples" with
            // action "Get" gives "samples.get".
            path = (controllerActionDescriptor.ControllerName + "." + controllerActionDescriptor.ActionName).ToLower();
            _beforeAopByController.TryGetValue(path, out methodQueue);
            if (methodQueue != null)
            {
                actionList.AddRange(methodQueue.ToArray());
            }
            // Path matches come before controller matches, so a handler registered under both keys
            // appears twice; with no match the result is an empty array, never null.
            return actionList.ToArray();
        }

        /// <summary>
        /// 获取请求在应用该调用的方法
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public Action<ActionExecutedContext>[] GetExecutedActions(ActionExecutedContext context)
        {
            List<Action<ActionExecutedContext>> actionList = new List<Action<ActionExecutedContext>>();
            ConcurrentQueue<Action<ActionExecutedContext>>? methodQueue = null;

            // 根据请求路径查找
            string path = context.HttpContext.Request.Path.Value.ToLower().Trim('/');
            _afterAopByPath.TryGetValue(path, out methodQueue);
            if (methodQueue != null)
            {
                actionList.AddRange(methodQueue.ToArray());
            }

            // 根据控制器和方法名查找
            var controllerActionDescriptor = context.HttpContext.GetControllerActionDescriptor();
            // The controller key is built from the descriptor like the before-handler key, so
            // registrations under the same names match in both stages.
            path = (controllerActionDescriptor.ControllerName + "." + controllerActionDescriptor.ActionName).ToLower();
            _afterAopByController.TryGetValue(path, out methodQueue);
            if (methodQueue != null)
            {
                actionList.AddRange(methodQueue.ToArray());
            }
            // As with before-handlers, path matches come first, followed by controller matches.
            return actionList.ToArray();
        }

        /// <summary>
        /// 获取监控信息
        /// </summary>
        /// <returns>监控信息</returns>
        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
