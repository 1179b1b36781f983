/*
 * Keeps a registry of AOP delegates that run around controller actions, and hands them back per
 * request. Each delegate is filed in one of eight dictionaries, chosen by hook kind (before,
 * after, async before, async after) and by match key (normalized request path, or "controller full
 * name.action name"). AddApiActionAopServices spreads an IApiActionAopService's four callbacks
 * across the matching dictionaries. Each Get…List method reads both dictionaries of its hook kind
 * for the current request. Path matches come first, then controller matches, each in registration
 * order. Registration and lookup share only these dictionaries, and the service declares a Single
 * life scope.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.WebApi.AOP;

/// <summary>
/// 注册客户端接口方法的AOP
/// </summary>
internal class ApiActionAopFactoryService : BaseService, IApiActionAopFactoryService
{
    /// <summary>
    /// Every registration and lookup goes through this one instance's dictionaries.
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;

    /// <summary>
    /// Maps a normalized key to the delegates registered for it. A queue keeps them in the order
    /// they were added.
    /// </summary>
    private ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, object?>>> _beforeAopByPath = new();
    private ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, object?>>> _beforeAopByController = new();

    /// <summary>
    /// After-hooks receive the executed context and are awaited as Tasks, unlike the before-hooks,
    /// which return an object.
    /// </summary>
    private ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutedContext, Task>>> _afterAopByPath = new();
    private ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutedContext, Task>>> _afterAopByController = new();

    /// <summary>
    /// Async variants use dictionaries separate from the sync ones, so a delegate registered here
    /// is returned only by GetActionExecutingAsyncAopList.
    /// </summary>
    private ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, object?>>> _beforeAopAsyncByPath = new();
    private ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, object?>>> _beforeAopAsyncByController = new();

    /// <summary>
    /// The async after-hooks take an ActionExecutingContext, matching the signature of
    /// IApiActionAopService.OnAsyncActionExecuted.
    /// </summary>
    private ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, Task>>> _afterAopAsyncByPath = new();
    private ConcurrentDictionary<string, ConcurrentQueue<Func<ActionExecutingContext, Task>>> _afterAopAsyncByController = new();

    public ApiActionAopFactoryService() : base(false) { }

    /// <summary>
    /// 添加指定类
    /// </summary>
    public void AddApiActionAopService<T>() where T : class, IApiActionAopService, new()
    {
        // The instance comes from the parameterless constructor via new T(), so it gets nothing
        // injected by a container.
        AddApiActionAopServices(new T());
    }

    /// <summary>
    /// 添加多个类
    /// </summary>
    /// <param name="services"></param>
    public void AddApiActionAopServices(params IApiActionAopService[] services)
    {
        // Null entries are skipped. Passing the same service twice enqueues its delegates twice,
        // so they then run twice per request.
        foreach (var service in services)
        {
            if (service != null)
            {
                // A FilterType other than these two registers nothing.
                switch (service.FilterType)
                {
                    // All four callbacks are registered, even those a subclass leaves at the base
                    // defaults (returning null or a finished task).
                    case AopFilterType.ByApiPath:
                        AddActionExecutingAop(service.ApiPath, service.OnActionExecuting);
                        AddActionExecutedAop(service.ApiPath, service.OnActionExecuted);
                        AddAsyncActionExecutingAop(service.ApiPath, service.OnAsyncActionExecuting);
                        AddAsyncActionExecutedAop(service.ApiPath, service.OnAsyncActionExecuted);
                        break;
                    // ControllerName in ApiActionAopService<T> is typeof(T).FullName. That matches
                    // the ControllerTypeInfo.FullName used at lookup, so the keys line up.
                    case AopFilterType.ByApiAction:
                        AddActionExecutingAop(service.ControllerName, service.ActionName, service.OnActionExecuting);
                        AddActionExecutedAop(service.ControllerName, service.ActionName, service.OnActionExecuted);
                        AddAsyncActionExecutingAop(service.ControllerName, service.ActionName, service.OnAsyncActionExecuting);
                        AddAsyncActionExecutedAop(service.ControllerName, service.ActionName, service.OnAsyncActionExecuted);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 添加客户端接口方法执行前AOP
    /// </summary>
    /// <param name="path">api路径,如 sys/samples/inquire </param>
    /// <param name="action">AOP方法，返回非空值则拦截</param>
    public void AddActionExecutingAop(string path, Func<ActionExecutingContext, object?> action)
    {
        // Normalizes so "/Sys/Samples/Inquire/" and "sys/samples/inquire" share the key
        // "sys/samples/inquire". This is the same form the Get…List methods build from
        // Request.Path.
        string key = path.ToLower().Trim('/');

        ConcurrentQueue<Func<ActionExecutingContext, object?>>? queue = null;
        // An existing key reuses its queue, so several services on one path accumulate rather than
        // replace each other.
        if (_beforeAopByPath.ContainsKey(key))
        {
            _beforeAopByPath.TryGetValue(key, out queue);
        }
        else
        {
            queue = new ConcurrentQueue<Func<ActionExecutingContext, object?>>();
            _beforeAopByPath.TryAdd(key, queue);
        }
        // The queue is non-null here: it came either from the dictionary or from the branch that
        // just created it.
        queue!.Enqueue(action);
    }
    /// <summary>
    /// 添加客户端接口方法执行前AOP
    /// </summary>
    /// <param name="controllerFullName">控制器的名称</param>
    /// <param name="actionName">方法名</param>
    /// <param name="action">AOP方法，返回非空值则拦截</param>
    private void AddActionExecutingAop(string controllerFullName, string actionName, Func<ActionExecutingContext, object?> action)
    {
        // For example, "App.SampleController" and "Inquire" give "app.samplecontroller.inquire".
        // No slash trimming is applied, unlike the path keys.
        string key = (controllerFullName + "." + actionName).ToLower();

        ConcurrentQueue<Func<ActionExecutingContext, object?>>? queue = null;
        if (_beforeAopByController.ContainsKey(key))
        {
            _beforeAopByController.TryGetValue(key, out queue);
        }
        else
        {
            queue = new ConcurrentQueue<Func<ActionExecutingContext, object?>>();
            _beforeAopByController.TryAdd(key, queue);
        }
        queue!.Enqueue(action);
    }

    /// <summary>
    /// 添加客户端接口方法执行后AOP
    /// </summary>
    /// <param name="path">api路径,如 sys/samples/inquire </param>
    /// <param name="action">AOP方法</param>
    public void AddActionExecutedAop(string path, Func<ActionExecutedContext, Task> action)
    {
        // Same path normalization as the before-hooks, so one path key addresses all four hook
        // kinds.
        string key = path.ToLower().Trim('/');

        ConcurrentQueue<Func<ActionExecutedContext, Task>>? queue = null;
        if (_afterAopByPath.ContainsKey(key))
        {
            _afterAopByPath.TryGetValue(key, out queue);
        }
        else
        {
            queue = new ConcurrentQueue<Func<ActionExecutedContext, Task>>();
            _afterAopByPath.TryAdd(key, queue);
        }
        queue!.Enqueue(action);
    }
    /// <summary>
    /// 添加客户端接口方法执行后AOP
    /// </summary>
    /// <param name="controllerName">控制器的名称</param>
    /// <param name="actionName">方法名</param>
    /// <param name="action">AOP方法</param>
    private void AddActionExecutedAop(string controllerName, string actionName, Func<ActionExecutedContext, Task> action)
    {
        // Builds the same controller-action key form as AddActionExecutingAop.
        string key = (controllerName + "." + actionName).ToLower();

        ConcurrentQueue<Func<ActionExecutedContext, Task>>? queue = null;
        if (_afterAopByController.ContainsKey(key))
        {
            _afterAopByController.TryGetValue(key, out queue);
        }
        else
        {
            queue = new ConcurrentQueue<Func<ActionExecutedContext, Task>>();
            _afterAopByController.TryAdd(key, queue);
        }
        queue!.Enqueue(action);
    }

    /// <summary>
    /// 添加客户端接口方法执行前AOP
    /// </summary>
    /// <param name="path">api路径,如 sys/samples/inquire </param>
    /// <param name="action">AOP方法，返回非空值则拦截</param>
    public void AddAsyncActionExecutingAop(string path, Func<ActionExecutingContext, object?> action)
    {
        // Fills the async before-hook map that GetActionExecutingAsyncAopList reads.
        string key = path.ToLower().Trim('/');

        ConcurrentQueue<Func<ActionExecutingContext, object?>>? queue = null;
        if (_beforeAopAsyncByPath.ContainsKey(key))
        {
            _beforeAopAsyncByPath.TryGetValue(key, out queue);
        }
        else
        {
            queue = new ConcurrentQueue<Func<ActionExecutingContext, object?>>();
            _beforeAopAsyncByPath.TryAdd(key, queue);
        }
        queue!.Enqueue(action);
    }

    /// <summary>
    /// 添加客户端接口方法执行后AOP
    /// </summary>
    /// <param name="path">api路径,如 sys/samples/inquire </param>
    /// <param name="action">AOP方法</param>
    public void AddAsyncActionExecutedAop(string path, Func<ActionExecutingContext, Task> action)
    {
        // Fills the async after-hook map that GetActionExecutedAsyncAopList reads.
        string key = path.ToLower().Trim('/');

        ConcurrentQueue<Func<ActionExecutingContext, Task>>? queue = null;
        if (_afterAopAsyncByPath.ContainsKey(key))
        {
            _afterAopAsyncByPath.TryGetValue(key, out queue);
        }
        else
        {
            queue = new ConcurrentQueue<Func<ActionExecutingContext, Task>>();
            _afterAopAsyncByPath.TryAdd(key, queue);
        }
        queue!.Enqueue(action);
    }

    /// <summary>
    /// 添加客户端接口方法执行前AOP
    /// </summary>
    /// <param name="controllerFullName">控制器的名称</param>
    /// <param name="actionName">方法名</param>
    /// <param name="action">AOP方法，返回非空值则拦截</param>
    private void AddAsyncActionExecutingAop(string controllerFullName, string actionName, Func<ActionExecutingContext, object?> action)
    {
        // Builds the same lower-cased controller-action key as the sync variant, but stores into
        // the async map.
        string key = (controllerFullName + "." + actionName).ToLower();

        ConcurrentQueue<Func<ActionExecutingContext, object?>>? queue = null;
        if (_beforeAopAsyncByController.ContainsKey(key))
        {
            _beforeAopAsyncByController.TryGetValue(key, out queue);
        }
        else
        {
            queue = new ConcurrentQueue<Func<ActionExecutingContext, object?>>();
            _beforeAopAsyncByController.TryAdd(key, queue);
        }
        queue!.Enqueue(action);
    }

    /// <summary>
    /// 添加客户端接口方法执行后AOP
    /// </summary>
    /// <param name="controllerName">控制器的名称</param>
    /// <param name="actionName">方法名</param>
    /// <param name="action">AOP方法</param>
    private void AddAsyncActionExecutedAop(string controllerName, string actionName, Func<ActionExecutingContext, Task> action)
    {
        // Builds the same lower-cased controller-action key, stored into the async after-hook map.
        string key = (controllerName + "." + actionName).ToLower();

        ConcurrentQueue<Func<ActionExecutingContext, Task>>? queue = null;
        if (_afterAopAsyncByController.ContainsKey(key))
        {
            _afterAopAsyncByController.TryGetValue(key, out queue);
        }
        else
        {
            queue = new ConcurrentQueue<Func<ActionExecutingContext, Task>>();
            _afterAopAsyncByController.TryAdd(key, queue);
        }
        queue!.Enqueue(action);
    }

    /// <summary>
    /// 获取接口方法执行前AOP
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public Func<ActionExecutingContext, object?>[] GetExecutingActionAopList(ActionExecutingContext context)
    {
        // Collects path-matched delegates first, then controller-matched ones. A request matching
        // both gets both sets, in that order.
        var aopList = new List<Func<ActionExecutingContext, object?>>();

        ConcurrentQueue<Func<ActionExecutingContext, object?>>? queue = null;

        // The request path is normalized exactly as at registration. An unregistered path leaves
        // the queue null and adds nothing.
        string path = context.HttpContext.Request.Path.Value!.ToLower().Trim('/');
        _beforeAopByPath.TryGetValue(path, out queue);
        // ToArray takes a snapshot, so delegates registered afterwards do not change the array
        // returned for this call.
        if (queue != null)
            aopList.AddRange(queue.ToArray());

        var controllerAction = context.HttpContext.GetControllerActionDescriptor();
        // The same variable is reused for the controller key, so the second TryGetValue overwrites
        // the queue from the path lookup.
        path = (controllerAction.ControllerTypeInfo.FullName + "." + controllerAction.ActionName).ToLower();
        _beforeAopByController.TryGetValue(path, out queue);
        if (queue != null)
            aopList.AddRange(queue.ToArray());

        // Returns an empty array when neither key has registrations.
        return aopList.ToArray();
    }

    /// <summary>
    /// 获取接口方法执行后AOP
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public Func<ActionExecutedContext, Task>[] GetExecutedActionAopList(ActionExecutedContext context)
    {
        // Mirrors GetExecutingActionAopList over the after-hook maps, with path matches first.
        var aopList = new List<Func<ActionExecutedContext, Task>>();

        ConcurrentQueue<Func<ActionExecutedContext, Task>>? queue = null;

        string path = context.HttpContext.Request.Path.Value!.ToLower().Trim('/');
        _afterAopByPath.TryGetValue(path, out queue);
        if (queue != null)
            aopList.AddRange(queue.ToArray());

        var controllerAction = context.HttpContext.GetControllerActionDescriptor();
        path = (controllerAction.ControllerTypeInfo.FullName + "." + controllerAction.ActionName).ToLower();
        _afterAopByController.TryGetValue(path, out queue);
        if (queue != null)
            aopList.AddRange(queue.ToArray());

        return aopList.ToArray();
    }

    /// <summary>
    /// 获取Aysnc接口方法执行前AOP
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public Func<ActionExecutingContext, object?>[] GetActionExecutingAsyncAopList(ActionExecutingContext context)
    {
        // Mirrors GetExecutingActionAopList but reads only the async before-hook maps.
        var aopList = new List<Func<ActionExecutingContext, object?>>();

        ConcurrentQueue<Func<ActionExecutingContext, object?>>? queue = null;

        string path = context.HttpContext.Request.Path.Value!.ToLower().Trim('/');
        _beforeAopAsyncByPath.TryGetValue(path, out queue);
        if (queue != null)
            aopList.AddRange(queue.ToArray());

        var controllerAction = context.HttpContext.GetControllerActionDescriptor();
        path = (controllerAction.ControllerTypeInfo.FullName + "." + controllerAction.ActionName).ToLower();
        _beforeAopAsyncByController.TryGetValue(path, out queue);
        if (queue != null)
            aopList.AddRange(queue.ToArray());

        return aopList.ToArray();
    }

    /// <summary>
    /// 获取Aysnc接口方法执行后AOP
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public Func<ActionExecutingContext, Task>[] GetActionExecutedAsyncAopList(ActionExecutingContext context)
    {
        // Mirrors the other lookups, reading the async after-hook maps keyed by the executing
        // context.
        var aopList = new List<Func<ActionExecutingContext, Task>>();

        ConcurrentQueue<Func<ActionExecutingContext, Task>>? queue = null;

        string path = context.HttpContext.Request.Path.Value!.ToLower().Trim('/');
        _afterAopAsyncByPath.TryGetValue(path, out queue);
        if (queue != null)
            aopList.AddRange(queue.ToArray());

        var controllerAction = context.HttpContext.GetControllerActionDescriptor();
        path = (controllerAction.ControllerTypeInfo.FullName + "." + controllerAction.ActionName).ToLower();
        _afterAopAsyncByController.TryGetValue(path, out queue);
        if (queue != null)
            aopList.AddRange(queue.ToArray());

        return aopList.ToArray();
    }

    /// <summary>
    /// 监控信息
    /// </summary>
    public override IMonitorInfo GetMonitorInfo()
    {
        return null;
    }
}
