/*
 * Attribute holding one nullability byte for a class, struct, method, interface or delegate, and
 * the constructor stores that byte unchanged in Flag.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
      AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | 
      AttributeTargets.Delegate,
      AllowMultiple = false,
      Inherited = false)]
    sealed partial class NullableContextAttribute : Attribute
    {
        public NullableContextAttribute(byte flag)
        {
            Flag = flag;
        }
    }
}
