using System.CommandLine;
using Serilog;
using Serilog.Events;

namespace Vallavan.PrismCmd;

/// The start of the command-line program `prism`: its root command with the `report` command.
public static class Program
{
  public static async Task<int> Main(string[] args)
  {
    // As an F# program does, run the file initialisers at the start: PrismEnv reads its target and environment.
    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Vallavan.Basis.PrismEnv).TypeHandle);
    // Only warnings and above are kept, and every event goes to standard error, so standard output
    // carries just the program's progress lines.
    Log.Logger = new LoggerConfiguration()
      .MinimumLevel.Warning()
      .WriteTo.Console(standardErrorFromLevel: LogEventLevel.Verbose)
      .CreateLogger();
    try
    {
      var reportCmd = new Command("report", "Generate a report on an AL workspace");
      var workspace = new Argument<string>("workspace", "The AL workspace: a folder, a .code-workspace file or an .app package");
      var outputFile = new Option<string>(["--output", "-o"], "The report file (default: the report's name and extension, in the current folder)");
      var logFile = new Option<string>("--log-file", "Write the log to this file");
      var logLevel = new Option<LogEventLevel>("--log-level", () => LogEventLevel.Warning, "The least level of the log's events");
      var isStrict = new Option<bool>("--strict", "Fail on compilation unit parse errors and graph translation errors");
      // A kind is a command only when the licence enables its report.
      foreach (var kind in Vallavan.Basis.Reflection.getAllUnionCases<Vallavan.Prism.Reporting.ReportKind>())
        Report.addReportCommand(reportCmd, workspace, outputFile, logFile, logLevel, isStrict, kind);
      var root = new RootCommand("Prism for AL: reports on AL workspaces");
      root.AddCommand(reportCmd);
      var rc = await root.InvokeAsync(args);
      // A nonzero result from the command wins. Otherwise the exit code set on Environment is
      // returned, which the report handler also sets.
      return rc != 0 ? rc : Environment.ExitCode;
    }
    finally
    {
      // Runs even when a command throws, so buffered log events are written before the process
      // ends.
      await Log.CloseAndFlushAsync();
    }
  }
}
