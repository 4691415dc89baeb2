/*
 * Holds process-startup tracing state that is shared across the app and tied to the Prism activity
 * source.
 */
#nullable disable
namespace App.SuspendableEvents;

using System.Diagnostics;
using CliWrap;
using CliWrap.Buffered;
using Vallavan.Basis;

internal static class StartupTracing {
    internal static readonly ATrace ProcessTrace = new ATrace( PrismActivitySources.activitySource, "CliWrapEx" );
    internal static int TraceDepth;

    /// <summary>
    /// Runs once, before the first use of either static member; the new object is discarded, so
    /// only its constructor's side effects matter.
    /// </summary>
    static StartupTracing() {
        _ = new Trace<Vallavan.Basis.CliWrapEx.ProcessStartupDetector>( PrismActivitySources.activitySource );
    }
}
