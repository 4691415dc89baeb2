/*
 * Starts a span named Type.member from the given source only when the level is enabled and the
 * main Prism source has listeners; otherwise it returns null.
 */
namespace Vallavan.Basis
{
  using System.Diagnostics;

  public static class TelemetrySpanHelper {
    public static Activity span(ActivitySource activitySource, string typeName, TelemetryLevel level, string name) {
      if (TelemetryEnv.IsEnabled(level) && PrismActivitySources.activitySource.HasListeners()) {
        return activitySource.StartActivity($"{typeName}.{name}");
      }
      else {
        return null;
      }
    }
  }
}
