/*
 * Defines an empty marker attribute for tagging methods.
 */
using System;

namespace Cake.Core.Annotations
{
    /// <summary>
    /// Allowed once per method; overriding methods do not inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class CakeScriptMethodAttribute : Attribute
    {
    }
}
