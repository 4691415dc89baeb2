/*
 * Holds two independent helpers. ExceptionHandler pairs a filter that can claim an exception with
 * a fallback that wraps the caller's default handler. Its Handle runs the filter first and calls
 * the fallback only when the filter returns false. SafeTaskCompletionSource wraps a
 * TaskCompletionSource and writes a Serilog Verbose entry, tagged with its prefix, for each
 * completion attempt. After Clear drops the inner source, none of its members can be used.
 */
namespace Vallavan.Basis;

#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using Serilog;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Reflection;
using global::Vallavan.Basis.Cleanup;

[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class ExceptionHandler<ctx>
{
  /// <summary>
  /// Receives the context and the exception as one tuple; returning true makes Handle return
  /// default(TResult) immediately.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal FSharpFunc<global::System.Tuple<ctx, global::System.Exception>, bool> tryHandler;

  /// <summary>
  /// Receives the context and a thunk over the caller's default handler. Handle reads its result
  /// from a ref cell, not from this function's return value.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal FSharpFunc<global::System.Tuple<ctx, FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>>, Microsoft.FSharp.Core.Unit> defaultHandlerAction;

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public FSharpFunc<global::System.Tuple<ctx, global::System.Exception>, bool> TryHandle
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return this.tryHandler;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public FSharpFunc<global::System.Tuple<ctx, FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>>, Microsoft.FSharp.Core.Unit> RunDefaultHandler
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return this.defaultHandlerAction;
    }
  }

  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ExceptionHandler<>))]
  public ExceptionHandler(
    FSharpFunc<global::System.Tuple<ctx, global::System.Exception>, bool> tryHandle,
    FSharpFunc<global::System.Tuple<ctx, FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>>, Microsoft.FSharp.Core.Unit> runDefaultHandler)
  {
    this.tryHandler = tryHandle;
    this.defaultHandlerAction = runDefaultHandler;
  }

  public override string ToString()
  {
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Basis.ExceptionHandler<ctx>, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Vallavan.Basis.ExceptionHandler<ctx>>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Example with TResult int: a filter that returns true gives 0 without touching defaultHandler.
  /// Otherwise Handle returns whatever the ref cell holds once defaultHandlerAction returns, which
  /// is still 0 if nothing wrote to it.
  /// </summary>
  public TResult Handle<TResult>(
    global::System.Exception ex,
    ctx context,
    [global::Microsoft.FSharp.Core.InlineIfLambdaAttribute] FSharpFunc<Microsoft.FSharp.Core.Unit, TResult> defaultHandler)
  {
    TResult result;
    if (this.tryHandler.Invoke(new global::System.Tuple<ctx, global::System.Exception>(context, ex)))
    {
      return default(TResult);
    }

    result = default(TResult);
    // The cell starts at default(TResult) and is shared with the thunk built on the next line.
    var reference = new FSharpRef<TResult>(result);
    FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> tmp0 = new global::App.SuspendableEvents.ContinuationThunks.StoreResultThunk<TResult>(defaultHandler, reference);
    this.defaultHandlerAction.Invoke(new global::System.Tuple<ctx, FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>>(context, tmp0));
    return reference.contents;
  }

  /// <summary>
  /// Each read allocates a new handler built from the Shared filter and invoker instances.
  /// </summary>
  public static global::Vallavan.Basis.ExceptionHandler<ctx> Default
  {
    get
    {
      return new global::Vallavan.Basis.ExceptionHandler<ctx>(global::App.SuspendableEvents.ContinuationThunks.NeverMatchingFilter<ctx>.Shared, global::App.SuspendableEvents.ContinuationThunks.InvokeThunk<ctx>.Shared);
    }
  }

}

[global::System.Serializable]
[global::Microsoft.FSharp.Core.SealedAttribute()]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
public sealed partial class SafeTaskCompletionSource<T>
{
  /// <summary>
  /// Each method checks that Verbose is enabled before passing arguments to the logger, which
  /// avoids that work when verbose logging is off.
  /// </summary>
  internal ILogger logger;

  internal global::System.Threading.Tasks.TaskCompletionSource<T> source;

  /// <summary>
  /// Written through the {source:l} token, which Serilog renders as literal text without quotes.
  /// </summary>
  internal string prefix;

  public global::System.Threading.Tasks.Task<T> Task
  {
    get
    {
      return this.source.Task;
    }
  }

  public void SetResult(T result)
  {
    // Set methods log before completing, so the entry is written even when the underlying Set
    // throws because the task was already completed.
    if (this.logger.IsEnabled(global::Serilog.Events.LogEventLevel.Verbose))
    {
      this.logger.Verbose("{source:l}SetResult(_)", prefix);
    }

    this.source.SetResult(result);
  }

  public void SetCanceled()
  {
    if (this.logger.IsEnabled(global::Serilog.Events.LogEventLevel.Verbose))
    {
      this.logger.Verbose("{source:l}SetCancelled(_).", prefix);
    }

    this.source.SetCanceled();
  }

  public void SetException(global::System.Exception error)
  {
    if (this.logger.IsEnabled(global::Serilog.Events.LogEventLevel.Verbose))
    {
      this.logger.Verbose(error, "{source:l}SetException(_).", prefix);
    }

    this.source.SetException(error);
  }

  public void SetException(global::System.Collections.Generic.IEnumerable<global::System.Exception> errors)
  {
    if (this.logger.IsEnabled(global::Serilog.Events.LogEventLevel.Verbose))
    {
      this.logger.Verbose("{source:l}SetException(_)\n{errors}", prefix, errors);
    }

    this.source.SetException(errors);
  }

  public bool TrySetResult(T result)
  {
    var ok = this.source.TrySetResult(result);
    // Try methods log after the attempt so the entry can include the outcome; false means the task
    // had already been completed.
    if (this.logger.IsEnabled(global::Serilog.Events.LogEventLevel.Verbose))
    {
      this.logger.Verbose("{source:l}TrySetResult(_) => {ok}", this.prefix, ok);
    }

    return ok;
  }

  public bool TrySetCanceled()
  {
    var ok = this.source.TrySetCanceled();
    if (this.logger.IsEnabled(global::Serilog.Events.LogEventLevel.Verbose))
    {
      this.logger.Verbose("{source:l}TrySetCanceled() => {ok}", this.prefix, ok);
    }

    return ok;
  }

  public bool TrySetException(global::System.Exception error)
  {
    var ok = this.source.TrySetException(error);
    if (this.logger.IsEnabled(global::Serilog.Events.LogEventLevel.Verbose))
    {
      this.logger.Verbose(error, "{source:l}TrySetException(_) => {ok}", this.prefix, ok);
    }

    return ok;
  }

  public bool TrySetException(global::System.Collections.Generic.IEnumerable<global::System.Exception> errors)
  {
    var ok = this.source.TrySetException(errors);
    if (this.logger.IsEnabled(global::Serilog.Events.LogEventLevel.Verbose))
    {
      this.logger.Verbose("{source:l}TrySetException(_) => {ok}\n{ex}", this.prefix, ok, errors);
    }

    return ok;
  }

  public void Clear()
  {
    // After this, Task and every Set or TrySet method dereference a null source and throw
    // NullReferenceException. A Task already handed out keeps its state.
    this.source = null;
  }

}
#pragma warning restore 1591
