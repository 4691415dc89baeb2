/*
 * Builds one workspace symbol index from every .al file in the samples folder copied beside the
 * test binaries, then checks what its object searches return. The constructor parses each file
 * under a single module id and adds it to the builder, and ToImmutable freezes the index that the
 * tests read. Search resolves an object reference to its symbol and runs one search kind on it.
 * The tests compare the name and line of each declaration found, the empty results for absent
 * members, and the links between nested report data items and a page extension's views.
 */
using System.Collections.Immutable;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.ALParser;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Index;
using Vallavan.Syntax;
using Vallavan.Workspace;
using Directory = System.IO.Directory;
using File = System.IO.File;
using IOPath = System.IO.Path;

namespace Prism.Tests;

/// The object index of each object of data/sample-workspace, as the workspace symbol index builds it and answers searches.
public class ObjectIndexTests
{
  /// <summary>
  /// One random id per run; every parsed source is stamped with it, so the references built in
  /// Search must carry the same value or they resolve to nothing.
  /// </summary>
  static readonly Guid Module = Guid.NewGuid();
  readonly WorkspaceSymbolIndex index;

  public ObjectIndexTests()
  {
    var samples = IOPath.Combine(AppContext.BaseDirectory, "data", "sample-workspace");
    // The provider is rooted at the samples folder, with every AccessControl value granted and
    // case-sensitive path comparison; the builder below takes it with null as its first option.
    var provider = PhysicalFileProvider.New(new PhysicalFileProviderOptions(FilePath.New(samples), Serilog.Events.LogEventLevel.Verbose, Serilog.Core.Logger.None,
      FileNameFilter.Accept, new AccessControlToken("test", SetModule.OfArray(Enum.GetValues<AccessControl>())), PathComparison.CaseSensitive, false, TimeSpan.Zero));
    var builder = new WorkspaceSymbolIndexBuilder(new WorkspaceSymbolIndexBuilderOptions(null, provider, Serilog.Core.Logger.None));
    foreach (var path in Directory.GetFiles(samples, "*.al"))
    {
      // The stamp holds only the bare file name and the Unix epoch, and the content is a delegate
      // that reads the file from disk when it is invoked.
      var source = new SourceFileInfo(new FileStamp(FilePath.New(IOPath.GetFileName(path)), DateTimeOffset.UnixEpoch, null), Module, new SourceFileContent(() => File.ReadAllText(path)));
      // Files are parsed with no preprocessor symbols and no compiler directives, and each
      // AddAsync is waited on before the next file is parsed, so additions happen one at a time.
      builder.AddAsync(WorkspaceFile.NewCompilationUnitFile(AlSourceParser.parse(source, SetModule.Empty<PreprocessorSymbol>(), FSharpList<CompilerDirective>.Empty))).Wait();
    }
    // Built once per test class instance and only read afterwards by the tests.
    index = builder.ToImmutable(null);
  }

  /// Searches an object by its name (by its number when the name is a number: two pages share one name).
  ImmutableArray<ObjectIndexSearchResult<SymbolContext>> Search(ObjectType type, string name, ObjectIndexSearch search) =>
    index.SearchObject(index.TryObjectSymbol(new QualifiedObjectReference(Module,
      new ObjectReference(type, int.TryParse(name, out var id) ? Reference.NewId(id) : Reference.NewName(name)))).Value, search);

  /// <summary>
  /// Casts the found node to a declaration node to read its identifier, so a result whose node is
  /// some other kind throws InvalidCastException here rather than failing an assertion.
  /// </summary>
  static Identifier Declared(ObjectIndexSearchResult<SymbolContext> result) => ((AbstractDeclarationIndexNode<SymbolContext>)result.Node).Identifier;

  [Fact]
  public void EachSearchKindFindsItsMemberWithThePositionOfItsDeclaration()
  {
    // Key identifiers carry a default position, and the key of "name" and "TYPE" still finds the
    // field Name, so key matching ignores both the position and the case.
    Identifier Id(string name) => new(name, default);
    // Each row gives the object, the search, and the expected identifier name and declaration
    // line; page 50121 is given as a number because Search turns a numeric string into an id
    // reference.
    foreach (var (type, name, search, member, line) in new (ObjectType, string, ObjectIndexSearch, string, int)[]
    {
      (ObjectType.Table, "Contoso Customer", new ObjectIndexSearch.KeySearch(ListModule.OfArray([Id("name"), Id("TYPE")])), "Name", 44),
      (ObjectType.Table, "Contoso Customer", new ObjectIndexSearch.VariableSearch("setup"), "Setup", 53),
      (ObjectType.Table, "Contoso Customer", new ObjectIndexSearch.ProcedureSearch("HandlePost", null), "HandlePost", 63),
      (ObjectType.Table, "Contoso Customer", new ObjectIndexSearch.PropertySearch("LookupPageId"), "LookupPageId", 9),
      (ObjectType.Table, "Contoso Customer", new ObjectIndexSearch.TriggerSearch("OnInsert"), "OnInsert", 57),
      (ObjectType.Table, "Contoso Customer", new ObjectIndexSearch.FieldSearch("Balance"), "Balance", 27),
      (ObjectType.Table, "Contoso Customer", new ObjectIndexSearch.FieldNumberSearch(5), "Balance", 27),
      (ObjectType.Page, "50121", new ObjectIndexSearch.PageControlSearch("BalanceText"), "BalanceText", 25),
      (ObjectType.Page, "50121", new ObjectIndexSearch.PageActionSearch("Ledger"), "Ledger", 58),
      (ObjectType.PageExtension, "Contoso Card Ext", new ObjectIndexSearch.PageControlChangeSearch("Name"), "Name", 5),
      (ObjectType.PageExtension, "Contoso Card Ext", new ObjectIndexSearch.PageActionChangeSearch("Processing"), "Processing", 22),
      (ObjectType.Report, "Contoso Customer Sales", new ObjectIndexSearch.ReportDataItemSearch("Entry"), "Entry", 13),
      (ObjectType.Report, "Contoso Customer Sales", ObjectIndexSearch.RequestPage, "requestpage", 28),
      (ObjectType.Query, "Contoso Customer Amounts", new ObjectIndexSearch.QueryColumnSearch("Amount"), "Amount", 16),
      (ObjectType.Query, "Contoso Customer Amounts", new ObjectIndexSearch.QueryFilterSearch("NameFilter"), "NameFilter", 11),
      (ObjectType.Enum, "Contoso Kind", new ObjectIndexSearch.EnumValueSearch("Special"), "Special", 23),
    })
    {
      var found = Declared(Assert.Single(Search(type, name, search)));
      Assert.Equal((member, line), (found.Name, found.Position.Line));
    }
  }

  [Fact]
  public void ANameThatIsNotThereFindsNothingAndAFieldFoundByNumberAndByNameIsTheSame()
  {
    Assert.Empty(Search(ObjectType.Table, "Contoso Customer", new ObjectIndexSearch.FieldSearch("Nothing")));
    // Balance is a field of this table, but an enum value search does not look at fields, so it
    // finds nothing.
    Assert.Empty(Search(ObjectType.Table, "Contoso Customer", new ObjectIndexSearch.EnumValueSearch("Balance")));
    // These are the fields of the key that is found above, given in reverse order; finding nothing
    // shows that the key is matched in field order.
    Assert.Empty(Search(ObjectType.Table, "Contoso Customer", new ObjectIndexSearch.KeySearch(ListModule.OfArray([new Identifier("Type", default), new Identifier("Name", default)]))));
    // Field number 2 and the lowercase name "name" must give equal results, which shows that field
    // name search ignores case and that Name is field 2 in the sample table.
    Assert.Equal(Assert.Single(Search(ObjectType.Table, "Contoso Customer", new ObjectIndexSearch.FieldNumberSearch(2))),
      Assert.Single(Search(ObjectType.Table, "Contoso Customer", new ObjectIndexSearch.FieldSearch("name"))));
  }

  [Fact]
  public void NestedDataItemsKnowTheirParentAndAPageExtensionIndexesTheViewsItAdds()
  {
    // Entry is nested in the Customer data item, so its Parent is the DataItem case that holds
    // that node.
    var entry = (ReportDataItemIndexNode<SymbolContext>)Search(ObjectType.Report, "Contoso Customer Sales", new ObjectIndexSearch.ReportDataItemSearch("Entry")).Single().Node;
    Assert.Equal("Customer", Assert.IsType<ReportDataItemParentRef<SymbolContext>.DataItem>(entry.Parent).Item.Identifier.Name);
    var customer = ((ObjectIndexSearchResult<SymbolContext>.ReportDataItemIndex)Search(ObjectType.Report, "Contoso Customer Sales", new ObjectIndexSearch.ReportDataItemSearch("Customer")).Single()).Item;
    // Assert.Same checks reference identity, so the parent's child list holds the very node
    // returned for Entry and not an equal copy.
    Assert.Same(entry, Assert.Single(customer.dataItems));
    // A top-level data item points at the shared Report case instead of a data item.
    Assert.Same(ReportDataItemParentRef<SymbolContext>.Report, customer.Parent);

    var extension = index.TryObjectSymbol(new QualifiedObjectReference(Module, new ObjectReference(ObjectType.PageExtension, Reference.NewName("Contoso Card Ext")))).Value;
    // The views a page extension adds are read straight from its object index's pageViews map,
    // keyed by view name, without going through a search.
    Assert.True(index.objects[extension].objectIndex.pageViews.TryGetValue("persons", out var view));
    Assert.Equal(34, view.Identifier.Position.Line);
  }
}
