using CliWrap;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;
using Vallavan.Basis;
using Vallavan.Basis.Cleanup;

namespace Prism.Tests;

public class CleanupTests
{
  static TaggedDisposeAction<string> Step(string tag, Action action) =>
    new(tag, DisposeAction.NewSync(FuncConvert.FromAction(action)), null);

  [Fact]
  public void QueueRunsStepsInOrderAndLogsAndReportsTheFailingStep()
  {
    var capture = new LogCapture();
    var ran = new List<string>();
    var queue = new CleanupQueue<string>(capture.Logger, null, FSharpOption<string>.Some("test queue"), null);
    queue.Add(Step("first", () => ran.Add("first")));
    queue.Add(Step("second", () => throw new InvalidOperationException("broken")));
    queue.Add(Step("third", () => ran.Add("third")));

    var error = Assert.Throws<AggregateException>(() => FSharpAsync.RunSynchronously(queue.DisposeAsync(), null, null));

    Assert.Equal(new[] { "first", "third" }, ran);
    var stepError = Assert.Single(error.Flatten().InnerExceptions);
    Assert.Equal("Cleanup failed at step 'second'", stepError.Message);
    Assert.Equal("broken", stepError.InnerException.Message);
    Assert.Contains(capture.Events, e => e.Level == LogEventLevel.Error && e.Exception?.Message == "broken");
  }

  [Fact]
  public void AdHocCleanupRunsInAddingOrderOnce()
  {
    var ran = new List<int>();
    var cleanup = Vallavan.Basis.Cleanup.Dispose.AdHoc(null)
      .AddSync(FuncConvert.FromAction(() => ran.Add(1)))
      .AddDisposable(Disposable.Sync(FuncConvert.FromAction(() => ran.Add(2))));

    cleanup.ExecuteAsync(null).GetAwaiter().GetResult();
    cleanup.ExecuteSync(null);

    Assert.Equal(new[] { 1, 2 }, ran);
  }

  [Fact]
  public void UseAfterDisposeIsRefused()
  {
    var queue = new CleanupQueue<string>(new LogCapture().Logger, null, null, null);
    FSharpAsync.RunSynchronously(queue.DisposeAsync(), null, null);
    Assert.True(queue.Usage.IsDisposed);
    Assert.Throws<ObjectDisposedException>(() => queue.Add(Step("late", () => { })));

    var resetRef = ResetRef<string>.Of("value");
    Assert.Equal("value", resetRef.Value);
    resetRef.ClearOnDispose().Dispose();
    Assert.Throws<InvalidOperationException>(() => resetRef.Value);
  }
}

public class ProcessTests
{
  sealed class Lines : IProgress<ProcessDataLine>
  {
    public readonly List<ProcessDataLine> Received = new();
    public void Report(ProcessDataLine value) { lock (Received) Received.Add(value); }
  }

  [Fact]
  public async Task StartsAProcessAndHandsBackItsOutputPidAndExitCode()
  {
    var lines = new Lines();
    var command = Cli.Wrap("sh").WithArguments(new[] { "-c", "echo hello; echo oops 1>&2; exit 3" })
      .WithValidation(CommandResultValidation.None);
    var options = new CliWrapEx.StartCommandProgressOptions(command, lines, null, new CancellationTokenSource(),
      LogEventLevel.Debug, new LogCapture().Logger, "sh", FSharpList<IDisposable>.Empty);

    var token = await FSharpAsync.StartAsTask(CliWrapEx.StartCommandProgress(options), null, null);
    await token.CompletionSansCancellationException;

    Assert.True(token.ProcessId > 0);
    Assert.Equal(token.ProcessId, Assert.IsType<ProcessDataLine.Enter>(lines.Received[0]).processId);
    Assert.Contains(lines.Received, l => l is ProcessDataLine.StandardOutput o && o.Item == "hello");
    Assert.Contains(lines.Received, l => l is ProcessDataLine.StandardError e && e.Item == "oops");
    Assert.Equal(3, Assert.IsType<ProcessDataLine.Exit>(lines.Received[^1]).Item);
  }
}

public class PrismEnvTests
{
  // The program loaded afresh, as a new process starts it, with the CI variable set: PrismEnv's initialiser reads it.
  [Fact]
  public void TheProgramSeesAContinuousIntegrationEnvironmentFromItsVariable()
  {
    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(PrismEnv).TypeHandle);
    var name = EnvironmentVar.PRISM_AL_CONTINUOUS_INTEGRATION.ToString();
    var before = Environment.GetEnvironmentVariable(name);
    var program = new System.Runtime.Loader.AssemblyLoadContext("prism", isCollectible: true);
    try
    {
      Environment.SetEnvironmentVariable(name, "true");
      var env = program.LoadFromAssemblyPath(typeof(PrismEnv).Assembly.Location).GetType(typeof(PrismEnv).FullName);
      Assert.True((bool)env.GetProperty(nameof(PrismEnv.IsContinuousIntegrationEnvironment)).GetValue(null));
      Assert.False((bool)env.GetProperty(nameof(PrismEnv.IsPotentialEndUserEnvironment)).GetValue(null));
      Assert.Equal(nameof(PrismTargetEnvironment.ReleaseMilestone), env.GetProperty(nameof(PrismEnv.TargetEnvironment)).GetValue(null).ToString());
    }
    finally
    {
      Environment.SetEnvironmentVariable(name, before);
      program.Unload();
    }
  }
}
