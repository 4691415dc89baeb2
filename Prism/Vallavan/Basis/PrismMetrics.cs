/*
 * Four nested holders give each area its own Meter, named by appending a suffix to the shared
 * source name. For example, Index gets Vallavan.Prism.Al.Index, and every meter is at version
 * 1.0.0.
 */
namespace Vallavan.Basis
{
  using System.Diagnostics.Metrics;

  public static class PrismMetrics {
    public static class PrismCore {
      public const string MeterName = $"{PrismTelemetryConstants.SourceName}.PrismCore";
      /// <summary>
      /// Options is settable, but Meter is created from it once during type initialisation, so a
      /// later assignment does not change the existing meter.
      /// </summary>
      internal static MeterOptions Options { get; set; } = new MeterOptions(MeterName) { Version = "1.0.0" };
      public static Meter Meter { get; } = new Meter(Options);
    }

    public static class Index {
      public const string MeterName = $"{PrismTelemetryConstants.SourceName}.Index";
      internal static MeterOptions Options { get; set; } = new MeterOptions(MeterName) { Version = "1.0.0" };
      public static Meter Meter { get; } = new Meter(Options);
    }

    public static class Workspace {
      public const string MeterName = $"{PrismTelemetryConstants.SourceName}.Workspace";
      internal static MeterOptions Options { get; set; } = new MeterOptions(MeterName) { Version = "1.0.0" };
      public static Meter Meter { get; } = new Meter(Options);
    }

    public static class AlParser {
      public const string MeterName = $"{PrismTelemetryConstants.SourceName}.AlParser";
      internal static MeterOptions Options { get; set; } = new MeterOptions(MeterName) { Version = "1.0.0" };
      public static Meter Meter { get; } = new Meter(Options);
    }
  }
}
