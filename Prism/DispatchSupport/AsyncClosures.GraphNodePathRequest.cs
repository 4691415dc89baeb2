/*
 * Sends the GET for a single node's path and arranges for the reply to be parsed.
 * GraphNodePathTracer calls it with the workflow's cancellation token. It builds the graphNodePath
 * URI with the node id, takes httpGetAsync's stream async, and binds that stream to
 * GraphNodePathStreamUsing, which disposes it after parsing.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;
using Vallavan.Basis;
using static Vallavan.Basis.IoPath;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Basis.PrismActivitySources;
using static Vallavan.Graph.RdfNamespaces;
using static Vallavan.Graph.Server.GraphServiceJsonParser;
using PredicateWithin_ = System.Func<int, bool>;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoked by CancellationTokenPathBinder with the token of the running workflow.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GraphNodePathRequest : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Threading.CancellationToken, FSharpAsync<Vallavan.Graph.GraphNodePath>>
    {
        /// <summary>
        /// Client supplying serverInfo and httpGetAsync.
        /// </summary>
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// Node whose path is fetched.
        /// </summary>
        public int nodeId;

        /// <summary>
        /// Passed down to GraphNodePathParser unchanged.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<int, bool> isFlowNode;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphNodePathRequest(Vallavan.Graph.Server.GraphHttpClient client, int nodeId, global::Microsoft.FSharp.Core.FSharpFunc<int, bool> isFlowNode)
        {
            this.Client = client;
            this.nodeId = nodeId;
            this.isFlowNode = isFlowNode;
        }

        public override FSharpAsync<Vallavan.Graph.GraphNodePath>
        Invoke(global::System.Threading.CancellationToken cancellationToken)
        {
            System.Uri requestUri;
            Vallavan.Graph.Server.GraphServerInfo graphServerInfo = this.Client.serverInfo;
            // Example: node 42 gives the graphNodePath resource under serverGraphUri, resolved
            // against baseUri, with nodeId=42 added by the &= operator.
            requestUri = UrisModule.op_AmpEquals(new global::System.Uri(graphServerInfo.baseUri, global::System.IO.Path.Combine(graphServerInfo.serverGraphUri, "graphNodePath")), "nodeId", this.nodeId);

            // Async that yields the response stream for this URI.
            FSharpAsync<global::System.IO.Stream> computation = this.Client.httpGetAsync(requestUri);
            // Receives the stream together with the token, so the JSON parse can be cancelled as
            // well.
            FSharpFunc<global::System.IO.Stream, FSharpAsync<Vallavan.Graph.GraphNodePath>> binder = new GraphNodePathStreamUsing(this.isFlowNode, cancellationToken);

            // GraphNodePathStreamBinder runs the GET first and calls the binder only with a stream
            // in hand.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.GraphNodePath>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.GraphNodePath>, global::Microsoft.FSharp.Control.AsyncReturn>)new GraphNodePathStreamBinder(computation, binder));
        }
    }
}
