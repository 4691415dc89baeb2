/*
 * Tags the GetNodePathsAsync span with server info and the number of requested ids, then obtains
 * the workflow's cancellation token and continues with GraphNodePathsPoster. GetNodePathsAsyncBody
 * owns the span and disposes it when the sequence ends.
 */
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;
using Vallavan.Basis;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoked by asyncSeq.Using with the span.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GraphNodePathsTracer : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>>
    {
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// Requested ids, forwarded unchanged.
        /// </summary>
        public global::System.Collections.Immutable.ImmutableArray<int> nodeIds;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphNodePathsTracer(Vallavan.Graph.Server.GraphHttpClient client, global::System.Collections.Immutable.ImmutableArray<int> nodeIds)
        {
            this.Client = client;
            this.nodeIds = nodeIds;
        }

        public override global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>
        Invoke(global::System.Diagnostics.Activity span)
        {
            // Tags are set before the POST, so they remain even if it fails.
            this.Client.addServerInfoTags(span);
            // Counts ids as given, duplicates included; [3, 5, 3] is tagged as 3.
            OpenTelemetryExtensions.SetSpanTag(span, "node_ids.count", this.nodeIds.Length);

            // asyncSeq.Bind reads the enumerating workflow's token and then continues with the
            // poster's sequence.
            return global::FSharp.Control.AsyncSeqExtensions.asyncSeq.Bind<global::System.Threading.CancellationToken, global::Vallavan.Graph.GraphNodePath>(global::Microsoft.FSharp.Control.FSharpAsync.CancellationToken, (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Threading.CancellationToken, global::FSharp.Control.IAsyncEnumerable<Vallavan.Graph.GraphNodePath>>)new GraphNodePathsPoster(this.Client, this.nodeIds, span));
        }
    }
}
