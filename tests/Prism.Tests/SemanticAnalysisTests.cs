/*
 * Builds a symbol index for one module from four AL sources: a table, an extension of it, and two
 * codeunits that use both. It then checks what each identifier in an object's code resolves to.
 * Build parses each source and keeps the parsed objects by name. It also hands every compilation
 * unit, plus an optional symbol-reference JSON read as a package, to a WorkspaceSymbolIndexBuilder
 * and freezes the result. Names runs SemanticAnalysis.resolveNames over one object and turns each
 * result into a line of text. Each test therefore compares the whole list of resolutions, in the
 * order resolveNames returns them, with one expected list.
 */
using Microsoft.FSharp.Collections;
using Vallavan.ALParser;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Index;
using Vallavan.Semantics;
using Vallavan.Syntax;
using Vallavan.Workspace;

namespace Prism.Tests;

/// Name resolution over the symbol index of a workspace of one module, made of the AL sources below.
public class SemanticAnalysisTests
{
  /// <summary>
  /// Keyed by file name, and the keys only become FileStamp paths; Build keys objects by their AL
  /// names instead. The Run procedure of "Box Mgt" holds two names with no declaration, Box.Weight
  /// and Totl, which the first test expects to stay unresolved.
  /// </summary>
  internal static readonly Dictionary<string, string> Sources = new()
  {
    ["SalesBox.Table.al"] = """
      table 50100 "Sales Box"
      {
          fields
          {
              field(1; "No."; Code[20]) { }
              field(2; Quantity; Integer) { }
          }
          keys { key(PK; "No.") { } }

          trigger OnModify()
          begin
              Quantity := Quantity + 1;
          end;
      }
      """,
    ["SalesBoxExt.TableExt.al"] = """
      tableextension 50101 "Sales Box Ext" extends "Sales Box"
      {
          fields { field(50100; Colour; Text[30]) { } }

          procedure Paint()
          begin
              Colour := 'Red';
              "No." := 'X';
          end;
      }
      """,
    ["BoxHelper.Codeunit.al"] = """
      codeunit 50110 "Box Helper"
      {
          procedure CountBoxes(Box: Record "Sales Box"): Integer
          begin
              exit(Box.Quantity);
          end;
      }
      """,
    ["BoxMgt.Codeunit.al"] = """
      codeunit 50111 "Box Mgt"
      {
          var
              Counter: Integer;
              Helper: Codeunit "Box Helper";

          procedure Run(Amount: Integer) Result: Decimal
          var
              Box: Record "Sales Box";
          begin
              Result := Amount + Counter;
              Box.Quantity := Helper.CountBoxes(Box);
              Box.Colour := 'Blue';
              Bump();
              Box.Modify(true);
              Box.Weight := 1;
              Totl := 2;
              Message('%1', Database::"Sales Box");
          end;

          local procedure Bump()
          begin
              Counter += 1;
          end;

          [EventSubscriber(ObjectType::Table, Database::"Sales Box", 'OnAfterModifyEvent', '', false, false)]
          local procedure OnAfterModifyBox(var Rec: Record "Sales Box")
          begin
          end;
      }
      """,
  };

  /// <summary>
  /// Every source file, including a symbol-reference file, is stamped with this one module id, so
  /// all objects share a module.
  /// </summary>
  internal static readonly Guid Module = new("a0000000-0000-0000-0000-0000000000b0");

  /// The index of the sources (and of a package's symbol file, read as the workspace reads it), and the objects parsed from them by name.
  internal static (WorkspaceSymbolIndex Index, Dictionary<string, AlObject> Objects) Build(IEnumerable<KeyValuePair<string, string>> sources, string symbolReference = null)
  {
    // The builder receives this provider. It is rooted at the temp folder, accepts every file
    // name, uses case-sensitive paths, and holds a token granting every AccessControl value.
    var provider = PhysicalFileProvider.New(new PhysicalFileProviderOptions(FilePath.New(System.IO.Path.GetTempPath()), Serilog.Events.LogEventLevel.Verbose, Serilog.Core.Logger.None,
      FileNameFilter.Accept, new AccessControlToken("test", SetModule.OfArray(Enum.GetValues<AccessControl>())), PathComparison.CaseSensitive, false, TimeSpan.Zero));
    var builder = new WorkspaceSymbolIndexBuilder(new WorkspaceSymbolIndexBuilderOptions(null, provider, Serilog.Core.Logger.None));
    var objects = new Dictionary<string, AlObject>();
    // Each file gets the same Unix-epoch timestamp and a content closure that returns the given
    // text.
    SourceFileInfo Source(string path, string text) => new(new FileStamp(FilePath.New(path), DateTimeOffset.UnixEpoch, null), Module, new SourceFileContent(() => text));
    foreach (var (path, text) in sources)
    {
      // Parsed with an empty preprocessor symbol set and no compiler directives.
      var unit = AlSourceParser.parse(Source(path, text), SetModule.Empty<PreprocessorSymbol>(), FSharpList<CompilerDirective>.Empty);
      // A later object with the same name overwrites an earlier one. Names and Symbol both look
      // objects up by this same name text.
      foreach (var info in unit.compilationUnitResult.ResultValue.objects) objects[info.nameReference.Reference.ToString()] = info.contextObject.Value;
      // Waiting on each AddAsync ensures every unit has been added before ToImmutable freezes the
      // index.
      builder.AddAsync(WorkspaceFile.NewCompilationUnitFile(unit)).Wait();
    }
    // The symbol file's objects go into the index only, never into objects, so names can resolve
    // to them but Names cannot be run on them.
    if (symbolReference is not null)
      builder.AddAsync(WorkspaceFile.NewCompilationUnitFile(CompilationUnitParserAgent.ReadSymbols(Source("SymbolReference.json", symbolReference), CompilationUnitType.SymbolReference))).Wait();
    return (builder.ToImmutable(null), objects);
  }

  /// <summary>
  /// Reassigned by the tests that rebuild the index with extra sources, before they call Names.
  /// </summary>
  WorkspaceSymbolIndex index;
  Dictionary<string, AlObject> objects;

  /// <summary>
  /// xUnit creates a new instance for each test, so each test starts from an index of Sources
  /// alone.
  /// </summary>
  public SemanticAnalysisTests() => (index, objects) = Build(Sources);

  /// <summary>
  /// Finds the index symbol number whose name matches; Single throws if no object, or more than
  /// one, has that name.
  /// </summary>
  int Symbol(string name) => Enumerable.Range(0, index.ObjectCount).Single(s => index.Name(s) == name);

  /// Each name of an object's code as "name: what it refers to (kind, declaring object)".
  List<string> Names(string objectName) => SemanticAnalysis.resolveNames(index, Symbol(objectName), objects[objectName]).Select(r =>
  {
    // A null result means the name has no declaration and is printed as "unresolved".
    var declaration = r.TryDeclarationReference(index);
    // Member declarations print their kind and declaring object, and object declarations print the
    // object name. Anything else uses its own ToString, which is why built-in entries read like
    // "BuiltIn Record.Modify on 0" with the table's symbol number.
    var text = declaration is null ? "unresolved" : declaration.Value switch
    {
      SemanticAnalysis.DeclarationReference.MemberDeclarationReference m => $"{m.Item2.Kind} of {index.Name(m.Item1)}",
      SemanticAnalysis.DeclarationReference.ObjectDeclarationReference o => $"object {index.Name(o.Item)}",
      var other => other.ToString(),
    };
    return $"{r.Identifier.Name}: {text}";
  }).ToList();

  /// <summary>
  /// Every use of a name gives one line, so Box appears once per occurrence. The variable
  /// declarations and their record or codeunit types add no line. Colour reaches the table
  /// extension's field through a record of the base table. Database::"Sales Box" gives an object
  /// line after Message's built-in line. The EventSubscriber attribute resolves to the table's
  /// OnAfterModify event.
  /// </summary>
  [Fact]
  public void EachNameOfACodeunitResolvesToItsDeclarationByScopeAndMisspeltOnesDoNot()
  {
    Assert.Equal(
    [
      "Result: ValueReturnVariable of Box Mgt", "Amount: ValueParameter of Box Mgt", "Counter: ValueVariable of Box Mgt",
      "Box: ValueVariable of Box Mgt", "Quantity: DataField of Sales Box", "Helper: ValueVariable of Box Mgt", "CountBoxes: DataMethod of Box Helper",
      "Box: ValueVariable of Box Mgt",
      "Box: ValueVariable of Box Mgt", "Colour: DataField of Sales Box Ext",
      "Bump: DataMethod of Box Mgt",
      "Box: ValueVariable of Box Mgt", $"Modify: BuiltIn Record.Modify on {Symbol("Sales Box")}",
      "Box: ValueVariable of Box Mgt", "Weight: unresolved",
      "Totl: unresolved",
      "Message: BuiltIn Dialog.Message", "Sales Box: object Sales Box",
      "Counter: ValueVariable of Box Mgt",
      $"EventSubscriber: OnAfterModify of {Symbol("Sales Box")}",
    ], Names("Box Mgt"));
  }

  /// <summary>
  /// The table trigger's "Quantity := Quantity + 1" yields two field lines. The extension's Paint
  /// sees its own Colour and the base table's "No.".
  /// </summary>
  [Fact]
  public void TableCodeSeesItsFieldsAndATableExtensionSeesTheFieldsOfTheTableItExtends()
  {
    Assert.Equal(["Quantity: DataField of Sales Box", "Quantity: DataField of Sales Box"], Names("Sales Box"));
    Assert.Equal(["Colour: DataField of Sales Box Ext", "No.: DataField of Sales Box"], Names("Sales Box Ext"));
  }

  /// A record function's field arguments are the record's fields: all of SetCurrentKey's, only the first of SetRange's, whose values
  /// resolve by scope.
  [Fact]
  public void OnlyTheFieldArgumentsOfARecordFunctionResolveToTheRecordsFields()
  {
    (index, objects) = Build(Sources.Append(new("BoxFilter.Codeunit.al", """
      codeunit 50121 "Box Filter"
      {
          procedure Filter(Box: Record "Sales Box"; Quantity: Integer)
          begin
              Box.SetCurrentKey("No.", Quantity);
              Box.SetRange(Quantity, Quantity);
          end;
      }
      """)));

    // In SetRange(Quantity, Quantity) the first argument is the record's field, while the second
    // resolves by scope to the Quantity parameter of Filter. Both SetCurrentKey arguments are
    // fields.
    Assert.Equal(["Box: ValueParameter of Box Filter", $"SetCurrentKey: BuiltIn Record.SetCurrentKey on {Symbol("Sales Box")}",
      "No.: DataField of Sales Box", "Quantity: DataField of Sales Box", "Box: ValueParameter of Box Filter",
      $"SetRange: BuiltIn Record.SetRange on {Symbol("Sales Box")}", "Quantity: DataField of Sales Box", "Quantity: ValueParameter of Box Filter"],
      Names("Box Filter"));
  }

  /// A package's symbols give its table's fields (with their types), its table extension's fields and its enum's values.
  [Fact]
  public void FieldsOfAPackageTableAndItsExtensionAndValuesOfAPackageEnumResolveToTheirDeclarations()
  {
    (index, objects) = Build(Sources.Append(new("Invoicing.Codeunit.al", """
      codeunit 50120 Invoicing
      {
          procedure Bill(Box: Record "Sales Box")
          var
              Customer: Record "Base Customer";
          begin
              if Customer.Get(Box."No.") then
                  Box."No." := Customer.Name.ToUpper();
              if Customer.Kind = Customer.Kind::Small then
                  Customer.Kind := "Base Kind"::Large;
              Customer.Loyalty += 1;
          end;
      }
      """)), """
      { "Tables": [ { "Id": 70000, "Name": "Base Customer", "Fields": [ { "Id": 1, "Name": "No.", "TypeDefinition": { "Name": "Code[20]" } },
          { "Id": 2, "Name": "Name", "TypeDefinition": { "Name": "Text[100]" } }, { "Id": 3, "Name": "Kind", "TypeDefinition": { "Name": "Enum", "Subtype": { "Name": "Base Kind" } } } ] } ],
        "TableExtensions": [ { "Id": 70001, "Name": "Base Customer Ext", "TargetObject": "Base Customer", "Fields": [ { "Id": 50, "Name": "Loyalty", "TypeDefinition": { "Name": "Integer" } } ] } ],
        "EnumTypes": [ { "Id": 70002, "Name": "Base Kind", "Values": [ { "Name": "Small", "Ordinal": 0 }, { "Name": "Large", "Ordinal": 1 } ] } ] }
      """);

    // The filter drops lines ending " of Invoicing", which are the procedure's own parameter and
    // variable. Customer.Kind::Small reaches the enum value through the field's type. "Base
    // Kind"::Large yields an object line and then a constant line. Loyalty comes from the
    // package's table extension, and Get is tagged with the package table's symbol number.
    Assert.Equal([$"Get: BuiltIn Record.Get on {Symbol("Base Customer")}", "No.: DataField of Sales Box", "No.: DataField of Sales Box",
      "Name: DataField of Base Customer", "ToUpper: BuiltIn Text.ToUpper", "Kind: DataField of Base Customer", "Kind: DataField of Base Customer",
      "Small: DataConstant of Base Kind", "Kind: DataField of Base Customer", "Base Kind: object Base Kind", "Large: DataConstant of Base Kind",
      "Loyalty: DataField of Base Customer Ext"], Names("Invoicing").Where(n => !n.EndsWith(" of Invoicing")));
  }
}
