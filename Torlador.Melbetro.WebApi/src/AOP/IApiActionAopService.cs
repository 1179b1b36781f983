using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.WebApi.AOP;

/// <summary>
/// ApiAction AOP服务 ,自定义处理要基础本类
/// </summary>
public interface IApiActionAopService : IService
{
    /// <summary>
    /// 使用类型
    /// </summary>
    AopFilterType FilterType { get; }
    /// <summary>
    /// 接口控制器全名
    /// </summary>
    string ControllerName { get; }
    /// <summary>
    /// 接口方法名
    /// </summary>
    string ActionName { get; }
    /// <summary>
    /// 接口路径
    /// </summary>
    string ApiPath { get; }
    /// <summary>
    /// 客户端接口方法执行前AOP
    /// </summary>
    /// <param name="context"></param>
    /// <returns>非空值则拦截</returns>
    object? OnActionExecuting(ActionExecutingContext context);
    /// <summary>
    /// 客户端接口方法执行后AOP
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    Task OnActionExecuted(ActionExecutedContext context);
    /// <summary>
    /// 客户端接口方法执行前AOP
    /// </summary>
    /// <param name="context"></param>
    /// <returns>非空值则拦截</returns>
    object? OnAsyncActionExecuting(ActionExecutingContext context);
    /// <summary>
    /// 客户端接口方法执行后AOP
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    Task OnAsyncActionExecuted(ActionExecutingContext context);
}

/// <summary>
/// ApiAction AOP服务
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class ApiActionAopService<T> : BizBaseService, IApiActionAopService where T : BaseController
{
    /// <summary>
    /// 使用类型
    /// </summary>
    public abstract AopFilterType FilterType { get; }
    /// <summary>
    /// Set from T, so a subclass is tied to one controller type and the key matches
    /// ControllerTypeInfo.FullName at lookup.
    /// </summary>
    public string ControllerName { get; private set; } = typeof(T).FullName!;
    /// <summary>
    /// Used only when FilterType is ByApiAction; ApiPath is used only for ByApiPath.
    /// </summary>
    public abstract string ActionName { get; }

    public abstract string ApiPath { get; }

    /// <summary>
    /// Registered once in the factory and shared by all requests, so instance state is seen by
    /// every request.
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;

    /// <summary>
    /// Needs this parameterless constructor, because the factory and the attribute both require
    /// new().
    /// </summary>
    public ApiActionAopService() : base(false) { }

    /// <summary>
    /// 客户端接口方法执行前AOP
    /// </summary>
    /// <param name="context"></param>
    /// <returns>非空值则拦截</returns>
    public virtual object? OnActionExecuting(ActionExecutingContext context)
    {
        // Returning any non-null value blocks the request; null lets it through.
        return null;
    }
    /// <summary>
    /// 客户端接口方法执行后AOP
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public virtual async Task OnActionExecuted(ActionExecutedContext context)
    {
        // The default does nothing and finishes; override it to add work after the action.
        await Task.Run(() =>
        {
        });
    }
    /// <summary>
    /// 客户端接口方法执行前AOP,异步方法
    /// </summary>
    /// <param name="context"></param>
    /// <returns>非空值则拦截</returns>
    public virtual object? OnAsyncActionExecuting(ActionExecutingContext context)
    {
        // Same rule as the synchronous version: non-null blocks the request.
        return null;
    }
    /// <summary>
    /// 客户端接口方法执行后AOP,异步方法
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public virtual async Task OnAsyncActionExecuted(ActionExecutingContext context)
    {
        // Receives the executing context, so the action result is not available here.
        await Task.Run(() =>
        {
        });
    }
}
