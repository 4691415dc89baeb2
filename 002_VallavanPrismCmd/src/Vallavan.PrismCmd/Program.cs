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
    Log.Logger = new LoggerConfiguration()
      .MinimumLevel.Warning()
      .WriteTo.Console(standardErrorFromLevel: LogEventLevel.Verbose)
      .CreateLogger();
    try
    {
      var reportCmd = new Command("report", "Generate a report on an AL workspace");
      var root = new RootCommand("Prism for AL: reports on AL workspaces");
      root.AddCommand(reportCmd);
      var rc = await root.InvokeAsync(args);
      return rc != 0 ? rc : Environment.ExitCode;
    }
    finally
    {
      await Log.CloseAndFlushAsync();
    }
  }
}
