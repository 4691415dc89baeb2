/*
 * Builds and sends the explore request of a procedural graph search and streams its parsed
 * results. ExploreTracer creates it with the workflow's cancellation token. It assembles the query
 * URI from the client's server info, issues a GET through httpGetAsync and hands the response
 * stream to ProceduralSearchStreamParser, which yields one ProceduralGraphSearchResult per
 * recognised JSON element.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;
using Vallavan.Basis;
using Vallavan.Graph;
using Vallavan.License;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoke returns a lazy AsyncSeq. The URI is built when Invoke runs, but results are produced
    /// only while the sequence is enumerated.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExploreRequest : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Threading.CancellationToken, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.ProceduralGraphSearchResult>>
    {
        /// <summary>
        /// Client that supplies serverInfo for the URI and httpGetAsync for the request.
        /// </summary>
        public Vallavan.Graph.Server.GraphHttpClient Client;

        public int originNode;

        /// <summary>
        /// Search direction; only In and Out are handled below.
        /// </summary>
        public FlowDirection direction;

        /// <summary>
        /// Optional cap on results. None is replaced by a fixed default before sending.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpOption<int> limit;

        /// <summary>
        /// Span of the enclosing FindProceduralGraphAsync call. It is passed on so the parser can
        /// mark JSON elements of unknown shape on it.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ExploreRequest(Vallavan.Graph.Server.GraphHttpClient client, int originNode, FlowDirection direction, global::Microsoft.FSharp.Core.FSharpOption<int> limit, global::System.Diagnostics.Activity span)
        {
            this.Client = client;
            this.originNode = originNode;
            this.direction = direction;
            this.limit = limit;
            this.span = span;
        }

        public override global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.ProceduralGraphSearchResult>
        Invoke(global::System.Threading.CancellationToken cancellationToken)
        {
            string directionName;
            // Turns the enum into the text the server receives. Any value other than In or Out
            // ends the call with MatchFailureException before a request is sent.
            switch (this.direction)
            {
                case FlowDirection.In: directionName = "In"; break;
                case FlowDirection.Out: directionName = "Out"; break;
                default: throw new Microsoft.FSharp.Core.MatchFailureException("C:\\workspace\\repos\\vallavan-prism\\PrismForAL\\src\\Graph\\GraphClient.fs", 429, 22);
            }

            // Explore always follows the labels of the procedural flow detail; unlike
            // GetShortestPathAsync, the caller cannot choose another.
            FlowDetail flowDetail = FlowDetail.Procedural;
            int limitOrDefault;
            // No limit means 100000000 is sent. A limit of Some 50 is sent unchanged as 50.
            if (this.limit == null) limitOrDefault = 100000000;
            else limitOrDefault = this.limit.Value;

            System.Uri requestUri;
            Vallavan.Graph.Server.GraphServerInfo graphServerInfo = this.Client.serverInfo;
            // Example: origin 7, direction Out and no limit give the explore resource under
            // serverGraphUri, resolved against baseUri, with startNodeId=7, direction=Out,
            // limit=100000000, and the mapped predicate URIs attached under predicateUri.
            requestUri = Vallavan.Basis.UrisModule.op_AmpAmpEquals<global::System.Uri>(UrisModule.op_AmpEquals(UrisModule.op_AmpEquals(UrisModule.op_AmpEquals(new global::System.Uri(graphServerInfo.baseUri, global::System.IO.Path.Combine(graphServerInfo.serverGraphUri, "explore")), "startNodeId", this.originNode), "direction", directionName), "limit", limitOrDefault), "predicateUri", global::Microsoft.FSharp.Collections.ListModule.Map<Vallavan.Graph.EdgeLabel, System.Uri>((global::Microsoft.FSharp.Core.FSharpFunc<Vallavan.Graph.EdgeLabel, System.Uri>)ExplorePredicateMapper.ExplorePredicateMapperInstance, FlowDetailExtensions.FollowedEdgeLabels(flowDetail)));

            // asyncSeq.Bind waits for the response stream, then yields everything the parser
            // produces from it. The same token bounds the streaming read.
            return global::FSharp.Control.AsyncSeqExtensions.asyncSeq.Bind<global::System.IO.Stream, global::Vallavan.Graph.ProceduralGraphSearchResult>(this.Client.httpGetAsync(requestUri), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.IO.Stream, global::FSharp.Control.IAsyncEnumerable<Vallavan.Graph.ProceduralGraphSearchResult>>)new ProceduralSearchStreamParser(this.span, cancellationToken));
        }
    }
}
