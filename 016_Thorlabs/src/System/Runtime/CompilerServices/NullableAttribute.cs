/*
 * Declares an internal, non-inherited, single-use attribute that stores an array of byte flags.
 * The single-byte constructor wraps its value in a one-element array, and the array constructor
 * keeps the given array without copying it.
 */
namespace System.Runtime.CompilerServices
{
	[global::System.AttributeUsage(
		global::System.AttributeTargets.Class
		| global::System.AttributeTargets.Event
		| global::System.AttributeTargets.Field
		| global::System.AttributeTargets.GenericParameter
		| global::System.AttributeTargets.Parameter
		| global::System.AttributeTargets.Property
		| global::System.AttributeTargets.ReturnValue,
		AllowMultiple=false,
		Inherited=false)]
	internal sealed partial class NullableAttribute : global::System.Attribute
	{
		public readonly byte[] NullableFlags;

		public NullableAttribute(byte flag)
			=> NullableFlags = new[] { flag };

		public NullableAttribute(byte[] flags)
			=> NullableFlags = flags;
	}
}
