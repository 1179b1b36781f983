/*
 * Tags a class, at most once, with the enum value passed to the constructor. The private setter
 * keeps that value fixed afterwards, and the attribute has no other behaviour of its own.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.WebApi
{
    [MyClass("Controller返回数据混淆算法", MyClassAttribute.ClassType.Service)]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class NameObfuscateAttribute : Attribute
    {
        public NameObfuscateType ObfuscateType { get; private set; }

        public NameObfuscateAttribute(NameObfuscateType obfuscateType)
        {
            ObfuscateType = obfuscateType;
        }
    }
}
