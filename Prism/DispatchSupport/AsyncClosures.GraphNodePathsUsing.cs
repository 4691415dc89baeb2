/*
 * Makes sure the response stream of a multi-node path request is disposed once its results have
 * been read, and hands the stream to GraphNodePathDeserializer. GraphNodePathsPoster binds it to
 * the POST's response stream.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoked by asyncSeq.Bind once the POST has returned a stream.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GraphNodePathsUsing : global::Microsoft.FSharp.Core.FSharpFunc<global::System.IO.Stream, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>>
    {
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// Passed on for the result-count tag.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        /// <summary>
        /// Passed on to stop the streaming JSON read.
        /// </summary>
        public global::System.Threading.CancellationToken cancellationToken;

        /// <summary>
        /// Passed on for filtering parsed paths.
        /// </summary>
        public global::System.Collections.Generic.HashSet<int> nodeIdSet;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphNodePathsUsing(Vallavan.Graph.Server.GraphHttpClient client, global::System.Diagnostics.Activity span, global::System.Threading.CancellationToken cancellationToken, global::System.Collections.Generic.HashSet<int> nodeIdSet)
        {
            this.Client = client;
            this.span = span;
            this.cancellationToken = cancellationToken;
            this.nodeIdSet = nodeIdSet;
        }

        public override global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>
        Invoke(global::System.IO.Stream responseStream)
        {
            // asyncSeq.Using disposes the stream when the sequence finishes or its enumeration is
            // disposed, so the stream stays open for as long as results are still being read.
            return global::FSharp.Control.AsyncSeqExtensions.asyncSeq.Using<global::System.IO.Stream, global::Vallavan.Graph.GraphNodePath>(responseStream, (global::Microsoft.FSharp.Core.FSharpFunc<global::System.IO.Stream, global::FSharp.Control.IAsyncEnumerable<Vallavan.Graph.GraphNodePath>>)new GraphNodePathDeserializer(this.Client, this.span, this.cancellationToken, this.nodeIdSet));
        }
    }
}
