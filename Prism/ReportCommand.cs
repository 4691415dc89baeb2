using System;
using System.Collections.Immutable;
using System.IO;
using FileInfo = System.IO.FileInfo;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;
using Tababular;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using Vallavan.Index;
using Vallavan.Prism.Reporting;
using Vallavan.Semantics;
using Vallavan.Workspace;

namespace Vallavan.PrismCmd;

/// The exit codes of the program.
public enum PrismCmdExit { Success = 0, Error = 1, CompilationUnitParseError = 2, GraphTranslationError = 3 }

/// Console output of the program.
public static class Console
{
    /// Writes what the function writes in red.
    public static void failure(FSharpFunc<Unit, Unit> write)
    {
        // ResetColor is in a finally block so that a write that throws does not leave the console
        // red.
        System.Console.ForegroundColor = ConsoleColor.Red;
        // F#'s unit value is null in .NET.
        try { write.Invoke(null); }
        finally { System.Console.ResetColor(); }
    }
}

/// What a report command was asked for: the kind of report, and whether errors in the workspace fail it.
public sealed record GenerateReportOptions(ReportKind Report, bool IsStrict);

/// In strict mode: the workspace has compilation units with parse errors.
public sealed class StrictSymbolIndexingException(WorkspaceSymbolIndex symbols) : Exception($"{symbols.CompilationUnitErrorCount} compilation unit parse error(s)")
{
    public readonly WorkspaceSymbolIndex symbols = symbols;
}

/// In strict mode: the code graph could not translate every object.
public sealed class StrictGraphTranslationException(WorkspaceSymbolIndex symbols, WorkspaceCodeGraphIndex graphIndex) : Exception("graph translation error(s)")
{
    public readonly WorkspaceSymbolIndex symbols = symbols;
    public readonly WorkspaceCodeGraphIndex graphIndex = graphIndex;
}

/// <summary>
/// Only a count of 1 is singular: 0 and 2 both read "errors".
/// </summary>
internal static class StrictFailure
{
    internal static void Write(int count, string what) =>
        System.Console.Error.WriteLine($"Strict mode failure: {count} {what} error{(count == 1 ? "" : "s")}");
}

/// <summary>
/// An F# function, so the message can be passed to Console.failure and printed in red.
/// </summary>
internal sealed class ParseErrorFailureMessage(StrictSymbolIndexingException ex) : FSharpFunc<Unit, Unit>
{
    public override Unit Invoke(Unit _)
    {
        StrictFailure.Write(ex.symbols.CompilationUnitErrorCount, "compilation unit parse");
        return null;
    }
}

internal sealed class GraphTranslationFailureMessage(StrictGraphTranslationException ex) : FSharpFunc<Unit, Unit>
{
    public override Unit Invoke(Unit _)
    {
        // Sums the same two error counts whose total fails strict translation.
        StrictFailure.Write(ex.graphIndex.SyntaxTranslationErrors.Count + ex.graphIndex.NameResolutionTranslationErrors.Count, "graph translation");
        return null;
    }
}

/// <summary>
/// Logs each change of the graph service at Information level.
/// </summary>
internal sealed class GraphServiceChangeHandler(ILogger logger)
{
    public void Invoke(CodeGraphServiceChangeKind change) => logger.Information("Code graph service {change}", change);
}

/// A package cache in a folder of its own for one run: its files are reachable through a token that disposing revokes,
/// and the folder is deleted once the cache has stopped.
internal sealed class TempPackageCacheHelper : IAsyncDisposable
{
    readonly string folder;
    readonly IFileProvider provider;
    public IAccessControlTokenSource AccessControl { get; }
    public IPackageCacheAgent PackageCache { get; }

    TempPackageCacheHelper(string folder, IAccessControlTokenSource accessControl, IFileProvider provider, IPackageCacheAgent packageCache) =>
        (this.folder, AccessControl, this.provider, PackageCache) = (folder, accessControl, provider, packageCache);

    public static async Task<TempPackageCacheHelper> CreateAsync(ILogger logger)
    {
        // The GUID makes the folder unique to this run, so concurrent runs never share a cache
        // folder.
        var folder = Path.Combine(Path.GetTempPath(), "prism-package-cache-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // The token source grants every AccessControl value; disposing it revokes the provider's
        // token.
        var access = new AccessControlTokenSource("package cache", ListModule.OfArray(Enum.GetValues<Vallavan.Basis.AccessControl>()));
        // On Windows paths compare case-insensitively, as that file system does.
        var provider = PhysicalFileProvider.New(new PhysicalFileProviderOptions(FilePath.New(folder), LogEventLevel.Verbose, logger, FileNameFilter.Accept, access.Token,
            OperatingSystem.IsWindows() ? PathComparison.CaseInsensitive : PathComparison.CaseSensitive, false, TimeSpan.Zero));
        // Starts with an empty module map, and events passed to the last function are discarded.
        var cache = await FSharpAsync.StartAsTask(PackageCacheAgent.StartNewAsync(new PackageCacheAgentOptions(provider, MapModule.Empty<Guid, FSharpFunc<Module, bool>>(),
            FuncConvert.FromFunc<InitialPackageCacheModuleState, IPackageCacheModuleAgent>(PackageCacheModuleAgent.New), logger,
            FuncConvert.FromFunc<Operation<PrismEvent>, FSharpAsync<Unit>>(_ => ExtraTopLevelOperators.DefaultAsyncBuilder.Zero()))), null, null);
        return new TempPackageCacheHelper(folder, access, provider, cache);
    }

    /// <summary>
    /// The cache agent is stopped before the token is revoked and the provider disposed, since it
    /// reads through them. The folder is deleted last, once nothing holds its files.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        await FSharpAsync.StartAsTask(PackageCache.StopAsync(), null, null);
        AccessControl.Dispose();
        await provider.DisposeAsync();
        Directory.Delete(folder, true);
    }
}

/// The symbol index of a workspace, with the agents and package cache it was loaded through, released on dispose.
public sealed class TempWorkspaceSymbolIndex : IAsyncDisposable
{
    readonly IWorkspaceStartupAgent agent;
    readonly TempPackageCacheHelper packageCache;
    public WorkspaceSymbolIndex SymbolIndex { get; }

    internal TempWorkspaceSymbolIndex(WorkspaceSymbolIndex symbolIndex, IWorkspaceStartupAgent agent, TempPackageCacheHelper packageCache) =>
        (SymbolIndex, this.agent, this.packageCache) = (symbolIndex, agent, packageCache);

    /// <summary>
    /// The agent loaded through the package cache, so it is disposed first.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        await agent.DisposeAsync();
        await packageCache.DisposeAsync();
    }
}

/// Loads the workspace's symbol index: a temporary package cache, then the workspace startup agent until its index is complete.
/// In strict mode a compilation unit with parse errors fails the load.
internal sealed class LoadSymbolsBody(WorkspaceSourceRef sourceRef, ILogger logger, bool isStrict) : FSharpFunc<Unit, FSharpAsync<TempWorkspaceSymbolIndex>>
{
    /// <summary>
    /// The helper exists before LoadAsync runs. If loading fails, disposeAndRethrowAsync releases
    /// it, so the temporary folder is not left behind.
    /// </summary>
    public override FSharpAsync<TempWorkspaceSymbolIndex> Invoke(Unit _) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(FSharpAsync.AwaitTask(TempPackageCacheHelper.CreateAsync(logger)),
            FuncConvert.FromFunc<TempPackageCacheHelper, FSharpAsync<TempWorkspaceSymbolIndex>>(helper =>
                ExtraTopLevelOperators.DefaultAsyncBuilder.TryWith(FSharpAsync.AwaitTask(LoadAsync(helper)),
                    FuncConvert.FromFunc<Exception, FSharpAsync<TempWorkspaceSymbolIndex>>(ex => Report.disposeAndRethrowAsync(helper, ex)))));

    async Task<TempWorkspaceSymbolIndex> LoadAsync(TempPackageCacheHelper helper)
    {
        var agent = await FSharpAsync.StartAsTask(WorkspaceStartupAgent.CreateAdaptiveAsync(sourceRef, helper.PackageCache, logger, null, null, null, null, null, null, null, null, null), null, null);
        try
        {
            await FSharpAsync.StartAsTask(agent.StartAsync(), null, null);
            var symbols = (await agent.Completion).Value;
            // Checked only once the index is complete. The catch below disposes the agent, and the
            // caller's handler disposes the helper.
            if (isStrict && symbols.CompilationUnitErrorCount > 0)
                throw new StrictSymbolIndexingException(symbols);
            // From here the returned object owns the agent and the helper and disposes both.
            return new TempWorkspaceSymbolIndex(symbols, agent, helper);
        }
        catch
        {
            await agent.DisposeAsync();
            throw;
        }
    }
}

/// The code graph of the workspace, for the graph reports that query it: the workspace translated (TranslateAsync), and a graph
/// service started on the translation's Turtle files through the supervisor.
internal sealed class LoadGraphBody(ICodeGraphServiceSupervisor supervisor, WorkspaceSymbolIndex symbols, ILogger logger, bool isStrict)
    : FSharpFunc<Unit, FSharpAsync<ISpecializedCodeGraphService>>
{
    public override FSharpAsync<ISpecializedCodeGraphService> Invoke(Unit _) => FSharpAsync.AwaitTask(LoadAsync());

    async Task<ISpecializedCodeGraphService> LoadAsync()
    {
        // TranslateAsync deletes its folder when it fails. After it returns, this method owns the
        // folder until the service has started.
        var (triples, graphIndex) = await TranslateAsync(symbols, isStrict);
        try
        {
            // The fresh ID is how the service is found again when it is stopped.
            var configuration = new CodeGraphServiceConfiguration(Ulid.NewUlid(), triples, "workspace", FlowDetail.Procedural, FlowDetail.Procedural, null, logger, graphIndex);
            return (ISpecializedCodeGraphService)await FSharpAsync.StartAsTask(supervisor.StartServiceAsync(configuration,
                new Progress<ProgressInfo>(p => logger.Debug("{progress}", p.ToString()))), null, null);
        }
        catch
        {
            // The service did not start, so nothing else will delete the folder. On success the
            // service's owner deletes it after stopping.
            DeleteTriples(triples);
            throw;
        }
    }

    /// The workspace translated into Turtle files in a folder of its own. In strict mode an object that could not be translated fails
    /// the translation (and its folder is deleted); otherwise the translation errors are printed.
    internal static async Task<(string Triples, WorkspaceCodeGraphIndex GraphIndex)> TranslateAsync(WorkspaceSymbolIndex symbols, bool isStrict)
    {
        var triples = Path.Combine(Path.GetTempPath(), "prism-graph-" + Guid.NewGuid().ToString("N"));
        try
        {
            var graphIndex = await new WorkspaceCodeGraphTranslator(new WorkspaceCodeGraphTranslatorOptions(symbols, triples, false)).startDataflow();
            // The strict check comes before printing, so in strict mode the errors are counted by
            // the handler rather than listed.
            if (isStrict && graphIndex.SyntaxTranslationErrors.Count + graphIndex.NameResolutionTranslationErrors.Count > 0)
                throw new StrictGraphTranslationException(symbols, graphIndex);
            Report.printSyntaxGraphTranslationErrors(symbols, graphIndex);
            Report.printNameResolutionGraphTranslationErrors(symbols, graphIndex);
            return (triples, graphIndex);
        }
        catch
        {
            // Every failure, including the strict exception, deletes the folder. The existence
            // check covers a translator that failed before creating it.
            DeleteTriples(triples);
            throw;
        }
    }

    internal static void DeleteTriples(string triples)
    {
        if (Directory.Exists(triples)) Directory.Delete(triples, true);
    }
}

/// Writes the report: the workspace's symbols loaded, its parse errors printed (unless strict), then the report's generator.
/// An output file that is locked fails with the message given.
internal sealed class GenerateReportBody(GenerateReportOptions options, ILogger logger, string fileLockedMessage, WorkspaceSourceRef wsSrcRef, FileInfo outputFile)
    : FSharpFunc<Unit, FSharpAsync<Unit>>
{
    public override FSharpAsync<Unit> Invoke(Unit _) => FSharpAsync.AwaitTask(RunAsync());

    static Task<T> Start<T>(FSharpAsync<T> computation) => FSharpAsync.StartAsTask(computation, null, null);

    async Task<Unit> RunAsync()
    {
        try
        {
            System.Console.WriteLine("Building workspace symbol index...");
            // Released when the try block is left, after the report is written and before the
            // catch runs.
            await using var symbolsTemp = await Start(Report.loadSymbolsAsync(wsSrcRef, logger, options.IsStrict));
            var symbols = symbolsTemp.SymbolIndex;
            if (!options.IsStrict)
                Report.printParseErrors(symbols);
            var name = options.Report.Name.ToLower();
            var path = outputFile.FullName;
            var progress = new Progress<ProgressInfo>(p => logger.Debug("{progress}", p.ToString()));
            // Tags are ReportKind case numbers. Tag 2 writes the same CSV as tag 1 but prints no
            // generating line.
            if (options.Report.Tag != 2)
                System.Console.WriteLine($"Generating {name} report...");
            switch (options.Report.Tag)
            {
                case 0:
                    SolutionMetricsReport.saveExcelFile(new SolutionMetricsReport.Options(path, symbols, progress));
                    break;
                case 1:
                case 2:
                    await Start(CategorizedObjectUsagesReport.saveCsvFileAsync(new CategorizedObjectUsagesReport.Options(path, symbols, progress)));
                    break;
                case 3:
                    await Start(UnreferencedObjectsReport.saveCsvFileAsync(new UnreferencedObjectsReport.Options(path, symbols, progress)));
                    break;
                case 4:
                    await OnPremUsagesReportAsync(symbols, path, progress);
                    break;
                case 6:
                case 7:
                    // The names are resolved by the report itself: the code graph is only translated, so that strict mode fails on
                    // an object it cannot translate, and no graph service is started.
                    System.Console.WriteLine("Building code graph...");
                    // Only the translation is needed, so its Turtle folder is deleted as soon as
                    // it returns. In strict mode TranslateAsync throws here instead.
                    LoadGraphBody.DeleteTriples((await LoadGraphBody.TranslateAsync(symbols, options.IsStrict)).Triples);
                    await Start(NameResolutionReport.saveCsvFileAsync(new NameResolutionReport.CsvFileOptions(path, wsSrcRef, symbols,
                        FuncConvert.FromFunc<FSharpOption<SemanticAnalysis.DeclarationReference>, bool>(declaration => (declaration is not null) == (options.Report.Tag == 6)),
                        ExtraTopLevelOperators.DefaultAsyncBuilder.Zero(), progress)));
                    break;
                case 8:
                    await Start(ParseErrorsReport.saveTextFileAsync(new ParseErrorsReport.Options(path, symbols, progress)));
                    break;
                default:
                    // Goes through the file-locked check below like any other failure.
                    throw new NotSupportedException($"The {name} report is not written by this build.");
            }
            System.Console.WriteLine("Report Generation: Completed.");
            // A new FileInfo so the length is read from the written file.
            System.Console.WriteLine($"Total {new FileInfo(path).Length} Bytes Written: {outputFile.Name}");
            return null;
        }
        catch (Exception ex)
        {
            // The exception is unwrapped before the locked-file check sees it.
            return await Start(Report.rethrowFileLocked(fileLockedMessage, ExceptionChecks.unwrap(ex)));
        }
    }

    /// The onprem-usages report queries the code graph: the graph loaded into a graph service, which is stopped (and its files deleted)
    /// once the report is written.
    async Task OnPremUsagesReportAsync(WorkspaceSymbolIndex symbols, string path, IProgress<ProgressInfo> progress)
    {
        // The service is stopped in the finally block, so it is stopped even when the report
        // fails. Its folders are deleted only after it has stopped and no longer holds them.
        var supervisor = Report.createGraphServiceSupervisor(logger);
        System.Console.WriteLine("Building code graph...");
        var service = await Start(Report.loadGraphAsync(supervisor, symbols, logger, options.IsStrict));
        try
        {
            await Start(OnPremUsagesReport.saveCsvFileAsync(new OnPremUsagesReport.Options(path, symbols, service, progress)));
        }
        finally
        {
            await Start(supervisor.StopServiceAsync(service.Configuration.Id, progress));
            foreach (var folder in new[] { service.Configuration.TriplesDataPath, service.AppDataPath })
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }
}

/// The handler of a report command: the log the options ask for, the workspace the path names, the report written to the
/// output file (or the report's default file name); its exit code is the program's.
public sealed class ReportCommandHandler(ReportKind report)
{
    public async Task<int> Invoke(string workspace, string outputFile, string logFile, LogEventLevel logLevel, bool isStrict)
    {
        var configuration = new LoggerConfiguration().MinimumLevel.Is(logLevel);
        // Without --log-file the log goes to standard error. The logger is disposed when Invoke
        // returns.
        using var logger = (logFile is null ? configuration.WriteTo.Console(standardErrorFromLevel: LogEventLevel.Verbose) : configuration.WriteTo.File(logFile)).CreateLogger();
        PrismCmdExit code;
        try
        {
            // Without --output the report's default name is used, relative to the current folder.
            var output = new FileInfo(outputFile ?? Report.defaultFileName(report));
            await FSharpAsync.StartAsTask(Report.generateReportAsync(new GenerateReportOptions(report, isStrict), logger,
                $"The report file {output.FullName} is locked: close the program that has it open, and try again.", SourceRef(workspace), output), null, null);
            code = PrismCmdExit.Success;
        }
        catch (Exception failure) when (ExceptionChecks.unwrap(failure) is StrictSymbolIndexingException ex)
        {
            code = Report.handleSymbolIndexingError(ex);
        }
        catch (Exception failure) when (ExceptionChecks.unwrap(failure) is StrictGraphTranslationException ex)
        {
            code = Report.handleGraphTranslationError(ex);
        }
        catch (Exception failure) when (ExceptionChecks.unwrap(failure) is var ex)
        {
            logger.Error(ex, "The {report} report failed", report.Name);
            // Printed in red, with the message of the unwrapped exception.
            Console.failure(FuncConvert.FromAction(() => System.Console.Error.WriteLine($"The {report.Name.ToLower()} report failed: {ex.Message}")));
            code = PrismCmdExit.Error;
        }
        // Set as well as returned, so Main's fallback to Environment.ExitCode gives the same code.
        Environment.ExitCode = (int)code;
        return (int)code;
    }

    /// A folder, a .code-workspace file or an .app package.
    static WorkspaceSourceRef SourceRef(string workspace)
    {
        // Relative paths resolve against the current folder. A folder is tried first, and
        // extensions compare case-insensitively.
        var path = Path.GetFullPath(workspace);
        if (Directory.Exists(path))
            return WorkspaceSourceRef.NewDirectory(FilePath.New(path));
        if (File.Exists(path) && path.EndsWith(".code-workspace", StringComparison.OrdinalIgnoreCase))
            return WorkspaceSourceRef.NewWorkspaceFile(FilePath.New(path));
        if (File.Exists(path) && path.EndsWith(".app", StringComparison.OrdinalIgnoreCase))
            return WorkspaceSourceRef.NewSinglePackage(FilePath.New(path));
        // Thrown inside the handler's try, so an unknown path is reported as a failed report with
        // exit code 1.
        throw new FileNotFoundException($"No workspace at {path}: give a folder, a .code-workspace file or an .app package.");
    }
}

public static partial class Report
{
    /// Prints the compilation units with parse errors as a table on the error output, and logs it.
    internal static void printParseErrors(WorkspaceSymbolIndex symbols)
    {
        // A workspace without parse errors prints and logs nothing.
        if (symbols.CompilationUnitErrorCount == 0)
            return;
        Console.failure(FuncConvert.FromAction(() =>
            System.Console.Error.WriteLine($"{symbols.CompilationUnitErrorCount} compilation unit{(symbols.CompilationUnitErrorCount == 1 ? "" : "s")} with parse errors:")));
        var rows = symbols.CompilationUnitsWithErrors.SelectMany(file => compilationUnitRows(symbols, file, null)).ToImmutableArray();
        // Trim drops the table's trailing newline before it is written.
        var table = new TableFormatter().FormatObjects(rows).Trim();
        System.Console.Error.WriteLine(table);
        // Count is the number of table rows.
        symbols.Workspace.Logger.Error("{Count} compilation unit(s) with parse errors:\n{Errors}", rows.Length, table);
    }
}
