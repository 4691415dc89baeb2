/*
 * Models a started process as a closed set of events, each with an int Tag that callers can switch
 * on. It also pairs a run with its process id and cancellation source. The startup failure helper
 * splits two ways. A cancellation cancels the startup completion and is logged at the options'
 * default level. Any other exception is recorded on the span, faults the startup completion and is
 * logged as an error. logAt hands a committer to its body only when the level is enabled.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis.Cleanup;

namespace Vallavan.Basis
{
  /// One event of a started process: its start, a line of output or diagnostics, its exit.
  [Serializable]
  public abstract partial class ProcessDataLine
  {
    /// <summary>
    /// Each constant equals the Tag that the matching nested subclass passes to the base
    /// constructor, so a switch on Tag picks the same case as a type test.
    /// </summary>
    public static class Tags
    {
      public const int Enter = 0;
      public const int StandardOutput = 1;
      public const int StandardError = 2;
      public const int Exit = 3;
    }

    /// <summary>
    /// Internal, so no type outside this assembly can add a case beside the four nested subclasses.
    /// </summary>
    internal ProcessDataLine(int tag) => Tag = tag;

    public int Tag { get; }


    public static ProcessDataLine NewEnter(int processId) => new Enter(processId);
    public static ProcessDataLine NewStandardOutput(string item) => new StandardOutput(item);
    public static ProcessDataLine NewStandardError(string item) => new StandardError(item);
    public static ProcessDataLine NewExit(int item) => new Exit(item);

    public sealed class Enter(int processId) : ProcessDataLine(Tags.Enter)
    {
      public readonly int processId = processId;
      public override string ToString() => $"Enter {processId}";
    }

    public sealed class StandardOutput(string item) : ProcessDataLine(Tags.StandardOutput)
    {
      public string Item { get; } = item;
      public override string ToString() => $"StandardOutput {Item}";
    }

    public sealed class StandardError(string item) : ProcessDataLine(Tags.StandardError)
    {
      public string Item { get; } = item;
      public override string ToString() => $"StandardError {Item}";
    }

    public sealed class Exit(int item) : ProcessDataLine(Tags.Exit)
    {
      public int Item { get; } = item;
      public override string ToString() => $"Exit {Item}";
    }
  }

  /// A started process: its id, the task of its run, and the source that cancels it.
  public sealed class ProcessToken
  {
    public ProcessToken(int processId, Task<Unit> completion, CancellationTokenSource cancellationTokenSource)
    {
      ProcessId = processId;
      Completion = completion;
      CancellationTokenSource = cancellationTokenSource;
    }

    public int ProcessId { get; }

    public Task<Unit> Completion { get; }

    public CancellationTokenSource CancellationTokenSource { get; }

    /// Completes with the run; a run that ended by cancellation completes with success.
    public Task CompletionSansCancellationException =>
      Completion.ContinueWith(t =>
      {
        // Only a faulted run rethrows; a task in the Canceled state also ends the continuation
        // without throwing. Capture on InnerException rethrows the first inner exception with its
        // stack trace, not the AggregateException.
        if (t.IsFaulted && !ExceptionChecks.isCancel(t.Exception))
          System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(t.Exception.InnerException).Throw();
      }, TaskScheduler.Default);
  }

  public static partial class CliWrapEx
  {
    public sealed partial class ProcessStartupDetector
    {
      /// Detects the start once the process has an id and, where a pattern is given, has written it.
      public ProcessStartupDetector(FSharpOption<string> pattern, FSharpOption<StringComparison> comparison)
      {
        this.pattern = pattern;
        // A null option is F# None, so a missing comparison means Ordinal.
        this.comparison = comparison != null ? comparison.Value : StringComparison.Ordinal;
      }
    }

    internal static FSharpAsync<Unit> HandleProcessException(StartCommandProgressOptions options, TaskCompletionSource<int> startupCompletion, Activity span, Exception ex)
    {
      if (ExceptionChecks.isCancel(ex))
      {
        // TrySetCanceled and TrySetException leave a startup completion that is already set
        // unchanged instead of throwing.
        startupCompletion.TrySetCanceled();
        options.Logger.Write(options.DefaultLogLevel, "{Descriptor:l} process cancelled", options.Descriptor);
      }
      else
      {
        OpenTelemetryExtensions.RecordException(span, ex);
        startupCompletion.TrySetException(ex);
        ILoggerExtensions.LogError(options.Logger, ex, "{Descriptor:l} process failed", new object[] { options.Descriptor });
      }
      // Returns an empty async, so callers can use it as the handler's result.
      return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }

    internal static void CancelJobSpan(Activity span, CleanupQueue<Unit> cleanup)
    {
      OpenTelemetryExtensions.AddEventWithTags(span, "Startup.Cancelled");
      // StartImmediate runs the disposal on this thread up to its first asynchronous wait and does
      // not wait for the rest, so this method can return before cleanup ends.
      FSharpAsync.StartImmediate(cleanup.DisposeAsync(), null);
    }
  }

  public static partial class ILoggerExtensions
  {
    public static void LogError(Serilog.ILogger logger, Exception ex, string messageTemplate, object[] args) =>
      logger.Error(ex, messageTemplate, args);
    public static void Error(Serilog.ILogger logger, Exception ex, string messageTemplate, object[] args) => LogError(logger, ex, messageTemplate, args);

    /// Writes, when the level is enabled, what the body writes as one log event.
    public static void logAt(this Serilog.ILogger logger, Serilog.Events.LogEventLevel level, FSharpFunc<ILogCommitter, Unit> body)
    {
      // Checked first so that, when the level is off, neither the committer is built nor the body
      // run.
      if (!logger.IsEnabled(level)) return;
      using var committer = new LogEventCommitter(logger, level);
      body.Invoke(committer);
    }
  }
}
