/*
 * Builds two traced asynchronous workflows as chains of F# function objects, each passing its
 * captured fields to the next. The procedural search path opens a "FindProceduralGraphAsync" span,
 * tags it, registers a cancellation log handler and hands the registration to
 * UsingProceduralResults, giving an async sequence of search results. The immediate-insights path
 * opens a "FindImmediateInsightsAsync" span, tags it with the service and optional object symbol,
 * then lazily registers a cancellation log handler that is disposed around
 * ObjectSymbolInsightsBody. The builder classes all wrap one Bind of a computation to a
 * continuation. The contextualizing step tags node counts, contextualizes the nodes, and pairs the
 * resulting forest with the propagated insights.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using Vallavan.License;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace DispatchSupport {
internal static partial class AsyncWorkflows {
[Serializable]
internal sealed partial class SearchTelemetryBinder : FSharpFunc<Activity, FSharp.Control.IAsyncEnumerable<ProceduralGraphSearchResult>> {
public GraphServerCodeGraphService @this;

public int originNode;

public FlowDirection direction;

/// <summary>
/// Optional cap on results; None is passed through untouched to the span tag and to
/// UsingProceduralResults.
/// </summary>
public FSharpOption<int> limit;

/// <summary>
/// Runs inside the span opened by SearchUsingSpanBinder, so each tag set here lands on that span
/// before any result is produced.
/// </summary>
public override FSharp.Control.IAsyncEnumerable<ProceduralGraphSearchResult> Invoke(Activity span) {
   OpenTelemetryExtensions.SetTagSafe(span, "service.id", ((ICodeGraphService)@this).Configuration.Descriptor);
   OpenTelemetryExtensions.SetTagSafe(span, "origin.id", originNode);
   OpenTelemetryExtensions.SetTagSafe(span, "direction", direction);
   // The limit is wrapped in Some, so the tag call always receives a present value, even when
   // limit itself is None.
   OpenTelemetryExtensions.SetTagSafe<FSharpOption<int>>(span, "limit", FSharpOption<FSharpOption<int>>.Some(limit));
   // Binding on the OnCancel registration attaches the cancellation log handler before
   // UsingProceduralResults builds the stream; the registration is the IDisposable passed on to
   // it.
   return AsyncSeqExtensions.asyncSeq.Bind<IDisposable, ProceduralGraphSearchResult>(FSharpAsync.OnCancel(new LogProceduralCancelled(@this)), new UsingProceduralResults(@this, originNode, direction, limit));
}
}
[Serializable]
internal sealed partial class SearchUsingSpanBinder : FSharpFunc<Microsoft.FSharp.Core.Unit, FSharp.Control.IAsyncEnumerable<ProceduralGraphSearchResult>> {
public GraphServerCodeGraphService @this;

public int originNode;

public FlowDirection direction;

public FSharpOption<int> limit;

/// <summary>
/// Entry point of the procedural search chain; invoking it with unit creates the span and defers
/// everything else to SearchTelemetryBinder.
/// </summary>
public override FSharp.Control.IAsyncEnumerable<ProceduralGraphSearchResult> Invoke(Microsoft.FSharp.Core.Unit unitVar) {
   // Using disposes the Activity when enumeration of the resulting sequence ends, so the span
   // covers the whole stream rather than just its construction.
   return AsyncSeqExtensions.asyncSeq.Using<Activity, ProceduralGraphSearchResult>(GraphServerCodeGraphService.trace.Info("FindProceduralGraphAsync"), new SearchTelemetryBinder(@this, originNode, direction, limit));
}
}
[Serializable]
internal sealed partial class ImmediateInsightsCancelHandler : FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> {
public GraphServerCodeGraphService @this;

/// <summary>
/// Registered through FSharpAsync.OnCancel, so it runs only when the surrounding workflow is
/// cancelled while the registration is still live.
/// </summary>
public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unitVar0) {
   @this.Logger.Debug<string>("{Descriptor:l} FindImmediateInsightsAsync cancelled", @this.Descriptor);
   // F# unit is represented as null, so returning null is the unit result.
   return null;
}
}
[Serializable]
internal sealed class ReturnInsightsFunc
   : FSharpFunc<AsyncActivation<ImmediateInsights>, AsyncReturn>
{
   [DebuggerBrowsable(DebuggerBrowsableState.Never)]
   public ImmediateInsights value;

   [DebuggerNonUserCode]
   internal ReturnInsightsFunc(ImmediateInsights value) {
      this.value = value;
   }

   /// <summary>
   /// Completes the workflow immediately with the captured value through the activation's success
   /// continuation, without any further asynchronous work.
   /// </summary>
   public override AsyncReturn Invoke(AsyncActivation<ImmediateInsights> ctxt) {
      return AsyncActivation<ImmediateInsights>.Success(ctxt, value);
   }
}
[Serializable]
internal sealed class ContextualizedInsightsBinder
   : FSharpFunc<Forest<int, GraphNode>, FSharpAsync<ImmediateInsights>>
{
   public Activity span;

   public ContextFreeImmediateInsights contextFreeInsights;

   [DebuggerNonUserCode]
   internal ContextualizedInsightsBinder(Activity span, ContextFreeImmediateInsights contextFreeInsights) {
      this.span = span;
      this.contextFreeInsights = contextFreeInsights;
   }

   /// <summary>
   /// Receives the forest produced by ContextualizeNodesAsync; for example a forest with 12 nodes
   /// sets contextualized_node_count to 12.
   /// </summary>
   public override FSharpAsync<ImmediateInsights> Invoke(Forest<int, GraphNode> context) {
      OpenTelemetryExtensions.SetTagSafe(span, "contextualized_node_count", context.Nodes.Count);
      // Only the propagated insights carry over from the context-free result; its full node list
      // has already been consumed by contextualization.
      ImmediateInsights insights =
         new ImmediateInsights(
            contextFreeInsights.propagatedInsights,
            context);
      return AsyncPrimitives.MakeAsync<ImmediateInsights>(new ReturnInsightsFunc(insights));
   }
}
[Serializable]
internal sealed class ContextualizeThenBindBuilder
   : FSharpFunc<AsyncActivation<ImmediateInsights>, AsyncReturn>
{
   [DebuggerBrowsable(DebuggerBrowsableState.Never)]
   public FSharpAsync<Forest<int, GraphNode>> computation;

   [DebuggerBrowsable(DebuggerBrowsableState.Never)]
   public FSharpFunc<Forest<int, GraphNode>, FSharpAsync<ImmediateInsights>> binder;

   [DebuggerNonUserCode]
   internal ContextualizeThenBindBuilder(
      FSharpAsync<Forest<int, GraphNode>> computation,
      FSharpFunc<Forest<int, GraphNode>, FSharpAsync<ImmediateInsights>> binder) {
      this.computation = computation;
      this.binder = binder;
   }

   /// <summary>
   /// Starting the workflow runs computation first and passes its forest to binder, so
   /// contextualization finishes before insights are assembled.
   /// </summary>
   public override AsyncReturn Invoke(AsyncActivation<ImmediateInsights> ctxt) {
      return AsyncPrimitives.Bind<ImmediateInsights, Forest<int, GraphNode>>(ctxt, computation, binder);
   }
}
[Serializable]
internal sealed class ContextFreeInsightsHandler
   : FSharpFunc<ContextFreeImmediateInsights, FSharpAsync<ImmediateInsights>>
{
   public Activity span;

   public ISpecializedCodeGraphService service;

   [DebuggerNonUserCode]
   internal ContextFreeInsightsHandler(Activity span, ISpecializedCodeGraphService service) {
      this.span = span;
      this.service = service;
   }

   /// <summary>
   /// Sets both count tags before any contextualization starts, so they are recorded even if
   /// ContextualizeNodesAsync later fails.
   /// </summary>
   public override FSharpAsync<ImmediateInsights> Invoke(ContextFreeImmediateInsights contextFreeInsights) {
      OpenTelemetryExtensions.SetTagSafe(span, "total_node_count", contextFreeInsights.nodes.Count);
      OpenTelemetryExtensions.SetTagSafe(span, "propagated_node_count", contextFreeInsights.propagatedInsights.Count);
      // The nodes are converted to an immutable array for the contextualization call, which
      // returns a workflow that is started only by the builder below.
      FSharpAsync<Forest<int, GraphNode>> computation = service.ContextualizeNodesAsync(contextFreeInsights.nodes.ToImmutableArray());
      FSharpFunc<Forest<int, GraphNode>, FSharpAsync<ImmediateInsights>> binder =
         new ContextualizedInsightsBinder(span, contextFreeInsights);
      // The returned workflow chains contextualization and ContextualizedInsightsBinder through
      // one Bind.
      return AsyncPrimitives.MakeAsync<ImmediateInsights>(new ContextualizeThenBindBuilder(computation, binder));
   }
}
[Serializable]
internal sealed class ContextFreeBindBuilder
   : FSharpFunc<AsyncActivation<ImmediateInsights>, AsyncReturn>
{
   [DebuggerBrowsable(DebuggerBrowsableState.Never)]
   public FSharpAsync<ContextFreeImmediateInsights> computation;

   [DebuggerBrowsable(DebuggerBrowsableState.Never)]
   public FSharpFunc<ContextFreeImmediateInsights, FSharpAsync<ImmediateInsights>> binder;

   [DebuggerNonUserCode]
   internal ContextFreeBindBuilder(
      FSharpAsync<ContextFreeImmediateInsights> computation,
      FSharpFunc<ContextFreeImmediateInsights, FSharpAsync<ImmediateInsights>> binder) {
      this.computation = computation;
      this.binder = binder;
   }

   /// <summary>
   /// Runs the context-free computation and feeds its result to binder, which is expected to be a
   /// ContextFreeInsightsHandler-shaped continuation.
   /// </summary>
   public override AsyncReturn Invoke(AsyncActivation<ImmediateInsights> ctxt) {
      return AsyncPrimitives.Bind<ImmediateInsights, ContextFreeImmediateInsights>(
         ctxt,
         computation,
         binder);
   }
}
[Serializable]
internal sealed partial class ObjectSymbolUsingBinder
   : FSharpFunc<IDisposable, FSharpAsync<ImmediateInsights>>
{
   public GraphServerCodeGraphService @this;

   public FSharpOption<int> objectSymbol;

   public Activity span;

   public ISpecializedCodeGraphService service;

   /// <summary>
   /// The parameter is the cancellation registration from ObjectSymbolDelayedFunc; Using disposes
   /// it once ObjectSymbolInsightsBody completes or fails, so the cancellation log handler is
   /// detached afterward.
   /// </summary>
   public override FSharpAsync<ImmediateInsights> Invoke(IDisposable __) {
      return DefaultAsyncBuilder.Using<IDisposable, ImmediateInsights>(
         __,
         new ObjectSymbolInsightsBody(@this, objectSymbol, span, service));
   }
}
[Serializable]
internal sealed class DisposableBindBuilder
   : FSharpFunc<AsyncActivation<ImmediateInsights>, AsyncReturn>
{
   [DebuggerBrowsable(DebuggerBrowsableState.Never)]
   public FSharpAsync<IDisposable> computation;

   [DebuggerBrowsable(DebuggerBrowsableState.Never)]
   public FSharpFunc<IDisposable, FSharpAsync<ImmediateInsights>> binder;

   [DebuggerNonUserCode]
   internal DisposableBindBuilder(
      FSharpAsync<IDisposable> computation,
      FSharpFunc<IDisposable, FSharpAsync<ImmediateInsights>> binder) {
      this.computation = computation;
      this.binder = binder;
   }

   /// <summary>
   /// Binds the registration step to its continuation, so the OnCancel handler is registered before
   /// the body runs.
   /// </summary>
   public override AsyncReturn Invoke(AsyncActivation<ImmediateInsights> ctxt) {
      return AsyncPrimitives.Bind<ImmediateInsights, IDisposable>(ctxt, computation, binder);
   }
}
[Serializable]
internal sealed partial class ObjectSymbolDelayedFunc
   : FSharpFunc<Microsoft.FSharp.Core.Unit, FSharpAsync<ImmediateInsights>>
{
   public GraphServerCodeGraphService @this;

   public FSharpOption<int> objectSymbol;

   public Activity span;

   /// <summary>
   /// Invoked only when the delayed workflow is started, so the cancellation handler is registered
   /// per run and after the span tags are set.
   /// </summary>
   public override FSharpAsync<ImmediateInsights> Invoke(Microsoft.FSharp.Core.Unit unitVar) {
      // The service is captured as ISpecializedCodeGraphService for the body, while the concrete
      // type is still used for logging and the descriptor.
      ISpecializedCodeGraphService service = @this;
      FSharpAsync<IDisposable> computation =
         FSharpAsync.OnCancel(new ImmediateInsightsCancelHandler(@this));
      FSharpFunc<IDisposable, FSharpAsync<ImmediateInsights>> binder =
         new ObjectSymbolUsingBinder(@this, objectSymbol, span, service);
      return AsyncPrimitives.MakeAsync<ImmediateInsights>(new DisposableBindBuilder(computation, binder));
   }
}
[Serializable]
internal sealed class ReturnComputationFunc
   : FSharpFunc<Microsoft.FSharp.Core.Unit, FSharpAsync<ImmediateInsights>>
{
   [DebuggerBrowsable(DebuggerBrowsableState.Never)]
   public FSharpAsync<ImmediateInsights> computation2;

   [DebuggerNonUserCode]
   internal ReturnComputationFunc(FSharpAsync<ImmediateInsights> computation2) {
      this.computation2 = computation2;
   }

   /// <summary>
   /// Ignores its unit argument and returns the already-built delayed workflow, letting it act as
   /// the second half of a sequence.
   /// </summary>
   public override FSharpAsync<ImmediateInsights> Invoke(Microsoft.FSharp.Core.Unit unitVar0) {
      return computation2;
   }
}
[Serializable]
internal sealed class SequenceBindBuilder
   : FSharpFunc<AsyncActivation<ImmediateInsights>, AsyncReturn>
{
   [DebuggerBrowsable(DebuggerBrowsableState.Never)]
   public FSharpAsync<Microsoft.FSharp.Core.Unit> computation1;

   [DebuggerBrowsable(DebuggerBrowsableState.Never)]
   public FSharpFunc<Microsoft.FSharp.Core.Unit, FSharpAsync<ImmediateInsights>> part2;

   [DebuggerNonUserCode]
   internal SequenceBindBuilder(
      FSharpAsync<Microsoft.FSharp.Core.Unit> computation1,
      FSharpFunc<Microsoft.FSharp.Core.Unit, FSharpAsync<ImmediateInsights>> part2) {
      this.computation1 = computation1;
      this.part2 = part2;
   }

   /// <summary>
   /// Runs computation1 to completion before part2, which is how the tagging step is ordered ahead
   /// of the delayed insights work.
   /// </summary>
   public override AsyncReturn Invoke(AsyncActivation<ImmediateInsights> ctxt) {
      return AsyncPrimitives.Bind<ImmediateInsights, Microsoft.FSharp.Core.Unit>(ctxt, computation1, part2);
   }
}
[Serializable]
internal sealed partial class ObjectSymbolSpanHandler
   : FSharpFunc<Activity, FSharpAsync<ImmediateInsights>>
{
   public GraphServerCodeGraphService @this;

   public FSharpOption<int> objectSymbol;

   /// <summary>
   /// Receives the span opened by FindImmediateInsightsWorkflow and tags it before building the
   /// rest of the chain.
   /// </summary>
   public override FSharpAsync<ImmediateInsights> Invoke(Activity span) {
      OpenTelemetryExtensions.SetTagSafe(span, "service.id", ((ICodeGraphService)@this).Configuration.Descriptor);
      FSharpAsync<Microsoft.FSharp.Core.Unit> computation1;
      // None is represented as null; both branches produce an empty step, and they differ only in
      // whether the object.symbol tag is written, so None leaves that tag absent.
      if (objectSymbol == null) {
         computation1 = DefaultAsyncBuilder.Zero();
      } else {
         OpenTelemetryExtensions.SetTagSafe(span, "object.symbol", objectSymbol.Value);
         computation1 = DefaultAsyncBuilder.Zero();
      }
      // Delay postpones creating the cancellation registration until the sequence actually reaches
      // this step.
      FSharpAsync<ImmediateInsights> computation2 =
         DefaultAsyncBuilder.Delay<ImmediateInsights>(new ObjectSymbolDelayedFunc(@this, objectSymbol, span));
      FSharpFunc<Microsoft.FSharp.Core.Unit, FSharpAsync<ImmediateInsights>> part2 =
         new ReturnComputationFunc(computation2);
      return AsyncPrimitives.MakeAsync<ImmediateInsights>(
         new SequenceBindBuilder(computation1, part2));
   }
}
[Serializable]
internal sealed partial class FindImmediateInsightsWorkflow : FSharpFunc<Microsoft.FSharp.Core.Unit, FSharpAsync<ImmediateInsights>> {
public GraphServerCodeGraphService @this;

public FSharpOption<int> objectSymbol;

/// <summary>
/// Top of the immediate-insights chain; invoking it with unit starts the span and the rest of the
/// workflow.
/// </summary>
public override FSharpAsync<ImmediateInsights> Invoke(Microsoft.FSharp.Core.Unit unitVar) {
   // Using disposes the Activity when the insights workflow ends, including on failure or
   // cancellation, so the span brackets the whole operation.
   return DefaultAsyncBuilder.Using<Activity, ImmediateInsights>(GraphServerCodeGraphService.trace.Info("FindImmediateInsightsAsync"), new ObjectSymbolSpanHandler(@this, objectSymbol));
}
}

}

}
