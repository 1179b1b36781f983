/*
 * Marks a class or method with an AOP service type, and validates that type as soon as the
 * attribute is constructed.
 */
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi.AOP;
using Exception = System.Exception;

/// <summary>
/// 请求AOP注册属性
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public class UsingApiActionAopAttribute : Attribute
{
    /// <summary>
    /// 接口AOP类型
    /// </summary>
    public Type AopServiceType { get; private set; }

    public UsingApiActionAopAttribute(Type serviceType)
    {
        // Looks up the interface by full name, ignoring case. A type not implementing
        // IApiActionAopService throws.
        if (serviceType.GetInterface(typeof(IApiActionAopService).FullName!, true) == null)
        {
            throw new Exception("Class " + serviceType.FullName + " is not implement " + typeof(IApiActionAopService).FullName);
        }

        // GetConstructors returns public constructors only. Without a public parameterless one, it
        // throws.
        if (serviceType.GetConstructors().Where(p => p.GetParameters().Length == 0).Count() == 0)
        {
            throw new Exception("Class " + serviceType.FullName + " has not empty arguments Constructor");
        }

        this.AopServiceType = serviceType;
    }
}
