/*
 * Completes an async with an already built ContextFreeImmediateInsights. InsightsBuilder uses it
 * to return its frozen result.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.Json;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using static Vallavan.Basis.IoPath;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Basis.PrismActivitySources;
using static Vallavan.Graph.RdfNamespaces;
using static Vallavan.Graph.Server.GraphServiceJsonParser;
using static System.Collections.Frozen.FrozenSet;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// MakeAsync turns this function object into an async; starting that async calls Invoke.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InsightsReturn : global::Microsoft.FSharp.Core.FSharpFunc<AsyncActivation<Vallavan.Graph.ContextFreeImmediateInsights>, AsyncReturn>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Vallavan.Graph.ContextFreeImmediateInsights value;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InsightsReturn(Vallavan.Graph.ContextFreeImmediateInsights value)
        {
            this.value = value;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<Vallavan.Graph.ContextFreeImmediateInsights> ctxt)
        {
            // Success passes the value to the success continuation in ctxt.
            return global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.ContextFreeImmediateInsights>.Success(ctxt, this.value);
        }
    }
}
