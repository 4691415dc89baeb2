/*
 * Constructors for the closures of GraphServerCodeGraphService's asynchronous workflows: stopping
 * the service, collecting and contextualizing node paths, shortest paths, flow searches,
 * procedural results and immediate insights. Each stores the service and the arguments its step
 * needs, such as node ids, progress reporters, trace Activities, options and limits. Reference
 * arguments are kept as the same instances the caller holds, so a progress index cell, a node path
 * list or a span is shared between the closure and its creator. The constructors only assign
 * fields and start no work.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using Vallavan.License;

namespace DispatchSupport;

// The constructors of the service closures that lost theirs: each takes its fields in the order its caller passes them.
internal static partial class AsyncWorkflows
{
    internal sealed partial class NotifyDependenciesAndStop
    {
        /// <summary>
        /// progIndex is an F# ref cell, so an index written through it by this closure is seen by
        /// every other holder of the same cell.
        /// </summary>
        internal NotifyDependenciesAndStop(Vallavan.Graph.Server.GraphServerCodeGraphService @this, IProgress<ProgressInfo> progress, FSharpRef<ProgressIndex> progIndex)
        {
            this.@this = @this;
            this.progress = progress;
            this.progIndex = progIndex;
        }
    }

    internal sealed partial class StopGraphHttpClient
    {
        /// <summary>
        /// Stores the service and the progress reporter; StopSparqlClient below stores the same
        /// pair.
        /// </summary>
        internal StopGraphHttpClient(Vallavan.Graph.Server.GraphServerCodeGraphService @this, IProgress<ProgressInfo> progress)
        {
            this.@this = @this;
            this.progress = progress;
        }
    }

    internal sealed partial class StopSparqlClient
    {
        /// <summary>
        /// Same two fields as StopGraphHttpClient.
        /// </summary>
        internal StopSparqlClient(Vallavan.Graph.Server.GraphServerCodeGraphService @this, IProgress<ProgressInfo> progress)
        {
            this.@this = @this;
            this.progress = progress;
        }
    }

    internal sealed partial class HandleStopError
    {
        /// <summary>
        /// Keeps the caller's Activity instance, so tags set through it land on that same span.
        /// </summary>
        internal HandleStopError(Vallavan.Graph.Server.GraphServerCodeGraphService @this, Activity span)
        {
            this.@this = @this;
            this.span = span;
        }
    }

    internal sealed partial class UseSparqlClientForStop
    {
        /// <summary>
        /// Service and progress reporter, like the other stop steps.
        /// </summary>
        internal UseSparqlClientForStop(Vallavan.Graph.Server.GraphServerCodeGraphService @this, IProgress<ProgressInfo> progress)
        {
            this.@this = @this;
            this.progress = progress;
        }
    }

    internal sealed partial class TryWithStop
    {
        /// <summary>
        /// Stores the async computation itself, not its result; an FSharpAsync runs only when
        /// started, so holding it here starts nothing.
        /// </summary>
        internal TryWithStop(Vallavan.Graph.Server.GraphServerCodeGraphService @this, Activity span, FSharpAsync<Unit> computation)
        {
            this.@this = @this;
            this.span = span;
            this.computation = computation;
        }
    }

    internal sealed partial class StopWithSpan
    {
        /// <summary>
        /// Service and progress reporter.
        /// </summary>
        internal StopWithSpan(Vallavan.Graph.Server.GraphServerCodeGraphService @this, IProgress<ProgressInfo> progress)
        {
            this.@this = @this;
            this.progress = progress;
        }
    }

    internal sealed partial class AwaitServerCompletion
    {
        /// <summary>
        /// AwaitServerCompletion and RaiseStopped below need only the service.
        /// </summary>
        internal AwaitServerCompletion(Vallavan.Graph.Server.GraphServerCodeGraphService @this)
        {
            this.@this = @this;
        }
    }

    internal sealed partial class RaiseStopped
    {
        internal RaiseStopped(Vallavan.Graph.Server.GraphServerCodeGraphService @this)
        {
            this.@this = @this;
        }
    }

    internal sealed partial class CollectNodePath
    {
        /// <summary>
        /// nodePaths is the caller's own List, so any change the closure makes to it is visible to
        /// the caller without copying.
        /// </summary>
        internal CollectNodePath(GraphServerCodeGraphService @this, List<GraphNodePath> nodePaths)
        {
            this.@this = @this;
            this.nodePaths = nodePaths;
        }
    }

    internal sealed partial class CollectNodePathsAsync
    {
        /// <summary>
        /// ImmutableArray is a struct over a backing array, so storing it copies no elements; a
        /// default array (IsDefault) is stored as it is.
        /// </summary>
        internal CollectNodePathsAsync(GraphServerCodeGraphService @this, ImmutableArray<int> nodes)
        {
            this.@this = @this;
            this.nodes = nodes;
        }
    }

    internal sealed partial class ContextualizeCancellation
    {
        /// <summary>
        /// Needs only the service.
        /// </summary>
        internal ContextualizeCancellation(GraphServerCodeGraphService @this)
        {
            this.@this = @this;
        }
    }

    internal sealed partial class UsingNodePathsAsync
    {
        /// <summary>
        /// Same node ids as CollectNodePathsAsync.
        /// </summary>
        internal UsingNodePathsAsync(GraphServerCodeGraphService @this, ImmutableArray<int> nodes)
        {
            this.@this = @this;
            this.nodes = nodes;
        }
    }

    internal sealed partial class ContextualizeNodesTraced
    {
        /// <summary>
        /// nodes is kept as an IEnumerable without being enumerated, so a lazy sequence is
        /// evaluated only when the closure reads it, and again each time it is enumerated.
        /// </summary>
        internal ContextualizeNodesTraced(GraphServerCodeGraphService @this, IEnumerable<int> nodes)
        {
            this.@this = @this;
            this.nodes = nodes;
        }
    }

    internal sealed partial class ShortestPathTraced
    {
        /// <summary>
        /// Stores the two endpoint node ids and the FlowDetail value.
        /// </summary>
        internal ShortestPathTraced(GraphServerCodeGraphService @this, int fromNode, int toNode, FlowDetail flowDetail)
        {
            this.@this = @this;
            this.fromNode = fromNode;
            this.toNode = toNode;
            this.flowDetail = flowDetail;
        }
    }

    internal sealed partial class ContextualizeShortestPath
    {
        /// <summary>
        /// Service and progress reporter only.
        /// </summary>
        internal ContextualizeShortestPath(GraphServerCodeGraphService @this, IProgress<ProgressInfo> progress)
        {
            this.@this = @this;
            this.progress = progress;
        }
    }

    internal sealed partial class ShortestPathWithProgressTraced
    {
        /// <summary>
        /// The fields of ShortestPathTraced plus a progress reporter.
        /// </summary>
        internal ShortestPathWithProgressTraced(GraphServerCodeGraphService @this, int fromNode, int toNode, FlowDetail flowDetail, IProgress<ProgressInfo> progress)
        {
            this.@this = @this;
            this.fromNode = fromNode;
            this.toNode = toNode;
            this.flowDetail = flowDetail;
            this.progress = progress;
        }
    }

    internal sealed partial class CollectProceduralResults
    {
        /// <summary>
        /// limit is an F# option, and None is represented as null, so a null limit here is None.
        /// </summary>
        internal CollectProceduralResults(GraphServerCodeGraphService @this, int originNode, Vallavan.License.FlowDirection direction, FSharpOption<int> limit)
        {
            this.@this = @this;
            this.originNode = originNode;
            this.direction = direction;
            this.limit = limit;
        }
    }

    internal sealed partial class ContextualizeFlowNodes
    {
        /// <summary>
        /// Carries the options and flow node ids together with unlimitedTotal and isLimited,
        /// exactly as its caller passed them.
        /// </summary>
        internal ContextualizeFlowNodes(GraphServerCodeGraphService @this, FindFlowsOptions options, ImmutableArray<int> flowNodeIds, int unlimitedTotal, bool isLimited)
        {
            this.@this = @this;
            this.options = options;
            this.flowNodeIds = flowNodeIds;
            this.unlimitedTotal = unlimitedTotal;
            this.isLimited = isLimited;
        }
    }

    internal sealed partial class MapFlowNodeInfos
    {
        /// <summary>
        /// Service and options; FindInboundFlowsBody below stores the same pair.
        /// </summary>
        internal MapFlowNodeInfos(GraphServerCodeGraphService @this, FindFlowsOptions options)
        {
            this.@this = @this;
            this.options = options;
        }
    }

    internal sealed partial class FindInboundFlowsBody
    {
        internal FindInboundFlowsBody(GraphServerCodeGraphService @this, FindFlowsOptions options)
        {
            this.@this = @this;
            this.options = options;
        }
    }

    internal sealed partial class LogFindFlowsCancelled
    {
        /// <summary>
        /// Needs only the service.
        /// </summary>
        internal LogFindFlowsCancelled(GraphServerCodeGraphService @this)
        {
            this.@this = @this;
        }
    }

    internal sealed partial class FindInboundFlowsScope
    {
        /// <summary>
        /// Service and options.
        /// </summary>
        internal FindInboundFlowsScope(GraphServerCodeGraphService @this, FindFlowsOptions options)
        {
            this.@this = @this;
            this.options = options;
        }
    }

    internal sealed partial class FindFlowsTraced
    {
        /// <summary>
        /// Service and options.
        /// </summary>
        internal FindFlowsTraced(GraphServerCodeGraphService @this, FindFlowsOptions options)
        {
            this.@this = @this;
            this.options = options;
        }
    }

    internal sealed partial class FindFlowsStep
    {
        /// <summary>
        /// Holds the node ids with limit, unlimitedTotal and isLimited; FindFlowsSpanStep below
        /// keeps only the ids and limit.
        /// </summary>
        internal FindFlowsStep(Vallavan.Graph.Server.GraphServerCodeGraphService @this, ImmutableArray<int> flowNodeIds, FSharpOption<int> limit, int unlimitedTotal, bool isLimited)
        {
            this.@this = @this;
            this.flowNodeIds = flowNodeIds;
            this.limit = limit;
            this.unlimitedTotal = unlimitedTotal;
            this.isLimited = isLimited;
        }
    }

    internal sealed partial class FindFlowsSpanStep
    {
        internal FindFlowsSpanStep(Vallavan.Graph.Server.GraphServerCodeGraphService @this, ImmutableArray<int> flowNodeIds, FSharpOption<int> limit)
        {
            this.@this = @this;
            this.flowNodeIds = flowNodeIds;
            this.limit = limit;
        }
    }

    internal sealed partial class ImmediateInsightsCancelHandler
    {
        /// <summary>
        /// Needs only the service.
        /// </summary>
        internal ImmediateInsightsCancelHandler(GraphServerCodeGraphService @this)
        {
            this.@this = @this;
        }
    }

    internal sealed partial class ObjectSymbolUsingBinder
    {
        /// <summary>
        /// Also keeps the ISpecializedCodeGraphService from its caller, alongside the optional
        /// object symbol and the span.
        /// </summary>
        internal ObjectSymbolUsingBinder(GraphServerCodeGraphService @this, FSharpOption<int> objectSymbol, Activity span, ISpecializedCodeGraphService service)
        {
            this.@this = @this;
            this.objectSymbol = objectSymbol;
            this.span = span;
            this.service = service;
        }
    }

    internal sealed partial class ObjectSymbolDelayedFunc
    {
        /// <summary>
        /// The fields of ObjectSymbolUsingBinder without the specialized service.
        /// </summary>
        internal ObjectSymbolDelayedFunc(GraphServerCodeGraphService @this, FSharpOption<int> objectSymbol, Activity span)
        {
            this.@this = @this;
            this.objectSymbol = objectSymbol;
            this.span = span;
        }
    }

    internal sealed partial class ObjectSymbolSpanHandler
    {
        /// <summary>
        /// The service and the optional object symbol, which is null when it is None.
        /// </summary>
        internal ObjectSymbolSpanHandler(GraphServerCodeGraphService @this, FSharpOption<int> objectSymbol)
        {
            this.@this = @this;
            this.objectSymbol = objectSymbol;
        }
    }

    internal sealed partial class LogProceduralCancelled
    {
        /// <summary>
        /// Needs only the service.
        /// </summary>
        internal LogProceduralCancelled(GraphServerCodeGraphService @this)
        {
            this.@this = @this;
        }
    }

    internal sealed partial class UsingProceduralResults
    {
        /// <summary>
        /// Same four fields, in the same order, as CollectProceduralResults; SearchTelemetryBinder
        /// and SearchUsingSpanBinder below take them too.
        /// </summary>
        internal UsingProceduralResults(GraphServerCodeGraphService @this, int originNode, Vallavan.License.FlowDirection direction, FSharpOption<int> limit)
        {
            this.@this = @this;
            this.originNode = originNode;
            this.direction = direction;
            this.limit = limit;
        }
    }

    internal sealed partial class SearchTelemetryBinder
    {
        internal SearchTelemetryBinder(GraphServerCodeGraphService @this, int originNode, FlowDirection direction, FSharpOption<int> limit)
        {
            this.@this = @this;
            this.originNode = originNode;
            this.direction = direction;
            this.limit = limit;
        }
    }

    internal sealed partial class FindShortestPathWorkflow
    {
        /// <summary>
        /// Same fields and order as ShortestPathWithProgressTraced.
        /// </summary>
        internal FindShortestPathWorkflow(GraphServerCodeGraphService @this, int fromNode, int toNode, FlowDetail flowDetail, IProgress<ProgressInfo> progress)
        {
            this.@this = @this;
            this.fromNode = fromNode;
            this.toNode = toNode;
            this.flowDetail = flowDetail;
            this.progress = progress;
        }
    }

    internal sealed partial class SearchUsingSpanBinder
    {
        internal SearchUsingSpanBinder(GraphServerCodeGraphService @this, int originNode, FlowDirection direction, FSharpOption<int> limit)
        {
            this.@this = @this;
            this.originNode = originNode;
            this.direction = direction;
            this.limit = limit;
        }
    }

    internal sealed partial class FindImmediateInsightsWorkflow
    {
        /// <summary>
        /// Service and optional object symbol, like ObjectSymbolSpanHandler.
        /// </summary>
        internal FindImmediateInsightsWorkflow(GraphServerCodeGraphService @this, FSharpOption<int> objectSymbol)
        {
            this.@this = @this;
            this.objectSymbol = objectSymbol;
        }
    }

    internal sealed partial class StopAsyncBody
    {
        /// <summary>
        /// Service and progress reporter, like the stop steps above.
        /// </summary>
        internal StopAsyncBody(Vallavan.Graph.Server.GraphServerCodeGraphService @this, IProgress<ProgressInfo> progress)
        {
            this.@this = @this;
            this.progress = progress;
        }
    }

    internal sealed partial class ToFindFlowsResultSetTraced
    {
        /// <summary>
        /// Same fields as FindFlowsSpanStep: node ids and limit.
        /// </summary>
        internal ToFindFlowsResultSetTraced(GraphServerCodeGraphService @this, ImmutableArray<int> flowNodeIds, FSharpOption<int> limit)
        {
            this.@this = @this;
            this.flowNodeIds = flowNodeIds;
            this.limit = limit;
        }
    }

    internal sealed partial class FindFlowsAsyncEntry
    {
        /// <summary>
        /// Service and options.
        /// </summary>
        internal FindFlowsAsyncEntry(GraphServerCodeGraphService @this, FindFlowsOptions options)
        {
            this.@this = @this;
            this.options = options;
        }
    }

    internal sealed partial class ContextualizeNodesWorkflow
    {
        /// <summary>
        /// Like ContextualizeNodesTraced, keeps the node sequence unevaluated.
        /// </summary>
        internal ContextualizeNodesWorkflow(GraphServerCodeGraphService @this, IEnumerable<int> nodes)
        {
            this.@this = @this;
            this.nodes = nodes;
        }
    }

    internal sealed partial class FindContextFreeShortestPathWorkflow
    {
        /// <summary>
        /// The fields of ShortestPathTraced, with no progress reporter.
        /// </summary>
        internal FindContextFreeShortestPathWorkflow(GraphServerCodeGraphService @this, int fromNode, int toNode, FlowDetail flowDetail)
        {
            this.@this = @this;
            this.fromNode = fromNode;
            this.toNode = toNode;
            this.flowDetail = flowDetail;
        }
    }
}
