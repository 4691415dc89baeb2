using System;
using System.Collections.Generic;
using System.Text;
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
    // A missing level means Information.
    var at = level != null ? level.Value : LogEventLevel.Information;
    // The ":l" format writes the title string as is, without the quotes Serilog puts around string
    // values.
    if (title != null)
      logger.Write(at, "{Title:l}", title.Value);
    foreach (var item in items)
      logger.Write(at, "{Item}", item);
  }

  /// Logs at the level the message that the writer function writes: its text, and each variable as a property of the event.
  public static void LogWithWriter(this ILogger logger, LogEventLevel level, Exception exception, FSharpFunc<ILogWriter, Unit> write)
  {
    // Checking the level first means the writer function never runs, and no template is built, for
    // a level that is off.
    if (!logger.IsEnabled(level))
      return;
    var writer = new TemplateLogWriter();
    write.Invoke(writer);
    logger.Write(level, exception, writer.Template.ToString(), writer.Values.ToArray());
  }

  /// An <see cref="ILogWriter"/> that writes a Serilog message template: text as is, a variable as a named hole.
  sealed class TemplateLogWriter : ILogWriter
  {
    internal readonly StringBuilder Template = new();
    internal readonly List<object> Values = new();
    int indent;

    public bool IsEnabled(LogEventLevel e) => true;
    public void Write(params LogInstr[] args) { foreach (var instr in args) if (instr is LogInstr.Text text) Text(text.Item); }
    /// <summary>
    /// Braces are doubled so that literal text never reads as a hole: "a{b}" is written as
    /// "a{{b}}".
    /// </summary>
    public void Text(string s) => Template.Append(s.Replace("{", "{{").Replace("}", "}}"));
    public void Var(string s, object o) { Template.Append('{').Append(s).Append('}'); Values.Add(o); }
    /// <summary>
    /// The label is the name before the first colon and the hole keeps the format. "Size:N2" gives
    /// "Size = {Size:N2}".
    /// </summary>
    public void Eq(string s, object o) { Text(s.Split(':')[0] + " = "); Var(s, o); }
    /// <summary>
    /// Each indent level adds two spaces after the line break, so indent 3 adds 6 spaces.
    /// </summary>
    public void Newline() => Template.Append('\n').Append(' ', 2 * indent);
    /// <summary>
    /// This adds nothing to an empty template.
    /// </summary>
    public void EnsureNewline() { if (Template.Length > 0 && Template[^1] != '\n') Newline(); }
    public void Indent() => indent++;
    /// <summary>
    /// Unindent never goes below zero, so an extra Unindent does no harm.
    /// </summary>
    public void Unindent() => indent = Math.Max(0, indent - 1);
    public void Noindent() => indent = 0;
    public void Space() => Template.Append(' ');
    public void Tab() => Template.Append('\t');
    public LogInstr[] Program => [LogInstr.NewText(Template.ToString())];
  }
}
