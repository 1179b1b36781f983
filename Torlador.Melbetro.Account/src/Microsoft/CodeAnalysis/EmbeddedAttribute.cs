/*
 * Empty sealed marker attribute in the Microsoft.CodeAnalysis namespace that holds no data.
 */
namespace Microsoft.CodeAnalysis
{
    sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
