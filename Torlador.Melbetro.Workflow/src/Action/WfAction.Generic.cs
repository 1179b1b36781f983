/*
 * Defines attributes that mark workflow action methods and name hook methods to run before or
 * after them, plus the generic action classes that run a handler between two events. WfAction<T>
 * holds a model object set through Load. On Execute it raises BeforeActions, runs the handler,
 * then raises AfterActions, and all three share one EventActionArgs whose Success flag decides
 * whether later steps run. WfAction<T, T1> puts a typed handler in front of the base object[]
 * handler, so one handler can be called with a single argument or an argument array. WfActionProxy
 * reads the hook attributes and fills a null ActionClass with the target's own type.
 */
using System;

namespace Torlador.Melbetro.Workflow.Action
{
    /// <summary>
    /// Several may sit on one method. The one-argument form leaves ActionClass null, so the hook is
    /// looked up on the intercepted object's own type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class AfterActionAttribute : Attribute
    {
        public string MethodName { get; private set; }
        public bool IsService { get; private set; }
        public Type ActionClass { get; set; }
        public AfterActionAttribute(string methodName)
        {
            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException("methodName");
            }
            this.MethodName = methodName;
        }
        public AfterActionAttribute(Type actionClass, string methodName)
        {
            if (actionClass == null)
            {
                throw new ArgumentNullException("actionClass");
            }
            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException("methodName");
            }
            // IsService stays false unless actionClass is an interface that extends Core.IService.
            // A class that implements IService does not count, because of the IsInterface check.
            if (actionClass.IsInterface)
            {
                IsService = actionClass.GetInterface(typeof(Core.IService).FullName) != null;
            }
            this.ActionClass = actionClass;
            this.MethodName = methodName;
        }
    }
    /// <summary>
    /// Follows the same rules as AfterActionAttribute. The proxy runs these hooks before the target
    /// method and stops at the first one that returns false.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class BeforeActionAttribute : Attribute
    {
        public bool IsService { get; private set; }
        public string MethodName { get; private set; }
        public Type ActionClass { get; set; }
        public BeforeActionAttribute(string methodName)
        {
            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException("methodName");
            }
            this.MethodName = methodName;
        }
        public BeforeActionAttribute(Type actionClass, string methodName)
        {
            if (actionClass == null)
            {
                throw new ArgumentNullException("actionClass");
            }
            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException("methodName");
            }
            if (actionClass.IsInterface)
            {
                IsService = actionClass.GetInterface(typeof(Core.IService).FullName) != null;
            }
            this.ActionClass = actionClass;
            this.MethodName = methodName;
        }
    }

    public class WfAction<T> : WfAction, IWfAction<T>
    {
        /// <summary>
        /// Hides the untyped base Data with a cast view, and only Load can write it.
        /// </summary>
        public new T Data
        {
            get
            {
                return (T)base.Data;
            }
            private set
            {
                base.Data = value;
            }
        }
        
        public event EventActionHandler<T> BeforeActions;
        public event EventActionHandler<T> AfterActions;

        /// <summary>
        /// ModelType is taken from T, so the untyped base can report which model this action works
        /// on.
        /// </summary>
        public WfAction(string name = "Unnamed", bool actionInSelf = false, bool isStatic = false)
        {
            this.Name = name;
            this.ActionInSelf = actionInSelf;
            this.IsStatic = isStatic;
            this.ModelType = typeof(T);
        }

        /// <summary>
        /// Handlers fire only when there is a subscriber and Success is still true. A handler may
        /// set Success to false to skip the handler and the after events.
        /// </summary>
        protected void OnBeforeActions(EventActionArgs<T> actionArgs)
        {
            if (BeforeActions != null && actionArgs.Success)
            {
                BeforeActions(this, actionArgs);
            }
        }

        protected void OnAfterActions(EventActionArgs<T> actionArgs)
        {
            if (AfterActions != null && actionArgs.Success)
            {
                AfterActions(this, actionArgs);
            }
        }

        public void Load(T obj)
        {
            this.Data = obj;
        }


        /// <summary>
        /// Example: if a before handler sets Success to false, Handler is skipped, OnAfterActions
        /// does nothing and false is returned. Otherwise Success becomes the handler's own result,
        /// and after handlers run only if that result is true. The args array reaches the handler
        /// unchanged.
        /// </summary>
        public bool Execute(params object[] args)
        {
            EventActionArgs<T> actionArgs = new EventActionArgs<T>(this.Data);
            OnBeforeActions(actionArgs);
            if (actionArgs.Success)
            {
                actionArgs.Success = Handler(args);
            }
            OnAfterActions(actionArgs);
            return actionArgs.Success;
        }
    }

    public class WfAction<T, T1> : WfAction<T>, IWfAction<T, T1>  
        where T : class
        where T1 : class
    {
        /// <summary>
        /// Typed view over the base object[] handler: reading wraps the base handler, and writing
        /// replaces it with an adapter.
        /// </summary>
        public new ActionHandler<T1> Handler
        {
            get
            {
                return delegate (T1 args)
                {

                    // When T1 is object[], the argument is passed as the whole array; otherwise it
                    // is boxed into a one-element array. For example, with T1 = string, the
                    // argument "x" becomes new object[] { "x" }, and the setter's adapter unwraps
                    // it back to "x".
                    return typeof(T1) == typeof(object[]) ? base.Handler((args as object[])) : base.Handler(new object[] { args });
                };
            }
            set
            {
                base.Handler = delegate (object[] args)
                {
                    // A null or empty array calls the typed handler with null, since T1 is a
                    // reference type.
                    if (args == null || args.Length == 0)
                    {
                        return value(default(T1));
                    }
                    // A first element of another type becomes null through the as cast rather than
                    // throwing, and any extra elements are dropped.
                    return typeof(T1) == typeof(object[]) ? value(args as T1) : value(args[0] as T1);
                }
                ;
            }
        }
        public WfAction(string name, bool actionInSelf = false, bool isStatic = false) : base(name, actionInSelf, isStatic)
        {
        }
        /// <summary>
        /// Runs the same event sequence as the base Execute, but the argument goes through the
        /// typed Handler getter, which wraps it for the base handler.
        /// </summary>
        public virtual bool Execute(T1 args)
        {
            EventActionArgs<T> actionArgs = new EventActionArgs<T>(this.Data);
            if (this.Handler == null)
            {
                throw new Exception("在调用Execute前，必须设置Handler属性。");
            }
            OnBeforeActions(actionArgs);
            if (actionArgs.Success)
            {
                actionArgs.Success = Handler(args);
            }
            OnAfterActions(actionArgs);
            return actionArgs.Success;
        }
    }


    /// <summary>
    /// Marks a method for WfActionEntity&lt;T&gt;.GetAllActions, at most once per method. The
    /// parameterless form records object as the model type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class WfActionAttribute : Attribute
    {
        public Type ModelType { get; set; }

        public WfActionAttribute(Type type)
        {
            this.ModelType = type;
        }
        public WfActionAttribute()
        {
            this.ModelType = typeof(object);
        }
    }
}
