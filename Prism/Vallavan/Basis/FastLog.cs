namespace Vallavan.Basis
{
  using System;
  using Serilog.Events;

  /// <summary>
  /// Log file and standard run-time output utility class.
  /// </summary>
  public interface ILogWriter {
    /// <summary>
    /// Returns true if the log level is at least <paramref name="e"/>.
    /// </summary>
    /// <param name="e">Verbosity level of interest.</param>
    bool IsEnabled(LogEventLevel e);

    /// <summary>
    /// Takes instructions of the same LogInstr type that Program exposes.
    /// </summary>
    void Write(params LogInstr[] args);

    void Text(string s);

    void Var(string s, object o);

    void Eq(string s, object o);

    void Newline();

    void EnsureNewline();

    void Indent();

    void Unindent();

    void Noindent();

    void Space();

    void Tab();

    LogInstr[] Program { get; }
  }

  /// <summary>
  /// Creates log file and commits log.
  /// </summary>
  public interface ILogCommitter : ILogWriter, IDisposable {
    /// <summary>
    /// Committing is a separate call from Dispose, which the committer also gets through
    /// IDisposable.
    /// </summary>
    void WriteToLog();
  }
}
