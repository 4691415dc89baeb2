using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;

namespace Vallavan.Basis;

public static class SerilogExtensions
{
  /// Logs each item on a line of its own, under an optional title (default level: Information).
  public static void LogItems(this ILogger logger, IEnumerable<object> items, [OptionalArgument] FSharpOption<string> title,
    [OptionalArgument] FSharpOption<LogEventLevel> level)
  {
    var at = level != null ? level.Value : LogEventLevel.Information;
    if (title != null)
      logger.Write(at, "{Title:l}", title.Value);
    foreach (var item in items)
      logger.Write(at, "{Item}", item);
  }
}
