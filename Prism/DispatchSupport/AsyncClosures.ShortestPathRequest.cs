/*
 * Builds and sends the shortest-path GET and streams the node ids of its reply. ShortestPathTracer
 * calls it with the workflow's cancellation token. It forms the URI from both node ids and the
 * edge labels of the chosen flow detail, then binds httpGetAsync's stream to
 * ShortestPathIntStream.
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

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Returns a lazy sequence; results flow only as it is enumerated.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ShortestPathRequest : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Threading.CancellationToken, global::FSharp.Control.IAsyncEnumerable<int>>
    {
        public Vallavan.Graph.Server.GraphHttpClient Client;

        public int sourceId;

        public int targetId;

        /// <summary>
        /// Selects which edge labels are sent as predicateUri values.
        /// </summary>
        public global::Vallavan.Graph.FlowDetail flowDetail;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ShortestPathRequest(Vallavan.Graph.Server.GraphHttpClient client, int sourceId, int targetId, global::Vallavan.Graph.FlowDetail flowDetail)
        {
            this.Client = client;
            this.sourceId = sourceId;
            this.targetId = targetId;
            this.flowDetail = flowDetail;
        }

        public override global::FSharp.Control.IAsyncEnumerable<int>
        Invoke(global::System.Threading.CancellationToken cancellationToken)
        {
            System.Uri requestUri;
            Vallavan.Graph.Server.GraphServerInfo graphServerInfo = this.Client.serverInfo;
            // Example: source 4 and target 12 give the shortestPath resource under serverGraphUri,
            // resolved against baseUri, with startNodeId=4, endNodeId=12 and the mapped predicate
            // URIs under predicateUri.
            requestUri = Vallavan.Basis.UrisModule.op_AmpAmpEquals<global::System.Uri>(UrisModule.op_AmpEquals(UrisModule.op_AmpEquals(new global::System.Uri(graphServerInfo.baseUri, global::System.IO.Path.Combine(graphServerInfo.serverGraphUri, "shortestPath")), "startNodeId", this.sourceId), "endNodeId", this.targetId), "predicateUri", global::Microsoft.FSharp.Collections.ListModule.Map<Vallavan.Graph.EdgeLabel, System.Uri>((global::Microsoft.FSharp.Core.FSharpFunc<Vallavan.Graph.EdgeLabel, System.Uri>)ShortestPathPredicateMapper.ShortestPathPredicateMapperInstance, FlowDetailExtensions.FollowedEdgeLabels(this.flowDetail)));

            // asyncSeq.Bind waits for the response stream, then yields the ids parsed from it.
            return global::FSharp.Control.AsyncSeqExtensions.asyncSeq.Bind<global::System.IO.Stream, int>(this.Client.httpGetAsync(requestUri), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.IO.Stream, global::FSharp.Control.IAsyncEnumerable<int>>)new ShortestPathIntStream(cancellationToken));
        }
    }
}
