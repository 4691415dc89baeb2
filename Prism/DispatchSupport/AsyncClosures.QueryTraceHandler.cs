/*
 * Tags the ExecuteQueryAsync span with the query and accepted formats, then reads the workflow's
 * cancellation token and continues with QueryRequestBuilder. ExecuteQueryAsyncBody owns the span
 * and disposes it once the results stream is produced or the query fails.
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
    /// Invoked by DefaultAsyncBuilder.Using with the span.
    /// </summary>
    [global::System.Serializable]
    internal sealed class QueryTraceHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, FSharpAsync<Vallavan.Graph.SparqlResultsStream>>
    {
        /// <summary>
        /// Client forwarded to the request builder.
        /// </summary>
        public Vallavan.Graph.Server.SparqlHttpClient Client;

        /// <summary>
        /// Query text; tagged, then forwarded.
        /// </summary>
        public string query;

        /// <summary>
        /// Requested formats; tagged, then forwarded.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpSet<global::Vallavan.Graph.SparqlResultsFormat> accepts;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal QueryTraceHandler(Vallavan.Graph.Server.SparqlHttpClient client, string query, global::Microsoft.FSharp.Collections.FSharpSet<global::Vallavan.Graph.SparqlResultsFormat> accepts)
        {
            this.Client = client;
            this.query = query;
            this.accepts = accepts;
        }

        public override FSharpAsync<Vallavan.Graph.SparqlResultsStream>
        Invoke(global::System.Diagnostics.Activity span)
        {
            // The full query text goes on the span, so long queries make large tags.
            OpenTelemetryExtensions.SetSpanTag(span, "query.sparql", this.query);
            // The whole set is tagged as a single value.
            OpenTelemetryExtensions.SetSpanTag(span, "response.accepts", this.accepts);

            // Token of the workflow running this async.
            FSharpAsync<global::System.Threading.CancellationToken> computation = global::Microsoft.FSharp.Control.FSharpAsync.CancellationToken;
            // Receives the token and builds and sends the request.
            FSharpFunc<global::System.Threading.CancellationToken, FSharpAsync<Vallavan.Graph.SparqlResultsStream>> binder = new QueryRequestBuilder(this.Client, this.query, this.accepts, span);
            // CancellationTokenBinder reads the token, then runs the request builder with it.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.SparqlResultsStream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.SparqlResultsStream>, global::Microsoft.FSharp.Control.AsyncReturn>)new CancellationTokenBinder(computation, binder));
        }
    }
}
