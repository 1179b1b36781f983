/*
 * Keeps four registries of callbacks that run before and after web API actions. Each callback is
 * keyed either by a normalized request path or by a lowercase "controller.action" name. The
 * registration methods append a callback to the queue for its key and create that queue on first
 * use. The lookup methods take a filter context and gather the callbacks matching the request path
 * first, then those matching its controller and action, each group in registration order. The four
 * dictionaries are the only state and every call on the instance shares them; each lookup returns
 * a new array copied from the queues.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Primitives;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.WebApi.AOP
{
    /// <summary>
    /// 服务端Api的AOP值服务类.
    /// </summary>
    public class ApiAopService : BaseService, IApiAopService
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ApiAopService() : base(false)
        {
        }
        /// <summary>
        /// 服务的生命周期，默认为全生命周期
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Monopolize;

        /// <summary>
        /// Before-callbacks by path, keyed by the path lowercased with leading and trailing slashes
        /// trimmed; for example "/Api/Users/" is stored as "api/users".
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, object>>> _beforeAopByPath = new ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, object>>>();
        /// <summary>
        /// Before-callbacks keyed by lowercase controller and action names joined with a dot; for
        /// example "Users" and "Get" give "users.get".
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, object>>> _beforeAopByController = new ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, object>>>();

        /// <summary>
        /// After-callbacks by path, using the same key rule as the before-path registry.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentQueue<Action<ActionExecutedContext>>> _afterAopByPath = new ConcurrentDictionary<string, ConcurrentQueue<Action<ActionExecutedContext>>>();
        /// <summary>
        /// After-callbacks by controller and action, using the same "controller.action" key rule.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentQueue<Action<ActionExecutedContext>>> _afterAopByController = new ConcurrentDictionary<string, ConcurrentQueue<Action<ActionExecutedContext>>>();

        /// <summary>
        /// 在请求方法执行之前执行
        /// </summary>
        /// <param name="path"></param>
        /// <param name="action"></param>
        public void OnExecutingAction(string path, Func<ActionExecutingContext, object> action)
        {
            // This must normalize exactly as GetExecutingActions does, or "/Api/Users" would never
            // match the request path; inner slashes and surrounding whitespace are kept, and a
            // null path throws here.
            path = path.ToLower().Trim('/');
            ConcurrentQueue<Func<ActionExecutingContext, object>> funcs = null;
            // An existing queue is reused so callbacks for one key accumulate; duplicates are not
            // filtered, so a delegate registered twice appears twice in every lookup for that key.
            if (_beforeAopByPath.ContainsKey(path))
            {
                _beforeAopByPath.TryGetValue(path, out funcs);
            }
            else
            {
                funcs = new ConcurrentQueue<Func<ActionExecutingContext, object>>();
                _beforeAopByPath.TryAdd(path, funcs);
            }
            // Queue order is what makes lookups return callbacks in the order they were
            // registered.
            funcs.Enqueue(action);
        }

        /// <summary>
        /// 在请求方法行之后执行
        /// </summary>
        /// <param name="path"></param>
        /// <param name="action"></param>
        public void OnExecutedAction(string path, Action<ActionExecutedContext> action)
        {
            path = path.ToLower().Trim('/');
            ConcurrentQueue<Action<ActionExecutedContext>> funcs = null;
            if (_afterAopByPath.ContainsKey(path))
            {
                _afterAopByPath.TryGetValue(path, out funcs);
            }
            else
            {
                funcs = new ConcurrentQueue<Action<ActionExecutedContext>>();
                _afterAopByPath.TryAdd(path, funcs);
            }
            funcs.Enqueue(action);
        }

        /// <summary>
        /// 在控制器的行为方法执行之前执行
        /// </summary>
        /// <param name="controllerName"></param>
        /// <param name="actionName"></param>
        /// <param name="action"></param>
        public void OnExecutingAction(string controllerName, string actionName, Func<ActionExecutingContext, object> action)
        {
            // String concatenation turns a null name into an empty string, so (null, "Get") is
            // stored under ".get".
            var keyName = (controllerName + "." + actionName).ToLower();
            ConcurrentQueue<Func<ActionExecutingContext, object>> funcs = null;
            if (_beforeAopByController.ContainsKey(keyName))
            {
                _beforeAopByController.TryGetValue(keyName, out funcs);
            }
            else
            {
                funcs = new ConcurrentQueue<Func<ActionExecutingContext, object>>();
                _beforeAopByController.TryAdd(keyName, funcs);
            }
            funcs.Enqueue(action);
        }

        /// <summary>
        ///  在控制器的行为方法执行之后执行
        /// </summary>
        /// <param name="controllerName"></param>
        /// <param name="actionName"></param>
        /// <param name="action"></param>
        public void OnExecutedAction(string controllerName, string actionName, Action<ActionExecutedContext> action)
        {
            var keyName = (controllerName + "." + actionName).ToLower();
            ConcurrentQueue<Action<ActionExecutedContext>> funcs = null;
            if (_afterAopByController.ContainsKey(keyName))
            {
                _afterAopByController.TryGetValue(keyName, out funcs);
            }
            else
            {
                funcs = new ConcurrentQueue<Action<ActionExecutedContext>>();
                _afterAopByController.TryAdd(keyName, funcs);
            }
            funcs.Enqueue(action);
        }

        /// <summary>
        /// 返回所有的请求之前执行的Action。优先路径匹配，其次才是方法匹配。
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public Func<ActionExecutingContext, object>[] GetExecutingActions(ActionExecutingContext context)
        {
            List<Func<ActionExecutingContext, object>> lst = new System.Collections.Generic.List<Func<ActionExecutingContext, object>>();
            ConcurrentQueue<Func<ActionExecutingContext, object>> funcs = null;
            // The root request "/" trims to "", so a callback registered with "/" or "" matches
            // the site root.
            var keyPath = context.HttpContext.Request.Path.Value.ToLower().Trim('/');
            _beforeAopByPath.TryGetValue(keyPath, out funcs);
            if (funcs != null)
            {
                // Path matches are added first, so they precede controller matches in the result.
                lst.AddRange(funcs.ToArray());
            }

            var actionDescriptor = context.HttpContext.GetControllerActionDescriptor();

            // The key is built from the matched action's descriptor in the same way as the
            // three-argument registration, so route values rather than the URL decide this match.
            var keyName = (actionDescriptor.ControllerName + "." + actionDescriptor.ActionName).ToLower();
            _beforeAopByController.TryGetValue(keyName, out funcs);
            if (funcs != null)
            {
                lst.AddRange(funcs.ToArray());
            }

            // A request matching two path callbacks and one controller callback yields a
            // three-element array; with no match the result is empty, not null.
            return lst.ToArray();
        }

        /// <summary>
        /// 返回所有的请求之后执行的Action。优先路径匹配，其次才是方法匹配。
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public Action<ActionExecutedContext>[] GetExecutedActions(ActionExecutedContext context)
        {
            List<Action<ActionExecutedContext>> lst = new System.Collections.Generic.List<Action<ActionExecutedContext>>();
            ConcurrentQueue<Action<ActionExecutedContext>> funcs = null;

            // Same normalization as the registration methods, so "/Api/Users/" finds callbacks
            // registered as "api/users".
            var keyPath = context.HttpContext.Request.Path.Value.ToLower().Trim('/');
            _afterAopByPath.TryGetValue(keyPath, out funcs);
            if (funcs != null)
            {
                lst.AddRange(funcs.ToArray());
            }
            var actionDescriptor = context.HttpContext.GetControllerActionDescriptor();

            // Same "controller.action" key as the three-argument OnExecutedAction, appended after
            // any path matches.
            var keyName = (actionDescriptor.ControllerName + "." + actionDescriptor.ActionName).ToLower();
            _afterAopByController.TryGetValue(keyName, out funcs);
            if (funcs != null)
            {
                lst.AddRange(funcs.ToArray());
            }

            // Returns an empty array when nothing matches.
            return lst.ToArray();
        }

        /// <summary>
        /// 监控信息
        /// </summary>
        public override IMonitorInfo GetMonitorInfo()
        {
            // Reports no monitoring data; callers receive null.
            return null;
        }
    }
}
