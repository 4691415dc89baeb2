/*
 * Fixed names for the service and its two tracing sources, plus the two process-wide
 * ActivitySource instances built once from those names: a general one and one for custom spans.
 */
namespace Vallavan.Basis
{
  using System.Diagnostics;

  public static class PrismTelemetryConstants {
    public const string ServiceName = "Prism for AL";
    public const string SourceName = "Vallavan.Prism.Al";
    public const string CustomSourceName = "Vallavan.Prism.Al.Custom";
  }

  public static class PrismActivitySources {
    public static ActivitySource activitySource { get; } = new ActivitySource(PrismTelemetryConstants.SourceName);
    public static ActivitySource customActivitySource { get; } = new ActivitySource(PrismTelemetryConstants.CustomSourceName);
  }
}
