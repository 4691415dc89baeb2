/*
 * Builds the SparqlResultsStream from the content stream and the format found in the Content-Type,
 * then completes with it. StreamToResultsStream delays it until ContentTypeResolver has set the
 * format cell.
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
    /// Delayed, so the cell is read when this step runs, not when it is built.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ResultsStreamFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.SparqlResultsStream>>
    {
        /// <summary>
        /// Content stream of the response; handed to the result without being read.
        /// </summary>
        public global::System.IO.Stream stream;

        /// <summary>
        /// Format cell: Some when the Content-Type named a known format, otherwise None.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Vallavan.Graph.SparqlResultsFormat>> resultsFormat;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ResultsStreamFactory(global::System.IO.Stream stream, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Vallavan.Graph.SparqlResultsFormat>> resultsFormat)
        {
            this.stream = stream;
            this.resultsFormat = resultsFormat;
        }

        public override FSharpAsync<global::Vallavan.Graph.SparqlResultsStream>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // The cell's current value is copied into the result. Example: a Content-Type TryParse
            // does not recognise, or no Content-Type at all, leaves the format None.
            global::Vallavan.Graph.SparqlResultsStream value = new global::Vallavan.Graph.SparqlResultsStream(this.stream, this.resultsFormat.contents);
            // ResultsStreamReturn completes the async with the built value.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.SparqlResultsStream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.SparqlResultsStream>, global::Microsoft.FSharp.Control.AsyncReturn>)new ResultsStreamReturn(value));
        }
    }
}
