/*
 * Tags the FindProceduralGraphAsync span with the search inputs, then fetches the workflow's
 * cancellation token and continues with ExploreRequest. It sits between
 * FindProceduralGraphAsyncBody, which owns the span, and ExploreRequest, which performs the
 * request.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using FSharp.Control;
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
    /// Receives the span opened by FindProceduralGraphAsyncBody. The Using in that body disposes
    /// the span, not this class.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExploreTracer : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.ProceduralGraphSearchResult>>
    {
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// Node the search starts from; tagged here as origin.id and sent as startNodeId.
        /// </summary>
        public int originNode;

        public FlowDirection direction;

        /// <summary>
        /// Optional result cap. It is tagged only when present and forwarded unchanged.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpOption<int> limit;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ExploreTracer(Vallavan.Graph.Server.GraphHttpClient client, int originNode, FlowDirection direction, global::Microsoft.FSharp.Core.FSharpOption<int> limit)
        {
            this.Client = client;
            this.originNode = originNode;
            this.direction = direction;
            this.limit = limit;
        }

        public override global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.ProceduralGraphSearchResult>
        Invoke(global::System.Diagnostics.Activity span)
        {
            // Tags are set before any request work, so they are on the span even when the request
            // later fails.
            this.Client.addServerInfoTags(span);
            OpenTelemetryExtensions.SetSpanTag(span, "origin.id", this.originNode);
            OpenTelemetryExtensions.SetSpanTag(span, "direction", this.direction);
            // SetSpanTagIfSome leaves the limit tag off for None rather than writing a default.
            // The 100000000 chosen later in ExploreRequest therefore never shows up on the span.
            OpenTelemetryExtensions.SetSpanTagIfSome<int>(span, "limit", this.limit);

            // FSharpAsync.CancellationToken yields the token of the workflow enumerating this
            // sequence. Cancelling that enumeration therefore also stops the JSON streaming that
            // ExploreRequest sets up.
            return global::FSharp.Control.AsyncSeqExtensions.asyncSeq.Bind<global::System.Threading.CancellationToken, global::Vallavan.Graph.ProceduralGraphSearchResult>(global::Microsoft.FSharp.Control.FSharpAsync.CancellationToken, (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Threading.CancellationToken, global::FSharp.Control.IAsyncEnumerable<Vallavan.Graph.ProceduralGraphSearchResult>>)new ExploreRequest(this.Client, this.originNode, this.direction, this.limit, span));
        }
    }
}
