/*
 * Supplies the attribute the C# compiler places on extension methods.
 */
using System;

namespace System.Runtime.CompilerServices
{
    public class ExtensionAttribute : Attribute
    {
        public ExtensionAttribute()
        {
        }
    }
}
