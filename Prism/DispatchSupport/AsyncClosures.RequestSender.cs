/*
 * Sends the prepared SPARQL request and continues with ResponseStatusHandler, which checks the
 * status and reads the body. QueryRequestBuilder delays it until every Accept value is on the
 * message.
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
    /// Delayed; the send happens when the async runs, not when it is built.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RequestSender : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.SparqlResultsStream>>
    {
        /// <summary>
        /// Client whose http member performs the send.
        /// </summary>
        public Vallavan.Graph.Server.SparqlHttpClient Client;

        /// <summary>
        /// Passed on for the status-code tag.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        /// <summary>
        /// Cancels the send and, later, the body reads.
        /// </summary>
        public global::System.Threading.CancellationToken cancellationToken;

        /// <summary>
        /// Fully prepared request: method, URI, content and Accept headers.
        /// </summary>
        public global::System.Net.Http.HttpRequestMessage message;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal RequestSender(Vallavan.Graph.Server.SparqlHttpClient client, global::System.Diagnostics.Activity span, global::System.Threading.CancellationToken cancellationToken, global::System.Net.Http.HttpRequestMessage message)
        {
            this.Client = client;
            this.span = span;
            this.cancellationToken = cancellationToken;
            this.message = message;
        }

        public override FSharpAsync<Vallavan.Graph.SparqlResultsStream>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // SendAsync with only the message and the token reads the whole response content
            // before the message is returned.
            FSharpAsync<global::System.Net.Http.HttpResponseMessage> computation = global::Microsoft.FSharp.Control.FSharpAsync.AwaitTask<global::System.Net.Http.HttpResponseMessage>(((global::System.Net.Http.HttpMessageInvoker)this.Client.http).SendAsync(this.message, this.cancellationToken));
            // Receives the response message together with the span and the token.
            FSharpFunc<global::System.Net.Http.HttpResponseMessage, FSharpAsync<Vallavan.Graph.SparqlResultsStream>> binder = new ResponseStatusHandler(this.span, this.cancellationToken);
            // ResponseBinder awaits the response, then runs the status handler.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.SparqlResultsStream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.SparqlResultsStream>, global::Microsoft.FSharp.Control.AsyncReturn>)new ResponseBinder(computation, binder));
        }
    }
}
