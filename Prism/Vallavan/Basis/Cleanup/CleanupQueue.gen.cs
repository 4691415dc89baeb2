/*
 * Queues tagged dispose actions in a thread-safe FIFO and exposes disposal as an F# async, which
 * both dispose interfaces run. Add can rebind each action to the queue's synchronization context
 * before enqueueing it. WithTag wraps the queue so callers can add actions under a fixed tag. Each
 * Dispose path builds a fresh async from DisposeAsync every time it is called.
 */
namespace Vallavan.Basis.Cleanup;

#pragma warning disable 1591

using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using Serilog;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Reflection;
using Vallavan.Basis;

[global::System.Serializable]
[global::Microsoft.FSharp.Core.SealedAttribute()]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
public sealed partial class CleanupQueue<T> : global::System.IDisposable, global::System.IAsyncDisposable
{
  internal FSharpOption<bool> raiseExceptionOnFailure;

  internal ILogger logger;

  internal string descriptor;

  internal AtomicUsageState<CleanupQueue<T>> usage;

  internal ConcurrentQueue<TaggedDisposeAction<T>> actions;

  public AtomicUsageState<CleanupQueue<T>> Usage
  {
    get
    {
      return this.usage;
    }
  }

  public ConcurrentQueue<TaggedDisposeAction<T>> Actions
  {
    get
    {
      return this.actions;
    }
  }

  public void Add(TaggedDisposeAction<T> action)
  {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    // When the context option is set and its value is non-null, the action is copied with the same
    // tag and action but that context. Otherwise the caller's instance is enqueued unchanged and
    // keeps whatever context it already carried.
    var tmp1 = (this.synchronizationContext != null && this.synchronizationContext.Value != null) ? new TaggedDisposeAction<T>(action.tag, action.action, this.synchronizationContext.Value) : action;
    this.actions.Enqueue(tmp1);
  }

  /// <summary>
  /// Delay means nothing runs until the async is started, and each start executes DisposeQueueStep
  /// afresh.
  /// </summary>
  public FSharpAsync<Microsoft.FSharp.Core.Unit> DisposeAsync() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Microsoft.FSharp.Core.Unit>(new global::App.SuspendableEvents.CleanupAsyncHelpers.DisposeQueueStep<T>(this));

  public Vallavan.Basis.Cleanup.ITaglessCleanupQueue WithTag(T tag) => new global::App.SuspendableEvents.CleanupAsyncHelpers.TaggedCleanupQueueAdapter<T>(this, tag);

  void IDisposable.Dispose()
  {
    var tmp1 = this.DisposeAsync();
    // Blocks the calling thread until the async finishes, with no timeout and no cancellation
    // token.
    FSharpAsync.RunSynchronously<Microsoft.FSharp.Core.Unit>(tmp1, (FSharpOption<int>)null, (FSharpOption<global::System.Threading.CancellationToken>)null);
  }

  global::System.Threading.Tasks.ValueTask IAsyncDisposable.DisposeAsync()
  {
    var tmp1 = this.DisposeAsync();
    // StartAsTask begins the work at once; the ValueTask only wraps the resulting Task.
    var tmp2 = FSharpAsync.StartAsTask<Microsoft.FSharp.Core.Unit>(tmp1, (FSharpOption<global::System.Threading.Tasks.TaskCreationOptions>)null, (FSharpOption<global::System.Threading.CancellationToken>)null);
    return new global::System.Threading.Tasks.ValueTask(tmp2);
  }

}
#pragma warning restore 1591
