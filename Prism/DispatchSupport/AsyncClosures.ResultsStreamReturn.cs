/*
 * Completes an async with an already built SparqlResultsStream. ResultsStreamFactory uses it to
 * return its result.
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
    /// MakeAsync turns this function object into an async; starting that async calls Invoke.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ResultsStreamReturn : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.SparqlResultsStream>, AsyncReturn>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public global::Vallavan.Graph.SparqlResultsStream value;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ResultsStreamReturn(global::Vallavan.Graph.SparqlResultsStream value)
        {
            this.value = value;
        }

        public override AsyncReturn
        Invoke(AsyncActivation<global::Vallavan.Graph.SparqlResultsStream> ctxt)
        {
            // Success passes the value to the success continuation in ctxt; this is where the
            // SPARQL pipeline's result leaves the chain.
            return global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.SparqlResultsStream>.Success(ctxt, value);
        }
    }
}
