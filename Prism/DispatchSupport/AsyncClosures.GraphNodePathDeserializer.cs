/*
 * Turns the response stream of a multi-node path request into an async sequence of GraphNodePath
 * values, keeps only paths the node-id filter accepts, and records how many were yielded. JSON
 * array elements are streamed with the client's serializer options and parsed by
 * parseGraphNodePathsAsync with a NodeIdFilter. Each path then passes through
 * GraphNodePathCombiner for counting, and ResultsPathCountRecorder writes the total to the span at
 * the end.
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
    /// GraphNodePathsUsing calls it inside asyncSeq.Using, so the stream is disposed when this
    /// sequence ends.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GraphNodePathDeserializer : global::Microsoft.FSharp.Core.FSharpFunc<global::System.IO.Stream, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>>
    {
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// Span that receives results.path.count once the stream is exhausted.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        /// <summary>
        /// Stops the streaming JSON read when cancelled.
        /// </summary>
        public global::System.Threading.CancellationToken cancellationToken;

        /// <summary>
        /// Distinct requested ids. parseGraphNodePathsAsync sees them only through NodeIdFilter.
        /// </summary>
        public global::System.Collections.Generic.HashSet<int> nodeIdSet;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphNodePathDeserializer(Vallavan.Graph.Server.GraphHttpClient client, global::System.Diagnostics.Activity span, global::System.Threading.CancellationToken cancellationToken, global::System.Collections.Generic.HashSet<int> nodeIdSet)
        {
            this.Client = client;
            this.span = span;
            this.cancellationToken = cancellationToken;
            this.nodeIdSet = nodeIdSet;
        }

        public override global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>
        Invoke(global::System.IO.Stream responseStream)
        {
            // InitializationFlag reaches 5 only after jsonSerializerOptions is assigned in the
            // static constructor of AsyncClosures. Below 5 the options may still be unset, so
            // FailStaticInit throws.
            if (Vallavan.Graph.Server.GraphHttpClient.InitializationFlag < 5) global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            // DeserializeAsyncEnumerable reads a top-level JSON array one element at a time, so
            // the whole body is never buffered. A body that is not an array fails when the
            // sequence is read.
            global::FSharp.Control.IAsyncEnumerable<global::System.Text.Json.JsonElement> elements = global::FSharp.Control.AsyncSeqInterop.ofAsyncEnum<global::System.Text.Json.JsonElement>(global::System.Text.Json.JsonSerializer.DeserializeAsyncEnumerable<global::System.Text.Json.JsonElement>(responseStream, Vallavan.Graph.Server.GraphHttpClient.jsonSerializerOptions, this.cancellationToken));
            // Fresh counter per response, starting at 0.
            global::Microsoft.FSharp.Core.FSharpRef<int> counter = new global::Microsoft.FSharp.Core.FSharpRef<int>(0);

            // Combine yields all filtered paths first and only then runs the delayed recorder, so
            // results.path.count is written once the stream is fully read. With 3 accepted paths
            // the tag is 3. If enumeration stops early, the tag is never written.
            return global::FSharp.Control.AsyncSeqExtensions.asyncSeq.Combine<global::Vallavan.Graph.GraphNodePath>(global::FSharp.Control.AsyncSeq.collect<global::Vallavan.Graph.GraphNodePath, global::Vallavan.Graph.GraphNodePath>((global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Graph.GraphNodePath, global::FSharp.Control.IAsyncEnumerable<Vallavan.Graph.GraphNodePath>>)new GraphNodePathCombiner(this.Client, counter), Vallavan.Graph.Server.GraphServiceJsonParser.parseGraphNodePathsAsync(elements, new NodeIdFilter(this.nodeIdSet))), global::FSharp.Control.AsyncSeqExtensions.asyncSeq.Delay<global::Vallavan.Graph.GraphNodePath>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::FSharp.Control.IAsyncEnumerable<Vallavan.Graph.GraphNodePath>>)new ResultsPathCountRecorder(this.span, counter)));
        }
    }
}
