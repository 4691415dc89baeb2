/*
 * Links the insights GET to deserialization of its reply. It runs the async that yields the
 * response stream, then passes the stream to InsightsStreamParser. InsightsRequest builds it and
 * wraps it with MakeAsync.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Text.Json;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Graph.Server.GraphServiceJsonParser;
using static System.Collections.Frozen.FrozenSet;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoke runs once per start of the async from MakeAsync.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InsightsStreamBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<Vallavan.Graph.ContextFreeImmediateInsights>, AsyncReturn>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<global::System.IO.Stream> computation;

        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<global::System.IO.Stream, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> binder;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InsightsStreamBinder(FSharpAsync<global::System.IO.Stream> computation, FSharpFunc<global::System.IO.Stream, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<Vallavan.Graph.ContextFreeImmediateInsights> ctxt)
        {
            // Bind waits for the stream before parsing, so a failed GET never reaches the parser.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::Vallavan.Graph.ContextFreeImmediateInsights, global::System.IO.Stream>(ctxt, this.computation, this.binder);
        }
    }
}
