/*
 * Final parsing step of a single-node path request. It takes the fully parsed JSON document and
 * builds a GraphNodePath from its root element, using the caller's isFlowNode predicate.
 * GraphNodePathStreamParser reaches it through JsonDocumentBinder once the stream has been parsed.
 */
using System;
using System.Collections.Generic;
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
    /// Invoked with the parsed document after JsonDocumentBinder's Bind.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GraphNodePathParser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.JsonDocument, FSharpAsync<Vallavan.Graph.GraphNodePath>>
    {
        /// <summary>
        /// Predicate passed to parseGraphNodePath, unchanged from GetNodePathAsyncBody.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<int, bool> isFlowNode;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphNodePathParser(global::Microsoft.FSharp.Core.FSharpFunc<int, bool> isFlowNode)
        {
            this.isFlowNode = isFlowNode;
        }

        public override FSharpAsync<Vallavan.Graph.GraphNodePath>
        Invoke(global::System.Text.Json.JsonDocument document)
        {
            // A new, empty node dictionary per document, which parseGraphNodePath may fill while
            // building the path. It is not kept after the call, so no state carries over between
            // requests.
            global::System.Collections.Generic.Dictionary<int, global::Vallavan.Graph.GraphNode> nodes = new global::System.Collections.Generic.Dictionary<int, global::Vallavan.Graph.GraphNode>();
            // Parsing runs synchronously inside Invoke, so an exception from it fails the async at
            // this step.
            global::Vallavan.Graph.GraphNodePath result = Vallavan.Graph.Server.GraphServiceJsonParser.parseGraphNodePath(document.RootElement, this.isFlowNode, nodes);
            // GraphNodePathReturn completes the async with the path already built; no further work
            // is done.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.GraphNodePath>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.GraphNodePath>, global::Microsoft.FSharp.Control.AsyncReturn>)new GraphNodePathReturn(result));
        }
    }
}
