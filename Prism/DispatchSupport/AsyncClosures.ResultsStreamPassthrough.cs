/*
 * Returns the stored, delayed ResultsStreamFactory async and ignores its unit argument.
 * StreamToResultsStream uses it so ResultsStreamBinder builds the result only after the format
 * step.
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
    /// Continuation after the format step's unit result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ResultsStreamPassthrough : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.SparqlResultsStream>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Vallavan.Graph.SparqlResultsStream> computation2;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ResultsStreamPassthrough(FSharpAsync<Vallavan.Graph.SparqlResultsStream> computation2)
        {
            this.computation2 = computation2;
        }

        public override FSharpAsync<Vallavan.Graph.SparqlResultsStream>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar0)
        {
            // Each call returns the same async instance.
            return this.computation2;
        }
    }
}
