/*
 * Declares an IService contract that registers action interceptors, either as IApiActionAopService
 * instances or as delegates keyed by a path string, and returns the delegate arrays that apply to
 * a given action context. Executing and executed delegates are registered in sync and async
 * variants. The interface has no access modifier, so it is internal to its assembly.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Core
{
    interface IApiActionAopFactoryService : IService
	{
		/// <summary>
		/// The class and new() constraints let the service type be created without arguments.
		/// </summary>
		void AddApiActionAopService<T>() where T : class, WebApi.AOP.IApiActionAopService, new();
		void AddApiActionAopServices(params WebApi.AOP.IApiActionAopService[] services);

		/// <summary>
		/// 加入action执行时的拦截器
		/// </summary>
		void AddActionExecutingAop(string path, Func<ActionExecutingContext, object > action);
		/// <summary>
		/// 加入action执行完成后的拦截器
		/// </summary>
		void AddActionExecutedAop(string path, Func<ActionExecutedContext, Task> action);

		/// <summary>
		/// 加入异步action执行时的拦截器
		/// </summary>
		void AddAsyncActionExecutingAop(string path, Func<ActionExecutingContext, object> action);
		/// <summary>
		/// 加入异步action执行完成后的拦截器
		/// </summary>
		void AddAsyncActionExecutedAop(string path, Func<ActionExecutingContext, Task> action);

		/// <summary>
		/// Each getter takes an action context and returns the delegates that apply to it as an
		/// array.
		/// </summary>
		Func<ActionExecutingContext, object>[] GetExecutingActionAopList(ActionExecutingContext context);
		Func<ActionExecutedContext, Task>[] GetExecutedActionAopList(ActionExecutedContext context);

		Func<ActionExecutingContext, object>[] GetActionExecutingAsyncAopList(ActionExecutingContext context);
		Func<ActionExecutingContext, Task>[] GetActionExecutedAsyncAopList(ActionExecutingContext context);
    }
}
