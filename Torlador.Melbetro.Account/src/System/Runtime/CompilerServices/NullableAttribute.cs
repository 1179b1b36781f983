/*
 * Attribute that records nullable reference annotations as bytes on classes, properties, fields,
 * events, parameters, return values and generic parameters.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | 
    AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
    AllowMultiple = false,
    Inherited = false)]
    sealed partial class NullableAttribute : Attribute
    {
        public NullableAttribute(byte flag)
        {
            // Wraps the single flag in a one-element array, so both constructors fill the same
            // byte-array property.
            NullableFlags = new byte[] { flag };
        }

        public NullableAttribute(byte[] flags)
        {
            NullableFlags = flags;
        }
    }
}
