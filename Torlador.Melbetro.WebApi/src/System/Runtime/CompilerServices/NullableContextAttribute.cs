/*
 * Attribute that stores one nullability flag byte on a type, method or delegate. It is internal
 * and hidden from editors.
 */
#nullable enable
namespace System.Runtime.CompilerServices {
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute {
        public readonly byte Flag;
        public NullableContextAttribute(byte value) => Flag = value;
    }
}
