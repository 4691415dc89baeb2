/*
 * Builds IDisposable wrappers around actions and resources. Sync is the single place a wrapper is
 * created: it pairs an action with a fresh counter cell in a OnceDisposable. Each other helper
 * wraps its argument in a unit-to-unit function object and passes it to Sync, so every result is
 * the same kind of wrapper.
 */
namespace Vallavan.Basis.Cleanup;

#pragma warning disable 1591

using System;
using System.Collections.Immutable;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Reflection;

[global::System.Serializable]
[global::Microsoft.FSharp.Core.SealedAttribute()]
[global::Microsoft.FSharp.Core.AbstractClassAttribute()]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
public static class Disposable
{
  public static global::System.IDisposable Sync(
    FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> action)
  {
    // A new cell starting at 0 is created on each call, so separately returned disposables never
    // share this state.
    var disposed = new FSharpRef<int>(0);
    return new global::App.SuspendableEvents.ValueTaskBridge.OnceDisposable(action, disposed);
  }

  public static global::System.IDisposable SyncOverAsync(
    global::System.IAsyncDisposable disposable)
  {
    // Turns the async disposable into a synchronous action so it can go through Sync.
    return global::Vallavan.Basis.Cleanup.Disposable.Sync(new global::App.SuspendableEvents.ValueTaskBridge.ScheduleDisposeAsync(disposable));
  }

  public static global::System.IDisposable Idempotize(global::System.IDisposable resource)
  {
    return global::Vallavan.Basis.Cleanup.Disposable.Sync(new global::App.SuspendableEvents.ValueTaskBridge.DisposeThunk(resource));
  }

  public static global::System.IDisposable Catch(
    global::System.IDisposable resource,
    [global::Microsoft.FSharp.Core.InlineIfLambdaAttribute] FSharpFunc<global::System.Exception, Microsoft.FSharp.Core.Unit> handler)
  {
    return global::Vallavan.Basis.Cleanup.Disposable.Sync(new global::App.SuspendableEvents.ValueTaskBridge.DisposeWithHandler(resource, handler));
  }

  public static global::System.IDisposable Silence(
    global::System.IDisposable resource,
    [global::Microsoft.FSharp.Core.OptionalArgumentAttribute] FSharpOption<global::Microsoft.Extensions.Logging.ILogger> logger)
  {
    // The logger is the Microsoft.Extensions.Logging interface, not Serilog, and an omitted logger
    // arrives as null.
    return global::Vallavan.Basis.Cleanup.Disposable.Sync(new global::App.SuspendableEvents.ValueTaskBridge.DisposeWithLogging(resource, logger));
  }

  public static global::System.IDisposable Combine<a>(params a[] disposables) where a : global::System.IDisposable
  {
    // params lets callers pass the resources directly; the array is handed to the thunk as passed.
    return global::Vallavan.Basis.Cleanup.Disposable.Sync(new global::App.SuspendableEvents.ValueTaskBridge.DisposeAllAggregate<a>(disposables));
  }

}
#pragma warning restore 1591
