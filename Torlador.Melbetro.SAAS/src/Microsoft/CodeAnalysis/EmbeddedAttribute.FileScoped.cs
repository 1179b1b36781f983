namespace Microsoft.CodeAnalysis;

#pragma warning disable IDE0065 // Misplaced using directive
using global::System;

#pragma warning disable CA1801 // Review unused parameters
/// <summary>
/// The marker type lives in the Microsoft.CodeAnalysis namespace and is internal sealed, so it
/// stays local to this assembly.
/// </summary>
internal sealed class EmbeddedAttribute
#pragma warning restore CA1801 // Review unused parameters
    : System.Attribute
{
	/// <summary>
	/// Initializes a new instance of the <see cref="EmbeddedAttribute"/> class.
	/// </summary>
	public EmbeddedAttribute()
	{
	}
}
