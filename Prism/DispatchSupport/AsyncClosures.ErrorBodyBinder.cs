/*
 * Sequences the two halves of SPARQL error handling. First the response body is read as a string;
 * then ErrorBodyHandler receives that text and raises the error. ResponseStatusHandler builds it
 * only when the status code is not a success code.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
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
    /// MakeAsync turns this function object into an async. Invoke runs once each time that async
    /// starts.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErrorBodyBinder : global::Microsoft.FSharp.Core.FSharpFunc<AsyncActivation<Microsoft.FSharp.Core.Unit>, AsyncReturn>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<string> computation;

        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpAsync<Microsoft.FSharp.Core.Unit>> binder;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ErrorBodyBinder(FSharpAsync<string> computation, FSharpFunc<string, FSharpAsync<Microsoft.FSharp.Core.Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<Microsoft.FSharp.Core.Unit> ctxt)
        {
            // Bind waits for the whole body before calling binder. If reading the body fails, that
            // exception surfaces instead, and binder never runs.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::Microsoft.FSharp.Core.Unit, string>(ctxt, this.computation, this.binder);
        }
    }
}
