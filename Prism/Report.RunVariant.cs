/*
 * Runs a report command by building a workspace symbol index, generating one report from it, and
 * printing the size of the written file. The public `run` wraps the task-based `runAsync` in an F#
 * async, and `startAsync` converts each F# library computation into a task that can be awaited.
 * `options.gb` is read in three places: it is passed to symbol loading, it suppresses parse-error
 * printing, and it selects incremental graph building. `options.fw.Tag` picks the report writer.
 * Strict-mode exceptions print an error count to stderr and end the process.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.Index;
using Vallavan.Prism.Reporting;
using Vallavan.Semantics.SemanticAnalysis;
using Vallavan.Workspace;

namespace Vallavan.PrismCmd
{
    public static partial class Report
    {
        /// <summary>
        /// These values are compared against `options.fw.Tag`, so they must match the case order of
        /// that type, or a report kind is sent to the wrong writer.
        /// </summary>
        private const int CodeMetricsTag = 0;
        private const int ObjectUsageTag = 1;
        private const int ObjectUsageQuietTag = 2;
        private const int UnreferencedObjectsTag = 3;
        private const int GraphTag = 4;
        private const int NotSupportedTag = 5;
        private const int ReferenceCountsTag = 6;
        private const int UndefinedReferencesTag = 7;
        private const int ParseErrorsTag = 8;

        /// COMMAND
        public static FSharpAsync<Unit> run(
            GenerateReportOptions options,
            ILogger logger,
            string fileLockedMessage,
            WorkspaceSourceRef wsSrcRef,
            FileInfo outputFile)
        {
            // `Delay` means `runAsync` is not called until the returned async is started, and each
            // start runs a new task.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
                FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(_ =>
                    FSharpAsync.AwaitTask(runAsync(options, logger, fileLockedMessage, wsSrcRef, outputFile))));
        }

        private static async Task runAsync(
            GenerateReportOptions options,
            ILogger logger,
            string fileLockedMessage,
            WorkspaceSourceRef wsSrcRef,
            FileInfo outputFile)
        {
            try
            {
                Console.WriteLine("Building workspace symbol index...");
                // `await using` disposes the temporary index when the try block is left, so it is
                // disposed before either catch block runs.
                await using TempWorkspaceSymbolIndex symbolsTemp = await startAsync(loadSymbolsAsync(wsSrcRef, logger, options.gb));
                WorkspaceSymbolIndex symbols = symbolsTemp.SymbolIndex;
                // Parse errors are printed ahead of the report only when `gb` is false.
                if (!options.gb)
                {
                    printParseErrors(symbols);
                }

                // The report must be generated inside the using scope because every writer reads
                // `symbols` from the temporary index.
                await generateReportAsync(options, logger, fileLockedMessage, wsSrcRef, outputFile, symbols);
            }
            catch (StrictGraphTranslationException ex)
            {
                printStrictGraphTranslationFailure(ex);
                // The process exits with code 1, so nothing after this line runs.
                Environment.Exit(1);
            }
            catch (StrictSymbolIndexingException ex)
            {
                printStrictSymbolIndexingFailure(ex);
                Environment.Exit(1);
            }
        }

        /// COMPUTES
        private static async Task generateReportAsync(
            GenerateReportOptions options,
            ILogger logger,
            string fileLockedMessage,
            WorkspaceSourceRef wsSrcRef,
            FileInfo outputFile,
            WorkspaceSymbolIndex symbols)
        {
            // The lower-cased case name is used only in the console messages below.
            string c = options.fw.Name.ToLower();
            switch (options.fw.Tag)
            {
                case ObjectUsageTag:
                    Console.WriteLine($"Generating {c} report...");
                    await startAsync(CategorizedObjectUsagesReport.saveCsvFileAsync(
                        new CategorizedObjectUsagesReport.Options(outputFile.FullName, symbols, new Progress<ProgressInfo>())));
                    break;
                // This case uses the same writer and options as `ObjectUsageTag` but prints no
                // start message.
                case ObjectUsageQuietTag:
                    await startAsync(CategorizedObjectUsagesReport.saveCsvFileAsync(
                        new CategorizedObjectUsagesReport.Options(outputFile.FullName, symbols, new Progress<ProgressInfo>())));
                    break;
                case UnreferencedObjectsTag:
                    Console.WriteLine($"Generating {c} report...");
                    await startAsync(UnreferencedObjectsReport.saveCsvFileAsync(
                        new UnreferencedObjectsReport.Options(outputFile.FullName, symbols, new Progress<ProgressInfo>())));
                    break;
                case GraphTag:
                    Console.WriteLine("Building graph...");
                    await saveGraphReportAsync(options, logger, outputFile, symbols);
                    break;
                // The early return skips the completion message and the file-size read, since no
                // file is written here.
                case NotSupportedTag:
                    Console.WriteLine($"{c} report is not supported from commandline yet...");
                    return;
                // The two name-resolution cases differ only in the filter. Counts above zero go to
                // this report, and a count of exactly zero goes to the undefined-references
                // report, so no declaration appears in both.
                case ReferenceCountsTag:
                    Console.WriteLine($"Generating {c} report...");
                    await startAsync(NameResolutionReport.saveCsvFileAsync(
                        new NameResolutionReport.CsvFileOptions(
                            outputFile.FullName,
                            wsSrcRef,
                            symbols,
                            FSharpFunc<DeclarationReference, bool>.FromConverter(declRef => declRef.Count > 0),
                            emptyAsync(),
                            new Progress<ProgressInfo>())));
                    break;
                case UndefinedReferencesTag:
                    Console.WriteLine($"Generating {c} report...");
                    await startAsync(NameResolutionReport.saveCsvFileAsync(
                        new NameResolutionReport.CsvFileOptions(
                            outputFile.FullName,
                            wsSrcRef,
                            symbols,
                            FSharpFunc<DeclarationReference, bool>.FromConverter(declRef => declRef.Count == 0),
                            emptyAsync(),
                            new Progress<ProgressInfo>())));
                    break;
                case ParseErrorsTag:
                    Console.WriteLine($"Generating {c} report...");
                    await startAsync(ParseErrorsReport.saveTextFileAsync(
                        new ParseErrorsReport.Options(outputFile.FullName, symbols, new Progress<ProgressInfo>())));
                    break;
                case CodeMetricsTag:
                // Any tag not listed above also produces the metrics report. Unlike the other
                // writers, this one is synchronous and is not awaited.
                default:
                    Console.WriteLine($"Generating {c} report...");
                    SolutionMetricsReport.saveExcelFile(
                        new SolutionMetricsReport.Options(outputFile.FullName, symbols, new Progress<ProgressInfo>()));
                    break;
            }

            Console.WriteLine("Report Generation: Completed.");
            // A new `FileInfo` is created so that `Length` is read from the file just written.
            // `Length` throws `FileNotFoundException` if no file exists at that path.
            FileInfo writtenFile = new FileInfo(outputFile.FullName);
            Console.WriteLine($"Total {writtenFile.Length} Bytes Written: {writtenFile.Name}");
        }

        private static async Task saveGraphReportAsync(
            GenerateReportOptions options,
            ILogger logger,
            FileInfo outputFile,
            WorkspaceSymbolIndex symbols)
        {
            // When `gb` is true the graph is built incrementally; otherwise it is built in one
            // pass. Both results go to the same Excel writer.
            var graph = options.gb
                ? await startAsync(buildGraphIncremental(logger, symbols))
                : await startAsync(buildGraph(logger, symbols));
            Console.WriteLine($"Generating Excel Workbook Report: {outputFile.Name}...");
            await startAsync(saveExcelFileAsync(outputFile, graph));
        }

        private static void printStrictSymbolIndexingFailure(StrictSymbolIndexingException ex)
        {
            int count = ex.symbols.CompilationUnitErrorCount;
            // This is the plural suffix: a count of 1 gives "error", while 0 or 2 gives "errors".
            string es = count == 1 ? "" : "s";
            Console.Error.WriteLine($"Strict mode failure: {count} compilartion unit parse error{es}");
        }

        private static void printStrictGraphTranslationFailure(StrictGraphTranslationException ex)
        {
            // The total is the sum of syntax and name-resolution translation errors, so 2 syntax
            // errors plus 1 name-resolution error prints 3.
            int count = ex.graphIndex.SyntaxTranslationErrors.Count +
                        ex.graphIndex.NameResolutionTranslationErrors.Count;
            string es = count == 1 ? "" : "s";
            Console.Error.WriteLine($"Strict mode failure: {count} graph translation error{es}");
        }

        /// <summary>
        /// Returns an async that does nothing and completes with unit. It fills the async argument
        /// of `CsvFileOptions` for both name-resolution reports.
        /// </summary>
        private static FSharpAsync<Unit> emptyAsync()
        {
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
                FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(_ => ExtraTopLevelOperators.DefaultAsyncBuilder.Zero()));
        }

        private static Task<T> startAsync<T>(FSharpAsync<T> computation)
        {
            // The null arguments are F# `None`, so the task uses default creation options and the
            // default cancellation token.
            return FSharpAsync.StartAsTask(computation, null, null);
        }
    }
}
