/*
 * Runs the workspace startup agent end to end over a temporary folder. The folder holds app A (a
 * manifest, one valid table and one codeunit with a syntax error) and package C in A's .alpackages
 * folder. Each test starts a package cache agent over its own cache folder, starts the startup
 * agent over the workspace, and awaits Completion for the resulting symbol index. Stage
 * transitions are read back from captured log events. The constructor writes the files and Dispose
 * deletes the whole folder, so each test instance works on its own copy.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Index;
using Vallavan.Syntax;
using Vallavan.Workspace;
using IOPath = System.IO.Path;
using File = System.IO.File;

namespace Prism.Tests;

/// The startup agent over a workspace folder: module A (app.json, .al files) depending on the package C in its .alpackages folder.
public class WorkspaceStartupAgentTests : IDisposable
{
  static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
  /// <summary>
  /// The manifest's dependency and the written package share CId, so the package resolves as A's
  /// dependency.
  /// </summary>
  static readonly Guid AId = new("aaaaaaaa-0000-0000-0000-000000000001"), CId = new("cccccccc-0000-0000-0000-000000000003");
  /// <summary>
  /// A fresh GUID per test instance keeps concurrently running tests from sharing files.
  /// </summary>
  readonly string folder = IOPath.Combine(IOPath.GetTempPath(), "prism-startup-" + Guid.NewGuid().ToString("N"));
  readonly LogCapture log = new();

  public WorkspaceStartupAgentTests()
  {
    System.IO.Directory.CreateDirectory(IOPath.Combine(folder, "ws"));
    File.WriteAllText(IOPath.Combine(folder, "ws", "app.json"), $$"""
      { "id": "{{AId}}", "name": "A", "publisher": "Contoso", "version": "1.0.0.0",
        "dependencies": [ { "id": "{{CId}}", "name": "C", "publisher": "Contoso", "version": "2.0.0.0" } ] }
      """);
    File.WriteAllText(IOPath.Combine(folder, "ws", "Box.Table.al"), "table 50100 Box { fields { field(1; \"No.\"; Code[20]) { } } }");
    // The assignment has no right-hand side, so this file fails to parse; the syntax-error test
    // depends on it.
    File.WriteAllText(IOPath.Combine(folder, "ws", "Broken.Codeunit.al"), "codeunit 50101 Broken { trigger OnRun() begin x := ; end; }");
    WorkspaceAgentTests.WritePackage(folder, IOPath.Combine("ws", ".alpackages"), CId, "C", "2.1.0.0");
  }

  public void Dispose() => System.IO.Directory.Delete(folder, true);

  /// <summary>
  /// Passes the 30-second timeout in milliseconds, so a hung agent fails the test instead of
  /// blocking it.
  /// </summary>
  static T Run<T>(FSharpAsync<T> computation) => FSharpAsync.RunSynchronously(computation, FSharpOption<int>.Some((int)Timeout.TotalMilliseconds), null);

  /// <summary>
  /// The reactor receives the startup agent's operation events. When source is null, the agent
  /// reads the ws folder as a directory source.
  /// </summary>
  IWorkspaceStartupAgent Create(FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> reactor = null, WorkspaceSourceRef source = null)
  {
    System.IO.Directory.CreateDirectory(IOPath.Combine(folder, "cache"));
    // The cache provider is granted every AccessControl value, and the cache's own reactor does
    // nothing.
    var cache = Run(PackageCacheAgent.StartNewAsync(new PackageCacheAgentOptions(PhysicalFileProvider.New(new PhysicalFileProviderOptions(FilePath.New(IOPath.Combine(folder, "cache")),
        Serilog.Events.LogEventLevel.Verbose, log.Logger, FileNameFilter.Accept, new AccessControlToken("test", SetModule.OfArray(Enum.GetValues<AccessControl>())),
        PathComparison.CaseSensitive, false, TimeSpan.Zero)), MapModule.Empty<Guid, FSharpFunc<Module, bool>>(),
      FuncConvert.FromFunc<InitialPackageCacheModuleState, IPackageCacheModuleAgent>(PackageCacheModuleAgent.New), log.Logger,
      FuncConvert.FromFunc<Operation<PrismEvent>, FSharpAsync<Unit>>(_ => ExtraTopLevelOperators.DefaultAsyncBuilder.Zero()))));
    // A null reactor is passed as a null option rather than wrapped in Some.
    return Run(WorkspaceStartupAgent.CreateAdaptiveAsync(source ?? new WorkspaceSourceRef.Directory(FilePath.New(IOPath.Combine(folder, "ws"))), cache, log.Logger,
      reactor is null ? null : FSharpOption<FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>>>.Some(reactor), null, null, null, null, null, null, null, null));
  }

  /// The stages the agent went through, as it logged them.
  IEnumerable<string> Stages() => log.Events.Where(e => e.MessageTemplate.Text == "{agent:l} {from:l} -> {to:l}")
    .Select(e => e.RenderMessage()).Select(m => m[(m.IndexOf(' ') + 1)..]).ToList();

  [Fact]
  public async Task TheStartupAgentDiscoversThenIndexesTheWorkspaceAndItsPackageAndCompletesWithTheIndex()
  {
    await using var agent = Create();
    Run(agent.StartAsync());
    var index = (await agent.Completion.WaitAsync(Timeout)).Value;

    Assert.Equal(WorkspaceStartupStage.Completed, agent.Stage);
    // Stages keeps only the transition entries and strips the leading agent name, leaving "from ->
    // to".
    Assert.Equal(["Initial -> Discovery", "Discovery -> Indexing", "Indexing -> Completed"],
      Stages());
    var objects = Enumerable.Range(0, index.ObjectCount).Select(i => (index.Module(i).Name, index.Object(i).ObjectType, index.Name(i))).OrderBy(o => o.ToString());
    // The index holds exactly these two objects: the table from A and the codeunit from the
    // written package C; Broken contributes no object.
    Assert.Equal([("A", ObjectType.Table, "Box"), ("C", ObjectType.Codeunit, "C Box")], objects);
  }

  [Fact]
  public async Task AnAgentOverTheCallersOwnFileProviderReadsTheWorkspaceThroughIt()
  {
    // This provider is rooted at ws itself and granted only Read, and the agent is given it in
    // place of a directory.
    var provider = PhysicalFileProvider.New(new PhysicalFileProviderOptions(FilePath.New(IOPath.Combine(folder, "ws")), Serilog.Events.LogEventLevel.Verbose, log.Logger,
      FileNameFilter.Accept, new AccessControlToken("test", SetModule.Singleton(AccessControl.Read)), PathComparison.CaseSensitive, false, TimeSpan.Zero));
    await using var agent = Create(source: new WorkspaceSourceRef.FileProvider(provider, null));
    Run(agent.StartAsync());
    var index = (await agent.Completion.WaitAsync(Timeout)).Value;

    Assert.Equal(["A", "C"], Enumerable.Range(0, index.ObjectCount).Select(i => index.Module(i).Name).Order());
  }

  [Fact]
  public async Task ASourceFileWithASyntaxErrorEndsInTheIndexWithItsErrors()
  {
    await using var agent = Create();
    Run(agent.StartAsync());
    var index = (await agent.Completion.WaitAsync(Timeout)).Value;

    var broken = Assert.Single(index.CompilationUnitsWithErrors);
    Assert.Equal("Broken.Codeunit.al", broken.fileStamp.filePath.Name);
    Assert.Contains("line 1", Assert.Single(index.CompilationUnitErrors(broken)).Message);
  }

  [Fact]
  public async Task StoppingTheAgentWhileItIndexesCancelsItsCompletionWithoutAHang()
  {
    IWorkspaceStartupAgent agent = null;
    var stopped = new TaskCompletionSource<Task>();
    agent = Create(FuncConvert.FromFunc<Operation<PrismEvent>, FSharpAsync<Unit>>(operation =>
    {
      // Once the symbol index builder agent reports it has started, the stop is launched on a
      // separate task. The reactor then returns at once instead of awaiting StopAsync inside the
      // agent's own event.
      if (operation.IsStarted && operation.Item == PrismEvent.SymbolIndexBuilderAgent)
        stopped.SetResult(Task.Run(() => FSharpAsync.StartAsTask(agent.StopAsync(), null, null)));
      return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }));
    Run(agent.StartAsync());

    // The outer wait ends when the stop has been launched, and the inner wait ends when StopAsync
    // has finished.
    await (await stopped.Task.WaitAsync(Timeout)).WaitAsync(Timeout);
    await Assert.ThrowsAnyAsync<OperationCanceledException>(() => agent.Completion.WaitAsync(Timeout));
    await agent.DisposeAsync().AsTask().WaitAsync(Timeout);
    // The agent leaves Indexing for Stopped, not Completed.
    Assert.Equal(["Initial -> Discovery", "Discovery -> Indexing", "Indexing -> Stopped"], Stages());
  }
}
