using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using Serilog;
using Serilog.Events;

namespace Vallavan.Basis;

/// Builds traces, ids and the failures a trace reports.
public static class Trace
{
  internal static int lastId;

  /// <summary>
  /// The first id is 1. Ids are unique across threads until the counter passes int.MaxValue and
  /// wraps to int.MinValue.
  /// </summary>
  public static int newId() => Interlocked.Increment(ref lastId);

  /// <summary>
  /// Only the type T of the trace is used. The attribute list starts with this one pair.
  /// </summary>
  public static TraceAttributes<T> attr<T>(this Trace<T> trace, string key, object value) =>
    new TraceAttributes<T>(ImmutableArray.Create((key, value)));

  /// Reports a failed call on the current span and throws it.
  public static void fail(TraceCall call)
  {
    // The span status is set before throwing, so the span records the failure even if the
    // exception is caught. With no current span, the call only throws.
    System.Diagnostics.Activity.Current?.SetStatus(System.Diagnostics.ActivityStatusCode.Error, call.ToString());
    throw new InvalidOperationException(call.ToString());
  }
}

/// The attributes of a traced call of the members of <typeparamref name="T"/>.
public readonly record struct TraceAttributes<T>(ImmutableArray<(string key, object value)> Attributes)
{
  /// <summary>
  /// Add returns a new array and leaves this one as it was, so one shared prefix can be extended in
  /// different ways.
  /// </summary>
  public TraceAttributes<T> attr(string key, object value) => new(Attributes.Add((key, value)));

  public TraceCall call(string memberName) => new TraceCall(Trace<T>.typeName + "." + memberName, Attributes);
}

public sealed record TraceCall(string Name, ImmutableArray<(string key, object value)> Attributes)
{
  /// <summary>
  /// For example "Doc.Load failed (path=a.txt, n=2)".
  /// </summary>
  public override string ToString() =>
    $"{Name} failed ({string.Join(", ", Attributes.Select(a => $"{a.key}={a.value}"))})";
}

public enum ESeverity
{
  Information = 0,
  Warning = 1,
  Error = 2,
}

/// The parts of Basis that report their own events.
public enum BasisId
{
  Id_NonInterleavingScope = 1,
}

/// An event report: who reports it, its code within the reporter, its instance and severity.
public sealed record BasisEvent(BasisId Source, int Code, int InstanceId, ESeverity Severity)
{
  /// <summary>
  /// Events made with New are Errors unless WithSev changes them.
  /// </summary>
  public static BasisEvent New(BasisId source, int code, int instanceId) => new(source, code, instanceId, ESeverity.Error);

  public static BasisEvent WithSev(ESeverity severity, BasisEvent e) => e with { Severity = severity };
}

public static class Event
{
  internal static readonly ConcurrentDictionary<string, BasisEvent> shown = new();

  /// Logs the event the first time that <paramref name="key"/> is seen.
  public static void showOnce(string key, BasisEvent e)
  {
    // The first event for a key wins, even under races. Later events with the same key are never
    // logged, even when they differ.
    if (!shown.TryAdd(key, e))
      return;
    // Information and any undefined severity value log at Information.
    var level = e.Severity switch
    {
      ESeverity.Error => LogEventLevel.Error,
      ESeverity.Warning => LogEventLevel.Warning,
      _ => LogEventLevel.Information,
    };
    Log.Write(level, "{Key:l}: {Source} event {Code} (#{InstanceId})", key, e.Source, e.Code, e.InstanceId);
  }
}
