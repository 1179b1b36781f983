/*
 * WfAction turns a reflected method, or a delegate it is given, into a workflow action that runs
 * in three stages: before-hooks, the handler, then after-hooks. The method-based constructor reads
 * BeforeAction and AfterAction attributes, finds each hook method either on a registered service
 * type or on the action method's own class, and subscribes a delegate that invokes it. Execute
 * first maps named arguments onto the method's parameters through CheckArguments, then stops at
 * the first stage whose result reports failure. WfHttpRequestAcctionClass is a method-based action
 * that sends an HTTP request with hooks attached.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace Torlador.Melbetro.Workflow.Action
{
    using Exception = System.Exception;
    /// <summary>
    /// 动作
    /// </summary>
    [Serializable]
    public class WfAction : IWfAction
    {
        /// <summary>
        /// 动作名
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 存储 自定义动作 反射数据
        /// </summary>
        [IgnoreDataMember]
        public MethodBase ActionMethod { get; set; }

        /// <summary>
        /// 动作方法
        /// </summary>
        [IgnoreDataMember]
        public ActionEventHandler Handler { get; protected set; }

        /// <summary>
        /// 动作前事件
        /// </summary>
        public string BeforeActionService { get; private set; }

        /// <summary>
        /// Holds the name from the last BeforeAction attribute only; earlier names are overwritten,
        /// although every hook is still subscribed.
        /// </summary>
        public string BeforeActionName { get; private set; }

        /// <summary>
        /// 动作后事件
        /// </summary>
        public string AfterActionService { get; private set; }
        /// <summary>
        /// Like BeforeActionName, this keeps only the last AfterAction attribute's name.
        /// </summary>
        public string AfterActionName { get; private set; }

        /// <summary>
        /// All hook problems surface here rather than at Execute: an empty hook name, a name
        /// GetMethod cannot find, or an unregistered service type all throw. GetMethod by name
        /// alone also throws AmbiguousMatchException when the hook name is overloaded.
        /// </summary>
        public WfAction(MethodBase method)
        {
            this.Name = method.Name;
            ActionMethod = method;
            // Each attribute adds another delegate to BeforeActions. Invoking a multicast event
            // returns only the last subscriber's result, so with several hooks Execute sees only
            // the last one's success or failure.
            foreach (BeforeActionAttribute b_atr in method.GetCustomAttributes<BeforeActionAttribute>())
            {
                var b_name = b_atr.MethodName;
                BeforeActionName = b_name;
                if (string.IsNullOrEmpty(b_name))
                {
                    throw new ArgumentNullException("methodName");
                }

                // With a service type, the hook is an instance method of that service, and the
                // service instance is fetched from ServicesContainer on every call.
                if (b_atr.ServiceType != null)
                {
                    var b_method = b_atr.ServiceType.GetMethod(b_name);
                    if(b_method == null)
                    {
                        throw new Exception($"在类{b_atr.ServiceType.FullName}中,未找到可用方法【{b_name}】。");
                    }

                    if (!ServicesContainer.ExistService(b_atr.ServiceType))
                    {
                        throw new Exception($"Service {b_atr.ServiceType.FullName} 不存在,使用前确保服务已注册。");
                    }

                    // Only the service type's full name is kept, as text.
                    BeforeActionService = b_atr.ServiceType.FullName;
                    BeforeActions += (sender, e) =>
                    {
                        // A hook with no parameters gets no arguments, one with two parameters
                        // gets the action's sender and event arguments (the ActionEventHandler
                        // shape), and any other gets the entity's data as a single argument. Hook
                        // methods must return ActionInvokeReturn, or the cast throws.
                        return b_method.GetParameters().Length == 0 ? (ActionInvokeReturn)b_method.Invoke(ServicesContainer.GetService(b_atr.ServiceType), null) : (ActionInvokeReturn)b_method.Invoke(ServicesContainer.GetService(b_atr.ServiceType), b_method.GetParameters().Length == 2 ? new object[] { sender, e } : new object[] { e.Entity.GetData() });
                    };
                }
                else
                {
                    // Without a service type, the hook is looked up on the class that reflected
                    // the action method and is invoked on the entity itself; MethodBase.Invoke
                    // throws if the entity is not an instance of that class.
                    var b_method = method.ReflectedType.GetMethod(b_name);
                    if (b_method == null)
                    {
                        throw new Exception($"在类{method.ReflectedType.FullName}中,未找到可用方法【{b_name}】。");
                    }

                    this.BeforeActions += (sender, e) =>
                    {
                        return b_method.GetParameters().Length == 0 ? (ActionInvokeReturn)b_method.Invoke(e.Entity, null) : (ActionInvokeReturn)b_method.Invoke(e.Entity, b_method.GetParameters().Length == 2 ? new object[] { sender, e } : new object[] { e.Entity.GetData() });
                    };
                }
            }

            // A parameterless method is invoked with no arguments. Otherwise the number of data
            // values must equal the parameter count; for a method (a, b), two values invoke it,
            // while three return a failed "parameter mismatch" result without invoking.
            this.Handler += (sender, e) =>
            {
                ParameterInfo[] p_s = method.GetParameters();
                if (p_s.Length == 0)
                {
                    return (ActionInvokeReturn)method.Invoke(e.Entity, null);
                }
                else
                {
                    if (p_s.Length != ((object[])e.Argument.Data).Length)
                        return new ActionInvokeReturn(e.Argument, null, false, "参数不匹配");
                    // The data array holds one value a parameter, in parameter order (CheckArguments).
                    return (ActionInvokeReturn)method.Invoke(e.Entity, (object[])e.Argument.Data);
                }
            };



            // After-hooks are resolved with the same service-or-own-class rules and argument
            // shapes as before-hooks.
            foreach (AfterActionAttribute a_atr in method.GetCustomAttributes<AfterActionAttribute>())
            {
                var a_name = a_atr.MethodName;
                AfterActionName = a_name;
                if (string.IsNullOrEmpty(a_name))
                {
                    throw new ArgumentNullException("methodName");
                }

                if (a_atr.ServiceType != null)
                {
                    var a_method = a_atr.ServiceType.GetMethod(a_name);
                    if(a_method == null)
                    {
                        throw new Exception($"在类{a_atr.ServiceType.FullName}中,未找到可用方法【{a_name}】。");
                    }

                    if (!ServicesContainer.ExistService(a_atr.ServiceType))
                    {
                        throw new Exception($"Service {a_atr.ServiceType.FullName} 不存在,使用前确保服务已注册。");
                    }

                    AfterActionService = a_atr.ServiceType.FullName;
                    AfterActions += (sender, e) =>
                    {
                        return a_method.GetParameters().Length == 0 ? (ActionInvokeReturn)a_method.Invoke(ServicesContainer.GetService(a_atr.ServiceType), null) : (ActionInvokeReturn)a_method.Invoke(ServicesContainer.GetService(a_atr.ServiceType), a_method.GetParameters().Length == 2 ? new object[] { sender, e } : new object[] { e.Entity.GetData() });
                    };
                }
                else
                {
                    var a_method = method.ReflectedType.GetMethod(a_name);
                    if(a_method == null)
                    {
                        throw new Exception($"在类{method.ReflectedType.FullName}中,未找到可用方法【{a_name}】。");
                    }

                    this.AfterActions += (sender, e) =>
                    {
                        return a_method.GetParameters().Length == 0 ? (ActionInvokeReturn)a_method.Invoke(e.Entity, null) : (ActionInvokeReturn)a_method.Invoke(e.Entity, a_method.GetParameters().Length == 2 ? new object[] { sender, e } : new object[] { e.Entity.GetData() });
                    };
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="actionName">动作名</param>
        /// <param name="actionHandler">动作方法</param>
        public WfAction(string actionName, ActionEventHandler actionHandler)
        {
            // ActionMethod stays null: CheckArguments hands such an action its arguments as given.
            this.Name = actionName;
            // This constructor attaches no hooks; callers may still subscribe to BeforeActions and
            // AfterActions.
            this.Handler = actionHandler;
        }

        /// <summary>
        /// 动作前
        /// </summary>
        public event ActionEventHandler BeforeActions;

        /// <summary>
        /// 动作后
        /// </summary>
        public event ActionEventHandler AfterActions;

        /// <summary>
        /// 调用 BeforeAction
        /// </summary>
        protected virtual ActionInvokeReturn OnBeforeActions(ActionEventArgs e)
        {
            // With no subscribers, a success result carrying the arguments lets Execute go on to
            // the handler.
            if (BeforeActions != null)
            {
                return this.BeforeActions(this, e);
            }

            return new ActionInvokeReturn(e.Argument, null, true, "");
        }

        /// <summary>
        /// 调用 AfterAction
        /// </summary>
        protected virtual ActionInvokeReturn OnAfterActions(ActionEventArgs e)
        {
            if (AfterActions != null)
            {
                return this.AfterActions(this, e);
            }

            return new ActionInvokeReturn(e.Argument, null, true, "");
        }

        /// <summary>
        /// 执行动作 
        /// </summary>
        /// <param name="args">动作参数集合</param>
        /// <returns>是否执行成功</returns>
        public ActionInvokeReturn Execute(IWfEntity entity, params KeyValuePair<string, object>[] args)
        {
            // A null result means some method parameter had no matching named argument.
            ActionInvokeArgument actionInvokeArgument = this.CheckArguments(args);
            if (actionInvokeArgument == null)
            {
                return new ActionInvokeReturn(null, null, false, "Action执行失败：参数错误");
            }
            // The same event-args object is passed to every stage, so hooks and handler share the
            // entity and the arguments.
            ActionEventArgs e = new ActionEventArgs(entity, actionInvokeArgument);

            //1.先调用BeforeAction
            ActionInvokeReturn ret = this.OnBeforeActions(e);
            // A null result does not count as failure, so execution continues.
            if (ret != null && ret.Success == false)
            {
                return ret;
            }


            //2.再调用本身方法
            if (this.Handler != null)
            {
                // When Handler is null, ret keeps the before-hook result.
                ret = this.Handler(this, e);
            }

            if (ret != null && ret.Success == false)
            {
                return ret;
            }

            //3.最后调用AfterAction
            var afterRet = this.OnAfterActions(e);
            // After-hooks run only if both earlier steps succeeded. A failed after-hook's result is
            // returned; else the handler's, so its payload (e.g. an HTTP response) reaches the caller.
            return afterRet != null && afterRet.Success == false || ret == null ? afterRet : ret;
        }

        /// <summary>
        /// 检查传入参数是否正确
        /// </summary>
        /// <param name="args">参数集合</param>
        /// <returns>显示效验结果</returns>
        public ActionInvokeArgument CheckArguments(params KeyValuePair<string, object>[] args)
        {
            // Matched arguments are added in the method's parameter order, whatever order they
            // were passed in.
            ActionInvokeArgument result = new ActionInvokeArgument(Array.Empty<KeyValuePair<string, object>>());
            // an action built from a handler has no method whose parameters name its arguments
            if (this.ActionMethod == null)
                return new ActionInvokeArgument(args);

            var p_method = this.ActionMethod.GetParameters();

            // For parameters (orderid, name) with only {name: "x"} passed, orderid has no match,
            // so the loop breaks at zero entries; 0 ≠ 2 and null is returned. Extra keys are
            // ignored, and for duplicate keys the first one wins.
            foreach (var item in p_method)
            {
                var pv = args.Where(obj => obj.Key == item.Name).Select(obj => obj).FirstOrDefault();
                // A missing match yields the default pair, whose Key is null; an argument passed
                // with an empty key is treated as missing as well.
                if (string.IsNullOrEmpty(pv.Key))
                {
                    break;
                }

                result.Add(pv.Key, pv.Value);
            }

            if (p_method.Length != result.Count)
            {
                return null;
            }

            return result;
        }
    }

    /// <summary>
    /// Holds an HTTP-request action method together with the before and after hooks it names.
    /// </summary>
    public class WfHttpRequestAcctionClass
    {
        public WfHttpRequestAcctionClass() { }

        public ActionInvokeReturn BeforeAction(object? sender, ActionEventArgs e)
        {
            // Reads the first two data values as text, so it throws if there are fewer than two
            // values or either is null; it always returns success.
            var orderid = ((object[])e.Argument.Data)[0].ToString();
            var name = ((object[])e.Argument.Data)[1].ToString();

            return new ActionInvokeReturn(e.Argument, null, true, "");
        }

        public ActionInvokeReturn AfterAction(object? sender, ActionEventArgs e)
        {
            var orderid = ((object[])e.Argument.Data)[0].ToString();
            var name = ((object[])e.Argument.Data)[1].ToString();

            return new ActionInvokeReturn(e.Argument, null, true, "");
        }

        /// <summary>
        /// These attributes give no service type, so both hooks are resolved on this class and
        /// invoked on the entity; each has two parameters and therefore receives (sender, e).
        /// </summary>
        [BeforeAction(nameof(BeforeAction))]
        [AfterAction(nameof(AfterAction))]
        public ActionInvokeReturn HttpRequest(ActionEventArgs e)
        {
            ActionInvokeReturn result = null;
            // The first data value is the URL and the second is the HTTP method name.
            string url = ((object[])e.Argument.Data)[0].ToString();
            string method = ((object[])e.Argument.Data)[1].ToString();

            try
            {
                HttpClient httpClient = new HttpClient();
                HttpRequestMessage httpRequestMessage = new HttpRequestMessage();
                httpRequestMessage.Method = ObjectExtension.ConvertTo(method, HttpMethod.Post);
                httpRequestMessage.RequestUri = new Uri(url);
                // Every request, whatever its method, carries an empty form-encoded body.
                httpRequestMessage.Content = new StringContent(string.Empty, Encoding.UTF8, "application/x-www-form-urlencoded");
                // HttpClient.Send blocks the caller and does not throw on error status codes, so a
                // 4xx or 5xx response still produces a success result carrying that response.
                var response = httpClient.Send(httpRequestMessage);
                result = new ActionInvokeReturn(e.Argument, response, true, "");
            }
            catch (Exception ex)
            {
                // The caught exception becomes the payload of the failed result.
                result = new ActionInvokeReturn(e.Argument, ex, false, "API请求失败");
            }

            return result;
        }
    }
}
