/*
 * Checks module parsing from app.json text and from packaged .app files, and a round trip through
 * the package cache, using files written into a temporary folder for each instance. The
 * constructor creates the folder and Dispose deletes it with everything in it. The app.json tests
 * parse text with and without a directory props file of variables. The package tests write a NAVX
 * header followed by a zip archive, open it, and read its manifest and symbols. They then extract
 * it into a cache, commit it, and scan that cache again.
 */
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using FSharp.Control;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.SymbolReference;
using Vallavan.SymbolReference.Parser;
using Vallavan.Syntax;
using Vallavan.Workspace;
using IOPath = System.IO.Path;
using File = System.IO.File;
using MemoryStream = System.IO.MemoryStream;
using StreamWriter = System.IO.StreamWriter;
using BinaryWriter = System.IO.BinaryWriter;

namespace Prism.Tests;

public class PackageAndAppJsonTests : IDisposable
{
  /// <summary>
  /// xUnit creates one instance per test, so the GUID suffix gives each test its own folder even
  /// when tests run in parallel.
  /// </summary>
  readonly string folder = IOPath.Combine(IOPath.GetTempPath(), "prism-packages-" + Guid.NewGuid().ToString("N"));
  static readonly Guid AppId = new("11111111-2222-3333-4444-555555555555");
  static readonly Guid BaseId = new("437dbf0e-84ff-417a-965d-ed2bb9650972");

  public PackageAndAppJsonTests() => System.IO.Directory.CreateDirectory(folder);
  public void Dispose() => System.IO.Directory.Delete(folder, true);

  /// <summary>
  /// Passes null for both the timeout and the cancellation token, so the async runs with no time
  /// limit and cannot be cancelled.
  /// </summary>
  static T Run<T>(FSharpAsync<T> computation) => FSharpAsync.RunSynchronously(computation, null, null);

  /// <summary>
  /// The content comes from the given string, and the source has the empty module id and no on-disk
  /// path, so no props file can be looked up beside it.
  /// </summary>
  static SourceFileInfo Source(string name, string text) =>
    new(new FileStamp(FilePath.New(name), DateTimeOffset.UnixEpoch, null), Guid.Empty, new SourceFileContent(() => text));

  /// <summary>
  /// Creates the subfolder if it is missing and returns a provider rooted there; an empty sub roots
  /// the provider at the test folder itself.
  /// </summary>
  IFileProvider Physical(string sub)
  {
    var root = IOPath.Combine(folder, sub);
    System.IO.Directory.CreateDirectory(root);
    return PhysicalFileProvider.New(new PhysicalFileProviderOptions(FilePath.New(root), Serilog.Events.LogEventLevel.Verbose, Serilog.Core.Logger.None,
      FileNameFilter.Accept, new AccessControlToken("test", SetModule.OfArray(Enum.GetValues<AccessControl>())), PathComparison.CaseSensitive, false, TimeSpan.Zero));
  }

  /// <summary>
  /// The trailing comma after source is not valid strict JSON, so the direct parse below needs
  /// AllowTrailingCommas, and ModuleParser must accept it too for the later on-disk checks to pass;
  /// ${edition} in name is filled from the props variables.
  /// </summary>
  const string AppJson = """
    {
      "id": "11111111-2222-3333-4444-555555555555", "name": "Sales ${edition}", "publisher": "Contoso", "version": "1.2.3.4",
      "platform": "24.0.0.0", "application": "24.0.0.0", "runtime": "13.0", "features": ["TranslationFile"],
      "dependencies": [ { "id": "437dbf0e-84ff-417a-965d-ed2bb9650972", "name": "Base Application", "publisher": "Microsoft", "version": "24.0.0.0" } ],
      "idRanges": [ { "from": 50100, "to": 50149 }, { "from": 60000, "to": 60010 } ],
      "preprocessorSymbols": ["CLEAN24"], "resourceExposurePolicy": { "allowDebugging": true, "includeSourceInSymbolFile": false },
      "internalsVisibleTo": [ { "id": "66666666-7777-8888-9999-000000000000", "name": "Sales Tests", "publisher": "Contoso" } ],
      "propagateDependencies": true, "source": { "repositoryUrl": "https://example.org/sales", "commit": "abc123" },
    }
    """;

  [Fact]
  public void AppJsonParsesIntoItsModuleWithDependenciesIdRangesAndDirectoryVariables()
  {
    using var props = JsonDocument.Parse("""{ "variables": { "edition": "Premium" }, "properties": { "brief": "Sold by ${edition}" } }""");
    // The parsed props are wrapped in Ok directly, so no props file is read from disk for this
    // first parse.
    var propsFile = new DirectoryAppPropsFile(FSharpResult<DirectoryAppProps, DirectoryAppPropsError>.NewOk(DirectoryAppPropsJsonParser.parseRootElement(props.RootElement)), FilePath.New(folder));
    using var app = JsonDocument.Parse(AppJson, new JsonDocumentOptions { AllowTrailingCommas = true });

    var module = AppJsonParser.parse(app.RootElement, FSharpOption<DirectoryAppPropsFile>.Some(propsFile));

    // property4 comes from the props brief, which app.json lacks, and its ${edition} is expanded
    // as well, giving "Sold by Premium".
    Assert.Equal((AppId, "Sales Premium", "Contoso", "1.2.3.4", "Sold by Premium"), (module.Id, module.Name, module.Publisher, module.Version, module.property4));
    Assert.Equal(BaseId, Assert.Single(module.Dependencies).moduleId);
    Assert.Equal([new IdRange(50100, 50149), new IdRange(60000, 60010)], module.property15);
    Assert.Equal(("24.0.0.0", "13.0", "CLEAN24"), (module.applicationVersion.Value, module.property22.Value, module.property28.Single().Item));
    Assert.Equal(["TranslationFile"], module.property23);
    Assert.True(module.resourceExposurePolicy.Value.allowDebugging.Value);
    Assert.Equal("Sales Tests", Assert.Single(module.property24).name);
    // A second parse with no props must still give an equal module, which holds only if the
    // serialised form stores the already expanded name and brief.
    using (var written = JsonDocument.Parse(AppJsonSerializer.toByteArray(module)))
      Assert.Equal(module, AppJsonParser.parse(written.RootElement, null));

    // The props file is written into the folder that holds the app.json path given on the stamp
    // below, so parseAsync has to find it through that path.
    File.WriteAllText(IOPath.Combine(folder, ModuleParser.DirectoryAppPropsFileName), """{ "variables": { "edition": "Premium" } }""");
    // No app.json is written to disk; only its path is used to locate the props file, and the text
    // comes from the content delegate.
    var onDisk = FSharpOption<FilePath>.Some(FilePath.New(IOPath.Combine(folder, "app.json")));
    var file = Run(ModuleParser.parseAsync(new SourceFileInfo(new FileStamp(FilePath.New("app.json"), DateTimeOffset.UnixEpoch, onDisk), Guid.Empty,
      new SourceFileContent(() => AppJson))));
    Assert.Equal("Sales Premium", file.moduleResult.ResultValue.Name);

    // A truncated props file still leaves the module Ok, so a props file that cannot be parsed
    // does not fail the app.json parse.
    File.WriteAllText(IOPath.Combine(folder, ModuleParser.DirectoryAppPropsFileName), """{ "variables": """);
    file = Run(ModuleParser.parseAsync(new SourceFileInfo(new FileStamp(FilePath.New("app.json"), DateTimeOffset.UnixEpoch, onDisk), Guid.Empty,
      new SourceFileContent(() => AppJson))));
    Assert.True(file.moduleResult.IsOk);
  }

  [Fact]
  public void MalformedAppJsonReportsItsError()
  {
    // An id that is not a GUID gives an Error result, and text cut off in the middle of a value
    // gives an Error whose value is a JsonException or a subtype of it.
    Assert.True(Run(ModuleParser.parseAsync(Source("app.json", "{ \"id\": \"not a guid\", \"name\": \"X\" }"))).moduleResult.IsError);
    Assert.IsAssignableFrom<JsonException>(Run(ModuleParser.parseAsync(Source("app.json", "{ \"id\": "))).moduleResult.ErrorValue);
  }

  /// <summary>
  /// The manifest repeats the app.json id, version and dependency, but with a single id range and
  /// an empty Brief.
  /// </summary>
  const string Manifest = """
    <?xml version="1.0" encoding="utf-8"?>
    <Package xmlns="http://schemas.microsoft.com/navx/2015/manifest">
      <App Id="11111111-2222-3333-4444-555555555555" Name="Sales" Publisher="Contoso" Brief="" Description="Sales things" Version="1.2.3.4"
           Platform="24.0.0.0" Application="24.0.0.0" Runtime="13.0" ShowMyCode="True" Target="Cloud" />
      <IdRanges><IdRange MinObjectId="50100" MaxObjectId="50149" /></IdRanges>
      <Dependencies><Dependency Id="437dbf0e-84ff-417a-965d-ed2bb9650972" Name="Base Application" Publisher="Microsoft" MinVersion="24.0.0.0" /></Dependencies>
      <ResourceExposurePolicy AllowDebugging="true" AllowDownloadingSource="false" IncludeSourceInSymbolFile="true" />
    </Package>
    """;

  /// <summary>
  /// One table with one field and one codeunit; the package test expects exactly these two object
  /// references, in this order.
  /// </summary>
  const string Symbols = """
    { "RuntimeVersion": "13.0",
      "Tables": [ { "Id": 50100, "Name": "Sales Box", "Fields": [ { "Id": 1, "Name": "No." } ] } ],
      "Codeunits": [ { "Id": 50101, "Name": "Sales Box Mgt." } ] }
    """;

  /// A .app package: the 40-byte NAVX header (magic, size, version, package id, zip length, magic) and the zip.
  string WritePackage()
  {
    // The zip is built in memory first because the header needs its final length; leaveOpen true
    // keeps the stream usable after the archive is disposed and has written its central directory.
    var zip = new MemoryStream();
    // Each entry writer is disposed before the next entry is created, since a ZipArchive in Create
    // mode allows only one open entry at a time.
    using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
      foreach (var (name, text) in new[] { ("NavxManifest.xml", Manifest), ("SymbolReference.json", Symbols), ("src/Box.Table.al", "table 50100 \"Sales Box\" { }") })
        using (var writer = new StreamWriter(archive.CreateEntry(name).Open())) writer.Write(text);
    var path = IOPath.Combine(folder, "Contoso_Sales_1.2.3.4.app");
    using var file = File.Create(path);
    // The writer writes straight into the file stream, so the zip copied afterwards follows the
    // header; leaveOpen leaves closing the file to its own using.
    using var header = new BinaryWriter(file, Encoding.ASCII, true);
    // The field sizes add up to the value written as the size: 4 bytes of magic + 4 for the size +
    // 4 for the version + 16 for the GUID + 8 for the zip length + 4 for the closing magic = 40.
    header.Write("NAVX"u8); header.Write(40u); header.Write(2u); header.Write(Guid.NewGuid().ToByteArray()); header.Write((ulong)zip.Length); header.Write("NAVX"u8);
    // Without the rewind, CopyTo would start at the end of the memory stream and copy nothing.
    zip.Position = 0;
    zip.CopyTo(file);
    return path;
  }

  /// <summary>
  /// Progress callbacks that do nothing; each returns the async builder's Zero, an async that
  /// completes with unit.
  /// </summary>
  static readonly FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>> IgnoreStatus = FuncConvert.FromFunc<PackageProcessingStatus, FSharpAsync<Unit>>(_ => ExtraTopLevelOperators.DefaultAsyncBuilder.Zero());
  static readonly FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> IgnoreCacheStatus = FuncConvert.FromFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>>(_ => ExtraTopLevelOperators.DefaultAsyncBuilder.Zero());

  [Fact]
  public void APackageOpensWithItsModuleAndSymbolObjects()
  {
    using var stream = File.OpenRead(WritePackage());
    Assert.NotNull(Package.findSignature(stream, true));
    // ResultValue throws if opening failed, so the rest of the test depends on the header written
    // above being accepted.
    using var archive = Run(Package.openPackageAsync(stream, IgnoreStatus)).ResultValue;

    // Item1 of the manifest result is the module; the other tuple items are not used here.
    var module = Run(Package.parsePackageManifestFromArchiveAsync(archive.archive, IgnoreStatus)).ResultValue.Item1;
    Assert.Equal((AppId, "Sales", "1.2.3.4", "24.0.0.0"), (module.Id, module.Name, module.Version, module.applicationVersion.Value));
    Assert.Contains(module.Dependencies, d => d.moduleId == BaseId);
    Assert.Equal([new IdRange(50100, 50149)], module.property15);

    using var symbols = JsonDocument.Parse(archive.archive.GetEntry("SymbolReference.json").Open());
    // Only the object entries of the parsed structure are kept, reduced to their id references,
    // and they are compared in order with table 50100 first.
    var objects = JsonSymbolStructureParser.Parse(symbols, new JsonSymbolStructureParserOptions(true)).OfType<SymbolStructure.Object>().Select(o => o.Item.IdReference);
    Assert.Equal([new ObjectReference(ObjectType.Table, Reference.NewId(50100)), new ObjectReference(ObjectType.Codeunit, Reference.NewId(50101))], objects);

    // The NAVX magic, 32 zero bytes, the "NAVX.NEA" marker and padding make a stream that opens as
    // an Error holding RuntimePackageFormatNotSupportedException instead of an archive.
    var runtime = new MemoryStream([.. "NAVX"u8, .. new byte[32], .. "NAVX.NEA"u8, .. new byte[200]]);
    Assert.IsType<RuntimePackageFormatNotSupportedException>(Run(Package.openPackageAsync(runtime, IgnoreStatus)).ErrorValue);
  }

  [Fact]
  public void APackageIsStoredInTheCacheWithItsCommitAndFoundByTheNextScan()
  {
    var packagePath = WritePackage();
    var cache = Physical("cache");
    var logger = Serilog.Core.Logger.None;
    // The accessor reads the package by its file name through a provider rooted at the test
    // folder, where WritePackage put it.
    var accessor = new FileProviderFileAccessor(Physical(""), FilePath.New(IOPath.GetFileName(packagePath)));
    // The signature taken from this extraction is passed to the commit and compared with what the
    // later scan returns.
    var (module, signature, _) = Run(Package.extractPackageManifestFromAccessorAsync(accessor, IgnoreStatus)).ResultValue;
    // The target path lies inside the cache and is derived from the module; its item is the
    // relative directory used to check the files below.
    var target = Package.generateShortUniqueModuleFilePath(module, cache);
    using (var stream = File.OpenRead(packagePath))
    using (var archive = Run(Package.openPackageAsync(stream, IgnoreStatus)).ResultValue)
      Run(PackageCache.extractPackageArchiveAsync(archive.archive, cache, target, false, IgnoreCacheStatus, logger));
    var info = new System.IO.FileInfo(packagePath);
    // The options pass version 1.0, the package's size and last write time, its signature, 3 and
    // the module; the commit must return true.
    Assert.True(Run(PackageCache.commitPackageCacheAsync(new PackageCache.CommitOptions(new Version(1, 0), cache, target, info.Length, info.LastWriteTimeUtc,
      signature.Value, 3, module, IgnoreCacheStatus, logger))));

    var directory = IOPath.Combine(folder, "cache", target.item);
    // The commit leaves a .prism-commit marker, and extraction splits SymbolReference.json into
    // files per object type, such as Table/Sales Box.prism-symbol.
    Assert.True(File.Exists(IOPath.Combine(directory, ".prism-commit")));
    Assert.True(File.Exists(IOPath.Combine(directory, "SymbolReference.json.partition", "Table", "Sales Box.prism-symbol")));
    // Recorded so the last assertion can show that the scan does not rewrite files that were
    // already extracted.
    var extractedAt = File.GetLastWriteTimeUtc(IOPath.Combine(directory, "NavxManifest.xml"));

    // A fresh provider on the same cache folder makes the scan depend only on what is on disk, and
    // toListAsync drains the whole async sequence.
    var found = Run(AsyncSeq.toListAsync(PackageCache.scanPackageCacheAsync(Physical("cache"), logger)));
    var result = Assert.Single(found);
    Assert.Equal((AppId, target), (result.Module.Id, result.PackageDirectory));
    Assert.Equal(signature.Value, result.Commit.ResultValue.signature);
    Assert.Equal(extractedAt, File.GetLastWriteTimeUtc(IOPath.Combine(directory, "NavxManifest.xml")));
  }
}
