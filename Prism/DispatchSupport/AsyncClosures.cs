/*
 * Holds the shared helpers of the HTTP pipelines: the two failure helpers that rethrow as
 * client-specific exceptions, the static set-up of the clients' trace objects and JSON options,
 * and AcceptHeaderAdder. Many steps check InitializationFlag against the values the static
 * constructor writes before they read trace or jsonSerializerOptions. FailSparqlRequest also
 * records the exception on a span; FailGraphRequest does not.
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
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int BuildStamp;

    /// <summary>
    /// Declared to return an async because SparqlErrorHandler places its result in Some, but it
    /// never returns: it always throws.
    /// </summary>
    internal static FSharpAsync<global::Microsoft.FSharp.Core.Unit>
    FailSparqlRequest(Activity span, string responseMessageString, Exception ex)
    {
        // The original exception is recorded on the span before the wrapping one is thrown, so the
        // trace keeps the HttpRequestException details.
        OpenTelemetryExtensions.RecordSpanException(span, ex);
        // Example: body "bad query" with a 400 gives SparqlHttpClientException("bad query") whose
        // inner exception is the HttpRequestException.
        throw new Vallavan.Graph.Server.SparqlHttpClientException(responseMessageString, ex);
    }

    /// <summary>
    /// Like FailSparqlRequest it always throws. It takes no span, so nothing is recorded on a
    /// trace.
    /// </summary>
    internal static FSharpAsync<global::Microsoft.FSharp.Core.Unit>
    FailGraphRequest(string responseMessageString, Exception ex)
    {
        // The response body becomes the message, and the caught exception becomes the inner
        // exception.
        throw new Vallavan.Graph.Server.GraphHttpClientException(responseMessageString, ex);
    }

    /// <summary>
    /// Each flag is written after the field it guards. A SparqlHttpClient flag of 2 or more
    /// therefore means trace is set. A GraphHttpClient flag of 3 or more means trace is set, and 5
    /// means jsonSerializerOptions is set too. The checks in the pipeline compare against exactly
    /// these values.
    /// </summary>
    static AsyncClosures()
    {
        // Both client traces use the same activity source.
        Vallavan.Graph.Server.SparqlHttpClient.trace = new Vallavan.Basis.Trace<Vallavan.Graph.Server.SparqlHttpClient>(Vallavan.Basis.PrismActivitySources.activitySource);
        Vallavan.Graph.Server.SparqlHttpClient.InitializationFlag = 2;
        Vallavan.Graph.Server.GraphHttpClient.trace = new Vallavan.Basis.Trace<Vallavan.Graph.Server.GraphHttpClient>(Vallavan.Basis.PrismActivitySources.activitySource);
        Vallavan.Graph.Server.GraphHttpClient.InitializationFlag = 3;
        // General defaults: case-sensitive property names and strict number handling, with
        // comments in the JSON skipped on read.
        global::System.Text.Json.JsonSerializerOptions obj = new global::System.Text.Json.JsonSerializerOptions(global::System.Text.Json.JsonSerializerDefaults.General);
        obj.ReadCommentHandling = global::System.Text.Json.JsonCommentHandling.Skip;
        Vallavan.Graph.Server.GraphHttpClient.jsonSerializerOptions = obj;
        // Set last, after the options are assigned; the JSON-reading steps check for this value.
        Vallavan.Graph.Server.GraphHttpClient.InitializationFlag = 5;
    }

    /// <summary>
    /// Adds one Accept value to a request for each format. QueryRequestBuilder runs it in a For
    /// loop over the requested formats before the request is sent.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AcceptHeaderAdder : global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Graph.SparqlResultsFormat, FSharpAsync<Microsoft.FSharp.Core.Unit>>
    {
        /// <summary>
        /// Request message whose Accept header list grows by one value per call.
        /// </summary>
        public global::System.Net.Http.HttpRequestMessage message;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal AcceptHeaderAdder(global::System.Net.Http.HttpRequestMessage message)
        {
            this.message = message;
        }

        public override FSharpAsync<Microsoft.FSharp.Core.Unit>
        Invoke(Vallavan.Graph.SparqlResultsFormat acceptable)
        {
            // No quality weight is set, so every requested format is offered with equal
            // preference. A set of two formats gives two Accept values, in the set's order.
            this.message.Headers.Accept.Add(new global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(acceptable.MimeType));

            // Zero lets the For loop continue with the next format.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
    }
}
