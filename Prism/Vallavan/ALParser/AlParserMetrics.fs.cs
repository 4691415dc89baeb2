/*
 * Records AL parse durations in a millisecond histogram. The public property forwards to a field
 * that an internal holder's static constructor fills once from the AlParser meter, and
 * AddAlParseDuration records into it.
 */
#pragma warning disable 1182
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Metrics;
using Microsoft.FSharp.Core;
using Vallavan.Basis;

namespace Vallavan.ALParser
{
  [global::Microsoft.FSharp.Core.RequireQualifiedAccessAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class AlParserMetrics
  {
    [CompilationMapping(SourceConstructFlags.Value)]
    public static Histogram<double> AlParseDurationHistogram
    {
      get
      {
        return AlParserInternals.MetricsHolder.DurationHistogram;
      }
    }

    public static void AddAlParseDuration(TimeSpan elapsed)
    {
      // TotalMilliseconds keeps fractions, so a 1.5 ms parse records 1.5, not 1.
      AlParseDurationHistogram.Record(elapsed.TotalMilliseconds);
    }
  }
}

namespace AlParserInternals
{
  internal static class MetricsHolder
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Histogram<double> DurationHistogram;
    static MetricsHolder()
    {
      // Only the name and unit are set, while description, tags and advice stay null.
      MetricsHolder.DurationHistogram = PrismMetrics.AlParser.Meter.CreateHistogram<double>("al_parse.duration", "ms", (string) null, (IEnumerable<KeyValuePair<string, object>>) null, (InstrumentAdvice<double>) null);
    }
  }
}
