namespace System.Runtime.CompilerServices;

/// <summary>
/// Internal, memberless declaration of the init-accessor marker type for runtimes lacking it.
/// </summary>
internal static class IsExternalInit
{
}
