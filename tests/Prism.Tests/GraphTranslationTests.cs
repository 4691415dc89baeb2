/*
 * Writes a one-module workspace to disk, loads it through a discovery agent and a workspace agent,
 * builds its symbol index, translates that index into graph triples and queries them through a
 * graph server. The Box Cleanup codeunit calls Truncate, which name resolution cannot translate.
 * In the default mode that object lands in NameResolutionTranslationErrors while the rest of the
 * graph is still written; strict mode ends the whole translation with that error instead. Graph
 * node ids are found by mapping a declaration's name position in the object index through the
 * translated graph's DeclarationIndices. Each test instance gets its own folder, deleted by
 * Dispose.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using Vallavan.Index;
using Vallavan.License;
using Vallavan.Syntax;
using Vallavan.Workspace;
using IOPath = System.IO.Path;
using File = System.IO.File;
using Directory = System.IO.Directory;

namespace Prism.Tests;

/// The code graph of a workspace of one module (the sources of SemanticAnalysisTests and a codeunit that truncates a
/// table), translated from its symbol index and loaded into the graph server stand-in through the supervisor (in one
/// collection with the other tests that start a graph server: each probes for a free port, and two starting at once may
/// pick the same).
[Collection("graph server")]
public class GraphTranslationTests : IDisposable
{
  /// <summary>
  /// One timeout for the agents, the translation and each server call.
  /// </summary>
  static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
  /// <summary>
  /// xUnit makes a new instance per test, so each test writes to its own folder.
  /// </summary>
  readonly string folder = IOPath.Combine(IOPath.GetTempPath(), "prism-translation-" + Guid.NewGuid().ToString("N"));
  readonly LogCapture log = new();

  public void Dispose() => Directory.Delete(folder, true);

  static T Run<T>(FSharpAsync<T> computation) => FSharpAsync.RunSynchronously(computation, FSharpOption<int>.Some((int)Timeout.TotalMilliseconds), null);

  /// The workspace, loaded by the discovery and workspace agents, and its symbol index.
  WorkspaceSymbolIndex Index()
  {
    var app = IOPath.Combine(folder, "ws", "Boxes");
    Directory.CreateDirectory(app);
    // The manifest carries the module id of SemanticAnalysisTests, whose sources are written
    // beside it.
    File.WriteAllText(IOPath.Combine(app, "app.json"),
      $$"""{ "id": "{{SemanticAnalysisTests.Module}}", "name": "Boxes", "publisher": "Contoso", "version": "1.0.0.0" }""");
    foreach (var (path, text) in SemanticAnalysisTests.Sources) File.WriteAllText(IOPath.Combine(app, path), text);
    File.WriteAllText(IOPath.Combine(app, "BoxCleanup.Codeunit.al"), """
      codeunit 50112 "Box Cleanup"
      {
          procedure Clear()
          var
              Box: Record "Sales Box";
          begin
              Box.Truncate();
          end;
      }
      """);
    // The provider is rooted at the ws folder, compares paths case-sensitively and is granted
    // every AccessControl value.
    var provider = PhysicalFileProvider.New(new PhysicalFileProviderOptions(FilePath.New(IOPath.Combine(folder, "ws")), Serilog.Events.LogEventLevel.Verbose, log.Logger,
      FileNameFilter.Accept, new AccessControlToken("test", SetModule.OfArray(Enum.GetValues<AccessControl>())), PathComparison.CaseSensitive, false, TimeSpan.Zero));
    // The package path resolver returns an empty list for every path.
    var discovery = WorkspaceDiscoveryAgent.New(new WorkspaceDiscoveryAgentContext(provider, null, FilePath.Empty,
      FuncConvert.FromFunc<FilePath, FSharpList<PackagePathSettingResolution>>(_ => FSharpList<PackagePathSettingResolution>.Empty), log.Logger));
    var parser = FuncConvert.FromFunc<Tuple<SourceFileInfo, FSharpSet<PreprocessorSymbol>, FSharpList<CompilerDirective>>, CompilationUnitFile>(
      request => Vallavan.ALParser.AlSourceParser.parse(request.Item1, request.Item2, request.Item3));
    // The operation handler returns an async that does nothing, so workspace events are dropped.
    var workspace = WorkspaceAgent.New(new WorkspaceAgentOptions(discovery, null, provider, parser, true, log.Logger,
      FuncConvert.FromFunc<Operation<PrismEvent>, FSharpAsync<Unit>>(_ => ExtraTopLevelOperators.DefaultAsyncBuilder.Zero())));
    Run(workspace.StartAsync());
    // Waiting on Completion lets every file load before indexing starts.
    workspace.Completion.WaitAsync(Timeout).Wait();
    var builder = new WorkspaceSymbolIndexBuilder(new WorkspaceSymbolIndexBuilderOptions(workspace, provider, log.Logger));
    foreach (var file in workspace.Files) builder.AddAsync(file).Wait();
    return builder.ToImmutable(null);
  }

  /// <summary>
  /// Single throws when no object, or more than one, has the name.
  /// </summary>
  static int Symbol(WorkspaceSymbolIndex index, string name) => Enumerable.Range(0, index.ObjectCount).Single(s => index.Name(s) == name);

  /// The node of a declaration, by the position of its name in the object index.
  static int Declaration(WorkspaceSymbolIndex index, WorkspaceCodeGraphIndex graph, string objectName, ObjectIndexSearch search)
  {
    var symbol = Symbol(index, objectName);
    // The first match's identifier gives the position of the declared name.
    var declared = ((AbstractDeclarationIndexNode<SymbolContext>)index.SearchObject(symbol, search).First().Node).Identifier;
    return graph.DeclarationIndices[symbol][declared.Position.StartIndex];
  }

  /// <summary>
  /// Wraps a pattern in a SELECT ordered by the variable and returns that variable's values from
  /// the JSON rows, so lists compare in a fixed order.
  /// </summary>
  static List<string> Select(ICodeGraphService service, string where, string variable)
  {
    using var results = Run(service.ExecuteSparqlAsync(RdfNamespaces.SparqlPrologue + $"SELECT ?{variable} WHERE {{ {where} }} ORDER BY ?{variable}",
      SetModule.Singleton(SparqlResultsFormat.Json)));
    using var json = System.Text.Json.JsonDocument.Parse(results.Json);
    return [.. json.RootElement.EnumerateArray().Select(row => row.GetProperty(variable).GetString())];
  }

  [Fact]
  public void TheTranslatedGraphHoldsTheWorkspaceItsCallsDispatchesAndNamesAndListsTheObjectItCouldNotTranslate()
  {
    var index = Index();
    var triples = IOPath.Combine(folder, "triples");
    // False selects the non-strict mode, which collects failures instead of stopping.
    var graph = new WorkspaceCodeGraphTranslator(new WorkspaceCodeGraphTranslatorOptions(index, triples, false)).startDataflow().WaitAsync(Timeout).Result;

    Assert.Empty(graph.SyntaxTranslationErrors);
    var error = Assert.Single(graph.NameResolutionTranslationErrors);
    Assert.Equal(Symbol(index, "Box Cleanup"), error.Key);
    Assert.StartsWith("Unexpected discriminator", error.Value.Message);

    ICodeGraphServiceSupervisor supervisor = new GraphServerSupervisor(log.Logger);
    var config = new CodeGraphServiceConfiguration(Ulid.NewUlid(), triples, "boxes", FlowDetail.Procedural, FlowDetail.Procedural, null, log.Logger, graph);
    var progress = new Progress<ProgressInfo>();
    var service = (ISpecializedCodeGraphService)Run(supervisor.StartServiceAsync(config, progress));
    try
    {
      Assert.Equal(["Boxes"], Select(service, "?m rdf:type :module ; :Name ?name", "name"));
      // Box Cleanup is listed among the contained objects even though its name resolution failed.
      Assert.Equal(["Box Cleanup", "Box Helper", "Box Mgt", "Sales Box", "Sales Box Ext"],
        Select(service, "?m rdf:type :module ; :Contains ?o . ?o :Name ?name", "name"));
      Assert.Equal(["Bump", "OnAfterModifyBox", "Run"], Select(service, "?o :Name \"Box Mgt\" ; :Contains ?p . ?p rdf:type :Procedure ; :Name ?name", "name"));

      var run = Declaration(index, graph, "Box Mgt", new ObjectIndexSearch.ProcedureSearch("Run", null));
      // The asserts below expect the flows out of Run to reach CountBoxes, the table's OnModify
      // trigger and OnAfterModifyBox.
      var flows = Run(service.FindFlowsAsync(new FindFlowsOptions(run, FlowDirection.Out, null, progress))).FlowNodeIds;
      Assert.Contains(Declaration(index, graph, "Box Helper", new ObjectIndexSearch.ProcedureSearch("CountBoxes", null)), flows);
      Assert.Contains(Declaration(index, graph, "Sales Box", new ObjectIndexSearch.TriggerSearch("OnModify")), flows);
      Assert.Contains(Declaration(index, graph, "Box Mgt", new ObjectIndexSearch.ProcedureSearch("OnAfterModifyBox", null)), flows);
      // The search from CountBoxes must not reach Bump.
      Assert.DoesNotContain(Declaration(index, graph, "Box Mgt", new ObjectIndexSearch.ProcedureSearch("Bump", null)),
        Run(service.FindFlowsAsync(new FindFlowsOptions(Declaration(index, graph, "Box Helper", new ObjectIndexSearch.ProcedureSearch("CountBoxes", null)), FlowDirection.Out, null, progress))).FlowNodeIds);

      // Node URIs use the aln: prefix followed by the node id.
      var counter = $"aln:{Declaration(index, graph, "Box Mgt", new ObjectIndexSearch.VariableSearch("Counter"))}";
      // Two uses point at Counter through :Declaration; BIND keeps the part of each type URI after
      // '#', giving Variable twice.
      Assert.Equal(["Variable", "Variable"],
        Select(service, $"?use :Declaration {counter} ; rdf:type ?label . BIND(STRAFTER(STR(?label), \"#\") AS ?kind)", "kind"));

      // Queries the name of each identifier node of Box Mgt until one is named Counter.
      var use = graph.IdentifierIndices[Symbol(index, "Box Mgt")].Values.First(node => Select(service, $"aln:{node} :Name ?name", "name").Single() == "Counter");
      var declaration = Run(ISpecializedCodeGraphServiceExtensions.GetDeclarationReferenceAsync(service, use, index)).Value;
      // Resolving that use leads back to the declaration Counter in object Box Mgt.
      Assert.Equal(("Counter", Symbol(index, "Box Mgt")), (declaration.Localize.Item.Name, declaration.TryObjectSymbol.Value));
    }
    finally
    {
      Run(supervisor.StopServiceAsync(config.Id, progress));
      Directory.Delete(service.AppDataPath, true);
    }
  }

  [Fact]
  public void InStrictModeTheFirstObjectThatCannotBeTranslatedEndsTheTranslation()
  {
    var translation = new WorkspaceCodeGraphTranslator(new WorkspaceCodeGraphTranslatorOptions(Index(), IOPath.Combine(folder, "triples"), true)).startDataflow();

    // GetAwaiter().GetResult() rethrows the task's own exception rather than an
    // AggregateException, so Message and InnerException are the translator's.
    var error = Assert.ThrowsAny<Exception>(() => translation.WaitAsync(Timeout).GetAwaiter().GetResult());
    Assert.StartsWith("Graph name resolution translate failure for object Codeunit Box Cleanup", error.Message);
    // The strict error wraps the same cause that the non-strict run lists.
    Assert.StartsWith("Unexpected discriminator", error.InnerException.Message);
  }
}
