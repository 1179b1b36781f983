namespace Microsoft.CodeAnalysis;

[System.AttributeUsage(System.AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
#if REBUILD_MELBETRO_PACKAGE
public
#else
internal
#endif
    sealed class EmbeddedAttribute : System.Attribute
{
}
