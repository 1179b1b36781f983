using System;
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.AOP;

namespace Torlador.Melbetro.WebApi.Core
{
    /// <summary>
    /// API-AOP工厂
    /// </summary>
    public interface IApiAopFactoryService : IService
    {

        /// <summary>
        /// 添加ApiAop服务
        /// </summary>
        /// <typeparam name="T">服务类型</typeparam>
        void AddApiAopService<T>() where T : class, IApiAopService, new();

        /// <summary>
        /// 添加ApiAop服务
        /// </summary>
        /// <param name="services">服务</param>
        void AddApiAopServices(params IApiAopService[] services);


        /// <summary>
        /// 添加前置aop方法
        /// </summary>
        /// <param name="path">请求路径-samples_ctrl/get-test</param>  
        /// <param name="action">前置方法</param>
        void OnExecutingAction(string path, Func<ActionExecutingContext, object> action);

        /// <summary>
        /// 添加后置aop方法
        /// </summary>
        /// <param name="path">请求路径-samples_ctrl/get-test</param>
        /// <param name="action">后置方法</param>
        void OnExecutedAction(string path, Action<ActionExecutedContext> action);


        /// <summary>
        /// 添加前置aop方法
        /// </summary>
        /// <param name="controllerName">控制器全名</param>
        /// <param name="actionName">方法名称</param>
        /// <param name="action">方法</param>
        void OnExecutingAction(string controllerName, string actionName, Func<ActionExecutingContext, object> action);

        /// <summary>
        /// 添加后置aop方法
        /// </summary>
        /// <param name="controllerName">控制器全名</param>
        /// <param name="actionName">方法名称</param>
        /// <param name="action">方法</param>
        void OnExecutedAction(string controllerName, string actionName, Action<ActionExecutedContext> action);


        /// <summary>
        /// 获取请求在应用该调用的方法
        /// </summary>
        /// <param name="context">请求上下文</param>
        /// <returns></returns>
        Func<ActionExecutingContext, object>[] GetExecutingActions(ActionExecutingContext context);

        /// <summary>
        /// 获取请求在应用该调用的方法
        /// </summary>
        /// <param name="context">请求上下文</param>
        /// <returns></returns>
        Action<ActionExecutedContext>[] GetExecutedActions(ActionExecutedContext context);

    }
}
