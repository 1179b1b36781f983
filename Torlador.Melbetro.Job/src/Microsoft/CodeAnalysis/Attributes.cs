#nullable enable

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}

#nullable restore

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Lets nullable annotations be emitted on targets whose runtime does not define these
    /// attributes; internal, so it is never visible to other assemblies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
                    AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
                    AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// One flag stands for the whole type; the array form gives one flag per nested type
        /// position.
        /// </summary>
        public NullableAttribute(byte b)
        {
            NullableFlags = new byte[] { b };
        }

        public NullableAttribute(byte[] b)
        {
            NullableFlags = b;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate,
                    AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Default nullability for members of the attributed scope that carry no NullableAttribute
        /// of their own.
        /// </summary>
        public readonly byte Flag;

        public NullableContextAttribute(byte b)
        {
            Flag = b;
        }
    }
}
