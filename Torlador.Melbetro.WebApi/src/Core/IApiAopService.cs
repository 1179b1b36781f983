using System;
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Core
{
    /// <summary>
    /// 服务端Api的AOP值服务类接口.
    /// </summary>
    public interface IApiAopService : IService
    {
        /// <summary>
        /// 在请求方法执行之前执行
        /// </summary>
        /// <param name="path"></param>
        /// <param name="action"></param>
        void OnExecutingAction(string path, Func<ActionExecutingContext,object> action);

        /// <summary>
        /// 在请求方法行之后执行
        /// </summary>
        /// <param name="path"></param>
        /// <param name="action"></param>
        void OnExecutedAction(string path, Action<ActionExecutedContext> action);
        /// <summary>
        /// 在控制器的行为方法执行之前执行
        /// </summary>
        /// <param name="controllerName"></param>
        /// <param name="actionName"></param>
        /// <param name="action"></param>
        void OnExecutingAction(string controllerName, string actionName, Func<ActionExecutingContext, object> action);
        /// <summary>
        ///  在控制器的行为方法执行之后执行
        /// </summary>
        /// <param name="controllerName"></param>
        /// <param name="actionName"></param>
        /// <param name="action"></param>
        void OnExecutedAction(string controllerName, string actionName, Action<ActionExecutedContext> action);

        /// <summary>
        /// 返回所有的请求之前执行的Action。优先路径匹配，其次才是方法匹配。
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        Func<ActionExecutingContext, object>[] GetExecutingActions(ActionExecutingContext context);
        /// <summary>
        /// 返回所有的请求之后执行的Action。优先路径匹配，其次才是方法匹配。
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        Action<ActionExecutedContext>[] GetExecutedActions(ActionExecutedContext context);

    }
}
