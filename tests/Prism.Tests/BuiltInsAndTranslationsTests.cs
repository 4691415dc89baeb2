/*
 * Checks the built-in AL catalog, the translation-id helpers and the XLIFF streaming parser
 * against fixed inputs. The catalog tests query one shared `DataTypeIndex` by type id and name,
 * and compare the resolved method, type or member with its expected owner and return type. The
 * translation tests split an id into nodes, rebuild it with a pooled builder, and compare name
 * hashes and note ordering. The parser tests write XLIFF text to a temporary file and stream it
 * back as parse results or document metadata.
 */
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;
using Vallavan.Syntax.Xliff;

namespace Prism.Tests;

public class BuiltInCatalogTests
{
    /// <summary>
    /// A single shared index serves every catalog test, so none of them builds its own.
    /// </summary>
    static readonly DataTypeIndex Index = DataTypeIndex.Instance;
    /// <summary>
    /// Builds an identifier from a name, with the default value for its second argument. The
    /// lookups below rely on it to pass names in mixed case.
    /// </summary>
    static Identifier Id(string name) => new(name, default);

    [Fact]
    public void Record_methods_resolve_to_the_record_type_with_their_return_types()
    {
        // Lookup ignores case: "insert" finds the method whose canonical name is "Insert".
        var insert = Assert.Single(Index.InstanceMethods(TypeId.Record, Id("insert")));
        Assert.Equal((TypeId.Record, "Insert"), (insert.TypeId, insert.Name));
        Assert.True(insert.ReturnType.Value.IsTypeBoolean);
        Assert.True(Assert.Single(Index.InstanceMethods(TypeId.Record, Id("FieldCaption"))).ReturnType.Value.IsTypeText);
        Assert.True(Assert.Single(Index.InstanceMethods(TypeId.Record, Id("Count"))).ReturnType.Value.IsTypeInteger);
        // A method with no return value, such as SetRange, has a null return type rather than a
        // void type.
        Assert.Null(Assert.Single(Index.InstanceMethods(TypeId.Record, Id("SetRange"))).ReturnType);
        // RecordRef has its own Modify, whose owner is RecordRef and not Record.
        Assert.Equal(TypeId.RecordRef, Assert.Single(Index.InstanceMethods(TypeId.RecordRef, Id("Modify"))).TypeId);
        Assert.Empty(Index.InstanceMethods(TypeId.Record, Id("NoSuchMethod")));
    }

    [Fact]
    public void Codeunit_run_resolves_on_a_variable_and_on_the_Codeunit_type()
    {
        var onVariable = Assert.Single(Index.InstanceMethods(TypeId.Codeunit, Id("Run")));
        // The same Run is reached as a static method on the Codeunit data type, and the upper-case
        // "RUN" still matches.
        var onType = Assert.Single(Index.DataTypeStaticMethods(Index.TryDataType(Id("codeunit")).Value, Id("RUN")));
        foreach (var run in new[] { onVariable, onType })
        {
            Assert.Equal(TypeId.Codeunit, run.TypeId);
            Assert.True(run.ReturnType.Value.IsTypeBoolean);
        }
        Assert.Contains(Index.ObjectInstanceMethods(ObjectType.Codeunit, false), d => d.Name == "Run");
    }

    [Fact]
    public void Database_and_session_functions_resolve_unqualified()
    {
        Assert.Equal(TypeId.Database, Assert.Single(Index.UnqualifiedStaticMethods(Id("Commit"))).TypeId);
        Assert.Equal(TypeId.Session, Assert.Single(Index.UnqualifiedStaticMethods(Id("StartSession"))).TypeId);
        // Run is only reached through a codeunit, so it does not resolve without a qualifier.
        Assert.Empty(Index.UnqualifiedStaticMethods(Id("Run")));
    }

    [Fact]
    public void Global_functions_resolve_unqualified_to_their_types()
    {
        Assert.Equal(TypeId.Dialog, Assert.Single(Index.UnqualifiedStaticMethods(Id("message"))).TypeId);
        Assert.Equal(TypeId.Dialog, Assert.Single(Index.UnqualifiedStaticMethods(Id("Error"))).TypeId);
        var strLen = Assert.Single(Index.UnqualifiedStaticMethods(Id("StrLen")));
        // The id puts the owning type before the method name, so StrLen owned by Text gives
        // "Text.StrLen".
        Assert.Equal((TypeId.Text, "Text.StrLen"), (strLen.TypeId, strLen.Id));
        Assert.True(strLen.ReturnType.Value.IsTypeInteger);
        Assert.True(Assert.Single(Index.UnqualifiedStaticMethods(Id("Format"))).ReturnType.Value.IsTypeText);
        Assert.Empty(Index.UnqualifiedStaticMethods(Id("NoSuchFunction")));
    }

    [Fact]
    public void Methods_of_text_json_and_list_variables_resolve_as_instance_methods()
    {
        Assert.True(Assert.Single(Index.InstanceMethods(TypeId.Text, Id("Contains"))).ReturnType.Value.IsTypeBoolean);
        // StrLen is offered only unqualified. It does not resolve as an instance method on a text
        // variable, although Contains does.
        Assert.Empty(Index.InstanceMethods(TypeId.Text, Id("StrLen")));
        Assert.Equal(TypeId.JsonObject, Assert.Single(Index.InstanceMethods(TypeId.JsonObject, Id("get"))).TypeId);
        Assert.True(Assert.Single(Index.InstanceMethods(TypeId.JsonToken, Id("AsValue"))).ReturnType.Value.IsTypeJsonValue);
        Assert.True(Assert.Single(Index.InstanceMethods(TypeId.List, Id("Get"))).ReturnType.Value.IsTypeGeneric);
        // A temporary record shares the Record method entry, so its Insert carries the id
        // "Record.Insert".
        Assert.Equal("Record.Insert", Assert.Single(Index.InstanceMethods(TypeId.TemporaryRecord, Id("Insert"))).Id);
        Assert.Empty(Index.InstanceMethods(TypeId.JsonObject, Id("NoSuchMethod")));
    }

    [Fact]
    public void Members_of_option_types_are_found_by_type_and_name()
    {
        var action = Index.TryDataType(Id("Action")).Value;
        // Member lookup ignores case: "ok" finds the member named "OK".
        Assert.Equal("OK", Index.TryDataTypeMember(action, "ok").Value.Name);
        Assert.Equal("Error", Index.TryDataTypeMember(Index.TryDataType(TypeId.Verbosity).Value, "Error").Value.Name);
        Assert.True(Index.HasMembers(TypeId.Action));
        Assert.Null(Index.TryDataTypeMember(action, "Maybe"));
        // Record has no option members, so a member lookup on it returns null and does not throw.
        Assert.False(Index.HasMembers(TypeId.Record));
        Assert.Null(Index.TryDataTypeMember(Index.TryDataType(TypeId.Record).Value, "OK"));
    }

    [Fact]
    public void Field_argument_functions_are_record_methods()
    {
        // The table holds exactly 21 field-argument functions. Each one must also resolve below as
        // a single Record instance method.
        Assert.Equal(21, BuiltInFunction.FieldArgumentFunctions.Count);
        Assert.Equal(FieldArgumentTableFunction.SETRANGE, BuiltInTables.BuiltInRegistry.FieldArgumentFunctionLookup["SetRange"]);
        foreach (var name in BuiltInFunction.FieldArgumentFunctions.Keys)
            Assert.Equal(TypeId.Record, Assert.Single(Index.InstanceMethods(TypeId.Record, Id(name))).TypeId);
    }

    [Fact]
    public void Data_types_are_found_by_name_and_type_id()
    {
        // TemporaryRecord maps to the Record data type, so its name is "Record".
        Assert.Equal("Record", Index.TryDataType(TypeId.TemporaryRecord).Value.Name);
        // Lookup by type id and by a name in any case returns the same instance.
        Assert.Same(Index.TryDataType(TypeId.Record).Value, Index.TryDataType(Id("RECORD")).Value);
        Assert.Null(Index.TryDataType(Id("NoSuchType")));
        Assert.True(BuiltInFunction.ResolveTypeDefinition("Decimal").IsTypeDecimal);
    }
}

public class TranslationIdTests
{
    /// <summary>
    /// Three nodes joined by " - ": a Table, a Field and a Property, each named by a numeric
    /// string.
    /// </summary>
    const string FieldCaptionId = "Table 2328808854 - Field 1296262074 - Property 2879900210";

    [Fact]
    public void An_id_parses_into_kinds_and_names_and_rebuilds_to_the_same_text()
    {
        var nodes = new List<TranslationNodeId>();
        // The enumerator yields one span per node, in order. Each span is parsed and copied into
        // an owned node so that it outlives the span.
        var parts = new TranslationIdEnumerator(FieldCaptionId, -1, 0);
        while (parts.MoveNext())
        {
            var node = TranslationNodeIdParser.parseRef(parts.CurrentSpan);
            nodes.Add(new TranslationNodeId(node.Kind, node.Name.ToString()));
        }
        Assert.Equal([TranslationNodeKind.Table, TranslationNodeKind.Field, TranslationNodeKind.Property], nodes.Select(n => n.Kind));
        Assert.Equal(["2328808854", "1296262074", "2879900210"], nodes.Select(n => n.Name));

        // Appending the parsed nodes to a pooled builder must give back the exact text that was
        // parsed.
        var pool = TranslationIdBuilderExtensions.CreateIdBuilderPool();
        var builder = pool.Get();
        nodes.ForEach(n => builder.Append(n));
        Assert.Equal(FieldCaptionId, builder.ToString());
        pool.Return(builder);
        // The pool never hands out a builder that still holds the text from its last use.
        Assert.Equal("", pool.Get().ToString());
    }

    [Fact]
    public void First_node_and_exactly_one_node()
    {
        var first = TranslationIdParser.parseFirstNode(FieldCaptionId);
        Assert.Equal((TranslationNodeKind.Table, "2328808854"), (first.Kind, first.Name));
        // The UTF-8 overload must give the same first node as the string overload.
        Assert.Equal("2328808854", TranslationIdParser.parseFirstNodeU8(System.Text.Encoding.UTF8.GetBytes(FieldCaptionId)).Name);
        Assert.Equal(TranslationNodeKind.Codeunit, TranslationIdParser.parseExactlyOneNode("Codeunit 42").Kind);
        // parseExactlyOneNode throws on an id that has more than one node.
        Assert.ThrowsAny<Exception>(() => TranslationIdParser.parseExactlyOneNode(FieldCaptionId));
        // parseFirstNode throws on a kind that has no name after it.
        Assert.ThrowsAny<Exception>(() => TranslationIdParser.parseFirstNode("Table"));
    }

    [Fact]
    public void Node_names_are_the_name_hashes_Business_Central_writes()
    {
        // A node name is the hash of the name in text form: "Caption" gives "2879900210", the same
        // value that appears as the Property name in the id above.
        Assert.Equal("2879900210", TranslationNodeHash.ofSpan("Caption"));
        Assert.Equal("1295455071", TranslationNodeHash.ofSpan("ToolTip"));
        var node = TranslationNodeId.TryFromNameRef(new ObjectReference(ObjectType.Table, Reference.NewName("Caption"))).Value;
        Assert.Equal((TranslationNodeKind.Table, "2879900210"), (node.Kind, node.Name));
        Assert.Equal("2879900210", TranslationObjectReferenceExtensions.TryGetNodeName(new ObjectReference(ObjectType.Table, Reference.NewName("Caption"))).Value);
        // Only a reference by name gets a node. A reference by numeric id gives none.
        Assert.True(TranslationNodeId.TryFromNameRef(new ObjectReference(ObjectType.Table, Reference.NewId(18))).IsNone);
        // An Interface reference gives no node even when it is named.
        Assert.True(TranslationNodeId.TryFromNameRef(new ObjectReference(ObjectType.Interface, Reference.NewName("Caption"))).IsNone);
    }

    [Fact]
    public void Notes_order_by_from_priority_annotates_then_text()
    {
        // Builds a note with only from and priority set.
        static XliffNote Note(string from, int priority) => new(FSharpValueOption<string>.NewValueSome(from), FSharpValueOption<int>.NewValueSome(priority), default, default);
        // The from value decides first. "Developer" sorts before "Xliff Generator" even though its
        // priority is higher.
        Assert.True(Note("Developer", 2).CompareTo(Note("Xliff Generator", 1)) < 0);
        // When from is equal, the higher priority sorts later.
        Assert.True(Note("Developer", 3).CompareTo(Note("Developer", 2)) > 0);
        Assert.Equal(0, Note("Developer", 2).CompareTo(Note("Developer", 2)));
    }
}

public class XliffStreamingParserTests
{
    const string Xlf = """
        <?xml version="1.0" encoding="utf-8"?>
        <xliff version="1.2" xmlns="urn:oasis:names:tc:xliff:document:1.2">
          <file datatype="xml" source-language="en-US" target-language="da-DK" original="My App">
            <body>
              <group id="body">
                <trans-unit id="Table 2328808854 - Property 2879900210" size-unit="char" translate="yes" xml:space="preserve">
                  <source>Customer &amp; Vendor</source>
                  <target state="translated">Debitor &amp; Kreditor</target>
                  <note from="Developer" annotates="general" priority="2"></note>
                  <note from="Xliff Generator" annotates="general" priority="3">Table Customer - Property Caption</note>
                </trans-unit>
                <trans-unit id="Codeunit 1 - Method 2 - NamedType 3" size-unit="char">
                  <note from="Xliff Generator" annotates="general" priority="3">no source</note>
                </trans-unit>
                <trans-unit id="Page 4 - Property 2879900210" size-unit="char">
                  <source>Untranslated</source>
                </trans-unit>
              </group>
            </body>
          </file>
        </xliff>
        """;

    /// <summary>
    /// The parser reads from a file stream, so each test writes its text to a new temporary file.
    /// </summary>
    static string TempXlf(string text)
    {
        var path = System.IO.Path.GetTempFileName();
        System.IO.File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Reads every unit into a list by running the async sequence to completion. The temporary file
    /// is deleted even when parsing throws.
    /// </summary>
    static List<XliffTranslationUnitParseResult> ReadUnits(string text)
    {
        var path = TempXlf(text);
        try
        {
            using var stream = System.IO.File.OpenRead(path);
            var units = XliffStreamingParser.parseTranslationUnitsAsync(stream, new TranslationSearchOptions());
            return FSharpAsync.RunSynchronously(FSharp.Control.AsyncSeq.toListAsync(units), null, null).ToList();
        }
        finally { System.IO.File.Delete(path); }
    }

    [Fact]
    public void Units_stream_with_source_target_and_notes_and_a_malformed_unit_is_reported()
    {
        var units = ReadUnits(Xlf);
        Assert.Equal(3, units.Count);

        var first = Assert.IsType<XliffTranslationUnitParseResult.Parsed>(units[0]);
        Assert.Equal("Table 2328808854 - Property 2879900210", first.Id);
        // Entities are decoded, so "&amp;" becomes "&".
        Assert.Equal("Customer & Vendor", first.Source);
        Assert.Equal("Debitor & Kreditor", first.Target.Value);
        Assert.Equal(2, first.Notes.Length);
        Assert.Equal(("Xliff Generator", 3, "general", "Table Customer - Property Caption"),
            (first.Notes[1].From.Value, first.Notes[1].Priority.Value, first.Notes[1].Annotates.Value, first.Notes[1].Text.Value));
        // An empty note element gives a note with no text.
        Assert.True(first.Notes[0].Text.IsNone);

        var malformed = Assert.IsType<XliffTranslationUnitParseResult.Malformed>(units[1]);
        Assert.Equal("Codeunit 1 - Method 2 - NamedType 3", malformed.Id.Value);
        Assert.Contains("without source", malformed.Message);
        Assert.Equal(12, malformed.Line);

        var untranslated = Assert.IsType<XliffTranslationUnitParseResult.Parsed>(units[2]);
        Assert.True(untranslated.Target.IsNone);
    }

    [Fact]
    public void Broken_xml_ends_the_stream_with_a_malformed_result()
    {
        // With the closing target tag removed the XML is no longer well formed, so the first unit
        // fails and nothing follows it.
        var units = ReadUnits(Xlf.Replace("</target>", ""));
        Assert.True(Assert.Single(units).IsMalformed);
    }

    [Fact]
    public void Document_metadata_is_read_from_the_file_element()
    {
        // The source-language attribute is removed, yet the source language still reads as
        // "en-US", so the parser supplies that value when the attribute is absent.
        var path = TempXlf(Xlf.Replace("source-language=\"en-US\" ", ""));
        try
        {
            using var stream = System.IO.File.OpenRead(path);
            var doc = FSharpAsync.RunSynchronously(XliffStreamingParser.loadDocumentMetadataFromStreamAsync(stream, AcceptedOriginals.All, AcceptedLanguages.All, AcceptedLanguages.All), null, null);
            Assert.Equal(("My App", "en-US", "da-DK"), (doc.Original, doc.SourceLanguage.Name, doc.TargetLanguage.Name));
            // Loading the metadata leaves the caller's stream open.
            Assert.True(stream.CanRead);
        }
        finally { System.IO.File.Delete(path); }
    }
}
