/*
 * Tags the span with server info, reads the workflow's cancellation token and continues with
 * InsightsRequest. InsightsTracer delays it behind its object-node tagging step.
 */
using System.Collections.Frozen;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using static System.Collections.Frozen.FrozenSet;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Delayed, so the tags are written when this step actually runs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InsightsTracerSetup : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>
    {
        /// <summary>
        /// Client whose server info is tagged and which sends the request.
        /// </summary>
        public Vallavan.Graph.Server.GraphHttpClient Client;

        public global::Microsoft.FSharp.Core.FSharpOption<int> objectNodeId;

        /// <summary>
        /// Span passed on so InsightsRequest can tag request_uri.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InsightsTracerSetup(Vallavan.Graph.Server.GraphHttpClient client, global::Microsoft.FSharp.Core.FSharpOption<int> objectNodeId, global::System.Diagnostics.Activity span)
        {
            this.Client = client;
            this.objectNodeId = objectNodeId;
            this.span = span;
        }

        public override FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // Server info is tagged before any request work, so it is on the span even when the
            // GET fails.
            this.Client.addServerInfoTags(this.span);
            // Token of the workflow running this async.
            FSharpAsync<global::System.Threading.CancellationToken> computation = global::Microsoft.FSharp.Control.FSharpAsync.CancellationToken;
            // Receives the token and sends the request.
            FSharpFunc<global::System.Threading.CancellationToken, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> binder = new InsightsRequest(this.Client, this.objectNodeId, this.span);

            // InsightsTokenBinder reads the token, then runs the request with it.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.ContextFreeImmediateInsights>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.ContextFreeImmediateInsights>, global::Microsoft.FSharp.Control.AsyncReturn>)new InsightsTokenBinder(computation, binder));
        }
    }
}
