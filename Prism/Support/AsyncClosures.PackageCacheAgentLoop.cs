/*
 * Runs each message of a package cache agent's loop as F# async values built from closure objects.
 * MessageLoopStep receives a message, asks the agent's state whether it can be processed, logs
 * that decision, and then binds to HandleMessageAsync. HandleMessageAsync picks a span handler by
 * message case and runs it inside a trace Activity, which Using disposes when the handler's async
 * ends. For WipeClean, one error list is shared: the wipe steps fill it, and ReplyWithErrors later
 * reads it to answer the caller before firing the WipedClean event. The small Bind classes chain
 * two unit computations: first, then second.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Channels;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Workspace;

namespace Support;

internal static partial class AsyncClosures
{
  internal sealed partial class UnitBinderFunc : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    /// <summary>
    /// One shared instance serves as the binder for every WipedCleanNotifier, so a new object is
    /// not allocated per wipe.
    /// </summary>
    internal static readonly UnitBinderFunc Instance = new UnitBinderFunc();
  }
  [Serializable]
  internal sealed class AsyncBindStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> computation;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

    [DebuggerNonUserCode]
    internal AsyncBindStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
    {
      this.computation = computation;
      this.binder = binder;
    }

    /// <summary>
    /// AsyncPrimitives.Bind runs computation on the caller's activation and passes its unit result
    /// to binder, whose async continues on the same activation.
    /// </summary>
    public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
    {
      return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
    }
  }
  [Serializable]
  internal sealed partial class WipedCleanNotifier : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public PackageCacheAgent @this;

    public override FSharpAsync<Unit> Invoke(Unit unitVar)
    {
      // The event is raised with the WipedClean case and a null argument. TriggerAsync only builds
      // an async here, so nothing fires until the returned computation runs.
      FSharpAsync<Unit> val = @this.onEvent.TriggerAsync(PackageCacheAgentEvent.WipedClean, null);
      FSharpFunc<Unit, FSharpAsync<Unit>> val2 = UnitBinderFunc.Instance;
      return AsyncPrimitives.MakeAsync<Unit>(new AsyncBindStep(val, val2));
    }
  }
  [Serializable]
  internal sealed class ConstantAsyncThunk : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> computation2;

    [DebuggerNonUserCode]
    internal ConstantAsyncThunk(FSharpAsync<Unit> computation2)
    {
      this.computation2 = computation2;
    }

    /// <summary>
    /// The unit argument is ignored and the stored computation is handed back, so a prebuilt async
    /// can act as the second half of a Bind.
    /// </summary>
    public override FSharpAsync<Unit> Invoke(Unit unitVar0)
    {
      return computation2;
    }
  }
  [Serializable]
  internal sealed class AsyncBindContinuation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> computation1;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, FSharpAsync<Unit>> part2;

    [DebuggerNonUserCode]
    internal AsyncBindContinuation(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
    {
      this.computation1 = computation1;
      this.part2 = part2;
    }

    public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
    {
      // Same chaining as AsyncBindStep: finish computation1, then run the async that part2
      // returns.
      return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation1, part2);
    }
  }
  [Serializable]
  internal sealed partial class ReplyWithErrors : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public PackageCacheAgent @this;

    /// <summary>
    /// The WipeClean caller waits on this channel. Invoke sends exactly one reply on it, whatever
    /// the error count.
    /// </summary>
    public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel;

    /// <summary>
    /// This is the same list instance that WipeCleanSpanHandler gave to the wipe steps. It is read
    /// here only after those steps have finished.
    /// </summary>
    public List<Exception> errors;

    public override FSharpAsync<Unit> Invoke(Unit unitVar)
    {
      // Every branch below assigns a Zero async, so the null start never reaches the bind.
      FSharpAsync<Unit> val = null;
      // Outcome by count: 0 errors replies Ok, 1 replies Error with that exception itself, and 3
      // replies Error with one AggregateException holding all three.
      if (errors.Count > 0)
      {
        if (errors.Count == 1)
        {
          this.replyChannel.Reply(FSharpResult<Unit, Exception>.NewError(errors[0]));
          val = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
        else
        {
          // ToArray copies the list into the AggregateException, so later changes to errors do not
          // affect the reported exceptions.
          AggregateException value = new AggregateException((IEnumerable<Exception>)errors.ToArray());
          this.replyChannel.Reply(FSharpResult<Unit, Exception>.NewError(value));
          val = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
      }
      else
      {
        this.replyChannel.Reply(FSharpResult<Unit, Exception>.NewOk((Unit)null));
        val = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      }
      // Delay defers the notifier until the reply has been sent. A caller can therefore receive
      // its result before WipedClean subscribers have run. This happens even when errors were
      // reported.
      FSharpAsync<Unit> val3 = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new WipedCleanNotifier(@this));
      FSharpFunc<Unit, FSharpAsync<Unit>> val4 = new ConstantAsyncThunk(val3);
      // The reply step, already done by the time this async exists, is bound ahead of the deferred
      // event trigger.
      return AsyncPrimitives.MakeAsync<Unit>(new AsyncBindContinuation(val, val4));
    }
  }
  [Serializable]
  internal sealed class ReturnComputation2 : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> computation2;

    [DebuggerNonUserCode]
    internal ReturnComputation2(FSharpAsync<Unit> computation2)
    {
      this.computation2 = computation2;
    }

    public override FSharpAsync<Unit> Invoke(Unit unitVar0)
    {
      return computation2;
    }
  }
  [Serializable]
  internal sealed class AsyncSequenceStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> computation1;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, FSharpAsync<Unit>> part2;

    [DebuggerNonUserCode]
    internal AsyncSequenceStep(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
    {
      this.computation1 = computation1;
      this.part2 = part2;
    }

    /// <summary>
    /// Runs computation1 to completion before starting part2's async. WipeCleanSpanHandler relies
    /// on this order so that the reply sees every error collected by the wipe.
    /// </summary>
    public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
    {
      return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation1, part2);
    }
  }
  [Serializable]
  internal sealed partial class WipeCleanSpanHandler : FSharpFunc<Activity, FSharpAsync<Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public PackageCacheAgent @this;

    /// <summary>
    /// Passed unchanged to ReplyWithErrors, which owns the only reply on it.
    /// </summary>
    public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel;

    /// <summary>
    /// handleSpan is the Activity opened by HandleMessageAsync. It goes to the try wrapper, so the
    /// wipe runs inside that span.
    /// </summary>
    public override FSharpAsync<Unit> Invoke(Activity handleSpan)
    {
      // A fresh list is made per WipeClean message, so errors from an earlier wipe never leak into
      // this reply.
      List<Exception> errors = new List<Exception>();
      FSharpAsync<Unit> val;
      // val2 first holds the delayed wipe step, which is wrapped with the span and errors into
      // val. It is then reused for the delayed reply.
      FSharpAsync<Unit> val2 = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new WipeAllPackagesStep(@this, errors));
      val = AsyncPrimitives.MakeAsync<Unit>(new TryWipeAllWrapper(@this, handleSpan, errors, val2));
      // Because this is delayed, ReplyWithErrors reads errors only when it runs, after val has
      // finished. Reading it at build time would always see an empty list.
      val2 = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new ReplyWithErrors(@this, replyChannel, errors));
      FSharpFunc<Unit, FSharpAsync<Unit>> val3 = new ReturnComputation2(val2);
      return AsyncPrimitives.MakeAsync<Unit>(new AsyncSequenceStep(val, val3));
    }
  }
  [Serializable]
  internal sealed partial class HandleMessageAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public PackageCacheAgent @this;

    /// <summary>
    /// Only the GetOrAdd case passes this reference on.
    /// </summary>
    public FSharpRef<PackageCacheAgent> self;

    /// <summary>
    /// Only the TryFindPackages case passes this token on.
    /// </summary>
    public CancellationToken cancellationToken;

    public PackageCacheAgentMessage msg;

    /// <summary>
    /// Set by MessageLoopStep from state.CanProcess. When it is false, MessageLoopStep has already
    /// called ReplyDroppedMessage, so nothing else is done here.
    /// </summary>
    public bool canProcessMessage;

    public override FSharpAsync<Unit> Invoke(Unit unitVar)
    {
      if (!canProcessMessage)
      {
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      }
      // Each case unpacks its payload and reply target, then opens a span named after the case.
      // Using disposes that Activity when the handler completes, fails or is cancelled.
      if (msg is PackageCacheAgentMessage.TryFindPackages tryFindPackages)
      {
        // Unlike the other cases, results here go to a Channel rather than a reply channel.
        Channel<IPackageCacheModuleAgent> item = tryFindPackages.item2;
        ModuleRef item2 = tryFindPackages.item1;
        FSharpAsyncBuilder defaultAsyncBuilder = ExtraTopLevelOperators.DefaultAsyncBuilder;
        return defaultAsyncBuilder.Using<Activity, Unit>(PackageCacheAgent.trace.Info("HandleMessage.TryFindPackages"), new TryFindPackagesSpanHandler(@this, cancellationToken, item, item2));
      }
      if (msg is PackageCacheAgentMessage.TryGetPackage tryGetPackage)
      {
        FSharpAsyncReplyChannel<FSharpOption<IPackageCacheModuleAgent>> item3 = tryGetPackage.item2;
        FilePath item4 = tryGetPackage.item1;
        FSharpAsyncBuilder defaultAsyncBuilder2 = ExtraTopLevelOperators.DefaultAsyncBuilder;
        return defaultAsyncBuilder2.Using<Activity, Unit>(PackageCacheAgent.trace.Info("HandleMessage.TryGetPackage"), new TryGetPackageSpanHandler(@this, item3, item4));
      }
      if (msg is PackageCacheAgentMessage.Stop stop)
      {
        FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item5 = stop.item;
        FSharpAsyncBuilder defaultAsyncBuilder3 = ExtraTopLevelOperators.DefaultAsyncBuilder;
        return defaultAsyncBuilder3.Using<Activity, Unit>(PackageCacheAgent.trace.Info("HandleMessage.Stop"), new StopSpanHandler(@this, item5));
      }
      if (msg is PackageCacheAgentMessage.Start start)
      {
        FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item = start.item;
        FSharpAsyncBuilder defaultAsyncBuilder4 = ExtraTopLevelOperators.DefaultAsyncBuilder;
        return defaultAsyncBuilder4.Using<Activity, Unit>(PackageCacheAgent.trace.Info("HandleMessage.Start"), new ScanWithActivity(@this, item));
      }
      if (msg is PackageCacheAgentMessage.GetOrAdd getOrAdd)
      {
        FSharpOption<PackageSignature> item6 = getOrAdd.item3;
        FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>> item7 = getOrAdd.item4;
        IFileAccessor item8 = getOrAdd.item1;
        FSharpOption<Module> item9 = getOrAdd.item2;
        FSharpAsyncBuilder defaultAsyncBuilder5 = ExtraTopLevelOperators.DefaultAsyncBuilder;
        // GetOrAdd receives the optional signature, the reply channel, the file accessor and the
        // optional module, plus the self reference.
        return defaultAsyncBuilder5.Using<Activity, Unit>(PackageCacheAgent.trace.Info("HandleMessage.GetOrAdd"), new AddPackageBody(@this, self, item6, item7, item8, item9));
      }
      if (msg is PackageCacheAgentMessage.WipeCleanPackage wipeCleanPackage)
      {
        FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item10 = wipeCleanPackage.item2;
        FilePath item11 = wipeCleanPackage.item1;
        FSharpAsyncBuilder defaultAsyncBuilder6 = ExtraTopLevelOperators.DefaultAsyncBuilder;
        return defaultAsyncBuilder6.Using<Activity, Unit>(PackageCacheAgent.trace.Info("HandleMessage.WipeCleanPackage"), new WipeCleanPackageSpanHandler(@this, item10, item11));
      }
      if (msg is PackageCacheAgentMessage.WipeClean wipeClean)
      {
        FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item12 = wipeClean.item;
        FSharpAsyncBuilder defaultAsyncBuilder7 = ExtraTopLevelOperators.DefaultAsyncBuilder;
        return defaultAsyncBuilder7.Using<Activity, Unit>(PackageCacheAgent.trace.Info("HandleMessage.WipeClean"), new WipeCleanSpanHandler(@this, item12));
      }
      // A message matching none of the cases completes with no reply and no span.
      return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }
  }
  [Serializable]
  internal sealed class ReturnMessageLoopComputation : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> computation2;

    [DebuggerNonUserCode]
    internal ReturnMessageLoopComputation(FSharpAsync<Unit> computation2)
    {
      this.computation2 = computation2;
    }

    public override FSharpAsync<Unit> Invoke(Unit unitVar0)
    {
      return computation2;
    }
  }
  [Serializable]
  internal sealed class AsyncBindRunner : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> computation1;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, FSharpAsync<Unit>> part2;

    [DebuggerNonUserCode]
    internal AsyncBindRunner(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
    {
      this.computation1 = computation1;
      this.part2 = part2;
    }

    /// <summary>
    /// Chains the accept-or-drop step from MessageLoopStep into the delayed message handling.
    /// </summary>
    public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
    {
      return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation1, part2);
    }
  }
  [Serializable]
  internal sealed partial class MessageLoopStep : FSharpFunc<PackageCacheAgentMessage, FSharpAsync<Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public PackageCacheAgent @this;

    public FSharpRef<PackageCacheAgent> self;

    public CancellationToken cancellationToken;

    /// <summary>
    /// Called once per received message. The returned async must finish before the loop takes the
    /// next one.
    /// </summary>
    public override FSharpAsync<Unit> Invoke(PackageCacheAgentMessage msg)
    {
      // Marks the currently active span, if any, with a MessageLoop event before any handling
      // begins.
      OpenTelemetryExtensions.AddSpanEvent(Activity.Current, "MessageLoop");
      // The decision is computed once and used three times: for the log line, for the drop reply,
      // and as canProcessMessage for the handler.
      bool flag = @this.state.CanProcess(msg);
      msg.Descriptor.LogTo(@this.options.Logger, @this.agentDescriptor, flag);
      FSharpAsync<Unit> val;
      if (flag)
      {
        val = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      }
      else
      {
        // A rejected message is answered only through this call, since HandleMessageAsync, given
        // false, returns Zero at once.
        msg.ReplyDroppedMessage();
        val = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      }
      // Delay postpones the dispatch until the first step has finished. msg and the flag are
      // captured now, so later state changes do not alter this message's handling.
      FSharpAsync<Unit> val3 = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new HandleMessageAsync(@this, self, cancellationToken, msg, flag));
      FSharpFunc<Unit, FSharpAsync<Unit>> val4 = new ReturnMessageLoopComputation(val3);
      return AsyncPrimitives.MakeAsync<Unit>(new AsyncBindRunner(val, val4));
    }
  }
}
