/*
 * Attribute for a class that names one AOP service type, stored read-only after construction.
 */
using System;

namespace Torlador.Melbetro.ORM.AOP;

[AttributeUsage(AttributeTargets.Class)]
public class UsingModelAopAttribute : Attribute
{
    public Type AopServiceType { get; private set; }
    public UsingModelAopAttribute(Type serviceType)
    {
        AopServiceType = serviceType;
    }
}
