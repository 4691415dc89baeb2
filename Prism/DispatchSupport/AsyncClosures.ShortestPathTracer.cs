/*
 * Tags the GetShortestPathAsync span with both node ids and the flow detail, then reads the
 * workflow's cancellation token and continues with ShortestPathRequest. GetShortestPathAsyncBody
 * owns the span and disposes it when the id sequence ends.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using FSharp.Control;
using Microsoft.FSharp.Collections;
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
    internal sealed class ShortestPathTracer : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, global::FSharp.Control.IAsyncEnumerable<int>>
    {
        /// <summary>
        /// Client whose server info is tagged and which sends the request.
        /// </summary>
        public Vallavan.Graph.Server.GraphHttpClient Client;

        public int sourceId;

        public int targetId;

        public global::Vallavan.Graph.FlowDetail flowDetail;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ShortestPathTracer(Vallavan.Graph.Server.GraphHttpClient client, int sourceId, int targetId, global::Vallavan.Graph.FlowDetail flowDetail)
        {
            this.Client = client;
            this.sourceId = sourceId;
            this.targetId = targetId;
            this.flowDetail = flowDetail;
        }

        public override global::FSharp.Control.IAsyncEnumerable<int>
        Invoke(global::System.Diagnostics.Activity span)
        {
            // Tags are set before any I/O, so they remain when the request fails.
            this.Client.addServerInfoTags(span);
            OpenTelemetryExtensions.SetSpanTag(span, "source.id", this.sourceId);
            OpenTelemetryExtensions.SetSpanTag(span, "target.id", this.targetId);
            // The flow detail is tagged as a value, so the trace shows which edge labels were
            // followed.
            OpenTelemetryExtensions.SetSpanTag(span, "flow_detail", this.flowDetail);
            // FSharpAsync.CancellationToken yields the token of the enumerating workflow, which
            // then bounds the streaming read.
            return global::FSharp.Control.AsyncSeqExtensions.asyncSeq.Bind<global::System.Threading.CancellationToken, int>(global::Microsoft.FSharp.Control.FSharpAsync.CancellationToken, (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Threading.CancellationToken, global::FSharp.Control.IAsyncEnumerable<int>>)new ShortestPathRequest(this.Client, this.sourceId, this.targetId, this.flowDetail));
        }
    }
}
