/*
 * Intercepts construction and method calls on proxied workflow objects and runs registered hook
 * methods around the real call. On construction it runs ActionEnter hooks with the constructor
 * arguments and creates the real object. If the object has no engine yet, it registers it with a
 * new workflow engine chosen through the WfActionEntityAttribute on its class, then runs
 * ActionExit hooks. On a method marked with WfEventMethodAttribute it hands control to the
 * object's dispatcher, whose callback runs BeforeAction hooks, the real method and AfterAction
 * hooks, each step depending on the shared Success flag. Other method calls run ActionEnter hooks,
 * the real method and ActionExit hooks directly.
 */
using Torlador.Melbetro.AOP;
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.Workflow.Path;
using System;
using System.Reflection;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Engine
{
    public class WfActionProxy : RealProxy
    {
        public WfActionProxy(Type serverType)
            : base(serverType)
        {
        }


        public override IMessage Invoke(IMessage msg)
        {
            if (msg is IConstructionCallMessage)
            {
                var callMessage = msg as IConstructionCallMessage;
                var constructorCallParams = callMessage.Args;
                // Enter hooks run in attribute order with the constructor arguments. The loop
                // stops after the first hook that returns true or a non-bool value, so only a hook
                // returning false lets the next one run. Example: hooks returning false, true,
                // true run only the first two.
                foreach (ActionEnterAttribute item in callMessage.MethodBase.GetCustomAttributes<ActionEnterAttribute>(true))
                {
                    Type serviceClass = item.ServiceClass;
                    string methodName = item.MethodName;
                    if (string.IsNullOrEmpty(methodName))
                    {
                        throw new ArgumentNullException("methodName");
                    }

                    var hookMethod = serviceClass.GetMethod(methodName);
                    if (hookMethod == null)
                    {
                        throw new Exception("在服务类【" + serviceClass.FullName + "】中，未找到可用方法【" + methodName + "】。");
                    }
                    // Services are looked up in the container by the string form of the class
                    // GUID.
                    if (!ServicesContainer.ExistService(serviceClass.GUID.ToString()))
                    {
                        throw new Exception("未找到服务类【" + serviceClass.FullName + "】，确认服务已注册。");
                    }
                    var service = ServicesContainer.GetService(serviceClass);
                    var hookResult = hookMethod.Invoke(service, constructorCallParams);
                    if (hookResult is bool ? (bool)hookResult : true)
                    {
                        break;
                    }
                }
                // The real object exists only after this call. SetStubData stores the returned
                // object on the proxy, and GetUnwrappedServer fetches the real object for engine
                // registration.
                var result = this.InitializeServerObject(callMessage); //完成初始化
                SetStubData(this, result.ReturnValue);
                var realObj = GetUnwrappedServer();


                // An engine is created only when the dispatcher has none for this object. The
                // attribute is read from the activated class, not from the constructor.
                if (WfDispatcher.GetEngineByBizEntity(realObj)==null)
                {
                    var attr = callMessage.ActivationType.GetCustomAttribute<WfActionEntityAttribute>();
                    if (attr == null)
                    {
                        throw new Exception("必须未类【" + callMessage.ActivationType.FullName + "】指定WfActionEntityAttribute特性");
                    }
                    // The entity records the activated class as its model type before an engine is
                    // requested for it.
                    var entity = (IWfEntity)Activator.CreateInstance(attr.WfEntityType);
                    entity.SetModelType(callMessage.ActivationType);
                    Core.IWfDispatcher engine = WfDispatcher.GetEngine(entity);

                    engine.Load(realObj);
                    engine.Start();
                }

                // Exit hooks follow the same rule as the enter hooks, stopping at the first result
                // that is not false, and also receive the constructor arguments.
                foreach (ActionExitAttribute item in callMessage.MethodBase.GetCustomAttributes<ActionExitAttribute>(true))
                {
                    Type serviceClass = item.ServiceClass;
                    string methodName = item.MethodName;
                    if (string.IsNullOrEmpty(methodName))
                    {
                        throw new ArgumentNullException("methodName");
                    }

                    var hookMethod = serviceClass.GetMethod(methodName);
                    if (hookMethod == null)
                    {
                        throw new Exception("在服务【" + serviceClass.FullName + "】，未找到可用方法【" + methodName + "】。");
                    }
                    if (!ServicesContainer.ExistService(serviceClass.GUID.ToString()))
                    {
                        throw new Exception("未找到服务【" + serviceClass.FullName + "】，确认服务已注册。");
                    }
                    var service = ServicesContainer.GetService(serviceClass);
                    var hookResult = hookMethod.Invoke(service, constructorCallParams);
                    if (hookResult is bool ? (bool)hookResult : true)
                    {
                        break;
                    }
                }

                return result;
            }

            // Any message other than a construction call is handled as a method call.
            var _methodMsg = msg as IMethodCallMessage;
            IMessage returnMessage = null;
            try
            {
                var obj = GetUnwrappedServer();//获取使用RealProxy创建的真实对象
                var args = _methodMsg.Args;
                object ret = null;
                var method = _methodMsg.MethodBase;


                // Only the first WfEventMethodAttribute's Code is used to pick the event.
                WfEventMethodAttribute[] wfeventAttrs = method.GetCustomAttributes<WfEventMethodAttribute>(true);
                if (wfeventAttrs.Length > 0)
                {
                    var dispatcher = WfDispatcher.GetEngineByBizEntity(obj);
                    if (dispatcher == null)
                    {
                        // The failure is returned as a message rather than thrown, so it reaches
                        // the caller of the proxied method.
                        return new ReturnMessage(new Exception("对象未加载到引擎中,使用Load方法加载。"), _methodMsg);//返回异常信息
                    }

                    // While the dispatcher reports IsAction, neither the hooks nor the method run,
                    // and the call returns null with its arguments unchanged.
                    if (!dispatcher.IsAction)
                    {
                        // e.Data is the object the method is invoked on, and e.Success is shared
                        // by all hooks and the real call.
                        dispatcher.InvokeEventHandler(wfeventAttrs[0].Code, (sender, e) =>
                        {
                            var type = obj.GetType();
                            if (!dispatcher.IsAction && e.Success)
                            {
                                // Before hooks run in order and, unlike enter hooks, stop at the
                                // first one that returns false. A non-bool result counts as true.
                                foreach (var actionbf in method.GetCustomAttributes<BeforeActionAttribute>(true))
                                {
                                    // A hook with no ActionClass is looked up on the intercepted
                                    // object's runtime type, and the attribute instance is changed
                                    // in place.
                                    if (actionbf.ActionClass == null)
                                    {
                                        actionbf.ActionClass = type;
                                    }
                                    Type serviceClass = actionbf.ActionClass;
                                    string methodName = actionbf.MethodName;
                                    if (string.IsNullOrEmpty(methodName))
                                    {
                                        throw new ArgumentNullException("methodName");
                                    }

                                    var hookMethod = serviceClass.GetMethod(methodName);
                                    if (hookMethod == null)
                                    {
                                        throw new Exception("未找到可用方法【" + methodName + "】。");
                                    }
                                    if (actionbf.IsService)
                                    {
                                        if (!ServicesContainer.ExistService(serviceClass.GUID.ToString()))
                                        {
                                            throw new Exception("未找到服务【" + serviceClass.FullName + "】，确认服务已注册。");
                                        }
                                    }
                                    else
                                    {
                                        // A non-service hook must be declared on that runtime type
                                        // or be static, or the method's declaring type must
                                        // implement an interface named like the runtime type.
                                        // Otherwise an exception is thrown.
                                        if ((method.DeclaringType.GetInterface(type.FullName, true) != null) || (serviceClass == type) || hookMethod.IsStatic)
                                        {
                                        }
                                        else
                                        {
                                            throw new Exception("方法【" + methodName + "】不在类【" + type.FullName + "】中时,必须是静态方法。");
                                        }
                                    }
                                    if (actionbf.IsService)
                                    {
                                        var service = ServicesContainer.GetService(serviceClass);
                                        // A service hook runs on the instance from the container
                                        // and receives e.Data as its only argument.
                                        var hookResult = hookMethod.Invoke(service, new object[] { e.Data });
                                        e.Success = e.Success && (hookResult is bool ? (bool)hookResult : true);
                                    }
                                    else
                                    {
                                        // A static hook is passed e.Data as its argument. An
                                        // instance hook is called on e.Data with no arguments, so
                                        // it must take none.
                                        var hookResult = hookMethod.Invoke(e.Data, hookMethod.IsStatic ? new object[] { e.Data } : null);
                                        e.Success = e.Success && (hookResult is bool ? (bool)hookResult : true);
                                    }
                                    if (!e.Success)
                                    {
                                        break;
                                    }
                                }
                            }
                            //代理RealProxy指定方法
                            if (e.Success)
                            {
                                // The real method runs on e.Data with the original arguments only
                                // if every before hook passed. Its result is captured for the
                                // return message.
                                ret = _methodMsg.MethodBase.Invoke(e.Data, args);
                            }
                            // After hooks run only when the method ran, under the same lookup,
                            // check and stop rules as the before hooks.
                            if (!dispatcher.IsAction && e.Success)
                            {
                                foreach (var actionaf in method.GetCustomAttributes<AfterActionAttribute>(true))
                                {
                                    if (actionaf.ActionClass == null)
                                    {
                                        actionaf.ActionClass = type;
                                    }
                                    Type serviceClass = actionaf.ActionClass;
                                    string methodName = actionaf.MethodName;
                                    if (string.IsNullOrEmpty(methodName))
                                    {
                                        throw new ArgumentNullException("methodName");
                                    }

                                    var hookMethod = serviceClass.GetMethod(methodName);
                                    if (hookMethod == null)
                                    {
                                        throw new Exception("未找到可用方法【" + methodName + "】。");
                                    }
                                    if (actionaf.IsService)
                                    {
                                        if (!ServicesContainer.ExistService(serviceClass.GUID.ToString()))
                                        {
                                            throw new Exception("未找到服务【" + serviceClass.FullName + "】，确认服务已注册。");
                                        }
                                    }
                                    else
                                    {
                                        if ((method.DeclaringType.GetInterface(type.FullName, true) != null) || (serviceClass == type) || hookMethod.IsStatic)
                                        {
                                        }
                                        else
                                        {
                                            throw new Exception("方法【" + methodName + "】不在类【" + type.FullName + "】中时,必须是静态方法。");
                                        }
                                    }
                                    if (actionaf.IsService)
                                    {
                                        var service = ServicesContainer.GetService(serviceClass);
                                        var hookResult = hookMethod.Invoke(service, new object[] { e.Data });
                                        e.Success = e.Success && (hookResult is bool ? (bool)hookResult : true);
                                    }
                                    else
                                    {
                                        var hookResult = hookMethod.Invoke(e.Data, hookMethod.IsStatic ? new object[] { e.Data } : null);
                                        e.Success = e.Success && (hookResult is bool ? (bool)hookResult : true);
                                    }
                                    if (!e.Success)
                                    {
                                        break;
                                    }
                                }
                            }

                        });
                    }
                    // Builds the reply from whatever ret holds once InvokeEventHandler returns,
                    // and sends args back as the out arguments.
                    returnMessage = new ReturnMessage(ret, args, args.Length, _methodMsg.LogicalCallContext, _methodMsg);
                }
                // Calls without WfEventMethodAttribute take this path: enter hooks, then the
                // method on the real object, then exit hooks.
                if (returnMessage == null)
                {
                    foreach (ActionEnterAttribute item in method.GetCustomAttributes<ActionEnterAttribute>(true))
                    {
                        Type serviceClass = item.ServiceClass;
                        string methodName = item.MethodName;
                        if (string.IsNullOrEmpty(methodName))
                        {
                            throw new ArgumentNullException("methodName");
                        }

                        var hookMethod = serviceClass.GetMethod(methodName);
                        if (hookMethod == null)
                        {
                            throw new Exception("在服务【" + serviceClass.FullName + "】，未找到可用方法【" + methodName + "】。");
                        }
                        if (!ServicesContainer.ExistService(serviceClass.GUID.ToString()))
                        {
                            throw new Exception("未找到服务【" + serviceClass.FullName + "】，确认服务已注册。");
                        }
                        var service = ServicesContainer.GetService(serviceClass);
                        // Method-level enter and exit hooks receive the method's own arguments and
                        // stop after the first result that is true or not a bool.
                        var hookResult = hookMethod.Invoke(service, args);
                        if (hookResult is bool ? (bool)hookResult : true)
                        {
                            break;
                        }
                    }

                    ret = method.Invoke(obj, args); //代理RealProxy指定方法
                    foreach (ActionExitAttribute item in method.GetCustomAttributes<ActionExitAttribute>(true))
                    {
                        Type serviceClass = item.ServiceClass;
                        string methodName = item.MethodName;
                        if (string.IsNullOrEmpty(methodName))
                        {
                            throw new ArgumentNullException("methodName");
                        }

                        var hookMethod = serviceClass.GetMethod(methodName);
                        if (hookMethod == null)
                        {
                            throw new Exception("在服务【" + serviceClass.FullName + "】，未找到可用方法【" + methodName + "】。");
                        }
                        if (!ServicesContainer.ExistService(serviceClass.GUID.ToString()))
                        {
                            throw new Exception("未找到服务【" + serviceClass.FullName + "】，确认服务已注册。");
                        }

                        var service = ServicesContainer.GetService(serviceClass);

                        var hookResult = hookMethod.Invoke(service, args);
                        if (hookResult is bool ? (bool)hookResult : true)
                        {
                            break;
                        }
                    }
                    returnMessage = new ReturnMessage(ret, args, args.Length, _methodMsg.LogicalCallContext, _methodMsg);
                }
            }
            catch (SystemException ex)
            {
                // Only exceptions derived from SystemException become a return message. Exceptions
                // thrown as plain Exception, like the hook lookup errors above, leave Invoke
                // directly.
                returnMessage = new ReturnMessage(ex, _methodMsg);//返回异常信息
            }
            return returnMessage;
        }
    }
}
