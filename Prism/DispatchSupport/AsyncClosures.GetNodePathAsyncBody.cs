/*
 * Entry body for fetching the path of a single graph node. It opens a span named GetNodePathAsync
 * and runs GraphNodePathTracer under it. The chain then sends a GET to graphNodePath with the node
 * id, parses the whole reply as one JSON document, and builds a GraphNodePath using the caller's
 * isFlowNode predicate.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.Json;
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
    /// Delayed body; the span opens when the async starts.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GetNodePathAsyncBody : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.GraphNodePath>>
    {
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// Node whose path is requested. It is sent as the nodeId query value and tagged as
        /// node.id.
        /// </summary>
        public int nodeId;

        /// <summary>
        /// Predicate passed through unchanged to parseGraphNodePath, which asks it about node ids
        /// while building the path.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<int, bool> isFlowNode;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GetNodePathAsyncBody(Vallavan.Graph.Server.GraphHttpClient client, int nodeId, global::Microsoft.FSharp.Core.FSharpFunc<int, bool> isFlowNode)
        {
            this.Client = client;
            this.nodeId = nodeId;
            this.isFlowNode = isFlowNode;
        }

        public override FSharpAsync<Vallavan.Graph.GraphNodePath>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            global::Microsoft.FSharp.Control.FSharpAsyncBuilder obj = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;

            // A flag below 3 means GraphHttpClient.trace is not assigned yet, and FailStaticInit
            // throws rather than reading it.
            if (Vallavan.Graph.Server.GraphHttpClient.InitializationFlag < 3) global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            global::System.Diagnostics.Activity span = Vallavan.Graph.Server.GraphHttpClient.trace.Info("GetNodePathAsync");
            // Using disposes the span when the path is returned or the request fails.
            return obj.Using<global::System.Diagnostics.Activity, global::Vallavan.Graph.GraphNodePath>(span, (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, FSharpAsync<Vallavan.Graph.GraphNodePath>>)new GraphNodePathTracer(this.Client, this.nodeId, this.isFlowNode));
        }
    }
}
