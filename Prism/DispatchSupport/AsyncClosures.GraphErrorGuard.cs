/*
 * Runs a unit async and converts any exception it throws into GraphHttpClientException, using the
 * response body text as the message. Unlike SparqlErrorGuard it has no span, so nothing is
 * recorded on a trace at this point.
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
    internal sealed class GraphErrorGuard : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit>, AsyncReturn>
    {
        /// <summary>
        /// Body text of the failed response. It becomes the message of the thrown exception.
        /// </summary>
        public string responseMessageString;

        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphErrorGuard(string responseMessageString, FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation)
        {
            this.responseMessageString = responseMessageString;
            this.computation = computation;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<global::Microsoft.FSharp.Core.Unit> ctxt)
        {
            // A new GraphErrorHandler is made on each start. FailGraphRequest throws while TryWith
            // asks that handler for a replacement, so the workflow fails with the new exception
            // rather than continuing.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.TryWith<global::Microsoft.FSharp.Core.Unit>(ctxt, this.computation, (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Microsoft.FSharp.Core.FSharpOption<FSharpAsync<global::Microsoft.FSharp.Core.Unit>>>)new GraphErrorHandler(this.responseMessageString));
        }
    }
}
