/*
 * Holds a named Serilog logger as an options record with field-by-field equality and hashing, and
 * runs a generic event agent whose every operation is a message posted to an F# MailboxProcessor
 * of EventAgentMessage<T>. Triggering, subscribing and cycling each queue a message and, except
 * for a trigger without a timeout, wait for the agent's reply. Stopping runs through the usage
 * state's DisposeAsync with a StopAgent closure, and IAsyncDisposable delegates to it. Observable
 * subscription adapts the observer into a handler and blocks until the mailbox returns the
 * subscription's disposable.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Threading;
using System.Text;
using FSharp.Control;
using Serilog;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Linq;
using Microsoft.FSharp.Quotations;
using CancellationToken = System.Threading.CancellationToken;
using Unit = Microsoft.FSharp.Core.Unit;
using IO = System.IO;
using Encoding = System.Text.Encoding;
using ns = Vallavan.Workspace;
namespace Vallavan.Workspace
{
  /// Options for an event agent
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class EventAgentOptions : IEquatable<EventAgentOptions>, System.Collections.IStructuralEquatable
  {
    /// A human-readable name for the event agent
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal string name;

    /// A human-readable name for the event agent
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Name => name;

    /// A serilog logger for the event agent
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal ILogger logger;

    /// A serilog logger for the event agent
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public ILogger Logger => logger;

    /// Options for an event agent
    /// A human-readable name for the event agent
    /// A serilog logger for the event agent
    [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ns.EventAgentOptions))]
    public EventAgentOptions(string name, ILogger logger)
    {
      this.name = name;
      this.logger = logger;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<EventAgentOptions, string>, Unit, string, string, EventAgentOptions>("%+A")).Invoke(this);
    }

    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
      int hash = 0;
      // Fields are mixed in the order logger then name, each as -1640531527 + (fieldHash + (hash
      // << 6) + (hash >> 2)), so the order changes the result; starting from 0, the first step
      // gives -1640531527 + loggerHash, and a null name contributes 0.
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, logger) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((name == null ? 0 : name.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    public sealed override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(EventAgentOptions obj, System.Collections.IEqualityComparer comp)
    {
      // A null argument gives false; names use string.Equals, so two null names match, and loggers
      // are compared through the supplied comparer.
      return !(ReferenceEquals(obj, null)) && (string.Equals(name, obj.name) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, logger, obj.logger));
    }

    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
      return !(ReferenceEquals(obj, null)) && obj is ns.EventAgentOptions objTyped && this.Equals(objTyped, comp);
    }

    public bool Equals(EventAgentOptions obj)
    {
      // Same test as the comparer overload, but the logger uses generic equality without an
      // external comparer.
      return !(ReferenceEquals(obj, null)) && (string.Equals(name, obj.name) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(logger, obj.logger));
    }

    public sealed override bool Equals(object obj)
    {
      return !(ReferenceEquals(obj, null)) && obj is ns.EventAgentOptions objTyped && this.Equals(objTyped);
    }
  }

  /// Agent for handling workflow notifications
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  [Serializable]
  [Sealed]
  public sealed partial class EventAgent<T> : IEventAgent<T>, System.IObservable<T>, System.IAsyncDisposable
  {
     internal EventAgentOptions options;

    /// <summary>
    /// Static, so one trace is shared by all agents with the same T.
    /// </summary>
    internal static Vallavan.Basis.Trace<ns.EventAgent<T>> trace;

     /// <summary>
     /// Shared by all agents with the same T and reset to 0 by the static constructor.
     /// </summary>
     internal static int lastHandlerId;

     /// <summary>
     /// Guards disposal; StopAsync goes through it.
     /// </summary>
     internal Vallavan.Basis.Cleanup.AtomicUsageState<ns.EventAgent<T>> usage;

     /// <summary>
     /// Every public operation posts here.
     /// </summary>
     internal FSharpMailboxProcessor<EventAgentMessage<T>> agent;

    static EventAgent()
    {
      trace = new Vallavan.Basis.Trace<ns.EventAgent<T>>(Vallavan.Basis.PrismActivitySources.activitySource);
      lastHandlerId = 0;
    }

    /// <summary>
    /// The returned async does nothing until run, then completes when the agent replies; the null
    /// timeout means no limit.
    /// </summary>
    public FSharpAsync<Unit> Cycle { get => this.agent.PostAndAsyncReply<Unit>(Support.EventAgentClosures.CycleMessage<T>.Instance, null); }

    public void Trigger(T data, [OptionalArgument] FSharpOption<System.TimeSpan> timeout)
    {
      if (timeout == null)
      {
        // Fire-and-forget: returns at once without waiting for any handler.
        this.agent.Post(EventAgentMessage<T>.NewTrigger(data));
        return;
      }
      var timeoutValue = timeout.Value;
      // Blocks the caller for at most the timeout, truncated to whole milliseconds (1.5 s gives
      // 1500); a timeout yields None, which is discarded, so it passes silently.
      this.agent.TryPostAndReply<Unit>(new Support.EventAgentClosures.TriggerReplyMessage<T>(data), FSharpOption<int>.Some((int)timeoutValue.TotalMilliseconds));
    }

    public FSharpAsync<Unit> TriggerAsync(T data, [OptionalArgument] FSharpOption<System.TimeSpan> timeout)
    {
      if (timeout == null)
      {
        return this.agent.PostAndAsyncReply<Unit>(new Support.EventAgentClosures.TriggerAsyncMessage<T>(data), null);
      }
      var timeoutValue = timeout.Value;
      // Ignore drops the option, so a timed-out wait and a reply look the same to the caller.
      return FSharpAsync.Ignore<FSharpOption<Unit>>(this.agent.PostAndTryAsyncReply<Unit>(new Support.EventAgentClosures.TriggerAsyncTimeoutMessage<T>(data), FSharpOption<int>.Some((int)timeoutValue.TotalMilliseconds)));
    }

    public ValueTask StopAsync()
    {
      return this.usage.DisposeAsync(new Support.EventAgentClosures.StopAgent<T>(this), null);
    }

    ValueTask IAsyncDisposable.DisposeAsync()
    {
      return this.StopAsync();
    }

    IDisposable IObservable<T>.Subscribe(IObserver<T> observer)
    {
      // Adapts the observer so the agent can call it as an ordinary handler.
      FSharpFunc<T, Unit> handler = new Support.EventAgentClosures.ObserverHandler<T>(observer);
      FSharpAsync<IDisposable> binding = ((IEventAgent<T>)this).Subscribe(handler);
      // Blocks the calling thread until the mailbox replies; the null arguments leave timeout and
      // cancellation at their defaults.
      return FSharpAsync.RunSynchronously<IDisposable>(binding, null, null);
    }

     Serilog.ILogger IEventAgent<T>.Logger => this.options.Logger;

     FSharpAsync<IDisposable> IEventAgent<T>.Subscribe(FSharpFunc<T, Unit> handler)
    {
      // The reply carries the IDisposable the agent produces for this plain handler.
      return this.agent.PostAndAsyncReply<IDisposable>(new Support.EventAgentClosures.SubscribeMessage<T>(handler), null);
    }

     FSharpAsync<IDisposable> IEventAgent<T>.Subscribe(FSharpFunc<T, FSharpAsync<Unit>> handler)
    {
      // Variant for handlers that return an async; it otherwise matches the plain-handler
      // overload.
      return this.agent.PostAndAsyncReply<IDisposable>(new Support.EventAgentClosures.SubscribeAsyncMessage<T>(handler), null);
    }

     /// <summary>
     /// Uses InterfaceCycleMessage rather than CycleMessage, but likewise waits for the reply.
     /// </summary>
     FSharpAsync<Unit> IEventAgent<T>.Cycle => this.agent.PostAndAsyncReply<Unit>(Support.EventAgentClosures.InterfaceCycleMessage<T>.Instance, null);

     internal void sendEvent(T data)
    {
      return;
    }
  }
}
