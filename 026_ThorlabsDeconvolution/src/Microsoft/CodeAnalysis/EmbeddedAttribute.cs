/*
 * Declares an empty, sealed, internal attribute class with no members of its own.
 */
namespace Microsoft.CodeAnalysis
{
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal sealed class EmbeddedAttribute : global::System.Attribute
  {
  }
}
