/*
 * Function objects that the F# async and AsyncSeq runtimes invoke to run graph-service queries:
 * turning node ids into a forest of node paths, streaming a shortest path with or without
 * node-path context and progress, and streaming procedural search results. Each workflow class
 * checks static initialization, opens a trace Activity with Using, and hands off to a traced class
 * that tags the span, calls the graph client and chains further closures. For forests, the same
 * List instance is passed to CollectNodePath and to ForestFromNodePaths. Because of the bind
 * order, that list is turned into a forest only after the node-path iteration finishes.
 * Disposables from Using (spans, cancellation registrations) are released when the inner
 * computation or sequence ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using FSharp.Control;
using Vallavan.Basis;
using Vallavan.Graph;
using Vallavan.Graph.Server;

namespace DispatchSupport;

internal static partial class AsyncWorkflows
{
  [Serializable]
  internal sealed partial class DefaultUnitStep : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    /// <summary>
    /// Ignores its argument and returns an async that completes with unit, so binding an iteration
    /// to it yields a plain unit result.
    /// </summary>
    public override FSharpAsync<Unit>
    Invoke (Unit unitVar)
    {
      return AsyncPrimitives.MakeAsync<Unit> (ReturnUnit.Instance);
    }

    /// <summary>
    /// Has no state, so one shared instance serves every bind.
    /// </summary>
    internal static readonly DefaultUnitStep Instance = new DefaultUnitStep ();
  }

  /// <summary>
  /// Activation body that runs computation and then passes its unit result to binder, all within
  /// the caller's activation context; MakeAsync wraps it into an FSharpAsync.
  /// </summary>
  [Serializable]
  internal sealed class BindUnitAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
  {
    public FSharpAsync<Unit> computation;
    public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

    internal BindUnitAsync (FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
    {
      this.computation = computation;
      this.binder = binder;
    }

    public override AsyncReturn
    Invoke (AsyncActivation<Unit> ctxt)
    {
      return AsyncPrimitives.Bind<Unit, Unit> (ctxt, computation, binder);
    }
  }

  /// <summary>
  /// Activation body that completes at once by handing the stored forest to the context's success
  /// continuation.
  /// </summary>
  [Serializable]
  internal sealed class ForestActivation : FSharpFunc<AsyncActivation<Forest<int, GraphNode>>, AsyncReturn>
  {
    public Forest<int, GraphNode> forest;

    internal ForestActivation (Forest<int, GraphNode> forest)
    {
      this.forest = forest;
    }

    public override AsyncReturn
    Invoke (AsyncActivation<Forest<int, GraphNode>> ctxt)
    {
      return AsyncActivation<Forest<int, GraphNode>>.Success (ctxt, forest);
    }
  }

  /// <summary>
  /// Builds the forest only when invoked, not when constructed. Because it is passed to Delay, it
  /// reads nodePaths when the delayed step starts, which is after collection has filled the list.
  /// </summary>
  [Serializable]
  internal sealed class ForestFromNodePaths : FSharpFunc<Unit, FSharpAsync<Forest<int, GraphNode>>>
  {
    public List<GraphNodePath> nodePaths;

    internal ForestFromNodePaths (List<GraphNodePath> nodePaths)
    {
      this.nodePaths = nodePaths;
    }

    public override FSharpAsync<Forest<int, GraphNode>>
    Invoke (Unit unitVar)
    {
      Forest<int, GraphNode> forest = GraphNodeForestTranslation.graphNodePathsToForest (nodePaths);
      return AsyncPrimitives.MakeAsync<Forest<int, GraphNode>> (new ForestActivation (forest));
    }
  }

  /// <summary>
  /// Ignores the unit from the preceding step and continues with the stored forest computation,
  /// letting BindForestAsync go from a unit result to a forest result.
  /// </summary>
  [Serializable]
  internal sealed class ReturnForestComputation : FSharpFunc<Unit, FSharpAsync<Forest<int, GraphNode>>>
  {
    public FSharpAsync<Forest<int, GraphNode>> computation2;

    internal ReturnForestComputation (FSharpAsync<Forest<int, GraphNode>> computation2)
    {
      this.computation2 = computation2;
    }

    public override FSharpAsync<Forest<int, GraphNode>>
    Invoke (Unit unitVar0)
    {
      return computation2;
    }
  }

  /// <summary>
  /// Activation body that runs the unit-returning computation1 (node-path collection) and then
  /// part2, whose forest becomes the overall result.
  /// </summary>
  [Serializable]
  internal sealed class BindForestAsync : FSharpFunc<AsyncActivation<Forest<int, GraphNode>>, AsyncReturn>
  {
    public FSharpAsync<Unit> computation1;
    public FSharpFunc<Unit, FSharpAsync<Forest<int, GraphNode>>> part2;

    internal BindForestAsync (FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Forest<int, GraphNode>>> part2)
    {
      this.computation1 = computation1;
      this.part2 = part2;
    }

    public override AsyncReturn
    Invoke (AsyncActivation<Forest<int, GraphNode>> ctxt)
    {
      return AsyncPrimitives.Bind<Forest<int, GraphNode>, Unit> (ctxt, computation1, part2);
    }
  }

  [Serializable]
  internal sealed partial class CollectNodePathsAsync : FSharpFunc<IDisposable, FSharpAsync<Forest<int, GraphNode>>>
  {
    public GraphServerCodeGraphService @this;
    public ImmutableArray<int> nodes;

    /// <summary>
    /// The disposable parameter is not used here; UsingNodePathsAsync owns its disposal.
    /// </summary>
    public override FSharpAsync<Forest<int, GraphNode>>
    Invoke (IDisposable _)
    {
      // Shared buffer: CollectNodePath receives it during iteration and ForestFromNodePaths later
      // reads it to build the forest.
      var nodePaths = new List<GraphNodePath> ();
      FSharpAsync<Unit> collected;
      // With no node ids the graph client is never called; Zero completes with unit and the forest
      // is built from the empty list.
      if (nodes.Length > 0)
      {
        FSharpAsync<Unit> iteration = AsyncSeq.iter<GraphNodePath> (new CollectNodePath (this.@this, nodePaths), this.@this.graphClient.GetNodePathsAsync (nodes));
        collected = AsyncPrimitives.MakeAsync<Unit> (new BindUnitAsync (iteration, DefaultUnitStep.Instance));
      }
      else
      {
        collected = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero ();
      }

      // Delay keeps graphNodePathsToForest from running now. Built eagerly, it would see the list
      // before any path was collected.
      FSharpAsync<Forest<int, GraphNode>> toForest = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Forest<int, GraphNode>> (new ForestFromNodePaths (nodePaths));
      FSharpFunc<Unit, FSharpAsync<Forest<int, GraphNode>>> part2 = new ReturnForestComputation (toForest);
      return AsyncPrimitives.MakeAsync<Forest<int, GraphNode>> (new BindForestAsync (collected, part2));
    }
  }

  [Serializable]
  internal sealed partial class UsingNodePathsAsync : FSharpFunc<IDisposable, FSharpAsync<Forest<int, GraphNode>>>
  {
    public GraphServerCodeGraphService @this;
    public ImmutableArray<int> nodes;

    public override FSharpAsync<Forest<int, GraphNode>>
    Invoke (IDisposable disposable)
    {
      // Using disposes the cancellation registration when the forest computation finishes, fails
      // or is cancelled.
      return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<IDisposable, Forest<int, GraphNode>> (disposable, new CollectNodePathsAsync (this.@this, nodes));
    }
  }

  /// <summary>
  /// Activation body that awaits the IDisposable computation and passes it to binder, whose forest
  /// becomes the result.
  /// </summary>
  [Serializable]
  internal sealed class BindDisposableAsync : FSharpFunc<AsyncActivation<Forest<int, GraphNode>>, AsyncReturn>
  {
    public FSharpAsync<IDisposable> computation;
    public FSharpFunc<IDisposable, FSharpAsync<Forest<int, GraphNode>>> binder;

    internal BindDisposableAsync (FSharpAsync<IDisposable> computation, FSharpFunc<IDisposable, FSharpAsync<Forest<int, GraphNode>>> binder)
    {
      this.computation = computation;
      this.binder = binder;
    }

    public override AsyncReturn
    Invoke (AsyncActivation<Forest<int, GraphNode>> ctxt)
    {
      return AsyncPrimitives.Bind<Forest<int, GraphNode>, IDisposable> (ctxt, computation, binder);
    }
  }

  [Serializable]
  internal sealed partial class ContextualizeNodesTraced : FSharpFunc<Activity, FSharpAsync<Forest<int, GraphNode>>>
  {
    public GraphServerCodeGraphService @this;
    public IEnumerable<int> nodes;

    public override FSharpAsync<Forest<int, GraphNode>>
    Invoke (Activity span)
    {
      OpenTelemetryExtensions.SetTag (span, "service.id", ((ICodeGraphService) this.@this).Configuration.Id);
      // Materializes the ids once, so the tag and the later query see the same items; for example,
      // ids {3, 7} give nodes.count 2.
      ImmutableArray<int> nodeArray = ImmutableArray.CreateRange<int> (nodes);
      OpenTelemetryExtensions.SetTag (span, "nodes.count", nodeArray.Length);
      // OnCancel registers ContextualizeCancellation to run if the workflow is cancelled; its
      // IDisposable removes that registration and is disposed through UsingNodePathsAsync.
      FSharpAsync<IDisposable> computation = FSharpAsync.OnCancel (new ContextualizeCancellation (this.@this));
      FSharpFunc<IDisposable, FSharpAsync<Forest<int, GraphNode>>> binder = new UsingNodePathsAsync (this.@this, nodeArray);
      return AsyncPrimitives.MakeAsync<Forest<int, GraphNode>> (new BindDisposableAsync (computation, binder));
    }
  }

  [Serializable]
  internal sealed partial class ContextualizeNodesWorkflow : FSharpFunc<Unit, FSharpAsync<Forest<int, GraphNode>>>
  {
    public GraphServerCodeGraphService @this;
    public IEnumerable<int> nodes;

    public override FSharpAsync<Forest<int, GraphNode>>
    Invoke (Unit unitVar)
    {
      FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
      // A flag below 4 means the static fields, including trace, are not yet initialized;
      // FailStaticInit throws instead of reading them.
      if (GraphServerCodeGraphService.InitializationFlag < 4)
        LanguagePrimitives.IntrinsicFunctions.FailStaticInit ();

      // Using disposes the Activity when the forest computation ends, so the span covers the whole
      // operation including collection.
      return builder.Using<Activity, Forest<int, GraphNode>> (GraphServerCodeGraphService.trace.Info ("ContextualizeNodesAsync"), new ContextualizeNodesTraced (this.@this, nodes));
    }
  }

  /// <summary>
  /// Wraps one node id in a single-item sequence so that collect re-emits each id unchanged.
  /// </summary>
  [Serializable]
  internal sealed class SingletonNodeId : FSharpFunc<int, FSharp.Control.IAsyncEnumerable<int>>
  {
    internal SingletonNodeId ()
    {
    }

    public override FSharp.Control.IAsyncEnumerable<int>
    Invoke (int stepNodeId)
    {
      return AsyncSeq.singleton<int> (stepNodeId);
    }

    internal static readonly SingletonNodeId Instance = new SingletonNodeId ();
  }

  [Serializable]
  internal sealed partial class ShortestPathTraced : FSharpFunc<Activity, FSharp.Control.IAsyncEnumerable<int>>
  {
    public GraphServerCodeGraphService @this;
    public int fromNode;
    public int toNode;
    public FlowDetail flowDetail;

    public override FSharp.Control.IAsyncEnumerable<int>
    Invoke (Activity span)
    {
      OpenTelemetryExtensions.SetTag (span, "service.id", ((ICodeGraphService) this.@this).Configuration.Id);
      OpenTelemetryExtensions.SetTag (span, "source.id", fromNode);
      OpenTelemetryExtensions.SetTag (span, "target.id", toNode);
      OpenTelemetryExtensions.SetTag (span, "requested_flow_detail", flowDetail);
      // The requested detail is capped by the configured maximum; both the requested and the
      // applied value are tagged so they can be compared on the span.
      FlowDetail usedFlowDetail = this.@this.config.MaxFlowDetail.Limit (flowDetail);
      OpenTelemetryExtensions.SetTag (span, "using_flow_detail", usedFlowDetail);
      this.@this.Logger.Debug<string, int, int> ("{Descriptor:l} finding shortest path from {FromNode} => {ToNode}", this.@this.Descriptor, fromNode, toNode);
      // Collecting through singletons re-yields the client's ids in order, as a sequence consumed
      // inside the span's Using scope.
      return AsyncSeq.collect<int, int> (SingletonNodeId.Instance, this.@this.graphClient.GetShortestPathAsync (fromNode, toNode, usedFlowDetail));
    }
  }

  [Serializable]
  internal sealed partial class FindContextFreeShortestPathWorkflow : FSharpFunc<Unit, FSharp.Control.IAsyncEnumerable<int>>
  {
    public GraphServerCodeGraphService @this;
    public int fromNode;
    public int toNode;
    public FlowDetail flowDetail;

    public override FSharp.Control.IAsyncEnumerable<int>
    Invoke (Unit unitVar)
    {
      AsyncSeq.AsyncSeqBuilder builder = AsyncSeqExtensions.asyncSeq;
      if (GraphServerCodeGraphService.InitializationFlag < 4)
        LanguagePrimitives.IntrinsicFunctions.FailStaticInit ();

      // Using disposes the Activity once the caller stops or finishes enumerating the path.
      return builder.Using<Activity, int> (GraphServerCodeGraphService.trace.Info ("FindContextFreeShortestPathToDeclarationAsync"), new ShortestPathTraced (this.@this, fromNode, toNode, flowDetail));
    }
  }

  /// <summary>
  /// Runs after the node paths have been yielded; it reports the last progress step and adds no
  /// items.
  /// </summary>
  [Serializable]
  internal sealed class ReportContextualizedPath : FSharpFunc<Unit, FSharp.Control.IAsyncEnumerable<GraphNodePath>>
  {
    public IProgress<ProgressInfo> progress;

    internal ReportContextualizedPath (IProgress<ProgressInfo> progress)
    {
      this.progress = progress;
    }

    public override FSharp.Control.IAsyncEnumerable<GraphNodePath>
    Invoke (Unit unitVar)
    {
      // Progress uses indices 0, 1 and 2 against a total of 2, so this call marks completion.
      progress.Report (new ProgressInfo ("Contextualized shortest path", new ProgressIndex(2u, FSharpValueOption<uint>.NewValueSome(2u))));
      return AsyncSeq.empty<GraphNodePath> ();
    }
  }

  [Serializable]
  internal sealed partial class ContextualizeShortestPath : FSharpFunc<FSharpList<int>, FSharp.Control.IAsyncEnumerable<GraphNodePath>>
  {
    public GraphServerCodeGraphService @this;
    public IProgress<ProgressInfo> progress;

    public override FSharp.Control.IAsyncEnumerable<GraphNodePath>
    Invoke (FSharpList<int> shortestPathNodeIds)
    {
      // Receives the whole shortest path at once, as GetNodePathsAsync takes every id in one
      // array.
      ImmutableArray<int> nodeIds = ImmutableArray.CreateRange<int> (shortestPathNodeIds);
      progress.Report (new ProgressInfo ("Contextualizing shortest path", new ProgressIndex(1u, FSharpValueOption<uint>.NewValueSome(2u))));
      // Combine yields all node paths first, then the delayed report, so "Contextualized" is
      // reported only after the path stream is exhausted.
      return AsyncSeqExtensions.asyncSeq.Combine<GraphNodePath> (this.@this.graphClient.GetNodePathsAsync (nodeIds), AsyncSeqExtensions.asyncSeq.Delay<GraphNodePath> (new ReportContextualizedPath (progress)));
    }
  }

  [Serializable]
  internal sealed partial class ShortestPathWithProgressTraced : FSharpFunc<Activity, FSharp.Control.IAsyncEnumerable<GraphNodePath>>
  {
    public GraphServerCodeGraphService @this;
    public int fromNode;
    public int toNode;
    public FlowDetail flowDetail;
    public IProgress<ProgressInfo> progress;

    public override FSharp.Control.IAsyncEnumerable<GraphNodePath>
    Invoke (Activity span)
    {
      OpenTelemetryExtensions.SetTag (span, "service.id", ((ICodeGraphService) this.@this).Configuration.Id);
      OpenTelemetryExtensions.SetTag (span, "source.id", fromNode);
      OpenTelemetryExtensions.SetTag (span, "target.id", toNode);
      OpenTelemetryExtensions.SetTag (span, "requested_flow_detail", flowDetail);
      FlowDetail usedFlowDetail = this.@this.config.MaxFlowDetail.Limit (flowDetail);
      OpenTelemetryExtensions.SetTag (span, "using_flow_detail", usedFlowDetail);
      this.@this.Logger.Debug<string, int, int> ("{Descriptor:l} finding shortest path from {FromNode} => {ToNode}", this.@this.Descriptor, fromNode, toNode);
      // Step 0 of 2 is reported before the shortest path is requested.
      progress.Report (new ProgressInfo ("Finding shortest path to declaration", new ProgressIndex(0u, FSharpValueOption<uint>.NewValueSome(2u))));
      // toListAsync waits for the full path before contextualizing; for example, ids 5, 9, 12
      // become [5; 9; 12] and then one node-path request.
      return AsyncSeqExtensions.asyncSeq.Bind<FSharpList<int>, GraphNodePath> (AsyncSeq.toListAsync<int> (this.@this.graphClient.GetShortestPathAsync (fromNode, toNode, usedFlowDetail)), new ContextualizeShortestPath (this.@this, progress));
    }
  }

  [Serializable]
  internal sealed partial class FindShortestPathWorkflow : FSharpFunc<Unit, FSharp.Control.IAsyncEnumerable<GraphNodePath>>
  {
    public GraphServerCodeGraphService @this;
    public int fromNode;
    public int toNode;
    public FlowDetail flowDetail;
    public IProgress<ProgressInfo> progress;

    public override FSharp.Control.IAsyncEnumerable<GraphNodePath>
    Invoke (Unit unitVar)
    {
      AsyncSeq.AsyncSeqBuilder builder = AsyncSeqExtensions.asyncSeq;
      if (GraphServerCodeGraphService.InitializationFlag < 4)
        LanguagePrimitives.IntrinsicFunctions.FailStaticInit ();

      // The span stays open until enumeration of the contextualized path ends.
      return builder.Using<Activity, GraphNodePath> (GraphServerCodeGraphService.trace.Info ("FindShortestPathToDeclarationAsync"), new ShortestPathWithProgressTraced (this.@this, fromNode, toNode, flowDetail, progress));
    }
  }

  [Serializable]
  internal sealed partial class LogProceduralCancelled : FSharpFunc<Unit, Unit>
  {
    /// <summary>
    /// Cancellation callback that logs which service instance had its procedural search cancelled.
    /// </summary>
    public GraphServerCodeGraphService @this;

    public override Unit
    Invoke (Unit unitVar0)
    {
      this.@this.Logger.Debug<string> ("{Descriptor:l} FindProceduralGraphAsync cancelled", this.@this.Descriptor);
      // F# represents the unit value as null, so returning null completes the callback.
      return null!;
    }
  }

  /// <summary>
  /// Wraps one search result in a single-item sequence so that collect passes each result through
  /// unchanged.
  /// </summary>
  [Serializable]
  internal sealed class SingletonSearchResult : FSharpFunc<ProceduralGraphSearchResult, FSharp.Control.IAsyncEnumerable<ProceduralGraphSearchResult>>
  {
    internal SingletonSearchResult ()
    {
    }

    public override FSharp.Control.IAsyncEnumerable<ProceduralGraphSearchResult>
    Invoke (ProceduralGraphSearchResult result)
    {
      return AsyncSeq.singleton<ProceduralGraphSearchResult> (result);
    }

    internal static readonly SingletonSearchResult Instance = new SingletonSearchResult ();
  }

  [Serializable]
  internal sealed partial class CollectProceduralResults : FSharpFunc<IDisposable, FSharp.Control.IAsyncEnumerable<ProceduralGraphSearchResult>>
  {
    public GraphServerCodeGraphService @this;
    public int originNode;
    public Vallavan.License.FlowDirection direction;
    public FSharpOption<int> limit;

    /// <summary>
    /// The disposable parameter is not used here; UsingProceduralResults owns its disposal.
    /// </summary>
    public override FSharp.Control.IAsyncEnumerable<ProceduralGraphSearchResult>
    Invoke (IDisposable _)
    {
      // Streams the client's procedural results for the origin node, direction and optional limit,
      // re-yielding each one as it arrives.
      return AsyncSeq.collect<ProceduralGraphSearchResult, ProceduralGraphSearchResult> (SingletonSearchResult.Instance, this.@this.graphClient.FindProceduralGraphAsync (originNode, direction, limit));
    }
  }

  [Serializable]
  internal sealed partial class UsingProceduralResults : FSharpFunc<IDisposable, FSharp.Control.IAsyncEnumerable<ProceduralGraphSearchResult>>
  {
    public GraphServerCodeGraphService @this;
    public int originNode;
    public Vallavan.License.FlowDirection direction;
    public FSharpOption<int> limit;

    public override FSharp.Control.IAsyncEnumerable<ProceduralGraphSearchResult>
    Invoke (IDisposable disposable)
    {
      // Using disposes the disposable when enumeration of the procedural results completes, fails
      // or is abandoned.
      return AsyncSeqExtensions.asyncSeq.Using<IDisposable, ProceduralGraphSearchResult> (disposable, new CollectProceduralResults (this.@this, originNode, direction, limit));
    }
  }
}
