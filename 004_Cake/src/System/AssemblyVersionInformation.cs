/*
 * Holds a fixed version string as an internal compile-time constant.
 */
using Cake.Core;
using System;

namespace System
{
    internal static class AssemblyVersionInformation
    {
        /// <summary>
        /// Being const, the value is copied into each place that uses it when compiled.
        /// </summary>
        internal const string Version = "0.1.8";
    }
}
