/*
 * Exposes the shared Prism activity source and a process-wide numeric telemetry threshold held in
 * level.
 */
using System.Diagnostics;
using System.Threading;

namespace Vallavan.Basis;

public static class TelemetryEnv
{
    public static ActivitySource Source => PrismActivitySources.activitySource;

    public static bool HasListeners => PrismActivitySources.activitySource.HasListeners();

    public static TelemetryLevel Level => (TelemetryLevel)level;

    /// <summary>
    /// A level passes when its integer value is at most level; with level 2, values 0 through 2
    /// pass.
    /// </summary>
    public static bool IsEnabled(TelemetryLevel tracingLevel)
    {
        return (int)tracingLevel <= level;
    }

    internal static TelemetryLevel LevelFromInt(int x)
    {
        return (TelemetryLevel)x;
    }

    internal static readonly Lock gate = new();

    internal static int level;
}
