/*
 * Collects cleanup actions in a builder and hands them to a shared usage state to run. Each Add
 * variant wraps its argument in a DisposeAction and funnels it through Add. Add tags the action,
 * binds it to the instance's synchronizationContext and pushes it onto an immutable F# list. Build
 * returns that list in insertion order. ExecuteSync and ExecuteAsync pass thunks over this
 * instance to the usage state's DisposeSync or DisposeAsync. Every public method except the two
 * Execute methods first calls Guard on the usage state with the descriptor.
 */
namespace Vallavan.Basis.Cleanup;

#pragma warning disable 1591

using System;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Reflection;

[global::System.Serializable]
[global::Microsoft.FSharp.Core.SealedAttribute()]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
public sealed partial class AdHocCleanup
{
  /// <summary>
  /// Text passed as the Some argument of every Guard call.
  /// </summary>
  internal string descriptor;

  internal AtomicUsageState<global::Vallavan.Basis.Cleanup.AdHocCleanup> usage;

  /// <summary>
  /// Held newest-first because Add prepends with Cons; buildUnguarded reverses it back into
  /// insertion order.
  /// </summary>
  internal FSharpList<TaggedDisposeAction<string>> actions;

  public FSharpList<TaggedDisposeAction<string>> Build()
  {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    return this.buildUnguarded();
  }

  public void ExecuteSync([global::Microsoft.FSharp.Core.OptionalArgumentAttribute] FSharpOption<bool> ensureSuccess)
  {
    // ensureSuccess travels inside the thunk unchanged; an omitted argument arrives as null, which
    // is F# None.
    this.usage.DisposeSync(new global::App.SuspendableEvents.ValueTaskBridge.CleanupThunk(this, ensureSuccess));
  }

  public global::System.Threading.Tasks.Task ExecuteAsync([global::Microsoft.FSharp.Core.OptionalArgumentAttribute] FSharpOption<bool> ensureSuccess)
  {
    var tmp1 = this.usage.DisposeAsync(
      new global::App.SuspendableEvents.ValueTaskBridge.CleanupTaskThunk(this, ensureSuccess),
      (FSharpOption<Serilog.ILogger>)null);
    // AsTask turns the ValueTask into a Task, which callers may await more than once.
    return tmp1.AsTask();
  }

  public global::Vallavan.Basis.Cleanup.AdHocCleanup Add(
    global::Vallavan.Basis.Cleanup.DisposeAction action,
    [global::Microsoft.FSharp.Core.OptionalArgumentAttribute] FSharpOption<string> tag)
  {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    // F# None is represented as null, so an absent tag becomes a null string rather than an error.
    string a = tag != null ? tag.Value : null;
    var tmp1 = TaglessDisposeAction.WithTag<string>(action, a, this.synchronizationContext);
    // Prepending to the immutable list is constant time, and reassigning the field is what makes
    // the new action visible to Build.
    this.actions = FSharpList<TaggedDisposeAction<string>>.Cons(tmp1, this.actions);
    return this;
  }

  public global::Vallavan.Basis.Cleanup.AdHocCleanup AddDisposable(global::System.IDisposable resource)
  {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    // Throws ArgumentNullException before anything is queued.
    global::System.ArgumentNullException.ThrowIfNull(resource);
    var tmp1 = global::Vallavan.Basis.Cleanup.DisposeAction.NewDisposable(resource);
    return this.Add(tmp1, null);
  }

  public global::Vallavan.Basis.Cleanup.AdHocCleanup AddSync(FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> action)
  {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    var tmp1 = global::Vallavan.Basis.Cleanup.DisposeAction.NewSync(action);
    return this.Add(tmp1, null);
  }

  public global::Vallavan.Basis.Cleanup.AdHocCleanup AddAsync(FSharpAsync<Microsoft.FSharp.Core.Unit> action)
  {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    var tmp1 = global::Vallavan.Basis.Cleanup.DisposeAction.NewAsync(action);
    return this.Add(tmp1, null);
  }

  public global::Vallavan.Basis.Cleanup.AdHocCleanup AddAsyncDisposable(global::System.IAsyncDisposable resource)
  {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    var tmp1 = global::Vallavan.Basis.Cleanup.DisposeAction.NewAsyncDisposable(resource);
    return this.Add(tmp1, null);
  }

  public global::Vallavan.Basis.Cleanup.AdHocCleanup AddCancellationTokenSource(
    global::System.Threading.CancellationTokenSource cts,
    bool cancel)
  {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    // The source and the cancel flag both go into the thunk, and the thunk is queued as a
    // synchronous action.
    FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> tmp1 = new global::App.SuspendableEvents.ValueTaskBridge.CancelSourceOnDispose(cts, cancel);
    var tmp2 = global::Vallavan.Basis.Cleanup.DisposeAction.NewSync(tmp1);
    return this.Add(tmp2, null);
  }

  internal FSharpList<TaggedDisposeAction<string>> buildUnguarded()
  {
    // Restores insertion order: after Add(a) then Add(b) the field holds [b; a] and this returns
    // [a; b]. The field itself is not modified, so Build can be called repeatedly.
    return ListModule.Reverse<TaggedDisposeAction<string>>(this.actions);
  }

}
#pragma warning restore 1591
