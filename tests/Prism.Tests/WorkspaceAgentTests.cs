using System.IO.Compression;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Workspace;
using IOPath = System.IO.Path;
using File = System.IO.File;
using MemoryStream = System.IO.MemoryStream;
using StreamWriter = System.IO.StreamWriter;
using BinaryWriter = System.IO.BinaryWriter;

namespace Prism.Tests;

public class WorkspaceAgentTests : IDisposable
{
  static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
  readonly string folder = IOPath.Combine(IOPath.GetTempPath(), "prism-agents-" + Guid.NewGuid().ToString("N"));
  readonly Serilog.ILogger logger = new LogCapture().Logger;

  public WorkspaceAgentTests() => System.IO.Directory.CreateDirectory(folder);
  public void Dispose() => System.IO.Directory.Delete(folder, true);

  static T Run<T>(FSharpAsync<T> computation) =>
    FSharpAsync.RunSynchronously(computation, FSharpOption<int>.Some((int)Timeout.TotalMilliseconds), null);

  static T Await<T>(Task<T> task) => task.WaitAsync(Timeout).GetAwaiter().GetResult();

  IFileProvider Physical(string sub)
  {
    var root = IOPath.Combine(folder, sub);
    System.IO.Directory.CreateDirectory(root);
    return PhysicalFileProvider.New(new PhysicalFileProviderOptions(FilePath.New(root), Serilog.Events.LogEventLevel.Verbose, logger,
      FileNameFilter.Accept, new AccessControlToken("test", SetModule.OfArray(Enum.GetValues<AccessControl>())), PathComparison.CaseSensitive, false, TimeSpan.Zero));
  }

  static string Manifest(Guid id, string name, string version, params (Guid id, string name, string version)[] dependencies) => $"""
    <?xml version="1.0" encoding="utf-8"?>
    <Package xmlns="http://schemas.microsoft.com/navx/2015/manifest">
      <App Id="{id}" Name="{name}" Publisher="Contoso" Brief="" Description="" Version="{version}" Platform="24.0.0.0" Application="24.0.0.0" Runtime="13.0" ShowMyCode="True" Target="Cloud" />
      <Dependencies>{string.Concat(dependencies.Select(d => $"<Dependency Id=\"{d.id}\" Name=\"{d.name}\" Publisher=\"Contoso\" MinVersion=\"{d.version}\" />"))}</Dependencies>
    </Package>
    """;

  /// Writes a .app package into the folder: the 40-byte NAVX header and a zip with its manifest and symbols (or the given bytes for the zip).
  string WritePackage(string sub, Guid id, string name, string version, byte[] zipBytes = null, params (Guid, string, string)[] dependencies)
  {
    var zip = new MemoryStream();
    if (zipBytes is null)
    {
      using var archive = new ZipArchive(zip, ZipArchiveMode.Create, true);
      foreach (var (entry, text) in new[] { ("NavxManifest.xml", Manifest(id, name, version, dependencies)),
                 ("SymbolReference.json", $$"""{ "Codeunits": [ { "Id": 50200, "Name": "{{name}} Box" } ] }""") })
        using (var writer = new StreamWriter(archive.CreateEntry(entry).Open())) writer.Write(text);
    }
    else
      zip.Write(zipBytes);
    System.IO.Directory.CreateDirectory(IOPath.Combine(folder, sub));
    var path = IOPath.Combine(folder, sub, $"Contoso_{name}_{version}.app");
    using var file = File.Create(path);
    using var header = new BinaryWriter(file, Encoding.ASCII, true);
    header.Write("NAVX"u8); header.Write(40u); header.Write(2u); header.Write(Guid.NewGuid().ToByteArray()); header.Write((ulong)zip.Length); header.Write("NAVX"u8);
    zip.Position = 0;
    zip.CopyTo(file);
    return IOPath.GetRelativePath(folder, path);
  }

  static readonly FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> NoReactor =
    FuncConvert.FromFunc<Operation<PrismEvent>, FSharpAsync<Unit>>(_ => ExtraTopLevelOperators.DefaultAsyncBuilder.Zero());

  IPackageCacheAgent StartCache() => Run(PackageCacheAgent.StartNewAsync(new PackageCacheAgentOptions(Physical("cache"), MapModule.Empty<Guid, FSharpFunc<Module, bool>>(),
    FuncConvert.FromFunc<InitialPackageCacheModuleState, IPackageCacheModuleAgent>(PackageCacheModuleAgent.New), logger, NoReactor)));

  IFileAccessor Accessor(string relativePath) => new FileProviderFileAccessor(Physical(""), FilePath.New(relativePath));

  static readonly Guid SalesId = new("11111111-2222-3333-4444-555555555555");
  static readonly Guid BaseId = new("437dbf0e-84ff-417a-965d-ed2bb9650972");

  [Fact]
  public async Task AnEventAgentHandsItsEventsToACollectorInOrderUntilTheCollectorIsDisposed()
  {
    var events = new EventAgent<int>(new EventAgentOptions("numbers", logger));
    var collector = Run(events.CollectAsImmutableArray());
    events.Trigger(1, null);
    Run(events.TriggerAsync(2, null));
    events.Trigger(3, FSharpOption<TimeSpan>.Some(Timeout));
    Run(((IEventAgent<int>)events).Cycle);
    Assert.Equal([1, 2, 3], Run(collector.Value).ToArray());

    await collector.DisposeAsync();
    events.Trigger(4, null);
    Run(events.Cycle);
    Assert.Equal([1, 2, 3], Run(collector.Value).ToArray());
    await ((IAsyncDisposable)events).DisposeAsync();
  }

  [Fact]
  public void ThePackageCacheStoresAPackageOnceAndFindsItAgainAfterARestart()
  {
    var package = WritePackage("packages", SalesId, "Sales", "1.2.3.4");
    var cache = StartCache();
    var found = Run(cache.OnEvent.CollectAsImmutableArray());

    var agent = Run(cache.GetOrAddAsync(Accessor(package), null, null));
    var commit = Await(agent.Completion);
    Assert.Equal((SalesId, "1.2.3.4"), (commit.cnp, commit.cnq));
    var directory = IOPath.Combine(folder, "cache", agent.LocalPath.Name);
    Assert.True(File.Exists(IOPath.Combine(directory, "SymbolReference.json")));
    Assert.Same(agent, Run(cache.GetOrAddAsync(Accessor(package), null, null)));
    Run(cache.OnEvent.Cycle);
    Assert.Single(Run(found.Value));
    Run(cache.StopAsync());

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

    var byModule = await cache.TryFindPackages(ModuleRef.NewModuleId(BaseId)).ReadAllAsync().ToListAsync();
    Assert.Same(baseApp, Assert.Single(byModule));
    Assert.Empty(await cache.TryFindPackages(ModuleRef.NewModuleId(Guid.NewGuid())).ReadAllAsync().ToListAsync());

    var events = Run(cache.OnEvent.CollectAsImmutableArray());
    Run(cache.WipeCleanPackageAsync(sales.LocalPath));
    Run(cache.OnEvent.Cycle);
    var wiped = Assert.IsType<PackageCacheAgentEvent.WipedCleanPackage>(Assert.Single(Run(events.Value)));
    Assert.Equal(sales.LocalPath, wiped.Item);
    Assert.False(System.IO.Directory.Exists(IOPath.Combine(folder, "cache", sales.LocalPath.Name)));
    Assert.Same(baseApp, Assert.Single(cache.Packages));
    Assert.True(((PackageCacheModuleAgent)sales).State.IsStopped);
    Run(cache.StopAsync());
  }

  [Fact]
  public void ACorruptPackageLeavesItsModuleAgentFailedWhileTheCacheServesTheOthers()
  {
    var cache = StartCache();
    var corruptPath = WritePackage("packages", SalesId, "Sales", "1.2.3.4", zipBytes: Encoding.ASCII.GetBytes("not a zip archive at all"));
    var moduleOfManifest = ModuleOf(Manifest(SalesId, "Sales", "1.2.3.4"));

    var corrupt = (PackageCacheModuleAgent)Run(cache.GetOrAddAsync(Accessor(corruptPath), FSharpOption<Module>.Some(moduleOfManifest), null));
    Assert.ThrowsAny<Exception>(() => Await(((IProcessAgent<PackageCommit>)corrupt).Completion));
    Assert.True(corrupt.State.IsFailed && corrupt.State.Item.IsOpenPackageError);

    var good = Run(cache.GetOrAddAsync(Accessor(WritePackage("packages", BaseId, "Base", "24.0.0.0")), null, null));
    Assert.Equal(BaseId, Await(good.Completion).cnp);
    Run(cache.StopAsync());
  }

  static Module ModuleOf(string manifest) => Run(NavxManifestXmlParser.parseAsync(manifest.Trim()));
}
