/*
 * Entry body of a procedural graph search. It opens a span named FindProceduralGraphAsync and
 * returns an async sequence of search results produced under it. ExploreTracer tags the span,
 * ExploreRequest sends the explore request, and the parsers turn each streamed JSON element into a
 * ProceduralGraphSearchResult.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;
using Vallavan.Graph;
using Vallavan.License;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Returns an AsyncSeq, so results arrive as the server's JSON array is read rather than after
    /// the whole body is parsed.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FindProceduralGraphAsyncBody : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.ProceduralGraphSearchResult>>
    {
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// Node the search starts from; sent as startNodeId.
        /// </summary>
        public int originNode;

        /// <summary>
        /// In or Out. Other values fail in ExploreRequest with MatchFailureException.
        /// </summary>
        public FlowDirection direction;

        /// <summary>
        /// Optional cap. None becomes 100000000 in the request.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpOption<int> limit;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal FindProceduralGraphAsyncBody(Vallavan.Graph.Server.GraphHttpClient client, int originNode, FlowDirection direction, global::Microsoft.FSharp.Core.FSharpOption<int> limit)
        {
            this.Client = client;
            this.originNode = originNode;
            this.direction = direction;
            this.limit = limit;
        }

        public override global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.ProceduralGraphSearchResult>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            global::FSharp.Control.AsyncSeq.AsyncSeqBuilder obj = global::FSharp.Control.AsyncSeqExtensions.asyncSeq;

            // A flag below 3 means GraphHttpClient.trace has not been assigned by the static
            // constructor yet, so FailStaticInit throws.
            if (Vallavan.Graph.Server.GraphHttpClient.InitializationFlag < 3) global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            global::System.Diagnostics.Activity span = Vallavan.Graph.Server.GraphHttpClient.trace.Info("FindProceduralGraphAsync");
            // asyncSeq.Using disposes the span when enumeration of the sequence ends or is
            // abandoned. The span stays open while the consumer reads results, so its duration
            // includes the consumer's own pace.
            return obj.Using<global::System.Diagnostics.Activity, global::Vallavan.Graph.ProceduralGraphSearchResult>(span, (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, global::FSharp.Control.IAsyncEnumerable<Vallavan.Graph.ProceduralGraphSearchResult>>)new ExploreTracer(this.Client, this.originNode, this.direction, this.limit));
        }
    }
}
