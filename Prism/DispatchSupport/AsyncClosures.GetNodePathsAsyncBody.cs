/*
 * Entry body for fetching the paths of many nodes in one request. It opens a GetNodePathsAsync
 * span and returns an async sequence of GraphNodePath values produced under it.
 * GraphNodePathsTracer and GraphNodePathsPoster post the ids; GraphNodePathDeserializer then
 * streams, filters and counts the returned paths.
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
    /// Invoke builds a lazy sequence; the POST is sent only when the sequence is enumerated.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GetNodePathsAsyncBody : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>>
    {
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// Ids to request. Duplicates are kept in the request body and removed only in the set used
        /// for filtering.
        /// </summary>
        public global::System.Collections.Immutable.ImmutableArray<int> nodeIds;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GetNodePathsAsyncBody(Vallavan.Graph.Server.GraphHttpClient client, global::System.Collections.Immutable.ImmutableArray<int> nodeIds)
        {
            this.Client = client;
            this.nodeIds = nodeIds;
        }

        public override global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            global::FSharp.Control.AsyncSeq.AsyncSeqBuilder obj = global::FSharp.Control.AsyncSeqExtensions.asyncSeq;

            // A flag below 3 means GraphHttpClient.trace is not yet assigned, so FailStaticInit
            // throws.
            if (Vallavan.Graph.Server.GraphHttpClient.InitializationFlag < 3) global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            global::System.Diagnostics.Activity span = Vallavan.Graph.Server.GraphHttpClient.trace.Info("GetNodePathsAsync");
            // asyncSeq.Using keeps the span open until enumeration ends. The results.path.count
            // tag, written at the end of the stream, therefore lands on a span that is still live.
            return obj.Using<global::System.Diagnostics.Activity, global::Vallavan.Graph.GraphNodePath>(span, (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, global::FSharp.Control.IAsyncEnumerable<Vallavan.Graph.GraphNodePath>>)new GraphNodePathsTracer(this.Client, this.nodeIds));
        }
    }
}
