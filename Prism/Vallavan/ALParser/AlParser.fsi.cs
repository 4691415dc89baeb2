/*
 * Provides the AL parser's trace: the public trace property reads a static field of an internal
 * holder class, so every read returns the same instance.
 */
#pragma warning disable 1182
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Vallavan.Basis;

namespace Vallavan.ALParser
{
  [global::Microsoft.FSharp.Core.RequireQualifiedAccessAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class AlParser
  {
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Vallavan.Basis.ATrace trace
    {
      get
      {
        return AlParserInternals.TraceHolder.Trace;
      }
    }
  }
}

namespace AlParserInternals
{
  internal static class TraceHolder
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ATrace Trace;
    /// <summary>
    /// Runs once before the field is first used, so the trace is created a single time under the
    /// name AlParser.
    /// </summary>
    static TraceHolder()
    {
      TraceHolder.Trace = Tracers.atrace("AlParser");
    }
  }
}
