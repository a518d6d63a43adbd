/*
 * Assembly-level attribute that may be applied several times; its constructor discards the string
 * argument, so it stores nothing.
 */
using System;

namespace vc.cppcli.attributes.m
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute
    : Attribute
    {
        public CppInlineNamespaceAttribute(string inlineInNamespace)
        {
        }
    }
}
