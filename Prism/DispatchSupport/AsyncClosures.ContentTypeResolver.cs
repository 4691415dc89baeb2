/*
 * Records which SPARQL results format a response says it carries. StreamToResultsStream creates it
 * with a shared FSharpRef cell and runs it under EmptyErrorGuard. ResultsStreamFactory then reads
 * the cell to tag the SparqlResultsStream.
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
    /// Delayed body: the response headers are not read until the async built by Delay actually
    /// starts.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ContentTypeResolver : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Microsoft.FSharp.Core.Unit>>
    {
        public global::System.Net.Http.HttpResponseMessage responseMessage;

        /// <summary>
        /// Cell shared with ResultsStreamFactory, initially None. Invoke overwrites it with the
        /// result of TryParse, which may itself be None for a media type that is not recognised.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Vallavan.Graph.SparqlResultsFormat>> resultsFormat;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ContentTypeResolver(global::System.Net.Http.HttpResponseMessage responseMessage, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Vallavan.Graph.SparqlResultsFormat>> resultsFormat)
        {
            this.responseMessage = responseMessage;
            this.resultsFormat = resultsFormat;
        }

        public override FSharpAsync<Microsoft.FSharp.Core.Unit>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // ContentType is null when the response has no Content-Type header. The next line then
            // throws; EmptyErrorGuard discards that exception, and the cell stays None.
            global::System.Net.Http.Headers.MediaTypeHeaderValue contentType = this.responseMessage.Content.Headers.ContentType;
            // Only the bare media type is parsed; header parameters such as charset are not part
            // of MediaType.
            this.resultsFormat.contents = global::Vallavan.Graph.SparqlResultsFormat.TryParse(contentType.MediaType);
            // Zero completes with unit, so the caller's sequence moves on to building the results
            // stream.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
    }
}
