/*
 * Provides the report subcommands of the command-line tool. A ReportKind tag decides whether a
 * report is offered, its subcommand name and its default output format and file name. Syntax and
 * name-resolution translation errors are turned into tables that go to standard error and to the
 * workspace log. Symbol loading, graph loading and report generation are returned as delayed F#
 * async values, and strict-mode exceptions are mapped to exit codes. addReportCommand ties this
 * together by registering one subcommand per licensed, implemented report.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;
using Vallavan.Basis;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using Vallavan.Index;
using Vallavan.Prism.Reporting;
using Vallavan.Syntax;
using Vallavan.Workspace;
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CommandLine;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Tababular;

namespace Vallavan.PrismCmd;

public static partial class Report
{
    /// <summary>
    /// One table row per translation error; TableFormatter turns each property into a column, so
    /// reordering the parameters reorders the printed columns.
    /// </summary>
    internal sealed record TranslationErrorRow(
        string Message,
        Guid ModuleId,
        string ModuleName,
        string ModulePublisher,
        string ModuleVersion,
        string ObjectName,
        ObjectType ObjectType);

    /// <summary>
    /// One row per compilation unit file; the module fields are null when the module id is not
    /// found in the symbol index.
    /// </summary>
    internal sealed record CompilationUnitRow(
        string CompilationUnit,
        CompilationUnitType CompilationUnitType,
        Guid ModuleId,
        string ModuleName,
        string ModulePublisher,
        string ModuleVersion);

    /// <summary>
    /// Tag 5 (declaration-usages) is the only kind that returns false, so addReportCommand never
    /// registers it; unknown tags count as implemented.
    /// </summary>
    public static bool isImplemented(ReportKind kind)
    {
        switch (kind.Tag)
        {
            case 0:
                return true;
            case 1:
                return true;
            case 2:
                return true;
            case 3:
                return true;
            case 4:
                return true;
            case 5:
                return false;
            case 6:
                return true;
            case 7:
                return true;
            case 8:
                return true;
            default:
                return true;
        }
    }

    /// <summary>
    /// Unknown tags fall back to "solution-metrics", the same name as tag 0, so a new kind must get
    /// its own case here or it would clash with that subcommand.
    /// </summary>
    public static string commandName(ReportKind kind)
    {
        switch (kind.Tag)
        {
            case 0:
                return "solution-metrics";
            case 1:
                return "object-dependencies";
            case 2:
                return "categorized-object-usages";
            case 3:
                return "unreferenced-objects";
            case 4:
                return "onprem-usages";
            case 5:
                return "declaration-usages";
            case 6:
                return "name-resolution";
            case 7:
                return "unresolved-names";
            case 8:
                return "parse-errors";
            default:
                return "solution-metrics";
        }
    }

    /// <summary>
    /// Tag 0 defaults to Xlsx, tags 1 to 7 to Csv, and tag 8 (parse-errors) to Txt; unknown tags
    /// fall back to Xlsx like tag 0.
    /// </summary>
    public static ReportOutputKind defaultOutputKind(ReportKind kind)
    {
        switch (kind.Tag)
        {
            case 0:
                return ReportOutputKind.Xlsx;
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
                return ReportOutputKind.Csv;
            case 8:
                return ReportOutputKind.Txt;
            default:
                return ReportOutputKind.Xlsx;
        }
    }

    /// <summary>
    /// For example, tag 8 gives "parse-errors" followed by whatever Extension returns for Txt.
    /// </summary>
    public static string defaultFileName(ReportKind kind) =>
        commandName(kind) + defaultOutputKind(kind).Extension;

    /// <summary>
    /// Keeps an error message on one table line: null is returned unchanged, platform newlines
    /// become a "⮒" glyph, and text longer than maxLength is cut to its first maxLength characters
    /// plus "...". With maxLength 50, an 80-character message becomes 53 characters. Only
    /// Environment.NewLine is replaced, so other line-break sequences pass through.
    /// </summary>
    public static string cropErrorString(
        int maxLength,
        string str)
    {
        if (str is null)
        {
            return str;
        }

        var s1 = str.Replace(Environment.NewLine, "⮒");

        if (s1.Length <= maxLength)
        {
            return s1;
        }

        var start = 0;

        // The length check above means s1 is longer than maxLength here, so the first branch is
        // taken. A maxLength of 0 or less gives a length of 0 or less, and only "..." is returned.
        var end =
            (maxLength - 1) < start + s1.Length
                ? maxLength - 1
                : start + s1.Length - 1;

        var length = end - start + 1;

        return 
            (length <= 0
                ? string.Empty
                : s1.Substring(start, length)) + "...";
    }

    /// <summary>
    /// Prints nothing when there are no syntax translation errors. Otherwise it prints a header,
    /// then a table of affected objects to standard error, and logs the same table.
    /// </summary>
    static public void printSyntaxGraphTranslationErrors(
        WorkspaceSymbolIndex symbols,
        WorkspaceCodeGraphIndex graphIndex)
    {
        if (0 == graphIndex.SyntaxTranslationErrors.Count)
        {
            return;
        }

        var errors = graphIndex.SyntaxTranslationErrors;

        // The header is written inside the callback given to Console.failure; the callback returns
        // null as F# unit. One error prints "error", any other count prints "errors".
        Console
            .failure(
                FSharpFunc<Unit, Unit>.FromConverter(
                    _ => {
                        var s = errors.Count == 1 ? "" : "s";
                        System.Console.Error.WriteLine($"{errors.Count} syntax graph translation error{s}:");
                        return null;
                    }));

        // Runs the lazy iterator once, so the formatter works on a fixed array.
        var details = ImmutableArray.CreateRange(getDetails());

        var errorsString =
            new TableFormatter()
            .FormatObjects(details)
            .Trim();

        System.Console.Error.WriteLine($"{errorsString}");

        // The doubled braces survive string interpolation as single braces, so Count and Errors
        // stay Serilog template properties rather than baked-in text.
        symbols.Workspace.Logger.Error(
            messageTemplate: $"{{Count}} syntax graph translation error(s):\n{{Errors}}",
            errors.Count,
            errorsString);

        return;

        // Each error key is used to look up its module id, module, object type and name in the
        // symbol index. The message is cropped to 50 characters, giving at most 53 with the
        // ellipsis.
        IEnumerable<TranslationErrorRow> getDetails()
        {
            foreach (var x in errors)
            {
                var i = x.Key;

                var moduleId = symbols.ModuleId(i);

                var module = symbols.Module(i);
                var moduleName = module.Name;
                var modulePublisher = module.Publisher;
                var moduleVersion = module.Version;

                var objectType = symbols.Object(i).ObjectType;

                var objectName = symbols.Name(i);

                var message = cropErrorString(50, x.Value.Message);

                yield return new TranslationErrorRow(
                    message,
                    moduleId,
                    moduleName,
                    modulePublisher,
                    moduleVersion,
                    objectName,
                    objectType);
            }
        }
    }

    /// <summary>
    /// Yields exactly one row. An F# None from TryGetModule is null, which is why the null checks
    /// fall back to null fields. The name (m) is passed before the publisher (n) to match the
    /// record's parameter order.
    /// </summary>
    internal static IEnumerable<CompilationUnitRow> compilationUnitRows(
        WorkspaceSymbolIndex symbols,
        CompilationUnitFile cuf,
        Unit unitVar)
    {
        var fsopt = symbols.TryGetModule(cuf.ModuleId);

        string x = cuf.Filestamp.Path.LastName.ToString();

        var r = cuf.Type;

        var g = cuf.ModuleId;

        string n = fsopt is null ? null : fsopt.Value.Publisher;

        string m = fsopt is null ? null : fsopt.Value.Name;

        string v = (fsopt is null) ? null : fsopt.Value.Version;

        yield return new CompilationUnitRow(x, r, g, m, n, v);
    }

    /// <summary>
    /// Mirrors printSyntaxGraphTranslationErrors but reads NameResolutionTranslationErrors, so
    /// changes to one usually belong in the other too.
    /// </summary>
    public static void printNameResolutionGraphTranslationErrors(
        WorkspaceSymbolIndex symbols,
        WorkspaceCodeGraphIndex graphIndex)
    {
        if (0 == graphIndex.NameResolutionTranslationErrors.Count)
        {
            return;
        }

        var errors = graphIndex.NameResolutionTranslationErrors;

        Console
            .failure(
                FSharpFunc<Unit, Unit>.FromConverter(
                    _ => {
                        var s = errors.Count == 1 ? "" : "s";
                        System.Console.Error.WriteLine($"{errors.Count} name resolution graph translation error{s}:");
                        return null;
                    }));

        var details = ImmutableArray.CreateRange(getDetails());

        var errorsString =
            new TableFormatter()
            .FormatObjects(details)
            .Trim();

        System.Console.Error.WriteLine($"{errorsString}");

        symbols.Workspace.Logger.Error(
            messageTemplate: $"{{Count}} name resolution graph translation error(s):\n{{Errors}}",
            errors.Count,
            errorsString);

        return;

        IEnumerable<TranslationErrorRow> getDetails()
        {
            foreach (var x in errors)
            {
                var i = x.Key;

                var moduleId = symbols.ModuleId(i);

                var module = symbols.Module(i);
                var moduleName = module.Name;
                var modulePublisher = module.Publisher;
                var moduleVersion = module.Version;

                var objectType = symbols.Object(i).ObjectType;

                var objectName = symbols.Name(i);

                var message = cropErrorString(50, x.Value.Message);

                yield return new TranslationErrorRow(
                    message,
                    moduleId,
                    moduleName,
                    modulePublisher,
                    moduleVersion,
                    objectName,
                    objectType);
            }
        }
    }

    /// <summary>
    /// AccessControl is disposed at once. The helper is then passed to the async Using builder,
    /// whose body throws ex, so the error surfaces only when the returned async is run.
    /// </summary>
    internal static FSharpAsync<TempWorkspaceSymbolIndex> disposeAndRethrowAsync(
        TempPackageCacheHelper packageCacheHelper,
        Exception ex)
    {
        packageCacheHelper.AccessControl.Dispose();

        return Vallavan.Basis.AsyncDisposeFix.AsyncBuilderExtensions.Using(
            ExtraTopLevelOperators.DefaultAsyncBuilder,
            packageCacheHelper,
            FSharpFunc<TempPackageCacheHelper, FSharpAsync<TempWorkspaceSymbolIndex>>.FromConverter(
                _ => throw ex));
    }

    /// <summary>
    /// Delay defers all work until the async is started, and each start runs a fresh
    /// LoadSymbolsBody invocation.
    /// </summary>
    public static FSharpAsync<TempWorkspaceSymbolIndex> loadSymbolsAsync(
        WorkspaceSourceRef sourceRef,
        ILogger logger,
        bool isStrict) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<TempWorkspaceSymbolIndex>(
            new LoadSymbolsBody(sourceRef, logger, isStrict));

    /// <summary>
    /// Turns the supervisor's OnCodeGraphServiceChange event into an IObservable through add and
    /// remove handler functions and a delegate factory, then subscribes a logging handler. The
    /// returned subscription is not stored, so the handler stays attached while the supervisor
    /// lives.
    /// </summary>
    public static ICodeGraphServiceSupervisor createGraphServiceSupervisor(ILogger logger)
    {
        ICodeGraphServiceSupervisor graphServiceSupervisor = new GraphServerSupervisor(logger);

        var subscription = ObservableExtensions.Subscribe(
            (IObservable<CodeGraphServiceChangeKind>)Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<
                FSharpHandler<CodeGraphServiceChangeKind>, CodeGraphServiceChangeKind>(
                    FSharpFunc<FSharpHandler<CodeGraphServiceChangeKind>, Unit>.FromConverter(
                        handler => { graphServiceSupervisor.OnCodeGraphServiceChange += handler; return null; }),
                    FSharpFunc<FSharpHandler<CodeGraphServiceChangeKind>, Unit>.FromConverter(
                        handler => { graphServiceSupervisor.OnCodeGraphServiceChange -= handler; return null; }),
                    FSharpFunc<FSharpFunc<object, FSharpFunc<CodeGraphServiceChangeKind, Unit>>, FSharpHandler<CodeGraphServiceChangeKind>>.FromConverter(
                        f => (sender, change) => f.Invoke(sender).Invoke(change))),
            new Action<CodeGraphServiceChangeKind>(new GraphServiceChangeHandler(logger).Invoke));

        return graphServiceSupervisor;
    }

    /// <summary>
    /// Deferred like loadSymbolsAsync; nothing contacts the supervisor until the async is started.
    /// </summary>
    public static FSharpAsync<ISpecializedCodeGraphService> loadGraphAsync(
        ICodeGraphServiceSupervisor graphServiceSupervisor,
        WorkspaceSymbolIndex symbols,
        ILogger logger,
        bool isStrict) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<ISpecializedCodeGraphService>(
            new LoadGraphBody(graphServiceSupervisor, symbols, logger, isStrict));

    /// <summary>
    /// A FileLockedException is replaced by a plain Exception carrying fileLockedMessage, without
    /// the original as inner exception. Any other error is rethrown with its original stack trace.
    /// The final return is never reached and only gives every path a value.
    /// </summary>
    internal static FSharpAsync<Unit> rethrowFileLocked(string fileLockedMessage, Exception error)
    {
        if (error is FileLockedException)
        {
            throw new Exception(fileLockedMessage);
        }

        ExceptionDispatchInfo.Capture(error).Throw();

        return null;
    }

    /// <summary>
    /// Deferred; the body runs only when the returned async is started.
    /// </summary>
    internal static FSharpAsync<Unit> generateReportAsync(
        GenerateReportOptions options,
        ILogger logger,
        string fileLockedMessage,
        WorkspaceSourceRef wsSrcRef,
        System.IO.FileInfo outputFile) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(
            new GenerateReportBody(options, logger, fileLockedMessage, wsSrcRef, outputFile));

    /// <summary>
    /// Parse errors are printed before the failure message so the details appear above the summary.
    /// </summary>
    internal static PrismCmdExit handleSymbolIndexingError(StrictSymbolIndexingException ex)
    {
        printParseErrors(ex.symbols);

        Console.failure(new ParseErrorFailureMessage(ex));

        return PrismCmdExit.CompilationUnitParseError;
    }

    /// <summary>
    /// Both printers run, and each is silent when its error set is empty, so only the kinds that
    /// failed appear.
    /// </summary>
    internal static PrismCmdExit handleGraphTranslationError(StrictGraphTranslationException ex)
    {
        printSyntaxGraphTranslationErrors(ex.symbols, ex.graphIndex);
        printNameResolutionGraphTranslationErrors(ex.symbols, ex.graphIndex);

        Console.failure(new GraphTranslationFailureMessage(ex));

        return PrismCmdExit.GraphTranslationError;
    }

    /// <summary>
    /// A subcommand is added only if the report is implemented and its feature is licensed. The
    /// same argument and option instances are shared by every report subcommand.
    /// </summary>
    internal static void addReportCommand(
        Command reportCmd,
        Argument<string> workspace,
        Option<string> outputFile,
        Option<string> logFile,
        Option<LogEventLevel> logLevel,
        Option<bool> isStrict,
        ReportKind report)
    {
        if (
            isImplemented(report) &&
            Vallavan.License.LicenseManager.Instance.IsEnabled(report.Feature))
        {
            var command = new Command(commandName(report), report.Name);

            command.AddArgument(workspace);

            command.AddOption(outputFile);

            command.AddOption(logFile);

            command.AddOption(logLevel);

            command.AddOption(isStrict);

            // SetHandler passes the parsed values in the order the symbols are listed here, so the
            // list must keep the Func's parameter order: workspace, output file, log file, log
            // level, strict flag.
            command.SetHandler(
                new Func<string, string, string, LogEventLevel, bool, Task>(new ReportCommandHandler(report).Invoke),
                workspace,
                outputFile,
                logFile,
                logLevel,
                isStrict);

            reportCmd.AddCommand(command);
        }
    }
}
