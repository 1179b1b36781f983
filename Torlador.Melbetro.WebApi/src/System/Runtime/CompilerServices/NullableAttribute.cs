/*
 * Attribute that stores nullability flags as a byte array for the element it marks. It is
 * internal, single-use and not inherited.
 */
#nullable enable
namespace System.Runtime.CompilerServices {
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute {
        public readonly byte[] NullableFlags;
        public NullableAttribute(byte value) => NullableFlags = new byte[] { value };
        /// <summary>
        /// The single-byte constructor wraps its value in a one-element array, so NullableFlags is
        /// never a bare byte.
        /// </summary>
        public NullableAttribute(byte[] value) => NullableFlags = value;
    }
}
