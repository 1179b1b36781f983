/*
 * Base for services that call SDK client methods by reflection. Each invocation first finds a
 * public method by name, using the runtime types of the arguments. If none matches, it logs and
 * returns a failure result. Otherwise it obtains a client instance through ISDKClientService
 * login, invokes the method on it, unwraps a returned task, and wraps the outcome in
 * SDKMethodExecutedResult with a success flag, a message and a value. A failed login, an
 * exception, a null return or a result of the wrong type is reported in the result rather than
 * thrown. Only a null clientType or method, or an empty methodName, throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.SDK;
namespace Torlador.Melbetro.SAAS.SDKServices
{
    using Exception = System.Exception;
    /// <summary>
    /// SDK客户端服务，继承于BaseService类，实现IService接口
    /// </summary>
    public abstract class SDKBaseService : BaseService
    {
        /// <summary>
        /// SDK客户端服务实例化方法
        /// </summary>
        public SDKBaseService() : base(false)
        {
        }
        /// <summary>
        /// SDK客户端服务没有监控信息
        /// </summary>
        public override IMonitorInfo GetMonitorInfo() => null;
        /// <summary>
        /// SDK登陆检查
        /// </summary>
        /// <param name="msg">异常信息</param>
        /// <returns>登陆成功返回SDK客户端实例</returns>
        public TClient SDKClientLogin<TClient>(out string msg)
        {
            // Stays default when the client service throws, so a failed login is seen as a default
            // or null client.
            TClient result = default(TClient);
            try
            {
                // When this call throws, the catch assigns msg, so the out parameter is set on
                // every path.
                result = GetService<ISDKClientService>().SDKClientLogin<TClient>(out msg);

            }
            catch (Exception ex) { msg = ex.Message; }
            return result;
        }

        /// <summary>
        /// SDK登陆检查
        /// </summary>
        /// <param name="msg">异常信息</param>
        /// <returns>登陆成功返回SDK客户端实例</returns>
        public object SDKClientLogin(Type clientType, out string msg)
        {
            object result = null;
            try
            {
                // Same pattern as the generic overload; any exception becomes msg and the result
                // stays null.
                result = GetService<ISDKClientService>().SDKClientLogin(clientType, out msg);

            }
            catch (Exception ex) { msg = ex.Message; }
            return result;
        }
        /// <summary>
        /// 通过类型名称获取客户端类型信息
        /// </summary>
        /// <param name="typeName">客户端类型名称</param>
        /// <returns>返回客户端类型信息</returns>
        public Type GetClientType(string typeName)
        {
            // Callers such as UnionAppSDKService treat a null return as an unregistered client
            // type.
            return GetService<ISDKClientService>().GetClientType(typeName);
        }

        /// <summary>
        /// 执行SDK方法
        /// </summary>
        /// <typeparam name="TResult">SDK方法执行结果类型</typeparam>
        /// <param name="methodName">SDK方法名</param>
        /// <param name="args">SDK方法参数，传入SDKMethodArguments对象</param>
        /// <returns>返回SDK方法执行结果</returns>
        protected virtual SDKMethodExecutedResult<TResult> InvokeSDKMethod<TClient, TResult>(string methodName, params object[] args)
        {
            // Only methodName needs checking here; clientType comes from typeof(TClient) and
            // cannot be null.
            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException(nameof(methodName));
            }
            return InvokeSDKMethod<TResult>(typeof(TClient), methodName, args);
        }

        /// <summary>
        /// 执行SDK方法
        /// </summary>
        /// <typeparam name="TResult">SDK方法执行结果类型</typeparam>
        /// <param name="clientType">SDK客户端类型</param>
        /// <param name="methodName">SDK方法名</param>
        /// <param name="args">SDK方法参数</param>
        /// <returns>返回SDK方法执行结果</returns>
        protected virtual SDKMethodExecutedResult<TResult> InvokeSDKMethod<TResult>(Type clientType, string methodName, params object[] args)
        {
            if (clientType == null)
            {
                throw new ArgumentNullException(nameof(clientType));
            }
            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException(nameof(methodName));
            }
            List<Type> argTypes = new List<Type>();
            // A null argument contributes typeof(object), so args ("id", null) look for a method
            // with parameters (String, Object), and a null argument matches a parameter declared
            // as object.
            foreach (var item in args)
            {
                if (item == null)
                {
                    argTypes.Add(typeof(object));
                }
                else
                {
                    argTypes.Add(item.GetType());
                }
            }
            // This GetMethod overload searches only public methods whose parameters fit the given
            // types.
            MethodInfo method = clientType.GetMethod(methodName, argTypes.ToArray());
            if (method == null)
            {
                // Builds signature text such as "GetUnionApp(System.String)" for both the log
                // entry and the returned message.
                string fullName = methodName + "(" + string.Join(',', argTypes.Select(item => item.FullName).ToArray()) + ")";
                LogError(ResultCode.SDKClientMethodNotEixsts, clientType.FullName, fullName, new System.Diagnostics.StackTrace().ToString());
                // The failure is logged and also returned, and the message captures its own stack
                // trace.
                return new SDKMethodExecutedResult<TResult>(false, ResultCode.SDKClientMethodNotEixsts.GetText(LangCode.zh_CN, clientType.FullName, fullName, new System.Diagnostics.StackTrace().ToString()), default(TResult));
            }
            return InvokeSDKMethod<TResult>(clientType, method, args);
        }
        /// <summary>
        /// 执行SDK方法
        /// </summary>
        /// <typeparam name="TResult">SDK方法执行结果类型</typeparam>
        /// <param name="clientType">SDK客户端类型</param>
        /// <param name="method">SDK方法</param>
        /// <param name="args">SDK方法参数</param>
        /// <returns>返回SDK方法执行结果</returns>
        protected virtual SDKMethodExecutedResult<TResult> InvokeSDKMethod<TResult>(Type clientType, MethodInfo method, params object[] args)
        {
            if (clientType == null)
            {
                throw new ArgumentNullException(nameof(clientType));
            }
            if (method == null)
            {
                throw new ArgumentNullException(nameof(method));
            }
            TResult result = default(TResult);
            string msg = "";
            // Login happens on every invocation and only after the method was found, so a missing
            // method never triggers a login.
            object sdkClient = SDKClientLogin(clientType, out msg);
            if (sdkClient == null)
            {
                return new SDKMethodExecutedResult<TResult>(false, "客户端(" + clientType.FullName + ")登录服务端失败\r\n==>" + msg, result);
            }
            List<Type> argTypes = new List<Type>();
            foreach (var item in args)
            {
                if (item == null)
                {
                    argTypes.Add(typeof(object));
                }
                else
                {
                    argTypes.Add(item.GetType());
                }
            }
            SDKMethodExecutedResult<TResult> executedResult = null;
            try
            {
                object returned = method.Invoke(sdkClient, args);
                // Only a Task whose result type is exactly TResult is unwrapped. Reading Result
                // blocks until the task ends, and a faulted task throws an AggregateException that
                // the catch below handles. A task of any other result type falls through to the
                // type-mismatch failure.
                if (returned is Task<TResult>)
                {
                    returned = ((Task<TResult>)returned).Result;
                }
                // A null return counts as failure, even for a method that can legitimately return
                // null.
                if (returned == null)
                {
                    executedResult = new SDKMethodExecutedResult<TResult>(false, $"执行客户端({clientType.FullName})方法({method.Name})返回空值", default(TResult));
                }
                else if (returned is TResult)
                {
                    result = (TResult)returned;
                    executedResult = new SDKMethodExecutedResult<TResult>(true, "", result);
                }
                else
                {
                    // A value that is neither null nor TResult is reported with both type names,
                    // and the default result is kept.
                    executedResult = new SDKMethodExecutedResult<TResult>(false, $"执行客户端({clientType.FullName})方法({method.Name})返回的类型{returned.GetType().FullName}不是目标类型{typeof(TResult).FullName}", result);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from MethodInfo.Invoke arrive wrapped in TargetInvocationException,
                // so the inner exception is appended to show the SDK's own error. The arguments
                // are listed through their ToString.
                executedResult = new SDKMethodExecutedResult<TResult>(false, $"执行客户端方法{clientType.FullName}.{method.Name}({string.Join(',', args)})异常===>" + ex.ToString() + (ex.InnerException != null ? "====>Inner Exception:" + ex.InnerException.ToString() : ""), result);
            }
            return executedResult;


        }
        /// <summary>
        /// Performs the same lookup and logging as the synchronous name-based overload, then hands
        /// off to the typed MethodInfo overload.
        /// </summary>
        protected virtual async Task<SDKMethodExecutedResult<TResult>> InvokeSDKMethodAsync<TResult>(Type clientType, string methodName, params object[] args)
        {
            if (clientType == null)
            {
                throw new ArgumentNullException(nameof(clientType));
            }
            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException(nameof(methodName));
            }
            List<Type> argTypes = new List<Type>();
            foreach (var item in args)
            {
                if (item == null)
                {
                    argTypes.Add(typeof(object));
                }
                else
                {
                    argTypes.Add(item.GetType());
                }
            }
            MethodInfo method = clientType.GetMethod(methodName, argTypes.ToArray());
            if (method == null)
            {
                string fullName = methodName + "(" + string.Join(',', argTypes.Select(item => item.FullName).ToArray()) + ")";
                LogError(ResultCode.SDKClientMethodNotEixsts, clientType.FullName, fullName, new System.Diagnostics.StackTrace().ToString());
                return new SDKMethodExecutedResult<TResult>(false, ResultCode.SDKClientMethodNotEixsts.GetText(LangCode.zh_CN, clientType.FullName, fullName, new System.Diagnostics.StackTrace().ToString()), default(TResult));
            }
            return await InvokeSDKMethodAsync<TResult>(clientType, method, args);
        }
        /// <summary>
        /// Untyped counterpart: performs the same lookup but keeps the result as object.
        /// </summary>
        protected virtual async Task<SDKMethodExecutedResult<object>> InvokeSDKMethodAsync(Type clientType, string methodName, params object[] args)
        {
            if (clientType == null)
            {
                throw new ArgumentNullException(nameof(clientType));
            }
            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException(nameof(methodName));
            }
            List<Type> argTypes = new List<Type>();
            foreach (var item in args)
            {
                if (item == null)
                {
                    argTypes.Add(typeof(object));
                }
                else
                {
                    argTypes.Add(item.GetType());
                }
            }
            MethodInfo method = clientType.GetMethod(methodName, argTypes.ToArray());
            if (method == null)
            {
                string fullName = methodName + "(" + string.Join(',', argTypes.Select(item => item.FullName).ToArray()) + ")";
                LogError(ResultCode.SDKClientMethodNotEixsts, clientType.FullName, fullName, new System.Diagnostics.StackTrace().ToString());
                return new SDKMethodExecutedResult<object>(false, ResultCode.SDKClientMethodNotEixsts.GetText(LangCode.zh_CN, clientType.FullName, fullName, new System.Diagnostics.StackTrace().ToString()), null);
            }
            return await InvokeSDKMethodAsync(clientType, method, args);
        }
        /// <summary>
        /// Converts the untyped result. For example, a method returning Task&lt;string&gt; called
        /// with TResult string gives a success whose Result is that string.
        /// </summary>
        protected virtual async Task<SDKMethodExecutedResult<TResult>> InvokeSDKMethodAsync<TResult>(Type clientType, MethodInfo method, params object[] args)
        {
            var untypedResult = await InvokeSDKMethodAsync(clientType, method, args);
            // A failed untyped result always has a null Result, so its Success false and message
            // pass through unchanged.
            if (untypedResult.Result == null || untypedResult.Result is TResult)
            {
                return new SDKMethodExecutedResult<TResult>(untypedResult.Success, untypedResult.Message, untypedResult.Result == null ? default(TResult) : (TResult)untypedResult.Result);
            }
            else
            {
                return new SDKMethodExecutedResult<TResult>(false, $"执行客户端({clientType.FullName})方法({method.Name})返回的类型{untypedResult.Result.GetType().FullName}不是目标类型{typeof(TResult).FullName}", default(TResult));
            }
        }
        protected virtual async Task<SDKMethodExecutedResult<object>> InvokeSDKMethodAsync(Type clientType, MethodInfo method, params object[] args)
        {
            if (clientType == null)
            {
                throw new ArgumentNullException(nameof(clientType));
            }
            if (method == null)
            {
                throw new ArgumentNullException(nameof(method));
            }
            object rs = null;
            string msg = "";
            // As in the synchronous path, login runs per call and only after the method was found.
            object sdkClient = SDKClientLogin(clientType, out msg);
            if (sdkClient == null)
            {
                return new SDKMethodExecutedResult<object>(false, "客户端(" + clientType.FullName + ")登录服务端失败\r\n==>" + msg, rs);
            }
            List<Type> argTypes = new List<Type>();
            foreach (var item in args)
            {
                if (item == null)
                {
                    argTypes.Add(typeof(object));
                }
                else
                {
                    argTypes.Add(item.GetType());
                }
            }
            SDKMethodExecutedResult<object> result = null;
            object execRs = null;
            try
            {
                 // An exception thrown while the method starts is wrapped in
                 // TargetInvocationException. An exception from the awaited task below is rethrown
                 // directly. Both land in the catch.
                 execRs = method.Invoke(sdkClient, args);
                if (execRs is Task)
                {
                    await (Task)execRs;
                    // Reads Result by reflection because the task's result type is not known
                    // statically (an async Task method gives its internal VoidTaskResult); a task
                    // whose type is exactly Task has no Result property, so it is kept itself.
                    PropertyInfo resultProperty = execRs.GetType().GetProperty("Result");
                    if (resultProperty != null)
                    {
                        execRs = resultProperty.GetValue(execRs);
                    }
                }
                
            }
            catch (Exception ex)
            {
                result = new SDKMethodExecutedResult<object>(false, $"执行客户端方法{clientType.FullName}.{method.Name}({string.Join(',', args)})异常===>" + ex.ToString() + (ex.InnerException != null ? "====>Inner Exception:" + ex.InnerException.ToString() : ""), rs);
            }
            // Only the catch can have set result at this point, so an exception ends the call
            // here.
            if(result!=null)
            {
                return result;
            }
            // A null return, or a task whose Result is null, is a failure. Any other value,
            // including what a non-generic task leaves behind, is a success.
            if(execRs==null)
            {
                result = new SDKMethodExecutedResult<object>(false, $"执行客户端({clientType.FullName})方法({method.Name})返回空值", null);
            } 
            else
            {
                result = new SDKMethodExecutedResult<object>(true, "", execRs);
            }

            return result;


        }

    }
}
