/*
 * Entry body of a shortest-path lookup. It opens a GetShortestPathAsync span and returns the node
 * ids along the path as an async sequence of integers. ShortestPathTracer tags the span;
 * ShortestPathRequest sends the GET and streams the JSON array of ids.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Text.Json;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// The result sequence is lazy and runs the request only when enumerated.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GetShortestPathAsyncBody : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::FSharp.Control.IAsyncEnumerable<int>>
    {
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// Start node; sent as startNodeId.
        /// </summary>
        public int sourceId;

        /// <summary>
        /// End node; sent as endNodeId.
        /// </summary>
        public int targetId;

        /// <summary>
        /// Selects which edge labels the server may follow. Unlike explore and insights, the caller
        /// chooses it.
        /// </summary>
        public global::Vallavan.Graph.FlowDetail flowDetail;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GetShortestPathAsyncBody(Vallavan.Graph.Server.GraphHttpClient client, int sourceId, int targetId, global::Vallavan.Graph.FlowDetail flowDetail)
        {
            this.Client = client;
            this.sourceId = sourceId;
            this.targetId = targetId;
            this.flowDetail = flowDetail;
        }

        public override global::FSharp.Control.IAsyncEnumerable<int>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            global::FSharp.Control.AsyncSeq.AsyncSeqBuilder obj = global::FSharp.Control.AsyncSeqExtensions.asyncSeq;

            // A flag below 3 means GraphHttpClient.trace is unset, and FailStaticInit throws.
            if (Vallavan.Graph.Server.GraphHttpClient.InitializationFlag < 3) global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            global::System.Diagnostics.Activity span = Vallavan.Graph.Server.GraphHttpClient.trace.Info("GetShortestPathAsync");
            // asyncSeq.Using disposes the span when enumeration of the id sequence ends.
            return obj.Using<global::System.Diagnostics.Activity, int>(span, (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, global::FSharp.Control.IAsyncEnumerable<int>>)new ShortestPathTracer(this.Client, this.sourceId, this.targetId, this.flowDetail));
        }
    }
}
