/*
 * Checks a SPARQL response's status and produces the results stream. It tags the status code and,
 * for a non-success code, reads the body and raises SparqlHttpClientException through
 * ErrorBodyBinder and ErrorBodyHandler. Only when that check completes does ResponseStreamReader
 * read the content as a stream.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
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
    /// Invoked by ResponseBinder with the response message.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ResponseStatusHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Net.Http.HttpResponseMessage, FSharpAsync<Vallavan.Graph.SparqlResultsStream>>
    {
        /// <summary>
        /// Span that receives the status code and, on failure, the exception.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        /// <summary>
        /// Cancels the reads of the error body and of the results stream.
        /// </summary>
        public global::System.Threading.CancellationToken cancellationToken;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ResponseStatusHandler(global::System.Diagnostics.Activity span, global::System.Threading.CancellationToken cancellationToken)
        {
            this.span = span;
            this.cancellationToken = cancellationToken;
        }

        public override FSharpAsync<Vallavan.Graph.SparqlResultsStream>
        Invoke(global::System.Net.Http.HttpResponseMessage responseMessage)
        {
            // Tagged before branching, so failed responses carry their code too.
            OpenTelemetryExtensions.SetSpanTag(this.span, "response.status.code", responseMessage.StatusCode);
            FSharpAsync<Microsoft.FSharp.Core.Unit> computation;
            FSharpAsync<global::Microsoft.FSharp.Core.Unit> statusCheck;
            // Success codes are 200 to 299. Example: 200 takes this branch and the stream is read
            // next.
            if (responseMessage.IsSuccessStatusCode)
            {
                statusCheck = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
            else
            {
                // Example: 400 reads the body text here; ErrorBodyHandler then throws, and the
                // results stream is never read.
                FSharpAsync<string> computation1 = global::Microsoft.FSharp.Control.FSharpAsync.AwaitTask<string>(responseMessage.Content.ReadAsStringAsync(this.cancellationToken));
                FSharpFunc<string, FSharpAsync<Microsoft.FSharp.Core.Unit>> binder = new ErrorBodyHandler(this.span, responseMessage);
                // ErrorBodyBinder reads the body, then raises the exception.
                statusCheck = global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Microsoft.FSharp.Core.Unit>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit>, global::Microsoft.FSharp.Control.AsyncReturn>)new ErrorBodyBinder(computation1, binder));
            }

            computation = statusCheck;
            // Delay prevents reading the stream before the status check has finished.
            FSharpAsync<global::Vallavan.Graph.SparqlResultsStream> computation3 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Vallavan.Graph.SparqlResultsStream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.SparqlResultsStream>>)new ResponseStreamReader(this.cancellationToken, responseMessage));
            // Passthrough so the delayed reader can follow the check.
            FSharpFunc<Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.SparqlResultsStream>> part2 = new ResultsStreamDelayPassthrough(computation3);

            // ResultsStreamSequencer runs the check first; a thrown error skips the stream read.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.SparqlResultsStream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.SparqlResultsStream>, global::Microsoft.FSharp.Control.AsyncReturn>)new ResultsStreamSequencer(computation, part2));
        }
    }
}
