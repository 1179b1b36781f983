/*
 * Class-only attribute that holds one Type, which is set by the constructor and cannot be changed
 * afterwards.
 */
using System;

namespace Torlador.Melbetro.ORM.AOP;

/// <summary>
/// 自动AOP赋值
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ModelAopAttribute : Attribute
{
    public Type AopServiceType { get; private set; }
    public ModelAopAttribute(Type serviceType)
    {
        // Stored as given, with no null or type check.
        AopServiceType = serviceType;
    }
}
