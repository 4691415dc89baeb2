/*
 * Holds two named tracers and a shared counter, all static, so every caller uses the same
 * instances.
 */
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using Vallavan.Basis;

namespace Support
{
    internal static class TraceLoggers
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Vallavan.Basis.ATrace PropertyMapTrace;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Vallavan.Basis.ATrace JsonParserTrace;

        /// <summary>
        /// Has no initializer, so it starts at zero.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int Counter;

        /// <summary>
        /// The runtime runs this before the first access to any static member, so both tracers
        /// exist before they are read.
        /// </summary>
        static TraceLoggers()
        {
            global::Support.TraceLoggers.PropertyMapTrace = global::Vallavan.Basis.Tracers.atrace("AppJsonPropertyMapParser");
            global::Support.TraceLoggers.JsonParserTrace = global::Vallavan.Basis.Tracers.atrace("AppJsonParser");
        }
    }
}
