/*
 * Builds a symbol index from a fixed test-data workspace and checks its objects, lookups,
 * dependency edges, usages and errors. Build feeds the WorkspaceSymbolIndexBuilder in a set order:
 * first the module files (the package manifest parsed from XML, then each app.json), then the
 * compilation units. The units are the package's symbol file and every .al file under app and ext,
 * parsed one at a time through a CompilationUnitParserAgent. ToImmutable then produces the index.
 * Each test instance has its own builder, so a file a test adds before calling Build stays in that
 * index.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.ALParser.Common;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Index;
using Vallavan.Syntax;
using Vallavan.Workspace;
using IOPath = System.IO.Path;
using File = System.IO.File;
using Directory = System.IO.Directory;
using IOException = System.IO.IOException;

namespace Prism.Tests;

/// The workspace symbol index over data/index-workspace: module Boxes (app/) depends on the package Base Application (base/,
/// its symbol file as the package cache stores it), module Box Labels (ext/) depends on Boxes.
public class WorkspaceSymbolIndexTests
{
  /// <summary>
  /// The data folder is resolved under the test output directory.
  /// </summary>
  static readonly string Root = IOPath.Combine(AppContext.BaseDirectory, "data", "index-workspace");
  static readonly Guid BaseId = new("437dbf0e-84ff-417a-965d-ed2bb9650972");
  static readonly Guid BoxesId = new("a0000000-0000-0000-0000-000000000001");
  static readonly Guid LabelsId = new("a0000000-0000-0000-0000-000000000002");

  readonly LogCapture log = new();
  readonly IFileProvider provider;
  readonly WorkspaceSymbolIndexBuilder builder;

  public WorkspaceSymbolIndexTests()
  {
    provider = PhysicalFileProvider.New(new PhysicalFileProviderOptions(FilePath.New(Root), Serilog.Events.LogEventLevel.Verbose, log.Logger,
      FileNameFilter.Accept, new AccessControlToken("test", SetModule.OfArray(Enum.GetValues<AccessControl>())), PathComparison.CaseSensitive, false, TimeSpan.Zero));
    // The builder logs to the same capture the tests later search for warnings.
    builder = new WorkspaceSymbolIndexBuilder(new WorkspaceSymbolIndexBuilderOptions(null, provider, log.Logger));
  }

  static T Run<T>(FSharpAsync<T> computation) => FSharpAsync.RunSynchronously(computation, FSharpOption<int>.Some(30_000), null);

  /// Feeds the builder the workspace's files as the workspace agents hand them over: module files, and compilation units
  /// parsed by the workspace's parser (the AL parser for .al files, the symbol file into the package's objects).
  WorkspaceSymbolIndex Build()
  {
    // Every stamp carries the same time, so stamps differ only by path. Paths are relative to Root
    // with forward slashes, which is how the tests later match them by name.
    var stamp = (string path) => new FileStamp(FilePath.New(path), DateTimeOffset.UnixEpoch, null);
    var package = Run(NavxManifestXmlParser.parseAsync(File.ReadAllText(IOPath.Combine(Root, "base", "NavxManifest.xml"))));
    // Each add is awaited with Wait, so all three modules are in the builder before any
    // compilation unit.
    builder.AddAsync(WorkspaceFile.NewModuleFile(new ModuleFile(stamp("base/NavxManifest.xml"), FSharpResult<Module, Exception>.NewOk(package)))).Wait();
    foreach (var module in new[] { "app", "ext" })
      builder.AddAsync(WorkspaceFile.NewModuleFile(Run(ModuleParser.parseAsync(new SourceFileInfo(stamp($"{module}/app.json"), Guid.Empty,
        new SourceFileContent(() => File.ReadAllText(IOPath.Combine(Root, module, "app.json")))))))).Wait();

    // Every request goes to the AL source parser with the request's file info, preprocessor
    // symbols and directives, and the agent reports the result through the request's callback.
    var parser = (ICompilationUnitParserAgent)new CompilationUnitParserAgent(
      FuncConvert.FromFunc<Tuple<SourceFileInfo, FSharpSet<PreprocessorSymbol>, FSharpList<CompilerDirective>>, CompilationUnitFile>(
        request => Vallavan.ALParser.AlSourceParser.parse(request.Item1, request.Item2, request.Item3)), log.Logger);
    // An ordinal sort on the path gives the same order on every file system: the base symbol file
    // first, then app, then ext.
    var units = new[] { ("base/SymbolReference.json", BaseId) }
      .Concat(Directory.GetFiles(IOPath.Combine(Root, "app"), "*.al").Select(f => ("app/" + IOPath.GetFileName(f), BoxesId)))
      .Concat(Directory.GetFiles(IOPath.Combine(Root, "ext"), "*.al").Select(f => ("ext/" + IOPath.GetFileName(f), LabelsId)))
      .OrderBy(u => u.Item1, StringComparer.Ordinal);
    foreach (var (path, moduleId) in units)
    {
      // The callback completes this source, and Result blocks until it does, so each unit is
      // parsed and added before the next one starts.
      var parsed = new TaskCompletionSource<CompilationUnitFile>();
      parser.Parse(new CompilationUnitParseRequest(provider, FilePath.New(path), moduleId, SetModule.Empty<PreprocessorSymbol>(),
        FuncConvert.FromAction<CompilationUnitFile>(parsed.SetResult)));
      builder.AddAsync(WorkspaceFile.NewCompilationUnitFile(parsed.Task.Result)).Wait();
    }
    return builder.ToImmutable(null);
  }

  /// <summary>
  /// Finds an object by module, type and name. Value throws when the lookup fails, so a missing
  /// object fails the test at this call.
  /// </summary>
  static int Symbol(WorkspaceSymbolIndex index, Guid module, ObjectType type, string name) =>
    index.TryObjectSymbol(new QualifiedObjectReference(module, new ObjectReference(type, Reference.NewName(name)))).Value;

  [Fact]
  public void TheIndexHoldsEveryObjectOnceWithItsModuleAndFindsItByQualifiedNameAndById()
  {
    var index = Build();

    // Each object is projected to (module, type, name) and sorted by its string form. Comparing
    // the whole sequence checks both the contents and that no object appears twice.
    var objects = Enumerable.Range(0, index.ObjectCount).Select(i => (index.Module(i).Name, index.Object(i).ObjectType, index.Name(i))).OrderBy(o => o.ToString());
    Assert.Equal(new[]
    {
      ("Base Application", ObjectType.Codeunit, "Sales-Post"), ("Base Application", ObjectType.Page, "Customer Card"), ("Base Application", ObjectType.Page, "Customer List"),
      ("Base Application", ObjectType.Table, "Customer"), ("Box Labels", ObjectType.Codeunit, "Print Labels"), ("Box Labels", ObjectType.Codeunit, "Print Labels Again"),
      ("Box Labels", ObjectType.Report, "Box Labels"), ("Boxes", ObjectType.Codeunit, "Box Mgt"), ("Boxes", ObjectType.Codeunit, "Box Posting"),
      ("Boxes", ObjectType.Enum, "Box Size"), ("Boxes", ObjectType.Enum, "Box Kind"), ("Boxes", ObjectType.Page, "Sales Box List"),
      ("Boxes", ObjectType.PageExtension, "Customer Card Boxes"), ("Boxes", ObjectType.Table, "Sales Box"),
    }.OrderBy(o => o.ToString()), objects);

    var salesBox = Symbol(index, BoxesId, ObjectType.Table, "Sales Box");
    // Looking up id 50100 gives the same symbol as the name. The same id in the labels module
    // gives nothing, so id lookups are scoped to a module.
    Assert.Equal(salesBox, index.TryObjectSymbol(new QualifiedObjectReference(BoxesId, new ObjectReference(ObjectType.Table, Reference.NewId(50100)))).Value);
    Assert.Equal(BoxesId, index.ModuleId(salesBox));
    Assert.True(index.TryObjectSymbol(new QualifiedObjectReference(LabelsId, new ObjectReference(ObjectType.Table, Reference.NewId(50100)))).IsNone);
    // A context-free lookup finds page 21 in the base package without the caller naming a module.
    var customerCard = index.TryContextFreeObjectSymbol(new ObjectReference(ObjectType.Page, Reference.NewId(21))).Value;
    Assert.Equal(("Customer Card", BaseId), (index.Name(customerCard), index.ModuleId(customerCard)));
    // A page extension's basis object is the page it extends; a plain table is its own basis.
    Assert.Equal(customerCard, index.TryExactlyOneBasisObject(Symbol(index, BoxesId, ObjectType.PageExtension, "Customer Card Boxes")).Value);
    Assert.Equal(salesBox, index.TryExactlyOneBasisObject(salesBox).Value);
    Assert.True(builder.IsResolutionCompleted);
  }

  [Fact]
  public void EachKindOfDependencyAppearsBetweenTheRightObjects()
  {
    var index = Build();
    // Resolved nodes print as their object name; unresolved ones print as "?" plus the reference,
    // e.g. "?Codeunit No Such Codeunit" for a variable whose codeunit exists in no module.
    string Named(ObjectGraphNode node) => node is ObjectGraphNode.Symbolic s ? index.Name(s.Item) : "?" + ((ObjectGraphNode.Syntactic)node).Item.ObjectReference;
    // Collects every edge as a (source name, kind, target name) triple, so membership checks
    // ignore order.
    var dependencies = Enumerable.Range(0, index.ObjectCount)
      .SelectMany(i => index.ObjectDependencies(i).Select(d => (index.Name(i), d.DependencyType, Named(d.Node)))).ToHashSet();

    foreach (var expected in new[]
    {
      ("Sales Box", ObjectDependencyType.LookupPage, "Sales Box List"), ("Sales Box", ObjectDependencyType.TableRelation, "Customer"),
      ("Sales Box", ObjectDependencyType.Variable, "Box Kind"), ("Sales Box List", ObjectDependencyType.SourceTable, "Sales Box"),
      ("Customer Card Boxes", ObjectDependencyType.Extends, "Customer Card"), ("Customer Card Boxes", ObjectDependencyType.Run, "Sales Box List"),
      ("Box Mgt", ObjectDependencyType.Variable, "Sales Box"), ("Box Mgt", ObjectDependencyType.Variable, "Box Posting"),
      ("Box Posting", ObjectDependencyType.Variable, "Box Mgt"), ("Box Mgt", ObjectDependencyType.Literal, "Box Kind"),
      ("Box Mgt", ObjectDependencyType.Run, "Sales Box List"), ("Box Mgt", ObjectDependencyType.Run, "Sales-Post"),
      ("Box Mgt", ObjectDependencyType.EventSubscriber, "Customer"), ("Box Posting", ObjectDependencyType.LookupPageRun, "Sales Box List"),
      ("Box Posting", ObjectDependencyType.Variable, "?Codeunit No Such Codeunit"), ("Box Labels", ObjectDependencyType.SourceTable, "Sales Box"),
      ("Print Labels", ObjectDependencyType.Run, "Box Labels"),
    })
      Assert.Contains(expected, dependencies);
    // Box Mgt has a Literal edge to Box Kind and a Run edge to Sales Box List, but no Literal edge
    // to Sales Box List.
    Assert.DoesNotContain(("Box Mgt", ObjectDependencyType.Literal, "Sales Box List"), dependencies);

    var salesBox = Symbol(index, BoxesId, ObjectType.Table, "Sales Box");
    // Usages are the reverse of dependencies: Box Labels' SourceTable edge to Sales Box shows up
    // as a usage of Sales Box.
    Assert.Contains(index.ObjectUsages(salesBox), u => u.DependencyType == ObjectDependencyType.SourceTable && Named(u.Node) == "Box Labels");
    var customer = index.TryContextFreeObjectSymbol(new ObjectReference(ObjectType.Table, Reference.NewName("Customer"))).Value;
    // Customer has exactly one field trigger event, an event subscriber on its Name field.
    var fieldEvent = Assert.Single(index.DatabaseFieldTriggerEvents(customer));
    Assert.Equal(("Name", ObjectDependencyType.EventSubscriber), (fieldEvent.Field, fieldEvent.DependencyType));
  }

  [Fact]
  public void UnitsWithParseErrorsOrThatFailedToParseAreCountedAndListed()
  {
    // This unit's parse result is an IOException, and it is added before Build.
    var unreadable = new CompilationUnitFile(new FileStamp(FilePath.New("app/Gone.Codeunit.al"), DateTimeOffset.UnixEpoch, null), BoxesId,
      CompilationUnitType.Al, FSharpResult<CompilationUnitInfo, Exception>.NewError(new IOException("gone")));
    var failed = builder.AddAsync(WorkspaceFile.NewCompilationUnitFile(unreadable));
    // AddAsync returns a faulted task; its Exception is an aggregate wrapping the IOException.
    Assert.IsType<IOException>(failed.Exception.InnerException);
    var index = Build();

    // Only the failed add is counted. The three units with errors are the syntax error, the failed
    // unit and the duplicate declaration, one error each.
    Assert.Equal(1, builder.FailAddWorkspaceFileCount);
    Assert.Equal(["app/Broken.Codeunit.al", "app/Gone.Codeunit.al", "ext/PrintLabelsAgain.Codeunit.al"],
      index.CompilationUnitsWithErrors.Select(u => u.Filestamp.Path.Name).Order());
    Assert.Equal(3, index.CompilationUnitErrorCount);
    var broken = index.CompilationUnitsWithErrors.Single(u => u.Filestamp.Path.Name == "app/Broken.Codeunit.al");
    Assert.IsType<AlParseException>(Assert.Single(index.CompilationUnitErrors(broken)));
    // Box Size is declared in the broken file and is still indexed, so a parse error does not drop
    // the objects that parsed.
    Assert.Equal("app/Broken.Codeunit.al", index.Object(Symbol(index, BoxesId, ObjectType.Enum, "Box Size")).FileStamp.Path.Name);
  }

  [Fact]
  public void AnObjectDeclaredTwiceWithOneIdInOneModuleIsReportedNotMerged()
  {
    var index = Build();

    // Both codeunits share id 50201 in the labels module. Each keeps its own symbol, and a lookup
    // by that id finds neither.
    var first = Symbol(index, LabelsId, ObjectType.Codeunit, "Print Labels");
    var second = Symbol(index, LabelsId, ObjectType.Codeunit, "Print Labels Again");
    Assert.NotEqual(first, second);
    Assert.True(index.TryObjectSymbol(new QualifiedObjectReference(LabelsId, new ObjectReference(ObjectType.Codeunit, Reference.NewId(50201)))).IsNone);
    var unit = index.CompilationUnitsWithErrors.Single(u => u.Filestamp.Path.Name == "ext/PrintLabelsAgain.Codeunit.al");
    // The duplicate is reported as an indexing error on the second file's unit and is also logged
    // as a warning.
    var error = Assert.IsType<SymbolIndexingException>(Assert.Single(index.CompilationUnitErrors(unit)));
    Assert.Contains("Codeunit 50201 \"Print Labels Again\"", error.Message);
    Assert.Contains("declared more than once", error.Message);
    Assert.Contains(log.Events, e => e.Level == Serilog.Events.LogEventLevel.Warning && e.RenderMessage().Contains("declared more than once"));
  }
}
