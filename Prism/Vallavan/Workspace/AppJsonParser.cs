/*
 * Exposes the trace loggers for the JSON parser and the property-map parser; each property reads
 * its logger from Support.TraceLoggers on every access instead of keeping a copy.
 */
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.CompilationMappingAttribute;
using Microsoft.FSharp.Collections;
using Vallavan.Basis;
using Vallavan.Syntax;
using Vallavan.SymbolReference;
using Version = System.Version;
namespace Vallavan.Workspace {
[RequireQualifiedAccess]
public static partial class AppJsonParser {
  internal static ATrace trace {
    get {
      return Support.TraceLoggers.JsonParserTrace;
    }
  }
}
[RequireQualifiedAccess]
public static class AppJsonPropertyMapParser {
  internal static ATrace trace {
    get {
      return Support.TraceLoggers.PropertyMapTrace;
    }
  }
}
}
