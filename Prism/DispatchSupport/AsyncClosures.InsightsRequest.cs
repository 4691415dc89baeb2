/*
 * Builds and sends the insights GET and sets up deserialization of its reply. InsightsTracerSetup
 * calls it with the workflow's cancellation token. It forms the URI from the procedural edge
 * labels and the optional object node, tags the URI on the span, calls httpGetAsync, and binds the
 * stream to InsightsStreamParser.
 */
using System.Collections.Frozen;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using Vallavan.Basis;
using static Vallavan.Basis.IoPath;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Basis.PrismActivitySources;
using static Vallavan.Graph.RdfNamespaces;
using static Vallavan.Graph.Server.GraphServiceJsonParser;
using static System.Collections.Frozen.FrozenSet;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoked by InsightsTokenBinder with the current workflow's token.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InsightsRequest : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Threading.CancellationToken, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>
    {
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// When Some, limits the request to that object through alObjectId.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpOption<int> objectNodeId;

        /// <summary>
        /// Span that receives request_uri and, later, the insight counts.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InsightsRequest(Vallavan.Graph.Server.GraphHttpClient client, global::Microsoft.FSharp.Core.FSharpOption<int> objectNodeId, global::System.Diagnostics.Activity span)
        {
            this.Client = client;
            this.objectNodeId = objectNodeId;
            this.span = span;
        }

        public override FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>
        Invoke(global::System.Threading.CancellationToken cancellationToken)
        {
            // The insights request always uses the procedural flow detail; callers cannot change
            // it.
            FlowDetail flowDetail = FlowDetail.Procedural;
            System.Uri requestUri;
            Vallavan.Graph.Server.GraphServerInfo graphServerInfo = this.Client.serverInfo;
            // Base URI: the insights resource under serverGraphUri, resolved against baseUri, with
            // the mapped predicate URIs attached under predicateUri.
            System.Uri uri1 = UrisModule.op_AmpAmpEquals<global::System.Uri>(new global::System.Uri(graphServerInfo.baseUri, global::System.IO.Path.Combine(graphServerInfo.serverGraphUri, "insights")), "predicateUri", global::Microsoft.FSharp.Collections.ListModule.Map<Vallavan.Graph.EdgeLabel, System.Uri>((global::Microsoft.FSharp.Core.FSharpFunc<Vallavan.Graph.EdgeLabel, System.Uri>)InsightsPredicateMapper.InsightsPredicateMapperInstance, FlowDetailExtensions.FollowedEdgeLabels(flowDetail)));

            // Example: objectNodeId Some 9 appends alObjectId=9; None leaves the URI without that
            // parameter.
            if (this.objectNodeId != null)
            {
                int objectNodeId_1 = this.objectNodeId.Value;
                uri1 = UrisModule.op_AmpEquals(uri1, "alObjectId", objectNodeId_1);
            }

            requestUri = uri1;
            // The full URI is tagged, so the exact request can be read from the trace.
            OpenTelemetryExtensions.SetSpanTag(this.span, "request_uri", requestUri);

            // Async yielding the response stream for this URI.
            FSharpAsync<global::System.IO.Stream> computation = this.Client.httpGetAsync(requestUri);
            // Receives the stream and the token, so deserialization can be cancelled.
            FSharpFunc<global::System.IO.Stream, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> binder = new InsightsStreamParser(this.span, cancellationToken);

            // InsightsStreamBinder waits for the stream, then deserializes it.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.ContextFreeImmediateInsights>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.ContextFreeImmediateInsights>, global::Microsoft.FSharp.Control.AsyncReturn>)new InsightsStreamBinder(computation, binder));
        }
    }
}
