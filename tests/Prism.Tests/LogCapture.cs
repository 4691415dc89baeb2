using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Prism.Tests;

/// A Serilog sink that keeps the events it is sent, for tests to read.
public sealed class LogCapture : ILogEventSink
{
  public List<LogEvent> Events { get; } = new();

  /// <summary>
  /// Each read builds a new logger, and every such logger writes into this one list, so events from
  /// all of them collect together.
  /// </summary>
  public ILogger Logger => new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Sink(this).CreateLogger();

  public void Emit(LogEvent logEvent)
  {
    lock (Events)
      Events.Add(logEvent);
  }
}
