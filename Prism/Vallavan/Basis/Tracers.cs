namespace Vallavan.Basis;

/// Traces named for what they follow rather than for a type.
public static class Tracers
{
  /// <summary>
  /// Both tracers use the shared Prism source, so its listeners decide whether spans start.
  /// </summary>
  public static Trace<T> trace<T>() => new Trace<T>(PrismActivitySources.activitySource);

  public static ATrace atrace(string contextName) => new ATrace(PrismActivitySources.activitySource, contextName);
}
