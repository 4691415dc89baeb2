/*
 * Links the GET of a single-node path request to its parsing. It runs the async that yields the
 * response stream, then hands the stream to GraphNodePathStreamUsing. GraphNodePathRequest builds
 * it and wraps it with MakeAsync.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;
using Vallavan.Basis;
using static Vallavan.Basis.IoPath;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Basis.PrismActivitySources;
using static Vallavan.Graph.RdfNamespaces;
using static Vallavan.Graph.Server.GraphServiceJsonParser;
using PredicateWithin_ = System.Func<int, bool>;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoke runs once per start of the async made by MakeAsync.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GraphNodePathStreamBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.GraphNodePath>, AsyncReturn>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<global::System.IO.Stream> computation;

        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<global::System.IO.Stream, FSharpAsync<Vallavan.Graph.GraphNodePath>> binder;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphNodePathStreamBinder(FSharpAsync<global::System.IO.Stream> computation, FSharpFunc<global::System.IO.Stream, FSharpAsync<Vallavan.Graph.GraphNodePath>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<global::Vallavan.Graph.GraphNodePath> ctxt)
        {
            // Bind sends the request and, once the stream is available, calls binder with it; the
            // parsed path completes in ctxt. A failed GET skips parsing.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::Vallavan.Graph.GraphNodePath, global::System.IO.Stream>(ctxt, this.computation, this.binder);
        }
    }
}
