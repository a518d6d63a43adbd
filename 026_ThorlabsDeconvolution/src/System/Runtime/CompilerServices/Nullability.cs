/*
 * Declares the nullable-annotation attributes inside this assembly. NullableAttribute carries flag
 * bytes for each type position, and NullableContextAttribute carries one default flag for a whole
 * type or method.
 */
using System;

namespace System.Runtime.CompilerServices;

[AttributeUsage(
    AttributeTargets.Class |
    AttributeTargets.Event |
    AttributeTargets.Property |
    AttributeTargets.Field |
    AttributeTargets.Parameter |
    AttributeTargets.ReturnValue |
    AttributeTargets.GenericParameter,
AllowMultiple = false,
Inherited = false)]
internal sealed class NullableAttribute : Attribute
{
    public readonly byte[] NullableFlags;
    /// <summary>
    /// The single-byte form wraps its argument in a one-element array.
    /// </summary>
    public NullableAttribute(byte i) { NullableFlags = new byte[] { i }; }
    public NullableAttribute(byte[] i) { NullableFlags = i; }
}
    
[AttributeUsage(
    AttributeTargets.Class |
    AttributeTargets.Method |
    AttributeTargets.Interface |
    AttributeTargets.Delegate |
    AttributeTargets.Struct,
    AllowMultiple = false,
    Inherited = false)]
internal sealed class NullableContextAttribute : Attribute
{
    public readonly byte Flag;
    public NullableContextAttribute(byte i) { this.Flag = i; }
}
