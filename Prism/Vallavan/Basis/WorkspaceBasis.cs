using System.Collections.Immutable;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis;

// Log-writer helpers the workspace model uses: lines, indented blocks and level-tagged lines.
public static class ILogWriterExtensions
{
  /// Writes the text as a line of its own.
  public static void WriteLine(this ILogWriter writer, string text) { writer.Text(text); writer.Newline(); }

  /// Writes the instructions as a line of their own.
  public static void WriteLine(this ILogWriter writer, params LogInstr[] instructions) { writer.Write(instructions); writer.Newline(); }

  /// Runs the body one indent deeper.
  public static void Indented(this ILogWriter writer, FSharpFunc<Unit, Unit> body) => Indent(writer, body);

  /// Runs the body one indent deeper.
  public static void Indent(this ILogWriter writer, FSharpFunc<Unit, Unit> body)
  {
    writer.Indent();
    // The finally restores the indent even if the body throws.
    try { body.Invoke(null); } finally { writer.Unindent(); }
  }

  /// Writes an information line.
  public static void AtInformation(this ILogWriter writer, string text) => WriteLine(writer, text);

  /// Writes a value as a line of its own.
  public static void Atom(this ILogWriter writer, string text) => WriteLine(writer, text);
}

// Functions over immutable arrays (F# Block module).
public static class Block
{
  /// <summary>
  /// A default, uninitialised array counts as empty here rather than throwing.
  /// </summary>
  public static FSharpOption<T> tryHead<T>(ImmutableArray<T> block) => block.IsDefaultOrEmpty ? null : FSharpOption<T>.Some(block[0]);
  public static FSharpOption<T> tryLast<T>(ImmutableArray<T> block) => block.IsDefaultOrEmpty ? null : FSharpOption<T>.Some(block[^1]);
  /// <summary>
  /// An empty or default array satisfies any predicate.
  /// </summary>
  public static bool forall<T>(FSharpFunc<T, bool> predicate, ImmutableArray<T> block) => block.IsDefaultOrEmpty || block.All(predicate.Invoke);
  /// <summary>
  /// Chooser results of None, which is null, are dropped. The result keeps the order of the rest.
  /// </summary>
  public static ImmutableArray<U> choose<T, U>(FSharpFunc<T, FSharpOption<U>> chooser, ImmutableArray<T> block) =>
    block.IsDefaultOrEmpty ? [] : [.. block.Select(chooser.Invoke).Where(o => o is not null).Select(o => o.Value)];
}

// Attributes on a trace span that may not be recording.
public static class ActivityAttributeExtensions
{
  /// <summary>
  /// On a null activity, such as a span that was not started, this does nothing.
  /// </summary>
  public static void setAttribute(this Activity activity, string name, object value) => activity?.SetTag(name, value);
}
