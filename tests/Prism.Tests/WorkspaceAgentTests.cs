/*
 * Drives the workspace agents against real folders under a fresh temp directory for each test
 * instance. It covers EventAgent delivery to collectors, the package cache's extraction, lookup,
 * wipe and restart, and discovery's module and dependency resolution. It also covers the workspace
 * agent loading sources, a package and translations, then parsing a changed file again. Helpers
 * write .app packages (a NAVX header followed by a zip of manifest, symbols and a translation),
 * app.json files and sources. Tests then start agents, wait on Completion and stop them. Run and
 * Await apply a 30-second limit, so a stuck agent fails the test rather than hanging.
 */
using System.IO.Compression;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Syntax;
using Vallavan.Workspace;
using IOPath = System.IO.Path;
using File = System.IO.File;
using MemoryStream = System.IO.MemoryStream;
using StreamWriter = System.IO.StreamWriter;
using BinaryWriter = System.IO.BinaryWriter;

namespace Prism.Tests;

public class WorkspaceAgentTests : IDisposable
{
  /// <summary>
  /// Used both by Run, as milliseconds, and by Await.
  /// </summary>
  static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
  /// <summary>
  /// A fresh GUID folder per instance keeps tests apart; Dispose deletes it recursively.
  /// </summary>
  readonly string folder = IOPath.Combine(IOPath.GetTempPath(), "prism-agents-" + Guid.NewGuid().ToString("N"));
  readonly Serilog.ILogger logger = new LogCapture().Logger;

  public WorkspaceAgentTests() => System.IO.Directory.CreateDirectory(folder);
  public void Dispose() => System.IO.Directory.Delete(folder, true);

  /// <summary>
  /// RunSynchronously raises a TimeoutException once the limit passes.
  /// </summary>
  static T Run<T>(FSharpAsync<T> computation) =>
    FSharpAsync.RunSynchronously(computation, FSharpOption<int>.Some((int)Timeout.TotalMilliseconds), null);

  /// <summary>
  /// GetResult rethrows the task's own exception rather than an AggregateException, so callers see
  /// the agent's failure directly.
  /// </summary>
  static T Await<T>(Task<T> task) => task.WaitAsync(Timeout).GetAwaiter().GetResult();

  /// <summary>
  /// Creates the subfolder if needed and roots a provider there; an empty sub roots it at the test
  /// folder itself.
  /// </summary>
  IFileProvider Physical(string sub)
  {
    var root = IOPath.Combine(folder, sub);
    System.IO.Directory.CreateDirectory(root);
    return PhysicalFileProvider.New(new PhysicalFileProviderOptions(FilePath.New(root), Serilog.Events.LogEventLevel.Verbose, logger,
      FileNameFilter.Accept, new AccessControlToken("test", SetModule.OfArray(Enum.GetValues<AccessControl>())), PathComparison.CaseSensitive, false, TimeSpan.Zero));
  }

  /// <summary>
  /// Each dependency is written with MinVersion set to the given version.
  /// </summary>
  static string Manifest(Guid id, string name, string version, params (Guid id, string name, string version)[] dependencies) => $"""
    <?xml version="1.0" encoding="utf-8"?>
    <Package xmlns="http://schemas.microsoft.com/navx/2015/manifest">
      <App Id="{id}" Name="{name}" Publisher="Contoso" Brief="" Description="" Version="{version}" Runtime="13.0" ShowMyCode="True" Target="Cloud" />
      <Dependencies>{string.Concat(dependencies.Select(d => $"<Dependency Id=\"{d.id}\" Name=\"{d.name}\" Publisher=\"Contoso\" MinVersion=\"{d.version}\" />"))}</Dependencies>
    </Package>
    """;

  /// Writes a .app package into the folder: the 40-byte NAVX header and a zip with its manifest and symbols (codeunit "{name} Box", whose
  /// procedure Secret is marked [Scope('OnPrem')] and Open [Scope('Cloud')]), or the given bytes for the zip.
  string WritePackage(string sub, Guid id, string name, string version, byte[] zipBytes = null, params (Guid, string, string)[] dependencies) =>
    WritePackage(folder, sub, id, name, version, zipBytes, dependencies);

  /// <summary>
  /// Static so other test classes can write packages into their own folders. Returns the path
  /// relative to folder, which is the form Accessor takes.
  /// </summary>
  internal static string WritePackage(string folder, string sub, Guid id, string name, string version, byte[] zipBytes = null, params (Guid, string, string)[] dependencies)
  {
    // The archive leaves this stream open, so after the archive is disposed at the end of the if
    // block (completing the zip), its bytes can still be copied into the file.
    var zip = new MemoryStream();
    if (zipBytes is null)
    {
      using var archive = new ZipArchive(zip, ZipArchiveMode.Create, true);
      // Writes three entries: the manifest, a symbol reference with codeunit 50200 named after the
      // package, and a de-DE translation.
      foreach (var (entry, text) in new[] { ("NavxManifest.xml", Manifest(id, name, version, dependencies)),
                 ("SymbolReference.json", $$"""
                   { "Codeunits": [ { "Id": 50200, "Name": "{{name}} Box", "Methods": [ { "Name": "Secret", "Attributes": [ { "Name": "Scope", "Arguments": [ { "Value": "OnPrem" } ] } ] },
                     { "Name": "Open", "Attributes": [ { "Name": "Scope", "Arguments": [ { "Value": "Cloud" } ] } ] } ] } ] }
                   """), ($"Translations/{name}.de-DE.xlf", Xliff("de-DE", name)) })
        using (var writer = new StreamWriter(archive.CreateEntry(entry).Open())) writer.Write(text);
    }
    else
      zip.Write(zipBytes);
    System.IO.Directory.CreateDirectory(IOPath.Combine(folder, sub));
    // Names the package file from its name and version, e.g. Contoso_Sales_1.2.3.4.app.
    var path = IOPath.Combine(folder, sub, $"Contoso_{name}_{version}.app");
    using var file = File.Create(path);
    using var header = new BinaryWriter(file, Encoding.ASCII, true);
    // Header bytes: 4 for the marker, 4 and 4 for the two uints, 16 for a new random GUID, 8 for
    // the zip length, and 4 for the closing marker. That makes 40, the value of the first uint.
    header.Write("NAVX"u8); header.Write(40u); header.Write(2u); header.Write(Guid.NewGuid().ToByteArray()); header.Write((ulong)zip.Length); header.Write("NAVX"u8);
    // Rewinds the zip so all of it is copied after the header.
    zip.Position = 0;
    zip.CopyTo(file);
    return IOPath.GetRelativePath(folder, path);
  }

  /// <summary>
  /// Ignores every operation and returns a finished async.
  /// </summary>
  static readonly FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> NoReactor =
    FuncConvert.FromFunc<Operation<PrismEvent>, FSharpAsync<Unit>>(_ => ExtraTopLevelOperators.DefaultAsyncBuilder.Zero());

  /// <summary>
  /// The cache is rooted at folder/cache, so a second cache started later finds what the first one
  /// stored there. It has no module filters and makes its module agents with
  /// PackageCacheModuleAgent.New.
  /// </summary>
  IPackageCacheAgent StartCache() => Run(PackageCacheAgent.StartNewAsync(new PackageCacheAgentOptions(Physical("cache"), MapModule.Empty<Guid, FSharpFunc<Module, bool>>(),
    FuncConvert.FromFunc<InitialPackageCacheModuleState, IPackageCacheModuleAgent>(PackageCacheModuleAgent.New), logger, NoReactor)));

  /// <summary>
  /// Reads a file given relative to the test folder.
  /// </summary>
  IFileAccessor Accessor(string relativePath) => new FileProviderFileAccessor(Physical(""), FilePath.New(relativePath));

  static readonly Guid SalesId = new("11111111-2222-3333-4444-555555555555");
  static readonly Guid BaseId = new("437dbf0e-84ff-417a-965d-ed2bb9650972");

  [Fact]
  public async Task AnEventAgentHandsItsEventsToACollectorInOrderUntilTheCollectorIsDisposed()
  {
    // Triggers values three ways: fire-and-forget, awaited, and with a timeout. Cycle is awaited
    // before the collector is read, and the test relies on that for all three to be present in
    // order.
    var events = new EventAgent<int>(new EventAgentOptions("numbers", logger));
    var collector = Run(events.CollectAsImmutableArray());
    events.Trigger(1, null);
    Run(events.TriggerAsync(2, null));
    events.Trigger(3, FSharpOption<TimeSpan>.Some(Timeout));
    Run(((IEventAgent<int>)events).Cycle);
    Assert.Equal([1, 2, 3], Run(collector.Value).ToArray());

    // Once the collector is disposed, the later event 4 no longer reaches it.
    await collector.DisposeAsync();
    events.Trigger(4, null);
    Run(events.Cycle);
    Assert.Equal([1, 2, 3], Run(collector.Value).ToArray());
    await ((IAsyncDisposable)events).DisposeAsync();
  }

  [Fact]
  public void TheAgentsOptionsAndStatesPrintAsFSharpPrintsThem()
  {
    // Options and states print in F#'s record and union format; line endings are ignored.
    Assert.Equal("{ Name = \"numbers\"\n  Logger = Serilog.Core.Pipeline.SilentLogger }", new EventAgentOptions("numbers", Serilog.Core.Logger.None).ToString(), ignoreLineEndingDifferences: true);
    Assert.Equal("Stopped", WorkspaceAgentState.Stopped.ToString());
  }

  [Fact]
  public void ThePackageCacheStoresAPackageOnceAndFindsItAgainAfterARestart()
  {
    // Adding the same package twice yields the same agent and only one event. A restarted cache
    // then loads the stored package from its folder without extracting it again.
    var package = WritePackage("packages", SalesId, "Sales", "1.2.3.4");
    var cache = StartCache();
    var found = Run(cache.OnEvent.CollectAsImmutableArray());

    var agent = Run(cache.GetOrAddAsync(Accessor(package), null, null));
    var commit = Await(agent.Completion);
    Assert.Equal((SalesId, "1.2.3.4"), (commit.moduleId, commit.moduleVersion));
    // Each package is extracted into a cache subfolder named after the agent's LocalPath.
    var directory = IOPath.Combine(folder, "cache", agent.LocalPath.Name);
    Assert.True(File.Exists(IOPath.Combine(directory, "SymbolReference.json")));
    Assert.Same(agent, Run(cache.GetOrAddAsync(Accessor(package), null, null)));
    Run(cache.OnEvent.Cycle);
    Assert.Single(Run(found.Value));
    Run(cache.StopAsync());

    // Recorded after the first cache stops, so an unchanged time after the restart shows the files
    // were not written again.
    var extractedAt = File.GetLastWriteTimeUtc(IOPath.Combine(directory, "NavxManifest.xml"));
    var restarted = StartCache();
    var stored = Assert.Single(restarted.Packages);
    Assert.Equal(commit, Await(stored.Completion));
    Assert.Same(stored, Run(restarted.GetOrAddAsync(Accessor(package), null, null)));
    Assert.Equal(extractedAt, File.GetLastWriteTimeUtc(IOPath.Combine(directory, "NavxManifest.xml")));
    Run(restarted.StopAsync());
  }

  [Fact]
  public async Task ThePackageCacheFindsPackagesByModuleAndWipesOneWithItsFolder()
  {
    var cache = StartCache();
    var sales = Run(cache.GetOrAddAsync(Accessor(WritePackage("packages", SalesId, "Sales", "1.2.3.4")), null, null));
    var baseApp = Run(cache.GetOrAddAsync(Accessor(WritePackage("packages", BaseId, "Base", "24.0.0.0")), null, null));

    // TryFindPackages matches by module id; an unknown id yields nothing.
    var byModule = await cache.TryFindPackages(ModuleRef.NewModuleId(BaseId)).ReadAllAsync().ToListAsync();
    Assert.Same(baseApp, Assert.Single(byModule));
    Assert.Empty(await cache.TryFindPackages(ModuleRef.NewModuleId(Guid.NewGuid())).ReadAllAsync().ToListAsync());

    // The collector is started just before the wipe, so the wipe is the only event it can see.
    var events = Run(cache.OnEvent.CollectAsImmutableArray());
    Run(cache.WipeCleanPackageAsync(sales.LocalPath));
    Run(cache.OnEvent.Cycle);
    var wiped = Assert.IsType<PackageCacheAgentEvent.WipedCleanPackage>(Assert.Single(Run(events.Value)));
    Assert.Equal(sales.LocalPath, wiped.Item);
    // Wiping removes the package's folder and its agent, stops that agent, and leaves the other
    // package in place.
    Assert.False(System.IO.Directory.Exists(IOPath.Combine(folder, "cache", sales.LocalPath.Name)));
    Assert.Same(baseApp, Assert.Single(cache.Packages));
    Assert.True(((PackageCacheModuleAgent)sales).State.IsStopped);
    Run(cache.StopAsync());
  }

  [Fact]
  public void ACorruptPackageLeavesItsModuleAgentFailedWhileTheCacheServesTheOthers()
  {
    var cache = StartCache();
    // The header is valid but the zip part is plain text. The module is passed in, parsed from the
    // manifest text.
    var corruptPath = WritePackage("packages", SalesId, "Sales", "1.2.3.4", zipBytes: Encoding.ASCII.GetBytes("not a zip archive at all"));
    var moduleOfManifest = ModuleOf(Manifest(SalesId, "Sales", "1.2.3.4"));

    var corrupt = (PackageCacheModuleAgent)Run(cache.GetOrAddAsync(Accessor(corruptPath), FSharpOption<Module>.Some(moduleOfManifest), null));
    // Completion faults, and the module agent's state records an OpenPackageError.
    Assert.ThrowsAny<Exception>(() => Await(((IProcessAgent<PackageCommit>)corrupt).Completion));
    Assert.True(corrupt.State.IsFailed && corrupt.State.Item.IsOpenPackageError);

    // The same cache still adds and completes a well-formed package afterwards.
    var good = Run(cache.GetOrAddAsync(Accessor(WritePackage("packages", BaseId, "Base", "24.0.0.0")), null, null));
    Assert.Equal(BaseId, Await(good.Completion).moduleId);
    Run(cache.StopAsync());
  }

  static Module ModuleOf(string manifest) => Run(NavxManifestXmlParser.parseAsync(manifest.Trim()));

  static readonly Guid AId = new("aaaaaaaa-0000-0000-0000-000000000001"), BId = new("bbbbbbbb-0000-0000-0000-000000000002"), CId = new("cccccccc-0000-0000-0000-000000000003");

  void WriteAppJson(string sub, Guid id, string name, string version, params (Guid id, string name, string version)[] dependencies)
  {
    System.IO.Directory.CreateDirectory(IOPath.Combine(folder, "ws", sub));
    File.WriteAllText(IOPath.Combine(folder, "ws", sub, "app.json"), $$"""
      { "id": "{{id}}", "name": "{{name}}", "publisher": "Contoso", "version": "{{version}}",
        "dependencies": [ {{string.Join(", ", dependencies.Select(d => $$"""{ "id": "{{d.id}}", "name": "{{d.name}}", "publisher": "Contoso", "version": "{{d.version}}" }"""))}} ] }
      """);
  }

  /// A workspace of two modules, A depending on B, B on C, whose package (and an older one) is in the workspace's package folder.
  void WriteWorkspace()
  {
    WriteAppJson("A", AId, "A", "1.0.0.0", (BId, "B", "1.0.0.0"));
    WriteAppJson("B", BId, "B", "1.2.0.0", (CId, "C", "2.0.0.0"));
    WritePackage(IOPath.Combine("ws", ".alpackages"), CId, "C", "2.1.0.0");
  }

  IWorkspaceDiscoveryAgent Discover(Serilog.ILogger log)
  {
    // Every module path resolves its package folder to .alpackages.
    var packageFolder = FSharpList<PackagePathSettingResolution>.Cons(new PackagePathSettingResolution(FilePath.New(".alpackages")), FSharpList<PackagePathSettingResolution>.Empty);
    // Rooted at the ws folder; discovery is started and awaited until it completes.
    var discovery = WorkspaceDiscoveryAgent.New(new WorkspaceDiscoveryAgentContext(Physical("ws"), null, FilePath.Empty,
      FuncConvert.FromFunc<FilePath, FSharpList<PackagePathSettingResolution>>(_ => packageFolder), log));
    Run(discovery.StartAsync());
    Await(discovery.Completion);
    return discovery;
  }

  /// <summary>
  /// Meant for modules that did get a resolution; the tests check the others through IsNone.
  /// </summary>
  static ResolvedModule Resolution(IWorkspaceDiscoveryAgent discovery, Guid id) => discovery.Modules[ModuleRef.NewModuleId(id)].resolution.Item;

  [Fact]
  public void DiscoveryFindsTheWorkspaceModulesAndThePackageTheyDependOnAndResolvesEachDependency()
  {
    WriteWorkspace();
    var discovery = Discover(logger);

    // Three discoveries: two app.json files and one package.
    Assert.Equal(3, discovery.Discoveries.Length);
    Assert.Equal(3, discovery.Modules.Count);
    Assert.Equal(("A", "1.0.0.0", ModuleSource.Workspace, "A/app.json"), (Resolution(discovery, AId).module.Name, Resolution(discovery, AId).version.ToString(), Resolution(discovery, AId).source, Resolution(discovery, AId).path.Name));
    Assert.Equal(("B", "1.2.0.0", ModuleSource.Workspace), (Resolution(discovery, BId).module.Name, Resolution(discovery, BId).version.ToString(), Resolution(discovery, BId).source));
    Assert.Equal(("C", "2.1.0.0", ModuleSource.Package), (Resolution(discovery, CId).module.Name, Resolution(discovery, CId).version.ToString(), Resolution(discovery, CId).source));
    // C's trail holds B, the module whose dependency pulled it in.
    Assert.Equal([ModuleRef.NewModuleId(BId)], Resolution(discovery, CId).dependencyTrail);
    Run(discovery.StopAsync());
  }

  [Fact]
  public void DiscoveryReportsAnUnsatisfiedDependencyAndAMalformedAppJsonAndResolvesTheRest()
  {
    WriteWorkspace();
    var missing = Guid.NewGuid();
    WriteAppJson("A", AId, "A", "1.0.0.0", (BId, "B", "1.0.0.0"), (missing, "Missing", "1.0.0.0"));
    WriteAppJson("B", BId, "B", "1.2.0.0", (CId, "C", "3.0.0.0"));
    System.IO.Directory.CreateDirectory(IOPath.Combine(folder, "ws", "D"));
    File.WriteAllText(IOPath.Combine(folder, "ws", "D", "app.json"), "{ \"id\": ");
    var capture = new LogCapture();
    var discovery = Discover(capture.Logger);

    // Item5 of a workspace module discovery holds its app.json parse result, an error here.
    var malformed = Assert.Single(discovery.Discoveries, d => d.IsWorkspaceModule && ((WorkspaceDiscovery.WorkspaceModule)d).Item5.IsError);
    Assert.Equal("D/app.json", malformed.Path.Value.Name);
    // A and B still resolve despite the failures around them.
    Assert.Equal(["A", "B"], new[] { AId, BId }.Select(id => Resolution(discovery, id).module.Name));
    Assert.True(discovery.Modules[ModuleRef.NewModuleId(missing)].resolution.IsNone);
    Assert.True(discovery.Modules[ModuleRef.NewModuleId(CId)].resolution.IsNone);
    var errors = capture.Events.Where(e => e.Level == Serilog.Events.LogEventLevel.Error).Select(e => e.RenderMessage()).ToList();
    // Each unresolved dependency is logged as an error naming its module id, and for C also the
    // version bound that was not met.
    Assert.Contains(errors, e => e.Contains("resolution error") && e.Contains(missing.ToString()));
    Assert.Contains(errors, e => e.Contains("resolution error") && e.Contains(CId.ToString()) && e.Contains(">= 3.0.0.0"));
    Run(discovery.StopAsync());
  }

  /// <summary>
  /// One trans-unit, enough for the target language to be read back.
  /// </summary>
  static string Xliff(string target, string original) => $"""
    <?xml version="1.0" encoding="utf-8"?>
    <xliff version="1.2" xmlns="urn:oasis:names:tc:xliff:document:1.2">
      <file datatype="xml" source-language="en-US" target-language="{target}" original="{original}">
        <body><group id="body"><trans-unit id="Table 1 - Property 2879900210"><source>Box</source><target>Boite</target></trans-unit></group></body>
      </file>
    </xliff>
    """;

  void WriteSource(string path, string text)
  {
    var full = IOPath.Combine(folder, "ws", path);
    System.IO.Directory.CreateDirectory(IOPath.GetDirectoryName(full));
    File.WriteAllText(full, text);
  }

  static QualifiedObjectReference Object(Guid module, ObjectType type, int id) => new(module, new ObjectReference(type, Reference.NewId(id)));

  [Fact]
  public async Task TheWorkspaceAgentLoadsASourceModuleAndAPackageWithTheirObjectsAndTranslationsAndParsesAChangedFileAgain()
  {
    WriteAppJson("A", AId, "A", "1.0.0.0", (CId, "C", "2.0.0.0"));
    WriteSource("A/Box.Table.al", "table 50100 Box { fields { field(1; \"No.\"; Code[20]) { } } }");
    WriteSource("A/Broken.Codeunit.al", "codeunit 50101 Broken { trigger OnRun() begin x := ; end; }");
    WriteSource("A/Translations/A.fr-FR.xlf", Xliff("fr-FR", "A"));
    WriteSource("A/Translations/Bad.xlf", "<xliff><file");
    WritePackage(IOPath.Combine("ws", ".alpackages"), CId, "C", "2.1.0.0");
    var packageFolder = FSharpList<PackagePathSettingResolution>.Cons(new PackagePathSettingResolution(FilePath.New(".alpackages")), FSharpList<PackagePathSettingResolution>.Empty);
    var discovery = WorkspaceDiscoveryAgent.New(new WorkspaceDiscoveryAgentContext(Physical("ws"), null, FilePath.Empty,
      FuncConvert.FromFunc<FilePath, FSharpList<PackagePathSettingResolution>>(_ => packageFolder), logger));
    // Adapts the agent's tupled request to AlSourceParser.parse.
    var parser = FuncConvert.FromFunc<Tuple<SourceFileInfo, FSharpSet<PreprocessorSymbol>, FSharpList<CompilerDirective>>, CompilationUnitFile>(
      request => Vallavan.ALParser.AlSourceParser.parse(request.Item1, request.Item2, request.Item3));
    var workspace = WorkspaceAgent.New(new WorkspaceAgentOptions(discovery, FSharpOption<IPackageCacheAgent>.Some(StartCache()), Physical("ws"), parser, true, logger, NoReactor));
    Run(workspace.StartAsync());
    Await(workspace.Completion);

    // Only three of the five files have compilation unit info.
    var units = workspace.Files.Select(WorkspaceFileExtensions.TryGetCompilationUnitInfo).Where(i => i is not null).Select(i => i.Value).ToList();
    Assert.Equal(5, workspace.Files.Length);
    Assert.Equal(3, units.Count);
    var boxUnit = units.Single(u => u.source.Id.Path.Name == "A/Box.Table.al");
    Assert.Equal((0, Object(AId, ObjectType.Table, 50100).ObjectReference), (boxUnit.errors.Length, Assert.Single(boxUnit.objects).idReference));
    // The codeunit with a syntax error is still a compilation unit, carrying exactly one error.
    Assert.Single(units.Single(u => u.source.Id.Path.Name == "A/Broken.Codeunit.al").errors);
    // The package's codeunit from its symbol reference is reachable by qualified reference.
    Assert.True(workspace.TryGetCompilationUnit(Object(CId, ObjectType.Codeunit, 50200)) is not null);
    var box = Run(IWorkspaceAgentExtensions.GetObject(workspace, Object(AId, ObjectType.Table, 50100), ObjectLookupAction.FromFile));
    Assert.Equal((AId, "Box"), (box.ModuleId, box.Item.NameReference.Reference.ToString()));

    var translations = workspace.Modules.ToDictionary(m => m.Id, m => m.TranslationFileMetadata.OrderBy(t => t.FilePath.Name).ToList());
    // The unreadable .xlf file is still listed, its Document holding the XmlException, while C's
    // translation comes from inside its package.
    Assert.Equal(["A/Translations/A.fr-FR.xlf", "A/Translations/Bad.xlf"], translations[AId].Select(t => t.FilePath.Name));
    Assert.Equal("fr-FR", translations[AId][0].Document.ResultValue.TargetLanguage.Name);
    Assert.IsType<System.Xml.XmlException>(translations[AId][1].Document.ErrorValue);
    Assert.Equal("de-DE", Assert.Single(translations[CId]).Document.ResultValue.TargetLanguage.Name);

    // Replaces the table with a different id and name. The loop polls every 100 ms, at most 300
    // times (30 seconds), until the new table appears.
    WriteSource("A/Box.Table.al", "table 50102 Crate { fields { field(1; \"No.\"; Code[20]) { } } }");
    for (var waited = 0; workspace.TryGetCompilationUnit(Object(AId, ObjectType.Table, 50102)) is null && waited < 300; waited++)
      await Task.Delay(100);
    // The new object maps back to the same file path.
    Assert.Equal("A/Box.Table.al", workspace.TryGetCompilationUnit(Object(AId, ObjectType.Table, 50102)).Value.Filestamp.Path.Name);
    Run(workspace.StopAsync());
  }
}
