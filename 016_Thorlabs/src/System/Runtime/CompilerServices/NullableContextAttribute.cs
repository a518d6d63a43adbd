namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Specifies the default nullable context used by all elements in the type or method.
	/// </summary>
	[global::System.AttributeUsage(
		global::System.AttributeTargets.Class
		| global::System.AttributeTargets.Delegate
		| global::System.AttributeTargets.Interface
		| global::System.AttributeTargets.Method
		| global::System.AttributeTargets.Struct,
		AllowMultiple=false,
		Inherited=false)]
	internal sealed partial class NullableContextAttribute : global::System.Attribute
	{
		public readonly byte Flag;

		/// <summary>
		/// Intializes the attribute with the specified nullable context.
		/// </summary>
		/// <param name="flag">The nullable context to set.</param>
		public NullableContextAttribute(byte flag)
			=> Flag = flag;
	}
}
