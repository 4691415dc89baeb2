using System;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;

namespace Vallavan.Basis;

// The agents of the program that report when they start and stop.
public enum PrismEvent { PackageCacheModuleAgent, WorkspaceSourceModuleAgent, SymbolIndexBuilderAgent }

// An agent's start or stop, as reported to the reactor it was given (F# union Started | Stopped).
[Serializable]
public abstract class Operation<T>
{
  /// <summary>
  /// Tag values follow the F# case order, with Started first.
  /// </summary>
  public static class Tags { public const int Started = 0, Stopped = 1; }
  internal readonly T item;
  /// <summary>
  /// Construction is internal, so outside this assembly only NewStarted and NewStopped make values,
  /// and every value is Started or Stopped.
  /// </summary>
  internal Operation(T item) => this.item = item;
  public static Operation<T> NewStarted(T item) => new Started(item);
  public static Operation<T> NewStopped(T item) => new Stopped(item);
  /// <summary>
  /// Tag comes from the runtime type, so no separate field can disagree with it.
  /// </summary>
  public int Tag => this is Started ? Tags.Started : Tags.Stopped;
  public bool IsStarted => this is Started;
  public bool IsStopped => this is Stopped;
  public T Item => item;
  /// <summary>
  /// For example "Started SymbolIndexBuilderAgent".
  /// </summary>
  public override string ToString() => $"{(IsStarted ? "Started" : "Stopped")} {item}";

  [Serializable] public sealed class Started : Operation<T> { internal Started(T item) : base(item) { } }
  [Serializable] public sealed class Stopped : Operation<T> { internal Stopped(T item) : base(item) { } }
}

// Posting to an agent whose messages carry a reply channel of Result<'T, exn>.
public static class MailboxProcessorExtensions
{
  /// Posts the message built around a reply channel and waits for the reply: its value, or its error raised.
  public static FSharpAsync<T> ConfigurablePostAndAsyncReply<TMsg, T>(FSharpMailboxProcessor<TMsg> agent,
    FSharpFunc<FSharpAsyncReplyChannel<FSharpResult<T, Exception>>, TMsg> buildMessage, [OptionalArgument] FSharpOption<int> timeout) =>
    ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(agent.PostAndAsyncReply(buildMessage, timeout),
      FuncConvert.FromFunc<FSharpResult<T, Exception>, FSharpAsync<T>>(result => result.IsOk
        ? ExtraTopLevelOperators.DefaultAsyncBuilder.Return(result.ResultValue)
        : throw result.ErrorValue));
}

// Replying to a Result<'T, exn> reply channel with the outcome of a computation.
public static class AsyncReply
{
  /// Runs the computation and replies with its value, or with the exception it raised.
  public static FSharpAsync<Unit> DoAsync<T>(FSharpAsyncReplyChannel<FSharpResult<T, Exception>> replyChannel, FSharpAsync<T> computation)
  {
    var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
    // Catch turns a failure of the computation into Choice2Of2, so the poster waiting on the
    // channel gets an Error reply instead of none.
    return builder.Bind(FSharpAsync.Catch(computation), FuncConvert.FromFunc<FSharpChoice<T, Exception>, FSharpAsync<Unit>>(outcome =>
    {
      replyChannel.Reply(outcome is FSharpChoice<T, Exception>.Choice1Of2 ok
        ? FSharpResult<T, Exception>.NewOk(ok.Item)
        : FSharpResult<T, Exception>.NewError(((FSharpChoice<T, Exception>.Choice2Of2)outcome).Item));
      return builder.Zero();
    }));
  }

  /// Runs the function and replies with its value, or with the exception it raised.
  public static void Do<T>(FSharpAsyncReplyChannel<FSharpResult<T, Exception>> replyChannel, FSharpFunc<Unit, T> action)
  {
    FSharpResult<T, Exception> result;
    // F# unit is passed as null.
    try { result = FSharpResult<T, Exception>.NewOk(action.Invoke(null)); }
    catch (Exception ex) { result = FSharpResult<T, Exception>.NewError(ex); }
    // Replying outside the try stops an exception thrown by Reply itself from being caught and
    // replied a second time.
    replyChannel.Reply(result);
  }
}

// Log-writer instructions that show a named value.
public static class LogVar
{
  /// <summary>
  /// Of gives "count=3"; Eq gives "count = 3".
  /// </summary>
  public static LogInstr Of(string name, object value) => LogInstr.NewText($"{name}={value}");
  public static LogInstr Eq(string name, object value) => LogInstr.NewText($"{name} = {value}");
}

public static partial class ILoggerExtensions
{
  /// Logs an error with its exception.
  public static void LogErrorWithException(this ILogger logger, Exception ex, string messageTemplate, params object[] args) => LogError(logger, ex, messageTemplate, args);
}

public sealed partial class SafeTaskCompletionSource<T>
{
  /// A completion source whose continuations run apart from the agent that completes it; the prefix names it in verbose logs.
  public SafeTaskCompletionSource(ILogger logger, string prefix)
  {
    this.logger = logger;
    this.prefix = prefix;
    // Continuations run asynchronously, so code awaiting the task never runs inline on the thread
    // that completes it and cannot stall that agent.
    source = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
  }
}
