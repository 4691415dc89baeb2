/*
 * Reads a successful SPARQL response's content as a stream and continues with
 * StreamToResultsStream, which pairs the stream with the format named in the Content-Type.
 * ResponseStatusHandler delays it until the status check has passed.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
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
    /// Delayed, so the stream is requested only after a successful status check.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ResponseStreamReader : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.SparqlResultsStream>>
    {
        /// <summary>
        /// Cancels the stream read.
        /// </summary>
        public global::System.Threading.CancellationToken cancellationToken;

        /// <summary>
        /// Response whose content is read; it is also passed on for its Content-Type header.
        /// </summary>
        public global::System.Net.Http.HttpResponseMessage responseMessage;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ResponseStreamReader(global::System.Threading.CancellationToken cancellationToken, global::System.Net.Http.HttpResponseMessage responseMessage)
        {
            this.cancellationToken = cancellationToken;
            this.responseMessage = responseMessage;
        }

        public override FSharpAsync<Vallavan.Graph.SparqlResultsStream>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // Async yielding the content stream.
            FSharpAsync<global::System.IO.Stream> computation = global::Microsoft.FSharp.Control.FSharpAsync.AwaitTask<global::System.IO.Stream>(this.responseMessage.Content.ReadAsStreamAsync(this.cancellationToken));
            // Receives the stream and builds the SparqlResultsStream.
            FSharpFunc<global::System.IO.Stream, FSharpAsync<Vallavan.Graph.SparqlResultsStream>> binder = new StreamToResultsStream(this.responseMessage);
            // StreamBinder awaits the stream, then builds the result.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.SparqlResultsStream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.SparqlResultsStream>, global::Microsoft.FSharp.Control.AsyncReturn>)new StreamBinder(computation, binder));
        }
    }
}
