/*
 * Builds the HTTP request for a SPARQL query and arranges for it to be sent. QueryTraceHandler
 * calls it with the workflow's cancellation token. It creates a POST carrying the query text, adds
 * one Accept value per requested format through AcceptHeaderAdder, and then runs RequestSender.
 * RequestSequencer makes sure the headers are added before sending.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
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
    /// Invoked by CancellationTokenBinder with the current workflow's token.
    /// </summary>
    [global::System.Serializable]
    internal sealed class QueryRequestBuilder : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Threading.CancellationToken, FSharpAsync<Vallavan.Graph.SparqlResultsStream>>
    {
        /// <summary>
        /// Client supplying serverQueryUri here and http in RequestSender.
        /// </summary>
        public Vallavan.Graph.Server.SparqlHttpClient Client;

        /// <summary>
        /// SPARQL text sent as the body.
        /// </summary>
        public string query;

        /// <summary>
        /// Formats turned into Accept values; an empty set adds no Accept header.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpSet<global::Vallavan.Graph.SparqlResultsFormat> accepts;

        /// <summary>
        /// Span passed on so the response status and any failure are recorded on it.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal QueryRequestBuilder(Vallavan.Graph.Server.SparqlHttpClient client, string query, global::Microsoft.FSharp.Collections.FSharpSet<global::Vallavan.Graph.SparqlResultsFormat> accepts, global::System.Diagnostics.Activity span)
        {
            this.Client = client;
            this.query = query;
            this.accepts = accepts;
            this.span = span;
        }

        public override FSharpAsync<Vallavan.Graph.SparqlResultsStream>
        Invoke(global::System.Threading.CancellationToken cancellationToken)
        {
            // StringContent sets the Content-Type to application/sparql-query with a UTF-8
            // charset, so the query is sent as-is rather than form-encoded.
            global::System.Net.Http.StringContent stringContent = new global::System.Net.Http.StringContent(this.query, global::System.Text.Encoding.UTF8, "application/sparql-query");
            // A new message is built on every run; this matters because one HttpRequestMessage can
            // be sent only once.
            global::System.Net.Http.HttpRequestMessage httpRequestMessage = new global::System.Net.Http.HttpRequestMessage();
            httpRequestMessage.RequestUri = this.Client.serverQueryUri;
            httpRequestMessage.Method = global::System.Net.Http.HttpMethod.Post;
            httpRequestMessage.Content = (global::System.Net.Http.HttpContent)stringContent;

            // For adds the Accept values in the set's order; the loop only changes the message and
            // sends nothing.
            FSharpAsync<Microsoft.FSharp.Core.Unit> computation2 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.For<global::Vallavan.Graph.SparqlResultsFormat>((global::System.Collections.Generic.IEnumerable<global::Vallavan.Graph.SparqlResultsFormat>)this.accepts, (global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Graph.SparqlResultsFormat, FSharpAsync<Microsoft.FSharp.Core.Unit>>)new AcceptHeaderAdder(httpRequestMessage));
            // Delay keeps the send from starting until the headers have been added.
            FSharpAsync<global::Vallavan.Graph.SparqlResultsStream> computation1 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Vallavan.Graph.SparqlResultsStream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.SparqlResultsStream>>)new RequestSender(this.Client, this.span, cancellationToken, httpRequestMessage));
            // Passthrough so the delayed send can follow the header loop.
            FSharpFunc<Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.SparqlResultsStream>> part2 = new RequestDelayPassthrough(computation1);

            // RequestSequencer runs the header loop, then the send.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.SparqlResultsStream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.SparqlResultsStream>, global::Microsoft.FSharp.Control.AsyncReturn>)new RequestSequencer(computation2, part2));
        }
    }
}
