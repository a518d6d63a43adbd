/*
 * Declares an empty, sealed, internal marker attribute that carries no data.
 */
namespace System.Runtime.CompilerServices;

internal sealed class IsReadOnlyAttribute : Attribute
{
}
