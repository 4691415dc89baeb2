using System.IO;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.ALParser;
using Vallavan.Syntax;

namespace Prism.Tests;

public class AlParserTests
{
    static readonly string Samples = Path.Combine(AppContext.BaseDirectory, "data", "sample-workspace");

    static AlParseResult Parse(string text, params string[] symbols) =>
        AlSourceParser.parseText(text, SetModule.OfSeq(symbols.Select(PreprocessorSymbol.NewName)), FSharpList<CompilerDirective>.Empty);

    static AlObject Single(string text, params string[] symbols)
    {
        var result = Parse(text, symbols);
        Assert.True(result.Error == null, result.Error?.Value.Message);
        return Assert.Single(result.Objects);
    }

    static string Sample(string name) => File.ReadAllText(Path.Combine(Samples, name));

    [Fact]
    public void A_folder_of_samples_gives_the_objects_it_declares()
    {
        var objects = Directory.GetFiles(Samples, "*.al").OrderBy(f => f).SelectMany(f =>
        {
            var result = Parse(File.ReadAllText(f));
            Assert.True(result.Error == null, result.Error?.Value.Message);
            return result.Objects;
        }).ToList();
        Assert.Equal(new[]
        {
            "Table 50100", "Page 50121", "PageExtension 50122", "XmlPort 50126", "Query 50125", "Report 50123", "ReportExtension 50124",
            "Codeunit 50101", "Interface IContoso", "Enum 50102", "Page 50103", "TableExtension 50104", "PageExtension 50105",
            "Report 50106", "ReportExtension 50107", "XmlPort 50108", "Query 50109", "EnumExtension 50110", "PermissionSet 50111",
            "PermissionSetExtension 50112", "ControlAddIn Contoso Chart", "Profile Contoso Manager", "ProfileExtension Manager Ext",
            "PageCustomization Card Custom", "Entitlement Contoso Entitlement", "DotNet", "Codeunit 50120",
        }, objects.Select(o => o.GetType().Name + (o.IdReference?.Reference is { } r ? " " + r : "")).Select(s => s.TrimEnd()));
    }

    [Fact]
    public void Object_headers_give_id_name_extends_implements_and_customizes()
    {
        var objects = Parse(Sample("Objects.al")).Objects.ToList();
        var codeunit = Assert.IsType<AlObject.Codeunit>(objects[0]);
        Assert.Equal((50101, "Contoso Mgt."), (codeunit.Item1, codeunit.Item2));
        Assert.Equal(new[] { "IContoso", "IOther" }, codeunit.Item3.Select(r => r.Reference.ToString()));
        Assert.All(codeunit.Item3, r => Assert.Equal(ObjectType.Implicit, r.Type));
        Assert.Equal(new ObjectReference(ObjectType.Record, Reference.NewName("Customer")), Assert.IsType<AlObject.TableExtension>(objects[4]).Item3);
        Assert.Equal(new ObjectReference(ObjectType.Page, Reference.NewName("Customer Card")), Assert.IsType<AlObject.PageExtension>(objects[5]).Item3);
        Assert.Equal(new ObjectReference(ObjectType.Page, Reference.NewName("Customer Card")), Assert.IsType<AlObject.PageCustomization>(objects[16]).Item2);
        Assert.Equal(new ObjectReference(ObjectType.Enum, Reference.NewName("Contoso Kind")), Assert.IsType<AlObject.EnumExtension>(objects[10]).Item3);
        var values = Assert.IsType<AlObject.Enum>(objects[2]).Item4.Item2;
        Assert.Equal(new[] { (0, "None"), (1, "Special") }, values.Select(v => (v.Ordinal, v.Name.Name)));
    }

    [Fact]
    public void Namespace_and_usings_are_read()
    {
        var result = Parse(Sample("Customer.Table.al"));
        Assert.Equal("Contoso.Sales", result.Namespace.ToString());
        Assert.Equal("Microsoft.Sales.Customer", Assert.Single(result.Usings).ToString());
    }

    [Fact]
    public void Table_fields_keys_and_field_groups_are_parsed()
    {
        var table = Assert.IsType<AlObject.Table>(Single(Sample("Customer.Table.al")));
        var (_, fields, keys, fieldGroups, _) = table.Item3;
        var definitions = fields.Items.Cast<Field.Definition>().ToList();
        Assert.Equal(new[] { "No.", "Name", "Type", "Customer No.", "Balance" }, definitions.Select(f => f.Item1.Item3.Name));
        Assert.Equal(20, Assert.IsType<TypeDefinition.TypeCode>(definitions[0].Item1.Item4).Item1);
        Assert.Equal(100, Assert.IsType<TypeDefinition.TypeText>(definitions[1].Item1.Item4).Item1.Value);
        Assert.IsType<TypeDefinition.TypeDecimal>(definitions[4].Item1.Item4);
        Assert.Equal("OnValidate", Assert.IsType<ProcedureDeclaration.Trigger>(Assert.Single(((ProcedureDeclaration.Declarations)definitions[4].Item3).Item)).Item1.Name);
        Assert.Equal(new[] { "PK", "Name" }, keys.Items.Select(k => k.Name.Name));
        Assert.Equal(new[] { "Name", "Type" }, keys.Items[1].Fields.Select(f => f.Name));
        Assert.Equal(new[] { true, false }, keys.Items.Select(k => k.Enabled));
        Assert.Equal(new[] { "No.", "Name" }, Assert.IsType<FieldGroup.Definition>(Assert.Single(fieldGroups.Value.Items)).Item3.Select(f => f.Name));
    }

    static Property PropertyOf(Property properties, string name) =>
        ((Property.Properties)properties).Item.Single(p => ((dynamic)p).Item.Item1.Name == name);

    [Fact]
    public void Property_values_are_read_by_their_kind()
    {
        var table = Assert.IsType<AlObject.Table>(Single(Sample("Customer.Table.al")));
        var caption = Assert.IsType<Property.LabelProperty>(PropertyOf(table.Item3.Item1, "Caption")).Item.Item2;
        Assert.Equal(("Contoso Customer", "A customer"), (caption.Item1, caption.Item2.Value.Comment.Value));
        Assert.Equal("CustomerContent", Assert.IsType<Property.EnumLiteralProperty>(PropertyOf(table.Item3.Item1, "DataClassification")).Item.Item2.Name);
        Assert.Equal(Reference.NewName("Contoso Customer List"), Assert.IsType<Property.ReferenceProperty>(PropertyOf(table.Item3.Item1, "LookupPageId")).Item.Item2);
        var fields = table.Item3.Item2.Items.Cast<Field.Definition>().ToList();
        var options = Assert.IsType<Property.OptionValuesProperty>(PropertyOf(fields[2].Item2, "OptionMembers")).Item.Item2;
        Assert.Equal(new[] { null, "Person", "Company" }, options.Select(o => o?.Value.Name));
        Assert.Equal(Tuple.Create(2, 5), Assert.IsType<Property.DecimalPlacesProperty>(PropertyOf(fields[4].Item2, "DecimalPlaces")).Item.Item2);
        Assert.True(Assert.IsType<Property.BooleanProperty>(PropertyOf(fields[0].Item2, "NotBlank")).Item.Item2);
    }

    [Fact]
    public void Table_relations_and_calc_formulas_keep_their_conditions()
    {
        var fields = Assert.IsType<AlObject.Table>(Single(Sample("Customer.Table.al"))).Item3.Item2.Items.Cast<Field.Definition>().ToList();
        var relations = Assert.IsType<Property.TableRelationProperty>(PropertyOf(fields[3].Item2, "TableRelation")).Item.Item2.ToList();
        Assert.Equal(2, relations.Count);
        Assert.Equal("Customer.No.", relations[0].Name.ToString());
        Assert.Equal("Type", Assert.Single(relations[0].IfConditions).Field.Name);
        Assert.Equal("Blocked", Assert.Single(relations[0].WhereConditions).Field.Name);
        Assert.Equal("Vendor", relations[1].Name.ToString());
        Assert.Empty(relations[1].IfConditions);
        var (method, table, conditions) = Assert.IsType<Property.CalcFormulaProperty>(PropertyOf(fields[4].Item2, "CalcFormula")).Item.Item2;
        Assert.Equal(("sum", "Cust. Ledger Entry.Amount"), (method.Name, table.ToString()));
        Assert.Equal(new[] { "Customer No.", "Posting Date" }, conditions.Select(c => c.Field.Name));
        Assert.Equal("No.", Assert.IsType<ConditionExpression.FIELD>(conditions[0].Expression).Item1.Name);
        var filter = Assert.IsType<FilterExpression.CompositeBinaryFilterExpression>(Assert.IsType<ConditionExpression.FILTER>(conditions[1].Expression).Item);
        Assert.Equal("|", filter.Item2);
        Assert.Equal("<=", Assert.IsType<FilterExpression.UnaryFilterExpression>(filter.Item1).Item1);
        Assert.IsType<FilterExpression.SimpleBinaryFilterExpression>(filter.Item3);
    }

    [Fact]
    public void Variables_procedures_and_triggers_have_their_signatures_and_body_positions()
    {
        var text = Sample("Customer.Table.al");
        var (variables, procedures, _, _) = Assert.IsType<AlObject.Table>(Single(text)).Item3.Item5;
        var globals = Assert.Single(variables).Variables.ToList();
        Assert.Equal(new[] { "Setup", "Counter", "Total", "Greeting" }, globals.Select(v => v.Name.Name));
        Assert.IsType<TypeDefinition.TypeTemporaryRecord>(globals[0].Type);
        Assert.Equal("Hello %1", Assert.IsType<TypeDefinition.TypeLabel>(globals[3].Type).Item1);
        var members = ((ProcedureDeclaration.Declarations)procedures).Item.ToList();
        Assert.Equal("OnInsert", Assert.IsType<ProcedureDeclaration.Trigger>(members[0]).Item1.Name);
        var procedure = Assert.IsType<ProcedureDeclaration.Procedure>(members[1]);
        Assert.Equal("EventSubscriber", Assert.Single(procedure.Item1).Identifier.Name);
        Assert.Equal(ProcedureScope.Local, procedure.Item2);
        Assert.Equal(("HandlePost", "SalesHeader", ParameterEvaluation.ByReference), (procedure.Item3.Name, procedure.Item4[0].Name.Name, procedure.Item4[0].Evaluation));
        Assert.Equal("Result", procedure.Item5.Value.Name.Value.Name);
        Assert.IsType<TypeDefinition.TypeList>(Assert.Single(Assert.Single(procedure.Item6).Variables).Type);
        var body = Assert.IsType<Statement.Block>(procedure.Item7).Item2;
        int objectStart = text.IndexOf("table 50100");
        Assert.Equal("begin", text.Substring(objectStart + body[0].StartIndex, 5));
        Assert.Equal("end", text.Substring(objectStart + body[1].StartIndex, 3));
    }

    [Fact]
    public void Object_positions_are_absolute_and_member_positions_relative_to_the_object()
    {
        var text = "codeunit 1 A { }\n\ncodeunit 2 B\n{\n    procedure P()\n    begin\n    end;\n}\n";
        var second = Parse(text).Objects[1];
        var positions = Vallavan.Syntax.Extensions.GetPositions(second);
        Assert.Equal((text.IndexOf("codeunit 2"), 3), (positions[0].StartIndex, positions[0].Line));
        Assert.Equal((text.LastIndexOf('}'), 8), (positions[1].StartIndex, positions[1].Line));
        var procedure = (ProcedureDeclaration.Procedure)((ProcedureDeclaration.Declarations)((AlObject.Codeunit)second).Item4.Item2.Item2).Item.Head;
        Assert.Equal(text.IndexOf("P()") - text.IndexOf("codeunit 2"), procedure.Item3.Position.StartIndex);
        Assert.Equal(5, procedure.Item3.Position.Line);
    }

    const string Conditional = """
        table 1 T
        {
            fields
            {
        #if CLEAN24
                field(1; New; Integer) { }
        #elif CLEAN23
                field(2; Middle; Integer) { }
        #else
                field(3; Old; Integer) { }
        #endif
            }
        #region Helpers
        #pragma warning disable AL0432
            procedure P() begin end;
        #endregion
        }
        """;

    [Theory]
    [InlineData("New", "CLEAN24")]
    [InlineData("Middle", "CLEAN23")]
    [InlineData("Old")]
    public void Preprocessor_branches_follow_the_symbols(string field, params string[] symbols)
    {
        var table = Assert.IsType<AlObject.Table>(Single(Conditional, symbols));
        Assert.Equal(field, Assert.IsType<Field.Definition>(Assert.Single(table.Item3.Item2.Items)).Item1.Item3.Name);
    }

    [Fact]
    public void Region_and_pragma_lines_are_kept_as_compiler_directives()
    {
        var given = CompilerDirective.NewPragma("#pragma warning disable AL0001");
        var result = AlSourceParser.parseText(Conditional, SetModule.Empty<PreprocessorSymbol>(), FSharpList<CompilerDirective>.Cons(given, FSharpList<CompilerDirective>.Empty));
        Assert.Equal(new[] { "#pragma warning disable AL0001", "#region Helpers", "#pragma warning disable AL0432", "#endregion" }, result.Directives.Select(d => d.Item));
    }

    [Fact]
    public void Quoted_identifiers_and_keywords_used_as_names_parse()
    {
        var table = Assert.IsType<AlObject.Table>(Single("""
            table 1 "My Table"
            {
                fields
                {
                    field(1; Page; Integer) { }
                    field(2; "Begin"; Integer) { }
                    field(3; Description; Text[50]) { }
                }
                keys { key(Key; Page) { } }
            }
            """));
        Assert.Equal("My Table", table.Item2);
        var names = table.Item3.Item2.Items.Cast<Field.Definition>().Select(f => f.Item1.Item3).ToList();
        Assert.Equal(new[] { "Page", "Begin", "Description" }, names.Select(n => n.Name));
        Assert.Equal("Key", table.Item3.Item3.Items.Head.Name.Name);
    }

    [Fact]
    public void Strings_dates_and_comments_are_lexed()
    {
        var codeunit = Assert.IsType<AlObject.Codeunit>(Single("""
            // a line comment
            codeunit 1 C /* a block
            comment */
            {
                Description = 'It''s { not } a comment';
                procedure P()
                begin
                    { a comment with end; inside }
                    D := 20240131D; T := 120000T; DT := 0DT;
                end;
            }
            """));
        Assert.Equal("It's { not } a comment", Assert.IsType<Property.StringLiteralProperty>(PropertyOf(codeunit.Item4.Item1, "Description")).Item.Item2);
        Assert.Single(((ProcedureDeclaration.Declarations)codeunit.Item4.Item2.Item2).Item);
    }

    [Fact]
    public void A_syntax_error_gives_its_line_and_message_and_the_other_objects_still_parse()
    {
        var result = Parse("codeunit 1 A { }\ntable 2 B\n{\n    fields\n    {\n        field(1; X Integer) { }\n    }\n}\ncodeunit 3 C { }\n");
        var error = Assert.Single(result.Error.Value.ParseErrors);
        Assert.Contains("line 6", error.ShortMessage());
        Assert.Contains("';' expected", error.ShortMessage());
        Assert.Equal(new[] { "A", "C" }, result.Objects.Select(o => o.NameReference.Reference.ToString()));
    }
}
