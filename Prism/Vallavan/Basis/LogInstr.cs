/*
 * Models log-writer instructions as an F# union-style class whose Tag number picks the case; Text,
 * tag 0, carries one string.
 */
using System;

namespace Vallavan.Basis
{
  /// One instruction of an <see cref="ILogWriter"/> program.
  [Serializable]
  public abstract class LogInstr
  {
    public static class Tags
    {
      public const int Text = 0;
    }

    internal LogInstr(int tag) => Tag = tag;

    public int Tag { get; }


    public static LogInstr NewText(string item) => new Text(item);

    public sealed class Text(string item) : LogInstr(Tags.Text)
    {
      public string Item { get; } = item;
    }
  }
}
