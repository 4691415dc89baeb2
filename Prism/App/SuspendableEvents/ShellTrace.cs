/*
 * Holds one process-wide ATrace named "Shell", built from the shared Prism activity source, and a
 * static counter, both hidden from debugger views.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using CliWrap;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Linq;
using Vallavan.Basis;
using Type = System.Type;

namespace App.SuspendableEvents;

internal static class ShellTrace {
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly ATrace Tracer;

  /// <summary>
  /// Runs once before the class is first used, so Tracer is set before any reader sees it.
  /// </summary>
  static ShellTrace () {
    Tracer = new ATrace (PrismActivitySources.activitySource, "Shell");
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static int Count;
}
