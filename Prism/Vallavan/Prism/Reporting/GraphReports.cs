/*
 * Writes two CSV reports from the workspace's symbol index and code graph. The OnPrem usages
 * report asks the graph service, in one SPARQL query, for every node that reaches an OnPrem-scoped
 * procedure. It keeps the callers that are procedures or triggers inside the workspace's own
 * objects, finds one shortest call path for each, and names every node by walking up to its
 * object. The name-resolution report walks the own objects one at a time, resolves the names in
 * their code and keeps those the caller's filter accepts, writing them after all objects are read.
 * Both rely on IndexReporting for the object columns, the symbol order and the file writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using App.UsageReports;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Graph;
using Vallavan.Index;
using Vallavan.Semantics;
using Vallavan.Syntax;
using Vallavan.Workspace;
using Decl = Vallavan.Semantics.SemanticAnalysis.DeclarationReference;

namespace Vallavan.Prism.Reporting;

/// Each procedure or trigger of the workspace's own code that reaches, through the calls the code graph holds, a procedure marked
/// [Scope('OnPrem')] (one of its own, or of a package), with the path of calls that leads there.
public static class OnPremUsagesReport
{
    /// <summary>
    /// Path is the CSV file to write; Service answers the graph queries, and Symbols maps graph
    /// objects back to symbols.
    /// </summary>
    public sealed record Options(string Path, WorkspaceSymbolIndex Symbols, ISpecializedCodeGraphService Service, IProgress<ProgressInfo> Progress);

    /// The code that reaches each procedure annotated Scope('OnPrem').
    const string UsagesQuery = "SELECT DISTINCT ?Caller ?Target WHERE {\n" +
        "  ?Target :Annotation ?scope .\n  ?scope :Name ?name ; :StringValue ?value .\n" +
        "  FILTER(LCASE(STR(?name)) = \"scope\" && LCASE(STR(?value)) = \"onprem\")\n  ?Caller :Flow+ ?Target .\n}";

    public static FSharpAsync<Unit> saveCsvFileAsync(Options options) => FSharpAsync.AwaitTask(SaveAsync(options));

    /// <summary>
    /// Runs an F# async as a task with no task options and no cancellation token, so the steps
    /// below can await graph calls in order.
    /// </summary>
    static Task<T> Start<T>(FSharpAsync<T> computation) => FSharpAsync.StartAsTask(computation, null, null);

    static async Task SaveAsync(Options options)
    {
        // The span covers the whole report, and the shared counter grows by one for each report
        // saved.
        using var span = UsageReportTracing.UsageReportTrace.Info("saveCsvFileAsync");
        Interlocked.Increment(ref UsageReportTracing.ReportCount);
        var (symbols, service) = (options.Symbols, options.Service);
        var usages = new List<(int Caller, int Target)>();
        // The JSON result is an array of rows holding Caller and Target node URIs; a row is kept
        // only when both URIs parse to node ids.
        using (var results = await Start(service.ExecuteSparqlAsync(RdfNamespaces.SparqlPrologue + UsagesQuery, SetModule.Singleton(SparqlResultsFormat.Json))))
        using (var json = JsonDocument.Parse(results.Json))
            foreach (var row in json.RootElement.EnumerateArray())
                if (RdfUriActivePatterns.TryParseNodeId(row.GetProperty("Caller").GetString()) is { IsSome: true } caller
                    && RdfUriActivePatterns.TryParseNodeId(row.GetProperty("Target").GetString()) is { IsSome: true } target)
                    usages.Add((caller.Value, target.Value));
        // Callers are contextualized once, with duplicates removed, so their labels and parents
        // can be read below.
        var context = await Start(service.ContextualizeNodesAsync(usages.Select(u => u.Caller).Distinct()));
        var own = IndexReporting.WorkspaceModules(symbols);
        var found = new List<(int Symbol, int Caller, int Target, FSharpList<int> Path)>();
        // A usage is kept only when its caller is a procedure or trigger inside an object node,
        // that object maps back to a symbol, and the symbol's module is one of the workspace's
        // own; each kept usage then awaits its own shortest procedural path, one after another.
        foreach (var (caller, target) in usages)
            if (context.Nodes[caller] is GraphNode.Syntax { Label: NodeLabel.Procedure or NodeLabel.Trigger } && ObjectOf(context, caller) is { } objectNode
                && service.Configuration._InternalSymbolTableIndex.ReverseObjectIndex.TryGetValue(objectNode, out var symbol) && own.Contains(symbols.ModuleId(symbol)))
                found.Add((symbol, caller, target, await Start(AsyncSeq.toListAsync(service.FindContextFreeShortestPathToDeclarationAsync(caller, target, FlowDetail.Procedural)))));
        // Every node on any path, plus every target, is contextualized in one call, so Describe
        // can name targets and path steps from this forest.
        var paths = await Start(service.ContextualizeNodesAsync(found.SelectMany(f => f.Path).Concat(usages.Select(u => u.Target)).Distinct()));
        // Each symbol's position in the index's symbol list, used to sort the rows by object.
        var order = IndexReporting.Symbols(symbols).Select((s, i) => (s, i)).ToDictionary(x => x.s, x => x.i);
        await Start(IndexReporting.WriteAsync(options.Path, options.Progress, "OnPrem usages", writer =>
        {
            IndexReporting.CsvLine(writer, [.. IndexReporting.ObjectHeaders, "Procedure", "OnPrem Procedure", "Path"]);
            // Rows go by object order, then by caller name, then by target description, both
            // ignoring case; the path column joins the described nodes with > between them.
            foreach (var (symbol, caller, target, path) in found.OrderBy(f => order[f.Symbol])
                         .ThenBy(f => Name(context, f.Caller), StringComparer.OrdinalIgnoreCase).ThenBy(f => Describe(paths, f.Target), StringComparer.OrdinalIgnoreCase))
                IndexReporting.CsvLine(writer, [.. IndexReporting.ObjectColumns(symbols, symbol), Name(context, caller), Describe(paths, target),
                    string.Join(" > ", path.Select(node => Describe(paths, node)))]);
        }));
    }

    /// The node of the object that holds a node.
    static int? ObjectOf(Forest<int, GraphNode> forest, int node)
    {
        // Walks up the parents starting from the node itself; it returns the first Object node
        // met, or null on reaching a node with no parent before any object.
        for (var current = node; ; current = forest.Topology.Parents[current])
        {
            if (forest.Nodes[current] is GraphNode.Object) return current;
            if (!forest.Topology.Parents.ContainsKey(current)) return null;
        }
    }

    /// <summary>
    /// A node without a name gives an empty string.
    /// </summary>
    static string Name(Forest<int, GraphNode> forest, int node) => forest.Nodes[node] is GraphNode.Syntax { Name.IsSome: true } syntax ? syntax.Name.Value : "";

    /// A node of code as AL names it: Codeunit "Box Mgt".Run (a field's trigger with its field).
    static string Describe(Forest<int, GraphNode> forest, int node)
    {
        var names = new List<string>();
        for (var current = node; ; current = forest.Topology.Parents[current])
        {
            // Names gathered below the object are appended after it, each quoted as needed; for a
            // trigger OnValidate under field No. of table Customer, the walk collects OnValidate,
            // then No., then meets the object and gives its type and Customer followed by
            // ."No.".OnValidate.
            if (forest.Nodes[current] is GraphNode.Object o) return $"{o.ObjectType} {Quote(o.Name)}" + string.Concat(names.Select(n => "." + Quote(n)));
            names.Insert(0, Name(forest, current));
            // With no object above, only the collected names are joined with dots.
            if (!forest.Topology.Parents.ContainsKey(current)) return string.Join(".", names.Select(Quote));
        }
    }

    /// <summary>
    /// Names made only of letters, digits and underscores stay bare, while any other character,
    /// such as the space in Box Mgt, puts the name in double quotes; an empty name stays bare,
    /// since All holds over no characters.
    /// </summary>
    static string Quote(string name) => name.All(c => char.IsLetterOrDigit(c) || c == '_') ? name : $"\"{name}\"";
}

/// One row per name in the procedure and trigger bodies of the workspace's own objects, with the declaration the name refers to (none:
/// nothing declares it), the names the filter keeps: name-resolution keeps the resolved names, unresolved-names the others.
public static class NameResolutionReport
{
    /// What is written: the file, the workspace, its symbols, which names are kept by their declaration, a step the report runs before
    /// each object (where the caller may yield or cancel), and the progress.
    public sealed record CsvFileOptions(string Path, WorkspaceSourceRef WorkspaceSourceRef, WorkspaceSymbolIndex Symbols,
        FSharpFunc<FSharpOption<Decl>, bool> Filter, FSharpAsync<Unit> BeforeEachObject, IProgress<ProgressInfo> Progress);

    /// <summary>
    /// Exposes the task-based save as an F# async.
    /// </summary>
    public static FSharpAsync<Unit> saveCsvFileAsync(CsvFileOptions options) => FSharpAsync.AwaitTask(SaveAsync(options));

    static async Task SaveAsync(CsvFileOptions options)
    {
        var symbols = options.Symbols;
        var own = IndexReporting.WorkspaceModules(symbols);
        var rows = new List<object[]>();
        // Objects are taken in the index's symbol order, and only those whose module belongs to
        // the workspace.
        foreach (var symbol in IndexReporting.Symbols(symbols).Where(s => own.Contains(symbols.ModuleId(s))))
        {
            // Runs the caller's step before each object is read, so the caller can yield or cancel
            // between objects.
            await FSharpAsync.StartAsTask(options.BeforeEachObject, null, null);
            var objectRef = new QualifiedObjectReference(symbols.ModuleId(symbol), symbols.Object(symbol).idReference);
            // An object is skipped when its reference does not lead back to this same symbol, or
            // when the workspace cannot give the object from memory.
            if (symbols.TryObjectSymbol(objectRef) is not { IsSome: true } unique || unique.Value != symbol
                || await FSharpAsync.StartAsTask(IWorkspaceAgentExtensions.GetObject(symbols.Workspace, objectRef, ObjectLookupAction.FromMemory), null, null) is not { } alObject)
                continue;
            foreach (var reference in SemanticAnalysis.resolveNames(symbols, symbol, alObject.Item))
            {
                // None, which is null here, means nothing declares the name; Describe then gives
                // empty Declaration and Declared In columns.
                var declaration = reference.TryDeclarationReference(symbols);
                if (!options.Filter.Invoke(declaration)) continue;
                var (kind, declaredIn) = Describe(symbols, declaration?.Value);
                // Each row carries the object columns, then the name's line and column, its text,
                // the declaration kind and where it is declared.
                rows.Add([.. IndexReporting.ObjectColumns(symbols, symbol), reference.Identifier.Position.Line, reference.Identifier.Position.Column, reference.Identifier.Name, kind, declaredIn]);
            }
        }
        // Rows are held in memory until every object has been read, then written in the order they
        // were found.
        await FSharpAsync.StartAsTask(IndexReporting.WriteAsync(options.Path, options.Progress, $"Name resolution of {options.WorkspaceSourceRef}", writer =>
        {
            IndexReporting.CsvLine(writer, [.. IndexReporting.ObjectHeaders, "Line", "Column", "Name", "Declaration", "Declared In"]);
            foreach (var row in rows) IndexReporting.CsvLine(writer, row);
        }), null, null);
    }

    /// The kind and name of a declaration, and the object that declares it (or the record a built-in function is called on).
    static (string Kind, string DeclaredIn) Describe(WorkspaceSymbolIndex symbols, Decl declaration) => declaration switch
    {
        null => ("", ""),
        Decl.MemberDeclarationReference member => (member.Item2.ToString(), ObjectName(symbols, member.Item1)),
        Decl.ObjectDeclarationReference o => ("Object", ObjectName(symbols, o.Item)),
        Decl.BuiltInFunctionReference builtIn => ($"BuiltIn {builtIn.Item.TypeId}.{builtIn.Item.Name}",
            builtIn.receiverSymbol.IsSome ? ObjectName(symbols, builtIn.receiverSymbol.Value) : ""),
        Decl.DatabaseTriggerEventDeclarationReference e => ($"Event {e.Item1}", ObjectName(symbols, e.symbol)),
        Decl.PageTriggerEventDeclarationReference e => ($"Event {e.Item1}", ObjectName(symbols, e.symbol)),
        _ => (declaration.ToString(), ""),
    };

    /// <summary>
    /// Gives the object's type name, number and name, separated by spaces.
    /// </summary>
    static string ObjectName(WorkspaceSymbolIndex symbols, int symbol) =>
        $"{symbols.Object(symbol).ObjectType.Name()} {IndexReporting.Number(symbols, symbol)} {symbols.Name(symbol)}";
}
