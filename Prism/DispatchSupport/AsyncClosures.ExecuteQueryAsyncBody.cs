/*
 * Entry body of a SPARQL query. It opens a trace span named ExecuteQueryAsync and runs the rest of
 * the request under it. Control then passes through QueryTraceHandler, QueryRequestBuilder,
 * RequestSender and the response handlers, ending with a SparqlResultsStream whose format comes
 * from the response's Content-Type.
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
    /// Delayed body: the span opens when the async starts, not when it is built, so each run of the
    /// async gets its own span.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExecuteQueryAsyncBody : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.SparqlResultsStream>>
    {
        /// <summary>
        /// Client whose http, serverQueryUri and static trace members the pipeline uses.
        /// </summary>
        public Vallavan.Graph.Server.SparqlHttpClient Client;

        /// <summary>
        /// SPARQL text; it is sent as the POST body and tagged on the span.
        /// </summary>
        public string query;

        /// <summary>
        /// Result formats to ask for. Each one becomes a separate Accept header value in
        /// QueryRequestBuilder.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpSet<global::Vallavan.Graph.SparqlResultsFormat> accepts;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ExecuteQueryAsyncBody(Vallavan.Graph.Server.SparqlHttpClient client, string query, global::Microsoft.FSharp.Collections.FSharpSet<global::Vallavan.Graph.SparqlResultsFormat> accepts)
        {
            this.Client = client;
            this.query = query;
            this.accepts = accepts;
        }

        public override FSharpAsync<Vallavan.Graph.SparqlResultsStream>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            global::Microsoft.FSharp.Control.FSharpAsyncBuilder obj = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;

            // The static constructor of AsyncClosures assigns SparqlHttpClient.trace and then sets
            // InitializationFlag to 2. A value below 2 means trace is not assigned yet, so
            // FailStaticInit throws instead of reading it.
            if (Vallavan.Graph.Server.SparqlHttpClient.InitializationFlag < 2) global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            global::System.Diagnostics.Activity span = Vallavan.Graph.Server.SparqlHttpClient.trace.Info("ExecuteQueryAsync");
            // Using disposes the span when the inner async completes or fails. The span therefore
            // ends once the SparqlResultsStream is handed back; reading that stream later falls
            // outside it.
            return obj.Using<global::System.Diagnostics.Activity, global::Vallavan.Graph.SparqlResultsStream>(span, (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, FSharpAsync<Vallavan.Graph.SparqlResultsStream>>)new QueryTraceHandler(this.Client, this.query, this.accepts));
        }
    }
}
