/*
 * Pairs a SPARQL content stream with the results format named in the response's Content-Type. It
 * creates a format cell holding None, runs ContentTypeResolver under EmptyErrorGuard to fill it,
 * and then lets ResultsStreamFactory build the SparqlResultsStream from the stream and the cell.
 * ResultsStreamBinder keeps the two steps in that order.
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
    /// Invoked by StreamBinder once the content stream is available.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StreamToResultsStream : global::Microsoft.FSharp.Core.FSharpFunc<global::System.IO.Stream, FSharpAsync<Vallavan.Graph.SparqlResultsStream>>
    {
        /// <summary>
        /// Response whose Content-Type header decides the format.
        /// </summary>
        public global::System.Net.Http.HttpResponseMessage responseMessage;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StreamToResultsStream(global::System.Net.Http.HttpResponseMessage responseMessage)
        {
            this.responseMessage = responseMessage;
        }

        public override FSharpAsync<Vallavan.Graph.SparqlResultsStream>
        Invoke(global::System.IO.Stream stream)
        {
            // The cell starts as None and keeps that value whenever ContentTypeResolver throws or
            // TryParse finds no match.
            global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Vallavan.Graph.SparqlResultsFormat>> resultsFormat = new global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Vallavan.Graph.SparqlResultsFormat>>((global::Microsoft.FSharp.Core.FSharpOption<global::Vallavan.Graph.SparqlResultsFormat>)null);
            FSharpAsync<Microsoft.FSharp.Core.Unit> computation1;
            // Delay keeps the header read from running until the guard starts it.
            FSharpAsync<Microsoft.FSharp.Core.Unit> computation = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Microsoft.FSharp.Core.Unit>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Microsoft.FSharp.Core.Unit>>)new ContentTypeResolver(this.responseMessage, resultsFormat));
            // EmptyErrorGuard swallows any failure of the header read, so a bad or missing
            // Content-Type never fails the query.
            computation1 = global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Microsoft.FSharp.Core.Unit>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit>, global::Microsoft.FSharp.Control.AsyncReturn>)new EmptyErrorGuard(computation));
            // Delayed factory that reads the cell after the format step has run.
            FSharpAsync<global::Vallavan.Graph.SparqlResultsStream> computation3 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Vallavan.Graph.SparqlResultsStream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.SparqlResultsStream>>)new ResultsStreamFactory(stream, resultsFormat));
            // Passthrough so the factory follows the format step.
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.SparqlResultsStream>> part2 = new ResultsStreamPassthrough(computation3);

            // ResultsStreamBinder runs the format step, then the factory. Example: a Content-Type
            // whose media type TryParse recognises gives Some format; a missing header gives None.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.SparqlResultsStream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.SparqlResultsStream>, global::Microsoft.FSharp.Control.AsyncReturn>)new ResultsStreamBinder(computation1, part2));
        }
    }
}
