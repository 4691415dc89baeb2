/*
 * First half of graph-server error handling. It reads a failed response's body as a string and
 * passes it to GraphErrorBodyHandler, which raises GraphHttpClientException with that text.
 * ResponseStreamGetter builds it only for non-success status codes.
 */
using System;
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

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// MakeAsync turns this function object into an async; Invoke runs once per start.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GraphErrorBodyBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit>, AsyncReturn>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<string> computation;

        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpAsync<global::Microsoft.FSharp.Core.Unit>> binder;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphErrorBodyBinder(FSharpAsync<string> computation, FSharpFunc<string, FSharpAsync<global::Microsoft.FSharp.Core.Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<global::Microsoft.FSharp.Core.Unit> ctxt)
        {
            // Bind waits for the full body before calling binder. If reading fails, that error
            // surfaces and binder never runs.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::Microsoft.FSharp.Core.Unit, string>(ctxt, this.computation, this.binder);
        }
    }
}
