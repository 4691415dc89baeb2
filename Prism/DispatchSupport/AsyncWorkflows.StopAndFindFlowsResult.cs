/*
 * Builds two workflows of the graph server service as chains of F# async closure objects, each
 * capturing the service and the values a later step needs: stopping the server and finding flows.
 * Stopping opens a "StopAsync" trace span and tags it with the service id. It then holds the
 * SPARQL client and the graph client in nested Using scopes while it cancels the server process,
 * reports progress, awaits server completion and finally raises the stopped event, sending any
 * failure inside the span to HandleSpanException. Finding flows optionally trims the node ids to a
 * limit, contextualizes them into a forest, and packs forest, ids and untrimmed total into a
 * FindFlowsResultSet. The stop steps share one ProgressIndex reference cell, so successive
 * progress reports advance a single counter.
 */
using Vallavan.Basis;
using System;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using System.Diagnostics;
using System.Collections.Immutable;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace DispatchSupport;

internal static partial class AsyncWorkflows
{
    internal sealed partial class BindStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        /// <summary>
        /// Runs computation inside the caller's activation and feeds its result to binder, so the
        /// next step starts only after computation finishes, and a failure skips binder.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, computation, binder);
        }
    }

    [Serializable]
    internal sealed partial class AwaitServerCompletion : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public Vallavan.Graph.Server.GraphServerCodeGraphService @this;

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            // AwaitTask turns the server token's completion task into an async, so this step ends
            // when that task does, and a faulted task raises its exception here.
            FSharpAsync<Unit> computation2 = FSharpAsync.AwaitTask(@this.serverToken.CompletionSansCancellationException);
            FSharpFunc<Unit, FSharpAsync<Unit>> part2 = ReturnUnitContinuation.Instance;
            return AsyncPrimitives.MakeAsync(new BindStep(computation2, part2));
        }
    }

    [Serializable]
    internal sealed partial class RaiseStopped : FSharpFunc<Unit, Unit>
    {
        public Vallavan.Graph.Server.GraphServerCodeGraphService @this;

        /// <summary>
        /// Fires the service's stopped event with a null argument and returns null, which is how F#
        /// represents unit.
        /// </summary>
        public override Unit Invoke(Unit unitVar)
        {
            @this.stopped.Trigger(null);
            return null;
        }
    }

    /// <summary>
    /// Runs computation and then compensation whether computation succeeds, fails or is cancelled;
    /// here that makes RaiseStopped fire even when awaiting server completion fails.
    /// </summary>
    [Serializable]
    internal sealed class TryFinallyStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, Unit> compensation;

        [DebuggerNonUserCode]
        internal TryFinallyStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, Unit> compensation)
        {
            this.computation = computation;
            this.compensation = compensation;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.TryFinally(ctxt, computation, compensation);
        }
    }

    [Serializable]
    internal sealed partial class NotifyDependenciesAndStop : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public Vallavan.Graph.Server.GraphServerCodeGraphService @this;

        public IProgress<ProgressInfo> progress;

        public FSharpRef<ProgressIndex> progIndex;

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            // Each Increment result is written back into the shared cell before reporting, so this
            // report and the next carry successive indices after the one StopGraphHttpClient
            // reported first.
            progIndex.contents = progIndex.Value.Increment;
            progress.Report(new ProgressInfo("Notifying dependencies", progIndex.contents));
            progIndex.contents = progIndex.Value.Increment;
            progress.Report(new ProgressInfo("Canceled Graph Server process", progIndex.contents));
            // Delay defers building the await until this point, and the finally scope covers only
            // the await, so the stopped event fires after the server completes or after the await
            // fails.
            FSharpAsync<Unit> computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new AwaitServerCompletion(@this));
            FSharpFunc<Unit, Unit> compensation = new RaiseStopped(@this);
            return AsyncPrimitives.MakeAsync(new TryFinallyStep(computation, compensation));
        }
    }

    /// <summary>
    /// Continuation that ignores its unit input and hands back an already built computation,
    /// letting SequenceStep run computation2 after computation1.
    /// </summary>
    [Serializable]
    internal sealed class ReturnComputation : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation2;

        [DebuggerNonUserCode]
        internal ReturnComputation(FSharpAsync<Unit> computation2)
        {
            this.computation2 = computation2;
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar0)
        {
            return computation2;
        }
    }

    /// <summary>
    /// Runs computation1 to completion, then runs the async returned by part2; if computation1
    /// fails, part2 is never invoked and the failure propagates.
    /// </summary>
    [Serializable]
    internal sealed class SequenceStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<Unit>> part2;

        [DebuggerNonUserCode]
        internal SequenceStep(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, computation1, part2);
        }
    }

    [Serializable]
    internal sealed partial class StopGraphHttpClient : FSharpFunc<GraphHttpClient, FSharpAsync<Unit>>
    {
        public Vallavan.Graph.Server.GraphServerCodeGraphService @this;

        public IProgress<ProgressInfo> progress;

        public override FSharpAsync<Unit> Invoke(GraphHttpClient graphClient)
        {
            // Runs each time the graph client's Using body starts, not when the closure is built,
            // so every stop attempt logs once.
            @this.Logger.Debug("{Descriptor:l} stopping code graph service {Id}", @this.Descriptor, ((ICodeGraphService)@this).Configuration.Id);
            // A fresh reference cell per stop run, starting at index 0 with 2 as its optional
            // second value, is handed to NotifyDependenciesAndStop so its increments continue from
            // here.
            FSharpRef<ProgressIndex> progIndex = new FSharpRef<ProgressIndex>(new ProgressIndex(0u, FSharpValueOption<uint>.NewValueSome(2u)));
            progress.Report(new ProgressInfo("Canceling Graph Server process", progIndex.contents));
            FSharpAsync<Unit> computation1;
            // Cancellation runs first, and the notification step is bound after it, so "Notifying
            // dependencies" is reported only if cancellation completed without an exception.
            FSharpAsync<Unit> computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new CancelServerProcess(@this));
            computation1 = AsyncPrimitives.MakeAsync(new CancelServerStep(computation));
            computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new NotifyDependenciesAndStop(@this, progress, progIndex));
            FSharpFunc<Unit, FSharpAsync<Unit>> part2 = new ReturnComputation(computation);
            return AsyncPrimitives.MakeAsync(new SequenceStep(computation1, part2));
        }
    }

    [Serializable]
    internal sealed partial class StopSparqlClient : FSharpFunc<SparqlHttpClient, FSharpAsync<Unit>>
    {
        public Vallavan.Graph.Server.GraphServerCodeGraphService @this;

        public IProgress<ProgressInfo> progress;

        public override FSharpAsync<Unit> Invoke(SparqlHttpClient sparqlClient)
        {
            // Nests the graph client scope inside the SPARQL client scope, so when the body ends,
            // normally or by exception, the graph client is disposed first and the SPARQL client
            // afterwards.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using(@this.graphClient, new StopGraphHttpClient(@this, progress));
        }
    }

    [Serializable]
    internal sealed partial class UseSparqlClientForStop : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public Vallavan.Graph.Server.GraphServerCodeGraphService @this;

        public IProgress<ProgressInfo> progress;

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using(@this.sparqlClient, new StopSparqlClient(@this, progress));
        }
    }

    /// <summary>
    /// Completes the activation at once with unit (null); one shared instance is enough because it
    /// holds no state.
    /// </summary>
    [Serializable]
    internal sealed class SuccessReturn : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        internal static readonly SuccessReturn Instance = new SuccessReturn();

        [DebuggerNonUserCode]
        internal SuccessReturn()
        {
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncActivation<Unit>.Success(ctxt, null);
        }
    }

    [Serializable]
    internal sealed partial class HandleStopError : FSharpFunc<Exception, FSharpOption<FSharpAsync<Unit>>>
    {
        public Vallavan.Graph.Server.GraphServerCodeGraphService @this;

        public Activity span;

        /// <summary>
        /// Wraps every exception in Some, so TryWith always hands it to HandleSpanException
        /// together with the span instead of rethrowing it itself.
        /// </summary>
        public override FSharpOption<FSharpAsync<Unit>> Invoke(Exception x)
        {
            return FSharpOption<FSharpAsync<Unit>>.Some(AsyncWorkflows.HandleSpanException(@this, span, x));
        }
    }

    [Serializable]
    internal sealed partial class TryWithStop : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public Vallavan.Graph.Server.GraphServerCodeGraphService @this;

        public Activity span;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation;

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            // Guards the whole computation: both client scopes, cancellation, notification and the
            // await for server completion.
            return AsyncPrimitives.TryWith(ctxt, computation, new HandleStopError(@this, span));
        }
    }

    [Serializable]
    internal sealed partial class StopWithSpan : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        public Vallavan.Graph.Server.GraphServerCodeGraphService @this;

        public IProgress<ProgressInfo> progress;

        public override FSharpAsync<Unit> Invoke(Activity span)
        {
            // Adds the tag before any stop step runs, so the span carries the service id even when
            // stopping fails.
            OpenTelemetryExtensions.AddTag(span, "service.id", ((ICodeGraphService)@this).Configuration.Id);
            // Delay keeps the client fields from being read and their scopes from opening until
            // TryWith runs, so failures while opening them are caught as well.
            FSharpAsync<Unit> computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new UseSparqlClientForStop(@this, progress));
            return AsyncPrimitives.MakeAsync(new TryWithStop(@this, span, computation));
        }
    }

    [Serializable]
    internal sealed partial class StopAsyncBody : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public Vallavan.Graph.Server.GraphServerCodeGraphService @this;

        public IProgress<ProgressInfo> progress;

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            FSharpAsyncBuilder defaultAsyncBuilder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            // FailStaticInit throws when the class's static initialization flag is below 4,
            // instead of reading the static trace field too early.
            if (Vallavan.Graph.Server.GraphServerCodeGraphService.InitializationFlag < 4)
            {
                LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }

            // The span is disposed only after StopWithSpan's error handling has run, so it covers
            // the whole stop, including HandleSpanException.
            return defaultAsyncBuilder.Using(Vallavan.Graph.Server.GraphServerCodeGraphService.trace.Info("StopAsync"), new StopWithSpan(@this, progress));
        }
    }

    /// <summary>
    /// Completes immediately with a result set that was built before this step runs.
    /// </summary>
    [Serializable]
    internal sealed class FindFlowsResultReturn : FSharpFunc<AsyncActivation<FindFlowsResultSet>, AsyncReturn>
    {
        public FindFlowsResultSet result;

        [DebuggerNonUserCode]
        internal FindFlowsResultReturn(FindFlowsResultSet result)
        {
            this.result = result;
        }

        public override AsyncReturn Invoke(AsyncActivation<FindFlowsResultSet> ctxt)
        {
            return AsyncActivation<FindFlowsResultSet>.Success(ctxt, result);
        }
    }

    /// <summary>
    /// Binder run after contextualization; it pairs the returned forest with the ids that were
    /// actually contextualized and with the total counted before trimming.
    /// </summary>
    [Serializable]
    internal sealed class CreateFindFlowsResult : FSharpFunc<Forest<int, GraphNode>, FSharpAsync<FindFlowsResultSet>>
    {
        public int unlimitedTotal;

        public ImmutableArray<int> flowNodeIds;

        [DebuggerNonUserCode]
        internal CreateFindFlowsResult(int unlimitedTotal, ImmutableArray<int> flowNodeIds)
        {
            this.unlimitedTotal = unlimitedTotal;
            this.flowNodeIds = flowNodeIds;
        }

        public override FSharpAsync<FindFlowsResultSet> Invoke(Forest<int, GraphNode> forest)
        {
            // Example: ids [4, 7, 9, 12] trimmed to [4, 7] with unlimitedTotal 4 give a result
            // whose ids list holds 2 entries while its total still reports 4.
            FindFlowsResultSet result = new FindFlowsResultSet(forest, flowNodeIds, unlimitedTotal);
            return AsyncPrimitives.MakeAsync(new FindFlowsResultReturn(result));
        }
    }

    /// <summary>
    /// Runs contextualization, then passes the forest to binder, which completes the activation
    /// with the result set.
    /// </summary>
    [Serializable]
    internal sealed class ContextualizeBind : FSharpFunc<AsyncActivation<FindFlowsResultSet>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Forest<int, GraphNode>> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Forest<int, GraphNode>, FSharpAsync<FindFlowsResultSet>> binder;

        [DebuggerNonUserCode]
        internal ContextualizeBind(FSharpAsync<Forest<int, GraphNode>> computation, FSharpFunc<Forest<int, GraphNode>, FSharpAsync<FindFlowsResultSet>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<FindFlowsResultSet> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, computation, binder);
        }
    }

    [Serializable]
    internal sealed partial class FindFlowsStep : FSharpFunc<Unit, FSharpAsync<FindFlowsResultSet>>
    {
        public Vallavan.Graph.Server.GraphServerCodeGraphService @this;

        public ImmutableArray<int> flowNodeIds;

        public FSharpOption<int> limit;

        public int unlimitedTotal;

        /// <summary>
        /// Selects trimming; when true, limit must be Some, because limit.Value throws on None.
        /// </summary>
        public bool isLimited;

        public override FSharpAsync<FindFlowsResultSet> Invoke(Unit unitVar)
        {
            ImmutableArray<int> arr;
            if (isLimited)
            {
                // Seq.take throws if flowNodeIds has fewer than limit.Value elements. Example: ids
                // [4, 7, 9, 12] with limit Some 2 give arr [4, 7], while ids [4] with limit Some 2
                // throw.
                arr = ImmutableArray.CreateRange(SeqModule.Take(limit.Value, flowNodeIds));
            }
            else
            {
                arr = flowNodeIds;
            }

            // Only arr is contextualized, and the same arr goes into the result, so the ids and
            // the forest describe the same nodes.
            FSharpAsync<Forest<int, GraphNode>> computation = ((ISpecializedCodeGraphService)@this).ContextualizeNodesAsync(arr);
            FSharpFunc<Forest<int, GraphNode>, FSharpAsync<FindFlowsResultSet>> binder = new CreateFindFlowsResult(unlimitedTotal, arr);
            return AsyncPrimitives.MakeAsync(new ContextualizeBind(computation, binder));
        }
    }

    /// <summary>
    /// Same role as ReturnComputation, typed for a result-set computation so it can serve as
    /// FlowsSequenceStep's second part.
    /// </summary>
    [Serializable]
    internal sealed class ReturnFlowsComputation : FSharpFunc<Unit, FSharpAsync<FindFlowsResultSet>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<FindFlowsResultSet> computation2;

        [DebuggerNonUserCode]
        internal ReturnFlowsComputation(FSharpAsync<FindFlowsResultSet> computation2)
        {
            this.computation2 = computation2;
        }

        public override FSharpAsync<FindFlowsResultSet> Invoke(Unit unitVar0)
        {
            return computation2;
        }
    }

    /// <summary>
    /// Runs a unit computation first, then the result-set computation from part2; the whole step
    /// completes with part2's result set, or fails without calling part2 if computation1 fails.
    /// </summary>
    [Serializable]
    internal sealed class FlowsSequenceStep : FSharpFunc<AsyncActivation<FindFlowsResultSet>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<FindFlowsResultSet>> part2;

        [DebuggerNonUserCode]
        internal FlowsSequenceStep(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<FindFlowsResultSet>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn Invoke(AsyncActivation<FindFlowsResultSet> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, computation1, part2);
        }
    }

    [Serializable]
    internal sealed partial class FindFlowsSpanStep : FSharpFunc<Activity, FSharpAsync<FindFlowsResultSet>>
    {
        /// <summary>
        /// Holds the service, the node ids and the optional limit for the find-flows step that
        /// receives a trace span.
        /// </summary>
        public Vallavan.Graph.Server.GraphServerCodeGraphService @this;

        public ImmutableArray<int> flowNodeIds;

        public FSharpOption<int> limit;
    }
}
