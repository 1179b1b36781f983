using System;

namespace Torlador.Melbetro.WebApi.AOP
{
    /// <summary>
    /// 特性-AOP
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ApiAopAttribute : Attribute
    {
        /// <summary>
        /// 路由
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// 构造AOP特性类-配置路由
        /// </summary>
        /// <param name="path"></param>
        public ApiAopAttribute(string path)
        {
            // Stored as given; the registry trims a trailing slash and appends "/" plus the action
            // name, so "aop/ctrl/" and "aop/ctrl" give the same key.
            Path = path;
        }


        /// <summary>
        /// 构造AOP特性类-配置控制器
        /// </summary>
        /// <param name="controllerType"></param>
        public ApiAopAttribute(Type controllerType)
        {
        }
    }

    /// <summary>
    /// Action的aop类型
    /// </summary>
    public enum ApiAopActionExecuteType
    {
        /// <summary>
        /// 前置
        /// </summary>
        Executing = 0,
        /// <summary>
        /// 后置
        /// </summary>
        Executed = 1
    }

    /// <summary>
    /// 特性-AOP
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ApiAopActionNameAttribute : Attribute
    {
        /// <summary>
        /// 路由
        /// </summary>
        public string ActionName { get; private set; }

        /// <summary>
        /// action执行类型
        /// </summary>
        public ApiAopActionExecuteType Type { get; private set; }

        /// <summary>
        /// 构造AOP--Action-特性类-配置路由
        /// </summary>
        /// <param name="actionName">action名称</param>
        /// <param name="type">类型</param>
        public ApiAopActionNameAttribute(string actionName, ApiAopActionExecuteType type)
        {
            // Joined to the class path to form the lookup key, e.g. "aop/ctrl" + "init" becomes
            // "aop/ctrl/init".
            ActionName = actionName;
            // Executed methods must return void to be registered; Executing methods must return
            // object.
            Type = type;
        }

    }
}
