/*
 * Writes reports over a workspace's symbol index: a text file of parse errors, CSV files of
 * categorized object usages and of unreferenced objects, and an Excel workbook of solution
 * metrics. The text and CSV reports go through IndexReporting.WriteAsync, which wraps a writer
 * callback in an F# async that runs on the thread pool and reports a start and a completed
 * progress step. The workbook report runs synchronously and reports the same two steps itself. The
 * object listings come from IndexReporting.Symbols, so their rows share one order: module name,
 * then object type sort order, then object number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Index;
using Vallavan.Syntax;
using Vallavan.Workspace;

namespace Vallavan.Prism.Reporting;

// What the reports of the symbol index share: the objects with their modules, and the files they write.
internal static class IndexReporting
{
    /// <summary>
    /// Objects are addressed by index from 0 to ObjectCount - 1. They are ordered by module name
    /// ignoring case, then by the type's sort order, then by number. OrderBy is stable, so ties
    /// keep index order. The result is lazy, so each enumeration sorts again.
    /// </summary>
    internal static IEnumerable<int> Symbols(WorkspaceSymbolIndex symbols) => Enumerable.Range(0, symbols.ObjectCount)
        .OrderBy(i => symbols.Module(i).Name, StringComparer.OrdinalIgnoreCase).ThenBy(i => symbols.Object(i).ObjectType.SortOrder()).ThenBy(i => Number(symbols, i));

    /// <summary>
    /// An object known by an Id reference yields its number. Any other reference yields 0, so such
    /// objects sort before numbered ones of the same module and type.
    /// </summary>
    internal static int Number(WorkspaceSymbolIndex symbols, int symbol) =>
        symbols.Object(symbol).idReference.Reference is Reference.Id id ? id.Item : 0;

    /// The modules whose sources the workspace holds (not its packages).
    internal static HashSet<Guid> WorkspaceModules(WorkspaceSymbolIndex symbols) =>
        symbols.Workspace.Modules.Where(m => m.Module.resolution is { } r && r.Value.source == ModuleSource.Workspace).Select(m => m.Id).ToHashSet();

    /// <summary>
    /// Delay defers the work until the async is started, and each start opens and writes the file
    /// anew. Task.Run keeps the blocking file write off the caller's thread. If write throws, the
    /// completed step is never reported and the exception surfaces through AwaitTask.
    /// </summary>
    internal static FSharpAsync<Unit> WriteAsync(string path, IProgress<ProgressInfo> progress, string title, Action<TextWriter> write) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(FuncConvert.FromFunc(() => FSharpAsync.AwaitTask(System.Threading.Tasks.Task.Run(() =>
        {
            // One progress step: zero at the start, and zero incremented and marked completed at
            // the end.
            progress.Report(new ProgressInfo(title, ProgressIndex.Zero));
            // Written as UTF-8 without a byte order mark. The using block disposes the writer,
            // which flushes and closes the file before completion is reported.
            using (var writer = new StreamWriter(FileLockedException.OpenWrite(path), new UTF8Encoding(false)))
                write(writer);
            progress.Report(new ProgressInfo(title, ProgressIndex.Zero.Increment.Completed));
        }))));

    /// A CSV line: fields with a comma, quote or line break are quoted.
    internal static void CsvLine(TextWriter writer, IEnumerable<object> fields) =>
        writer.WriteLine(string.Join(",", fields.Select(f => f?.ToString() ?? "").Select(f => f.IndexOfAny([',', '"', '\n', '\r']) < 0 ? f : "\"" + f.Replace("\"", "\"\"") + "\"")));

    /// <summary>
    /// The four values line up with ObjectHeaders in order, so the two must change together.
    /// </summary>
    internal static object[] ObjectColumns(WorkspaceSymbolIndex symbols, int symbol) =>
        [symbols.Module(symbol).Name, symbols.Object(symbol).ObjectType.Name(), Number(symbols, symbol), symbols.Name(symbol)];

    /// <summary>
    /// Shared by the CSV reports and the Objects sheet as their leading columns.
    /// </summary>
    internal static readonly string[] ObjectHeaders = ["Module", "Object Type", "Object Id", "Object Name"];
}

/// The compilation units with parse errors: each with its module and its error messages.
public static class ParseErrorsReport
{
    public sealed record Options(string Path, WorkspaceSymbolIndex Symbols, IProgress<ProgressInfo> Progress);

    /// <summary>
    /// Plain text: a count line, then per file a blank line, the file name with its type, its
    /// module line, and its messages.
    /// </summary>
    public static FSharpAsync<Unit> saveTextFileAsync(Options options) => IndexReporting.WriteAsync(options.Path, options.Progress, "Parse errors", writer =>
    {
        var symbols = options.Symbols;
        writer.WriteLine($"{symbols.CompilationUnitErrorCount} compilation unit(s) with parse errors");
        // Files are sorted by name with ordinal, case-sensitive comparison.
        foreach (var file in symbols.CompilationUnitsWithErrors.OrderBy(f => f.Filestamp.Path.Name, StringComparer.Ordinal))
        {
            // When the module id is not found, only the raw id is printed for the module.
            var module = symbols.TryGetModule(file.ModuleId);
            writer.WriteLine();
            writer.WriteLine($"{file.Filestamp.Path.Name} ({file.Type})");
            writer.WriteLine(module is null ? $"  module {file.ModuleId}" : $"  module {module.Value.Name} by {module.Value.Publisher} {module.Value.Version} ({file.ModuleId})");
            // A single error message may hold several parts joined by "; ". Each part is written
            // on its own indented line.
            foreach (var error in symbols.CompilationUnitErrors(file))
                foreach (var message in error.Message.Split("; "))
                    writer.WriteLine($"  {message}");
        }
    });
}

/// Per object, the usages other objects make of it, counted per kind of dependency.
public static class CategorizedObjectUsagesReport
{
    public sealed record Options(string Path, WorkspaceSymbolIndex Symbols, IProgress<ProgressInfo> Progress);

    public static FSharpAsync<Unit> saveCsvFileAsync(Options options) => IndexReporting.WriteAsync(options.Path, options.Progress, "Categorized object usages", writer =>
    {
        var symbols = options.Symbols;
        // One column per enum value, in declaration order, between the object columns and Total.
        var types = Enum.GetValues<ObjectDependencyType>();
        IndexReporting.CsvLine(writer, [.. IndexReporting.ObjectHeaders, .. types.Select(t => t.ToString()), "Total"]);
        foreach (var symbol in IndexReporting.Symbols(symbols))
        {
            var usages = symbols.ObjectUsages(symbol);
            // Each type's column counts the usages whose DependencyType equals it, with one scan
            // of the usages per type. Total is the length of the usage array. For example, usages
            // of types A, A and B give 2 under A, 1 under B and a Total of 3.
            IndexReporting.CsvLine(writer, [.. IndexReporting.ObjectColumns(symbols, symbol), .. types.Select(t => (object)usages.Count(u => u.DependencyType == t)), usages.Length]);
        }
    });
}

/// The objects of the workspace's own modules that no other object uses (extensions, which nothing can name, aside).
public static class UnreferencedObjectsReport
{
    public sealed record Options(string Path, WorkspaceSymbolIndex Symbols, IProgress<ProgressInfo> Progress);

    public static FSharpAsync<Unit> saveCsvFileAsync(Options options) => IndexReporting.WriteAsync(options.Path, options.Progress, "Unreferenced objects", writer =>
    {
        var symbols = options.Symbols;
        // The ids of the modules whose resolution source is the workspace. Package modules are
        // never listed.
        var own = IndexReporting.WorkspaceModules(symbols);
        IndexReporting.CsvLine(writer, [.. IndexReporting.ObjectHeaders, "File"]);
        // An object qualifies when every usage is a symbolic node naming the object itself, so
        // self-references do not count as uses. An object with no usages qualifies because All is
        // true on an empty array. Any usage from a non-symbolic node keeps the object off the
        // list.
        foreach (var symbol in IndexReporting.Symbols(symbols).Where(s => own.Contains(symbols.ModuleId(s)) && !symbols.Object(s).ObjectType.IsExtension()
                     && symbols.ObjectUsages(s).All(u => u.Node is ObjectGraphNode.Symbolic user && user.Item == s)))
            IndexReporting.CsvLine(writer, [.. IndexReporting.ObjectColumns(symbols, symbol), symbols.Object(symbol).FileStamp.Path.Name]);
    });
}

/// A workbook of the solution's size: its modules with their object, compilation unit and error counts, the objects of each
/// type per module, and the list of objects.
public static class SolutionMetricsReport
{
    public sealed record Options(string Path, WorkspaceSymbolIndex Symbols, IProgress<ProgressInfo> Progress);

    /// <summary>
    /// Builds the whole workbook in memory, then writes it in one save.
    /// </summary>
    public static void saveExcelFile(Options options)
    {
        var symbols = options.Symbols;
        options.Progress.Report(new ProgressInfo("Solution metrics", ProgressIndex.Zero));
        // Sorted once and materialised, so the lookup and the Objects sheet share the same order.
        var objects = IndexReporting.Symbols(symbols).ToList();
        // Indexing a lookup with a missing key yields an empty sequence, so a module with no
        // objects, units or errors counts 0.
        var objectsByModule = objects.ToLookup(symbols.ModuleId);
        var units = symbols.Workspace.Files.OfType<WorkspaceFile.CompilationUnitFile>().Select(f => f.item).ToLookup(f => f.ModuleId);
        var errors = symbols.CompilationUnitsWithErrors.ToLookup(f => f.ModuleId);
        var own = IndexReporting.WorkspaceModules(symbols);
        // Modules that have objects or compilation units, taken once each. Ids that TryGetModule
        // cannot resolve are dropped. The result is sorted by name, ignoring case.
        var modules = objects.Select(symbols.ModuleId).Concat(units.Select(u => u.Key)).Distinct().Select(id => symbols.TryGetModule(id)).Where(m => m is not null)
            .Select(m => m.Value).OrderBy(m => m.Name, StringComparer.OrdinalIgnoreCase).ToList();
        // Only the object types that occur get a column, in their sort order.
        var types = objects.Select(s => symbols.Object(s).ObjectType).Distinct().OrderBy(t => t.SortOrder()).ToList();

        using var workbook = new XLWorkbook();
        // Source is "Workspace" for modules in the workspace set and "Package" otherwise.
        Sheet(workbook, "Modules", ["Module", "Publisher", "Version", "Id", "Source", "Objects", "Compilation Units", "Compilation Units With Errors"],
            modules.Select(m => new object[] { m.Name, m.Publisher, m.Version, m.Id.ToString(), own.Contains(m.Id) ? "Workspace" : "Package",
                objectsByModule[m.Id].Count(), units[m.Id].Count(), errors[m.Id].Count() }));
        // Per module: one count per type column, then Total, which counts all of that module's
        // objects.
        Sheet(workbook, "Object Types", ["Module", .. types.Select(t => t.Name()), "Total"],
            modules.Select(m => new object[] { m.Name }.Concat(types.Select(t => (object)objectsByModule[m.Id].Count(s => symbols.Object(s).ObjectType == t)))
                .Append(objectsByModule[m.Id].Count()).ToArray()));
        Sheet(workbook, "Objects", [.. IndexReporting.ObjectHeaders, "File"],
            objects.Select(s => IndexReporting.ObjectColumns(symbols, s).Append(symbols.Object(s).FileStamp.Path.Name).ToArray()));
        // Opened through FileLockedException.OpenWrite, as the text and CSV reports are.
        using (var stream = FileLockedException.OpenWrite(options.Path))
            workbook.SaveAs(stream);
        options.Progress.Report(new ProgressInfo("Solution metrics", ProgressIndex.Zero.Increment.Completed));
    }

    /// <summary>
    /// Row 1 holds the headers in bold, and data starts at row 2. ClosedXML cells are 1-based,
    /// hence c + 1. Column widths are fitted after all rows are written.
    /// </summary>
    static void Sheet(XLWorkbook workbook, string name, string[] headers, IEnumerable<object[]> rows)
    {
        var sheet = workbook.Worksheets.Add(name);
        for (var c = 0; c < headers.Length; c++)
            sheet.Cell(1, c + 1).Value = headers[c];
        sheet.Row(1).Style.Font.Bold = true;
        var r = 2;
        foreach (var row in rows)
        {
            for (var c = 0; c < row.Length; c++)
                sheet.Cell(r, c + 1).Value = XLCellValue.FromObject(row[c]);
            r++;
        }
        sheet.Columns().AdjustToContents();
    }
}
