/*
 * Sends the ids of a multi-node path request as a JSON body and streams the reply.
 * GraphNodePathsTracer calls it with the workflow's cancellation token. It builds the set of
 * distinct ids used later for filtering, serializes the ids, optionally logs them, POSTs to
 * graphNodePath and passes the response stream to GraphNodePathsUsing.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;
using Vallavan.Basis;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Returns a lazy sequence; the set and request body are built when Invoke runs, and results
    /// flow only as the sequence is enumerated.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GraphNodePathsPoster : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Threading.CancellationToken, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>>
    {
        /// <summary>
        /// Client that supplies Logger, serverInfo and httpPostAsync.
        /// </summary>
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// Ids exactly as the caller gave them, duplicates included.
        /// </summary>
        public global::System.Collections.Immutable.ImmutableArray<int> nodeIds;

        /// <summary>
        /// Span that receives the set size here and the result count at the end of the stream.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphNodePathsPoster(Vallavan.Graph.Server.GraphHttpClient client, global::System.Collections.Immutable.ImmutableArray<int> nodeIds, global::System.Diagnostics.Activity span)
        {
            this.Client = client;
            this.nodeIds = nodeIds;
            this.span = span;
        }

        public override global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>
        Invoke(global::System.Threading.CancellationToken cancellationToken)
        {
            // Example: nodeIds [3, 5, 3] give the set {3, 5}. It is tagged as node_ids_set.count =
            // 2, while GraphNodePathsTracer has already tagged node_ids.count = 3.
            global::System.Collections.Generic.HashSet<int> nodeIdSet = new global::System.Collections.Generic.HashSet<int>(global::System.Linq.Enumerable.AsEnumerable<int>(this.nodeIds));
            OpenTelemetryExtensions.SetSpanTag(this.span, "node_ids_set.count", nodeIdSet.Count);

            // Null options mean default serializer settings, so the body is a plain JSON array
            // such as [3,5,3], duplicates included.
            byte[] requestBytes = global::System.Text.Json.JsonSerializer.SerializeToUtf8Bytes<global::System.Collections.Immutable.ImmutableArray<int>>(this.nodeIds, (global::System.Text.Json.JsonSerializerOptions)null);
            // Decoding the bytes back to text costs work, so it happens only when verbose logging
            // is enabled.
            if (this.Client.Logger.IsEnabled(LogEventLevel.Verbose))
            {
                this.Client.Logger.Verbose<string, string>("{Descriptor:l} request content\n{RequestContent}", "GraphHttpClient", global::System.Text.Encoding.UTF8.GetString(requestBytes));
            }
            // The bytes are sent as they are; this content object sets no Content-Type header
            // itself.
            global::System.Net.Http.ByteArrayContent content = new global::System.Net.Http.ByteArrayContent(requestBytes);

            global::FSharp.Control.AsyncSeq.AsyncSeqBuilder obj = global::FSharp.Control.AsyncSeqExtensions.asyncSeq;
            System.Uri requestUri;
            Vallavan.Graph.Server.GraphServerInfo graphServerInfo = this.Client.serverInfo;
            // Same graphNodePath resource as the single-node GET, but reached by POST with the ids
            // in the body.
            requestUri = new global::System.Uri(graphServerInfo.baseUri, global::System.IO.Path.Combine(graphServerInfo.serverGraphUri, "graphNodePath"));
            global::System.Net.Http.HttpContent content1 = content;
            // The deduplicated set, not the original array, goes on to filter the returned paths.
            return obj.Bind<global::System.IO.Stream, global::Vallavan.Graph.GraphNodePath>(this.Client.httpPostAsync(requestUri, content1), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.IO.Stream, global::FSharp.Control.IAsyncEnumerable<Vallavan.Graph.GraphNodePath>>)new GraphNodePathsUsing(this.Client, this.span, cancellationToken, nodeIdSet));
        }
    }
}
