/*
 * Finds data flows for a graph node, caps them at an optional limit, contextualizes the kept nodes
 * into a forest and packs the result into a FindFlowsResultSet, using F# async built by hand from
 * closure classes. FindFlowsAsyncEntry opens a trace span, FindFlowsTraced registers a
 * cancellation logger, and FindInboundFlowsBody gathers the flows. MapFlowNodeInfos then applies
 * the limit, ContextualizeFlowNodes contextualizes the kept ids, and CreateResultSetFromForest
 * builds the result. Each Bind* class runs one async step and hands its value to the next closure.
 * Fields on these closures carry the service, options, ids and totals between steps.
 */
namespace DispatchSupport;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;
using Vallavan.Basis;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using ContextFreeGraphNode = Vallavan.Graph.CodeGraphServiceExtensions.ContextFreeGraphNode;

internal static partial class AsyncWorkflows
{
    internal sealed partial class FindFlowsSpanStep : FSharpFunc<Activity, FSharpAsync<FindFlowsResultSet>>
    {
        /// <summary>
        /// Runs inside the "ToFindFlowsResultSetAsync" span and takes ids that are already known,
        /// rather than searching for them. It applies the same limit check and logging as
        /// MapFlowNodeInfos.
        /// </summary>
        public override FSharpAsync<FindFlowsResultSet> Invoke(Activity span)
        {
            OpenTelemetryExtensions.SetTag(span, "service.id", ((ICodeGraphService)@this).Configuration.ServiceId);
            OpenTelemetryExtensions.SetTag(span, "node_count", flowNodeIds.Length);
            int unlimitedTotal = flowNodeIds.Length;
            // The comparison is strict, so a limit equal to the count does not count as limiting.
            // A null limit never limits.
            bool isLimited = limit != null && unlimitedTotal > limit.Value;
            if (isLimited)
            {
                @this.Logger.Warning("Found {Total} flows but limiting to {Limit}", unlimitedTotal, limit.Value);
            }
            else
            {
                @this.Logger.Information("Found {FlowCount} flows", unlimitedTotal);
            }
            // A no-op async step is bound ahead of the delayed remainder, so the remainder is
            // built only when the async runs, not when Invoke is called.
            FSharpAsync<Unit> logged = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            FSharpAsync<FindFlowsResultSet> rest = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FindFlowsResultSet>(
                new FindFlowsStep(@this, flowNodeIds, limit, unlimitedTotal, isLimited));
            return AsyncPrimitives.MakeAsync<FindFlowsResultSet>(
                new FlowsSequenceStep(logged, new ReturnFlowsComputation(rest)));
        }
    }

    internal sealed partial class ToFindFlowsResultSetTraced : FSharpFunc<Unit, FSharpAsync<FindFlowsResultSet>>
    {
        public GraphServerCodeGraphService @this;
        public ImmutableArray<int> flowNodeIds;
        public FSharpOption<int> limit;

        /// <summary>
        /// Using disposes the span when the inner async completes, fails or is cancelled, which
        /// ends the trace.
        /// </summary>
        public override FSharpAsync<FindFlowsResultSet> Invoke(Unit unitVar)
        {
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Activity, FindFlowsResultSet>(
                GraphServerCodeGraphService.trace.Info("ToFindFlowsResultSetAsync"),
                new FindFlowsSpanStep(@this, flowNodeIds, limit));
        }
    }

    internal sealed partial class LogFindFlowsCancelled : FSharpFunc<Unit, Unit>
    {
        public GraphServerCodeGraphService @this;

        /// <summary>
        /// Returns null because F# unit is represented as null in C#.
        /// </summary>
        public override Unit Invoke(Unit unitVar0)
        {
            @this.Logger.Debug("{Descriptor:l} FindFlowsAsync cancelled", @this.Descriptor);
            return null;
        }
    }

    /// <summary>
    /// Projects a context-free node to its id for SeqModule.Map. It keeps no state, so a single
    /// shared Instance is reused.
    /// </summary>
    internal sealed class SelectNodeId : FSharpFunc<ContextFreeGraphNode, int>
    {
        internal SelectNodeId()
        {
        }

        public override int Invoke(ContextFreeGraphNode node)
        {
            return node.nodeId;
        }

        internal static readonly SelectNodeId Instance = new SelectNodeId();
    }

    /// <summary>
    /// Completes the async at once by passing the stored result set to the activation's success
    /// continuation.
    /// </summary>
    internal sealed class ReturnResult : FSharpFunc<AsyncActivation<FindFlowsResultSet>, AsyncReturn>
    {
        public FindFlowsResultSet result;

        internal ReturnResult(FindFlowsResultSet result)
        {
            this.result = result;
        }

        public override AsyncReturn Invoke(AsyncActivation<FindFlowsResultSet> ctxt)
        {
            return AsyncActivation<FindFlowsResultSet>.Success(ctxt, result);
        }
    }

    /// <summary>
    /// Final binder in the chain: it receives the contextualized forest, reports the
    /// "Contextualized flows" progress stage, and wraps the forest, the kept ids and the pre-limit
    /// total into the result set.
    /// </summary>
    internal sealed class CreateResultSetFromForest : FSharpFunc<Forest<int, GraphNode>, FSharpAsync<FindFlowsResultSet>>
    {
        public FindFlowsOptions options;
        public int unlimitedTotal;
        public ImmutableArray<int> flowNodeIds;

        internal CreateResultSetFromForest(FindFlowsOptions options, int unlimitedTotal, ImmutableArray<int> flowNodeIds)
        {
            this.options = options;
            this.unlimitedTotal = unlimitedTotal;
            this.flowNodeIds = flowNodeIds;
        }

        public override FSharpAsync<FindFlowsResultSet> Invoke(Forest<int, GraphNode> forest)
        {
            options.Progress.Report(new ProgressInfo("Contextualized flows", new ProgressIndex(3u, FSharpValueOption<uint>.NewValueSome(2u))));
            // unlimitedTotal is the count before limiting, so callers can compare it with
            // flowNodeIds.Length to see that results were cut.
            var resultSet = new FindFlowsResultSet(forest, flowNodeIds, unlimitedTotal);
            return AsyncPrimitives.MakeAsync<FindFlowsResultSet>(new ReturnResult(resultSet));
        }
    }

    /// <summary>
    /// Runs the contextualization async and passes the resulting forest to the binder within the
    /// same activation, so cancellation and exceptions flow through.
    /// </summary>
    internal sealed class BindForest : FSharpFunc<AsyncActivation<FindFlowsResultSet>, AsyncReturn>
    {
        public FSharpAsync<Forest<int, GraphNode>> computation;
        public FSharpFunc<Forest<int, GraphNode>, FSharpAsync<FindFlowsResultSet>> binder;

        internal BindForest(FSharpAsync<Forest<int, GraphNode>> computation, FSharpFunc<Forest<int, GraphNode>, FSharpAsync<FindFlowsResultSet>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<FindFlowsResultSet> ctxt)
        {
            return AsyncPrimitives.Bind<FindFlowsResultSet, Forest<int, GraphNode>>(ctxt, computation, binder);
        }
    }

    internal sealed partial class ContextualizeFlowNodes : FSharpFunc<Unit, FSharpAsync<FindFlowsResultSet>>
    {
        public GraphServerCodeGraphService @this;
        public FindFlowsOptions options;
        public ImmutableArray<int> flowNodeIds;
        public int unlimitedTotal;
        public bool isLimited;

        /// <summary>
        /// Runs only when the delayed computation from MapFlowNodeInfos starts.
        /// </summary>
        public override FSharpAsync<FindFlowsResultSet> Invoke(Unit unitVar)
        {
            // Reading options.Limit.Value is valid here because isLimited is true only when Limit
            // is non-null. For example, with 12 ids and Limit 5, the first 5 ids in their original
            // order are kept.
            ImmutableArray<int> keptIds = isLimited
                ? ImmutableArray.CreateRange<int>(SeqModule.Take<int>(options.Limit.Value, flowNodeIds))
                : flowNodeIds;
            // Reports stage 2 of 2 before the contextualization call, which may take a while.
            options.Progress.Report(new ProgressInfo("Contextualizing flows", new ProgressIndex(2u, FSharpValueOption<uint>.NewValueSome(2u))));
            FSharpAsync<Forest<int, GraphNode>> contextualized = ((ISpecializedCodeGraphService)@this).ContextualizeNodesAsync(keptIds);
            var toResultSet = new CreateResultSetFromForest(options, unlimitedTotal, keptIds);
            // The result set is built from keptIds, not from the full list, so the forest and the
            // ids it reports match.
            return AsyncPrimitives.MakeAsync<FindFlowsResultSet>(new BindForest(contextualized, toResultSet));
        }
    }

    /// <summary>
    /// Returns an async that was built earlier, so the sequencing step can treat it as a
    /// continuation that takes unit.
    /// </summary>
    internal sealed class DelayedComputation : FSharpFunc<Unit, FSharpAsync<FindFlowsResultSet>>
    {
        public FSharpAsync<FindFlowsResultSet> computation2;

        internal DelayedComputation(FSharpAsync<FindFlowsResultSet> computation2)
        {
            this.computation2 = computation2;
        }

        public override FSharpAsync<FindFlowsResultSet> Invoke(Unit unitVar0)
        {
            return computation2;
        }
    }

    /// <summary>
    /// Runs computation1, which here is the no-op Zero, and then part2, ignoring the unit value.
    /// </summary>
    internal sealed class SequenceUnitThen : FSharpFunc<AsyncActivation<FindFlowsResultSet>, AsyncReturn>
    {
        public FSharpAsync<Unit> computation1;
        public FSharpFunc<Unit, FSharpAsync<FindFlowsResultSet>> part2;

        internal SequenceUnitThen(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<FindFlowsResultSet>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn Invoke(AsyncActivation<FindFlowsResultSet> ctxt)
        {
            return AsyncPrimitives.Bind<FindFlowsResultSet, Unit>(ctxt, computation1, part2);
        }
    }

    internal sealed partial class MapFlowNodeInfos : FSharpFunc<FSharpList<ContextFreeGraphNode>, FSharpAsync<FindFlowsResultSet>>
    {
        public GraphServerCodeGraphService @this;
        public FindFlowsOptions options;

        /// <summary>
        /// Receives the full list of flows found for the node.
        /// </summary>
        public override FSharpAsync<FindFlowsResultSet> Invoke(FSharpList<ContextFreeGraphNode> flowNodeInfos)
        {
            ImmutableArray<int> flowNodeIds = ImmutableArray.CreateRange<int>(
                SeqModule.Map<ContextFreeGraphNode, int>(SelectNodeId.Instance, flowNodeInfos));
            int unlimitedTotal = flowNodeIds.Length;
            // Worked example: 12 flows with Limit 20 logs "Found 12 flows" and keeps all 12. With
            // Limit 5 it logs a warning with 12 and 5, and ContextualizeFlowNodes later keeps 5.
            bool isLimited = options.Limit != null && unlimitedTotal > options.Limit.Value;
            if (isLimited)
            {
                @this.Logger.Warning("Found {Total} flows but limiting to {Limit}", unlimitedTotal, options.Limit.Value);
            }
            else
            {
                @this.Logger.Information("Found {FlowCount} flows", unlimitedTotal);
            }
            FSharpAsync<Unit> logged = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            // The ids, total and flag are captured in the closure, so the later step does not
            // recompute them.
            FSharpAsync<FindFlowsResultSet> rest = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FindFlowsResultSet>(
                new ContextualizeFlowNodes(@this, options, flowNodeIds, unlimitedTotal, isLimited));
            return AsyncPrimitives.MakeAsync<FindFlowsResultSet>(
                new SequenceUnitThen(logged, new DelayedComputation(rest)));
        }
    }

    internal sealed class BindFlowNodeInfos : FSharpFunc<AsyncActivation<FindFlowsResultSet>, AsyncReturn>
    {
        public FSharpAsync<FSharpList<ContextFreeGraphNode>> computation;
        public FSharpFunc<FSharpList<ContextFreeGraphNode>, FSharpAsync<FindFlowsResultSet>> binder;

        internal BindFlowNodeInfos(FSharpAsync<FSharpList<ContextFreeGraphNode>> computation, FSharpFunc<FSharpList<ContextFreeGraphNode>, FSharpAsync<FindFlowsResultSet>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<FindFlowsResultSet> ctxt)
        {
            return AsyncPrimitives.Bind<FindFlowsResultSet, FSharpList<ContextFreeGraphNode>>(ctxt, computation, binder);
        }
    }

    internal sealed partial class FindInboundFlowsBody : FSharpFunc<IDisposable, FSharpAsync<FindFlowsResultSet>>
    {
        public GraphServerCodeGraphService @this;
        public FindFlowsOptions options;

        /// <summary>
        /// The cancellation registration is only carried by Using in the caller. This body does not
        /// use it.
        /// </summary>
        public override FSharpAsync<FindFlowsResultSet> Invoke(IDisposable cancellationScope)
        {
            @this.Logger.Information("{Descriptor:l} find inbound flow to declaration {NodeId}", @this.Descriptor, options.NodeId);
            // Stage 1 of 2 is reported before the flow search starts.
            options.Progress.Report(new ProgressInfo("Finding inbound flow to declaration", new ProgressIndex(1u, FSharpValueOption<uint>.NewValueSome(2u))));
            // AsyncSeq.toListAsync reads the whole flow sequence before any limit applies, so the
            // limit caps contextualization, not discovery. Both null arguments are passed through
            // unchanged, and the service logger is supplied as an option.
            FSharpAsync<FSharpList<ContextFreeGraphNode>> flowNodeInfos = AsyncSeq.toListAsync<ContextFreeGraphNode>(
                CodeGraphServiceExtensions.FindContextFreeFlowsAsync(@this, options.NodeId, options.Direction, null, null, FSharpOption<ILogger>.Some(@this.Logger)));
            var mapper = new MapFlowNodeInfos(@this, options);
            return AsyncPrimitives.MakeAsync<FindFlowsResultSet>(new BindFlowNodeInfos(flowNodeInfos, mapper));
        }
    }

    internal sealed partial class FindInboundFlowsScope : FSharpFunc<IDisposable, FSharpAsync<FindFlowsResultSet>>
    {
        public GraphServerCodeGraphService @this;
        public FindFlowsOptions options;

        /// <summary>
        /// Disposing the registration after the body ends removes the cancellation handler, so a
        /// cancellation that arrives after completion is not logged.
        /// </summary>
        public override FSharpAsync<FindFlowsResultSet> Invoke(IDisposable cancellationRegistration)
        {
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<IDisposable, FindFlowsResultSet>(
                cancellationRegistration, new FindInboundFlowsBody(@this, options));
        }
    }

    /// <summary>
    /// Waits for the OnCancel registration and passes its IDisposable to FindInboundFlowsScope.
    /// </summary>
    internal sealed class BindCancellationScope : FSharpFunc<AsyncActivation<FindFlowsResultSet>, AsyncReturn>
    {
        public FSharpAsync<IDisposable> computation;
        public FSharpFunc<IDisposable, FSharpAsync<FindFlowsResultSet>> binder;

        internal BindCancellationScope(FSharpAsync<IDisposable> computation, FSharpFunc<IDisposable, FSharpAsync<FindFlowsResultSet>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<FindFlowsResultSet> ctxt)
        {
            return AsyncPrimitives.Bind<FindFlowsResultSet, IDisposable>(ctxt, computation, binder);
        }
    }

    internal sealed partial class FindFlowsTraced : FSharpFunc<Activity, FSharpAsync<FindFlowsResultSet>>
    {
        public GraphServerCodeGraphService @this;
        public FindFlowsOptions options;

        public override FSharpAsync<FindFlowsResultSet> Invoke(Activity span)
        {
            OpenTelemetryExtensions.SetTag(span, "service.id", ((ICodeGraphService)@this).Configuration.ServiceId);
            // The whole options object is attached as a span tag, so it is recorded alongside the
            // service id.
            OpenTelemetryExtensions.SetTag(span, "options", options);
            // OnCancel registers LogFindFlowsCancelled to run if this async is cancelled while the
            // registration is alive.
            FSharpAsync<IDisposable> onCancel = FSharpAsync.OnCancel(new LogFindFlowsCancelled(@this));
            var scope = new FindInboundFlowsScope(@this, options);
            return AsyncPrimitives.MakeAsync<FindFlowsResultSet>(new BindCancellationScope(onCancel, scope));
        }
    }

    internal sealed partial class FindFlowsAsyncEntry : FSharpFunc<Unit, FSharpAsync<FindFlowsResultSet>>
    {
        public GraphServerCodeGraphService @this;
        public FindFlowsOptions options;

        /// <summary>
        /// Outermost step of the find-flows chain: it opens a "FindFlowsAsync" span that stays open
        /// across every later step.
        /// </summary>
        public override FSharpAsync<FindFlowsResultSet> Invoke(Unit unitVar)
        {
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Activity, FindFlowsResultSet>(
                GraphServerCodeGraphService.trace.Info("FindFlowsAsync"),
                new FindFlowsTraced(@this, options));
        }
    }

    internal sealed partial class ContextualizeCancellation : FSharpFunc<Unit, Unit>
    {
        public GraphServerCodeGraphService @this;

        /// <summary>
        /// Logs at Debug that contextualization was cancelled and returns unit as null.
        /// </summary>
        public override Unit Invoke(Unit unitVar0)
        {
            @this.Logger.Debug("{Descriptor:l} ContextualizeNodesAsync cancelled", @this.Descriptor);
            return null;
        }
    }

    internal sealed partial class CollectNodePath : FSharpFunc<GraphNodePath, Unit>
    {
        public GraphServerCodeGraphService @this;
        public List<GraphNodePath> nodePaths;

        /// <summary>
        /// Called once per path. It appends to the shared nodePaths list, which the owner of the
        /// list reads after the paths have been produced.
        /// </summary>
        public override Unit Invoke(GraphNodePath nodePath)
        {
            // Checking the level first skips building the Verbose log event when Verbose is off.
            if (@this.Logger.IsEnabled(LogEventLevel.Verbose))
            {
                @this.Logger.Verbose("{Descriptor:l} Contextual: {NodePath}", @this.Descriptor, nodePath);
            }
            nodePaths.Add(nodePath);
            return null;
        }
    }

    /// <summary>
    /// Completes an async of unit at once. It keeps no state, so the shared Instance is reused.
    /// </summary>
    internal sealed class ReturnUnit : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        internal ReturnUnit()
        {
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncActivation<Unit>.Success(ctxt, null);
        }

        internal static readonly ReturnUnit Instance = new ReturnUnit();
    }

    internal sealed partial class DefaultUnitStep : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Has no captured fields, so it can be created without arguments.
        /// </summary>
        internal DefaultUnitStep()
        {
        }
    }
}
