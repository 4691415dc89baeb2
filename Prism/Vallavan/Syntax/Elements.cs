// Part of the AL syntax tree; F# union/record shapes as the callers use them.
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.Syntax;

// An AL object declaration, one case per object kind.
[Serializable]
public partial class AlObject
{
    /// <summary>
    /// The integer codes of the twenty object cases, 0 through 19. Nothing ties these constants to
    /// the cases automatically. Each nested constructor passes its own literal to base(...), and
    /// the objectType switch below matches the same literals. Renumbering therefore means changing
    /// the constant, the constructor call and the switch arm together, or Tag, Tags and objectType
    /// will disagree.
    /// </summary>
    public static class Tags
    {
        public const int Table = 0;
        public const int TableExtension = 1;
        public const int Page = 2;
        public const int PageExtension = 3;
        public const int Report = 4;
        public const int ReportExtension = 5;
        public const int Codeunit = 6;
        public const int XmlPort = 7;
        public const int Query = 8;
        public const int ControlAddIn = 9;
        public const int Enum = 10;
        public const int EnumExtension = 11;
        public const int PageCustomization = 12;
        public const int Profile = 13;
        public const int ProfileExtension = 14;
        public const int PermissionSet = 15;
        public const int PermissionSetExtension = 16;
        public const int Entitlement = 17;
        public const int DotNet = 18;
        public const int Interface = 19;
    }
    /// <summary>
    /// The case code, written once by the constructor and never reassigned. Equals checks it before
    /// any payload, so instances of different cases are unequal even when their payloads would
    /// compare equal. GetHashCode mixes it in, so different cases with equal-looking payloads still
    /// tend to hash apart.
    /// </summary>
    internal readonly int _tag;
    public int Tag => _tag;
    /// <summary>
    /// Internal, so only types in this assembly can derive. Outside code gets instances only
    /// through the static New factories, and each of those sets the tag through its case's own
    /// constructor.
    /// </summary>
    internal AlObject(int tag) { _tag = tag; }
    /// <summary>
    /// Runs three checks in order and stops at the first failure: the other object must be an
    /// AlObject (null fails here), it must carry the same tag, and the case's FieldsEqual must
    /// accept the payloads. The == operator is not overloaded, so it still compares references; use
    /// Equals to compare two separately built trees.
    /// </summary>
    public override bool Equals(object obj) => obj is AlObject u && u._tag == _tag && FieldsEqual(u);
    /// <summary>
    /// Combines the tag with the case's payload hash. System.HashCode uses a per-process random
    /// seed, so these values change between runs and must not be stored or compared across
    /// processes. A field added to a case's FieldsEqual must also go into its FieldsHash, or equal
    /// objects could hash differently and break dictionary and set lookups.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    /// <summary>
    /// Default for a case without payload, where the tag check in Equals has already decided the
    /// result. All twenty AlObject cases below override it.
    /// </summary>
    internal virtual bool FieldsEqual(AlObject o) => true;
    /// <summary>
    /// Default payload hash, paired with the default FieldsEqual. A case that keeps the base
    /// FieldsEqual should keep this too, so that equal objects hash alike.
    /// </summary>
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Builds the table case and returns it typed as the base class, so callers dispatch on Tag or
    /// on the nested type. item1 is the number read by id, item2 the name read by name, and item4
    /// the positions read by positions. item3 bundles the properties, the fields section, the keys
    /// section, an optional field groups section (an F# None is null) and a trailing tuple of var
    /// sections, a ProcedureDeclaration and an EventDeclaration with positions.
    /// </summary>
    public static AlObject NewTable(int item1, string item2, Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3, ImmutableArray<Position> item4) => new Table(item1, item2, item3, item4);
    /// <summary>
    /// Tag 0. The trailing tuple inside item3, typed
    /// Tuple&lt;FSharpList&lt;VariableDeclarations&gt;, ProcedureDeclaration, EventDeclaration,
    /// ImmutableArray&lt;Position&gt;&gt;, recurs unchanged in the table, table extension, page,
    /// page extension, report, report extension, codeunit, xmlport and query cases. Code that walks
    /// it can be shared across those nine cases.
    /// </summary>
    [Serializable] public class Table : AlObject
    {
        /// <summary>
        /// Readonly and internal. The switches at the end of the base class read these fields
        /// directly, while code outside the assembly goes through the Item properties.
        /// </summary>
        internal readonly int item1; internal readonly string item2; internal readonly Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3; internal readonly ImmutableArray<Position> item4;
        public int Item1 => this.item1; public string Item2 => this.item2; public Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        /// <summary>
        /// Passes 0 to the base, matching Tags.Table and the first arm of objectType. No argument
        /// is checked, so a null name or a default ImmutableArray is stored exactly as given.
        /// </summary>
        internal Table(int item1, string item2, Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3, ImmutableArray<Position> item4) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        /// <summary>
        /// Requires the other payload to be a Table, then hands each field pair to
        /// SyntaxEquality.Eq in declaration order. The &amp;&amp; chain stops at the first
        /// mismatch, so the large item3 tuple is only reached when the number and name have already
        /// passed.
        /// </summary>
        internal override bool FieldsEqual(AlObject o) => o is Table x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        /// <summary>
        /// Feeds the four field hashes to HashCode in the same order that FieldsEqual compares
        /// them. HashCode.Add is order sensitive, so swapping two Add calls changes every hash
        /// value without changing equality.
        /// </summary>
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Extension case. It has the table case's shape plus an ObjectReference target in item3,
    /// inserted before the body tuple. This moves the positions from item4 to item5, and the id,
    /// name and positions switches at the end of the class account for that shift.
    /// </summary>
    public static AlObject NewTableExtension(int item1, string item2, ObjectReference item3, Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item4, ImmutableArray<Position> item5) => new TableExtension(item1, item2, item3, item4, item5);
    /// <summary>
    /// Tag 1. The body tuple has the same element types as the table case, so one routine can read
    /// both. The Fields list inside it holds Field values, whose union allows Modification entries
    /// as well as definitions.
    /// </summary>
    [Serializable] public class TableExtension : AlObject
    {
        internal readonly int item1; internal readonly string item2; internal readonly ObjectReference item3; internal readonly Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item4; internal readonly ImmutableArray<Position> item5;
        public int Item1 => this.item1; public string Item2 => this.item2; public ObjectReference Item3 => this.item3; public Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        /// <summary>
        /// Passes 1, matching Tags.TableExtension; the positions land in item5, which is what
        /// positions returns for this case.
        /// </summary>
        internal TableExtension(int item1, string item2, ObjectReference item3, Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item4, ImmutableArray<Position> item5) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        /// <summary>
        /// Compares all five fields including the referenced object in item3, so two extensions
        /// with identical bodies but different targets are unequal.
        /// </summary>
        internal override bool FieldsEqual(AlObject o) => o is TableExtension x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Page case. item3 holds the page properties, then optional layout, actions and views
    /// sections, then the shared body tuple. Each section is an F# option in which None is null, so
    /// test it for null or use FSharpOption&lt;T&gt;.get_IsSome before reading Value.
    /// </summary>
    public static AlObject NewPage(int item1, string item2, Tuple<Property, FSharpOption<PageLayout>, FSharpOption<PageActions>, FSharpOption<PageViews>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3, ImmutableArray<Position> item4) => new Page(item1, item2, item3, item4);
    /// <summary>
    /// Tag 2; the three optional sections sit in Item2, Item3 and Item4 of the item3 tuple, and the
    /// body tuple in Item5.
    /// </summary>
    [Serializable] public class Page : AlObject
    {
        internal readonly int item1; internal readonly string item2; internal readonly Tuple<Property, FSharpOption<PageLayout>, FSharpOption<PageActions>, FSharpOption<PageViews>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3; internal readonly ImmutableArray<Position> item4;
        public int Item1 => this.item1; public string Item2 => this.item2; public Tuple<Property, FSharpOption<PageLayout>, FSharpOption<PageActions>, FSharpOption<PageViews>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        /// <summary>
        /// Passes 2, matching Tags.Page.
        /// </summary>
        internal Page(int item1, string item2, Tuple<Property, FSharpOption<PageLayout>, FSharpOption<PageActions>, FSharpOption<PageViews>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3, ImmutableArray<Position> item4) : base(2) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(AlObject o) => o is Page x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Page extension. It is like the page case, but with an ObjectReference target in item3 and
    /// the extension forms of layout, actions and views. The lists in those forms hold change
    /// entries (add, move, modify) rather than plain controls, actions and views.
    /// </summary>
    public static AlObject NewPageExtension(int item1, string item2, ObjectReference item3, Tuple<Property, FSharpOption<PageExtensionLayout>, FSharpOption<PageExtensionActions>, FSharpOption<PageExtensionViews>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item4, ImmutableArray<Position> item5) => new PageExtension(item1, item2, item3, item4, item5);
    /// <summary>
    /// Tag 3; positions are in item5 because of the inserted target.
    /// </summary>
    [Serializable] public class PageExtension : AlObject
    {
        internal readonly int item1; internal readonly string item2; internal readonly ObjectReference item3; internal readonly Tuple<Property, FSharpOption<PageExtensionLayout>, FSharpOption<PageExtensionActions>, FSharpOption<PageExtensionViews>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item4; internal readonly ImmutableArray<Position> item5;
        public int Item1 => this.item1; public string Item2 => this.item2; public ObjectReference Item3 => this.item3; public Tuple<Property, FSharpOption<PageExtensionLayout>, FSharpOption<PageExtensionActions>, FSharpOption<PageExtensionViews>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal PageExtension(int item1, string item2, ObjectReference item3, Tuple<Property, FSharpOption<PageExtensionLayout>, FSharpOption<PageExtensionActions>, FSharpOption<PageExtensionViews>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item4, ImmutableArray<Position> item5) : base(3) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(AlObject o) => o is PageExtension x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Report case. item3 carries the properties, the dataset as a list of ReportDataItemElement
    /// trees, an optional request page, the labels, the layouts and the shared body tuple. That is
    /// six elements, a count it shares only with the report extension case.
    /// </summary>
    public static AlObject NewReport(int item1, string item2, Tuple<Property, FSharpList<ReportDataItemElement>, FSharpOption<RequestPage>, FSharpList<ReportLabel>, FSharpList<ReportLayout>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3, ImmutableArray<Position> item4) => new Report(item1, item2, item3, item4);
    /// <summary>
    /// Tag 4; the body tuple is Item6 of item3 here rather than Item5 as in the table and page
    /// cases.
    /// </summary>
    [Serializable] public class Report : AlObject
    {
        internal readonly int item1; internal readonly string item2; internal readonly Tuple<Property, FSharpList<ReportDataItemElement>, FSharpOption<RequestPage>, FSharpList<ReportLabel>, FSharpList<ReportLayout>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3; internal readonly ImmutableArray<Position> item4;
        public int Item1 => this.item1; public string Item2 => this.item2; public Tuple<Property, FSharpList<ReportDataItemElement>, FSharpOption<RequestPage>, FSharpList<ReportLabel>, FSharpList<ReportLayout>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Report(int item1, string item2, Tuple<Property, FSharpList<ReportDataItemElement>, FSharpOption<RequestPage>, FSharpList<ReportLabel>, FSharpList<ReportLayout>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3, ImmutableArray<Position> item4) : base(4) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(AlObject o) => o is Report x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Report extension. Its dataset list holds ReportDataItemChange entries instead of data items,
    /// and an ObjectReference target sits in item3, so positions are in item5.
    /// </summary>
    public static AlObject NewReportExtension(int item1, string item2, ObjectReference item3, Tuple<Property, FSharpList<ReportDataItemChange>, FSharpOption<RequestPage>, FSharpList<ReportLabel>, FSharpList<ReportLayout>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item4, ImmutableArray<Position> item5) => new ReportExtension(item1, item2, item3, item4, item5);
    /// <summary>
    /// Tag 5.
    /// </summary>
    [Serializable] public class ReportExtension : AlObject
    {
        internal readonly int item1; internal readonly string item2; internal readonly ObjectReference item3; internal readonly Tuple<Property, FSharpList<ReportDataItemChange>, FSharpOption<RequestPage>, FSharpList<ReportLabel>, FSharpList<ReportLayout>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item4; internal readonly ImmutableArray<Position> item5;
        public int Item1 => this.item1; public string Item2 => this.item2; public ObjectReference Item3 => this.item3; public Tuple<Property, FSharpList<ReportDataItemChange>, FSharpOption<RequestPage>, FSharpList<ReportLabel>, FSharpList<ReportLayout>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal ReportExtension(int item1, string item2, ObjectReference item3, Tuple<Property, FSharpList<ReportDataItemChange>, FSharpOption<RequestPage>, FSharpList<ReportLabel>, FSharpList<ReportLayout>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item4, ImmutableArray<Position> item5) : base(5) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(AlObject o) => o is ReportExtension x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Codeunit. item3 is a list of object references, and item4 pairs the properties directly with
    /// the shared body tuple, with no section between them.
    /// </summary>
    public static AlObject NewCodeunit(int item1, string item2, FSharpList<ObjectReference> item3, Tuple<Property, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item4, ImmutableArray<Position> item5) => new Codeunit(item1, item2, item3, item4, item5);
    /// <summary>
    /// Tag 6. objectType maps it to ObjectType.Codeunit, and id, name and positions read item1,
    /// item2 and item5.
    /// </summary>
    [Serializable] public class Codeunit : AlObject
    {
        internal readonly int item1; internal readonly string item2; internal readonly FSharpList<ObjectReference> item3; internal readonly Tuple<Property, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item4; internal readonly ImmutableArray<Position> item5;
        public int Item1 => this.item1; public string Item2 => this.item2; public FSharpList<ObjectReference> Item3 => this.item3; public Tuple<Property, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal Codeunit(int item1, string item2, FSharpList<ObjectReference> item3, Tuple<Property, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item4, ImmutableArray<Position> item5) : base(6) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(AlObject o) => o is Codeunit x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    /// <summary>
    /// XmlPort. item3 holds the schema as a list of XmlPortNode trees, an optional request page and
    /// the shared body tuple.
    /// </summary>
    public static AlObject NewXmlPort(int item1, string item2, Tuple<Property, FSharpList<XmlPortNode>, FSharpOption<RequestPage>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3, ImmutableArray<Position> item4) => new XmlPort(item1, item2, item3, item4);
    /// <summary>
    /// Tag 7; the request page uses the same RequestPage type as reports.
    /// </summary>
    [Serializable] public class XmlPort : AlObject
    {
        internal readonly int item1; internal readonly string item2; internal readonly Tuple<Property, FSharpList<XmlPortNode>, FSharpOption<RequestPage>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3; internal readonly ImmutableArray<Position> item4;
        public int Item1 => this.item1; public string Item2 => this.item2; public Tuple<Property, FSharpList<XmlPortNode>, FSharpOption<RequestPage>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal XmlPort(int item1, string item2, Tuple<Property, FSharpList<XmlPortNode>, FSharpOption<RequestPage>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3, ImmutableArray<Position> item4) : base(7) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(AlObject o) => o is XmlPort x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Query. item3 holds a list of QueryElement trees between the properties and the shared body
    /// tuple.
    /// </summary>
    public static AlObject NewQuery(int item1, string item2, Tuple<Property, FSharpList<QueryElement>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3, ImmutableArray<Position> item4) => new Query(item1, item2, item3, item4);
    /// <summary>
    /// Tag 8.
    /// </summary>
    [Serializable] public class Query : AlObject
    {
        internal readonly int item1; internal readonly string item2; internal readonly Tuple<Property, FSharpList<QueryElement>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3; internal readonly ImmutableArray<Position> item4;
        public int Item1 => this.item1; public string Item2 => this.item2; public Tuple<Property, FSharpList<QueryElement>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Query(int item1, string item2, Tuple<Property, FSharpList<QueryElement>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> item3, ImmutableArray<Position> item4) : base(8) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(AlObject o) => o is Query x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Control add-in. It has no object number, so id returns null for it, and item1 is a plain
    /// string name. item2 holds the properties, an EventDeclaration and a ProcedureDeclaration in
    /// that order, which reverses the procedure-then-event order of the shared body tuple.
    /// </summary>
    public static AlObject NewControlAddIn(string item1, Tuple<Property, EventDeclaration, ProcedureDeclaration> item2, ImmutableArray<Position> item3) => new ControlAddIn(item1, item2, item3);
    /// <summary>
    /// Tag 9; the only AlObject case whose EventDeclaration is not inside the shared body tuple.
    /// </summary>
    [Serializable] public class ControlAddIn : AlObject
    {
        internal readonly string item1; internal readonly Tuple<Property, EventDeclaration, ProcedureDeclaration> item2; internal readonly ImmutableArray<Position> item3;
        public string Item1 => this.item1; public Tuple<Property, EventDeclaration, ProcedureDeclaration> Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal ControlAddIn(string item1, Tuple<Property, EventDeclaration, ProcedureDeclaration> item2, ImmutableArray<Position> item3) : base(9) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(AlObject o) => o is ControlAddIn x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Enum. It holds a number, a name and a list of object references, then item4 pairs the
    /// properties with the list of values. There is no slot for variables, procedures or events.
    /// </summary>
    public static AlObject NewEnum(int item1, string item2, FSharpList<ObjectReference> item3, Tuple<Property, FSharpList<EnumValue>> item4, ImmutableArray<Position> item5) => new Enum(item1, item2, item3, item4, item5);
    /// <summary>
    /// Tag 10. Inside AlObject the simple name Enum binds to this nested class and hides
    /// System.Enum, so code in this class must write System.Enum when it means the framework type.
    /// </summary>
    [Serializable] public class Enum : AlObject
    {
        internal readonly int item1; internal readonly string item2; internal readonly FSharpList<ObjectReference> item3; internal readonly Tuple<Property, FSharpList<EnumValue>> item4; internal readonly ImmutableArray<Position> item5;
        public int Item1 => this.item1; public string Item2 => this.item2; public FSharpList<ObjectReference> Item3 => this.item3; public Tuple<Property, FSharpList<EnumValue>> Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal Enum(int item1, string item2, FSharpList<ObjectReference> item3, Tuple<Property, FSharpList<EnumValue>> item4, ImmutableArray<Position> item5) : base(10) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(AlObject o) => o is Enum x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Enum extension. A single ObjectReference target replaces the enum's list, followed by the
    /// same pair of properties and values.
    /// </summary>
    public static AlObject NewEnumExtension(int item1, string item2, ObjectReference item3, Tuple<Property, FSharpList<EnumValue>> item4, ImmutableArray<Position> item5) => new EnumExtension(item1, item2, item3, item4, item5);
    /// <summary>
    /// Tag 11.
    /// </summary>
    [Serializable] public class EnumExtension : AlObject
    {
        internal readonly int item1; internal readonly string item2; internal readonly ObjectReference item3; internal readonly Tuple<Property, FSharpList<EnumValue>> item4; internal readonly ImmutableArray<Position> item5;
        public int Item1 => this.item1; public string Item2 => this.item2; public ObjectReference Item3 => this.item3; public Tuple<Property, FSharpList<EnumValue>> Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        /// <summary>
        /// Passes 11; id returns item1 and positions item5, just as for the enum case.
        /// </summary>
        internal EnumExtension(int item1, string item2, ObjectReference item3, Tuple<Property, FSharpList<EnumValue>> item4, ImmutableArray<Position> item5) : base(11) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(AlObject o) => o is EnumExtension x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Page customization. It has no number, so id is null. item1 is the name and item2 the
    /// customized page. item3 carries the properties and the three optional extension sections
    /// without the shared body tuple, so this case holds no variables, procedures or events.
    /// </summary>
    public static AlObject NewPageCustomization(string item1, ObjectReference item2, Tuple<Property, FSharpOption<PageExtensionLayout>, FSharpOption<PageExtensionActions>, FSharpOption<PageExtensionViews>> item3, ImmutableArray<Position> item4) => new PageCustomization(item1, item2, item3, item4);
    /// <summary>
    /// Tag 12.
    /// </summary>
    [Serializable] public class PageCustomization : AlObject
    {
        internal readonly string item1; internal readonly ObjectReference item2; internal readonly Tuple<Property, FSharpOption<PageExtensionLayout>, FSharpOption<PageExtensionActions>, FSharpOption<PageExtensionViews>> item3; internal readonly ImmutableArray<Position> item4;
        public string Item1 => this.item1; public ObjectReference Item2 => this.item2; public Tuple<Property, FSharpOption<PageExtensionLayout>, FSharpOption<PageExtensionActions>, FSharpOption<PageExtensionViews>> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal PageCustomization(string item1, ObjectReference item2, Tuple<Property, FSharpOption<PageExtensionLayout>, FSharpOption<PageExtensionActions>, FSharpOption<PageExtensionViews>> item3, ImmutableArray<Position> item4) : base(12) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(AlObject o) => o is PageCustomization x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Profile. It holds only a name, one Property and positions; id is null.
    /// </summary>
    public static AlObject NewProfile(string item1, Property item2, ImmutableArray<Position> item3) => new Profile(item1, item2, item3);
    /// <summary>
    /// Tag 13.
    /// </summary>
    [Serializable] public class Profile : AlObject
    {
        internal readonly string item1; internal readonly Property item2; internal readonly ImmutableArray<Position> item3;
        public string Item1 => this.item1; public Property Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal Profile(string item1, Property item2, ImmutableArray<Position> item3) : base(13) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(AlObject o) => o is Profile x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Profile extension. It adds the extended profile as item2 between the name and the
    /// properties, which pushes positions to item4.
    /// </summary>
    public static AlObject NewProfileExtension(string item1, ObjectReference item2, Property item3, ImmutableArray<Position> item4) => new ProfileExtension(item1, item2, item3, item4);
    /// <summary>
    /// Tag 14.
    /// </summary>
    [Serializable] public class ProfileExtension : AlObject
    {
        internal readonly string item1; internal readonly ObjectReference item2; internal readonly Property item3; internal readonly ImmutableArray<Position> item4;
        public string Item1 => this.item1; public ObjectReference Item2 => this.item2; public Property Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal ProfileExtension(string item1, ObjectReference item2, Property item3, ImmutableArray<Position> item4) : base(14) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(AlObject o) => o is ProfileExtension x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Permission set. It is numbered, so id returns item1. Its content is a single Property, which
    /// can be a Properties list holding several entries.
    /// </summary>
    public static AlObject NewPermissionSet(int item1, string item2, Property item3, ImmutableArray<Position> item4) => new PermissionSet(item1, item2, item3, item4);
    /// <summary>
    /// Tag 15.
    /// </summary>
    [Serializable] public class PermissionSet : AlObject
    {
        internal readonly int item1; internal readonly string item2; internal readonly Property item3; internal readonly ImmutableArray<Position> item4;
        public int Item1 => this.item1; public string Item2 => this.item2; public Property Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal PermissionSet(int item1, string item2, Property item3, ImmutableArray<Position> item4) : base(15) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(AlObject o) => o is PermissionSet x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Permission set extension. Its fields are the number, the name, the extended set, the
    /// properties and the positions, in that order.
    /// </summary>
    public static AlObject NewPermissionSetExtension(int item1, string item2, ObjectReference item3, Property item4, ImmutableArray<Position> item5) => new PermissionSetExtension(item1, item2, item3, item4, item5);
    /// <summary>
    /// Tag 16.
    /// </summary>
    [Serializable] public class PermissionSetExtension : AlObject
    {
        internal readonly int item1; internal readonly string item2; internal readonly ObjectReference item3; internal readonly Property item4; internal readonly ImmutableArray<Position> item5;
        public int Item1 => this.item1; public string Item2 => this.item2; public ObjectReference Item3 => this.item3; public Property Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal PermissionSetExtension(int item1, string item2, ObjectReference item3, Property item4, ImmutableArray<Position> item5) : base(16) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(AlObject o) => o is PermissionSetExtension x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Entitlement. It holds a name, one Property and positions; id is null.
    /// </summary>
    public static AlObject NewEntitlement(string item1, Property item2, ImmutableArray<Position> item3) => new Entitlement(item1, item2, item3);
    /// <summary>
    /// Tag 17.
    /// </summary>
    [Serializable] public class Entitlement : AlObject
    {
        internal readonly string item1; internal readonly Property item2; internal readonly ImmutableArray<Position> item3;
        public string Item1 => this.item1; public Property Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal Entitlement(string item1, Property item2, ImmutableArray<Position> item3) : base(17) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(AlObject o) => o is Entitlement x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// DotNet. It holds a list of assemblies and positions, with no number and no name. id returns
    /// null, and name falls through to its default arm and returns the empty string.
    /// </summary>
    public static AlObject NewDotNet(FSharpList<DotNetAssembly> item1, ImmutableArray<Position> item2) => new DotNet(item1, item2);
    /// <summary>
    /// Tag 18; its positions are item2, the lowest index of any case.
    /// </summary>
    [Serializable] public class DotNet : AlObject
    {
        internal readonly FSharpList<DotNetAssembly> item1; internal readonly ImmutableArray<Position> item2;
        public FSharpList<DotNetAssembly> Item1 => this.item1; public ImmutableArray<Position> Item2 => this.item2;
        internal DotNet(FSharpList<DotNetAssembly> item1, ImmutableArray<Position> item2) : base(18) { this.item1 = item1; this.item2 = item2; }
        internal override bool FieldsEqual(AlObject o) => o is DotNet x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Interface. It holds a name, a list of object references, and a pair of properties and a
    /// ProcedureDeclaration, with no variables or events; id is null.
    /// </summary>
    public static AlObject NewInterface(string item1, FSharpList<ObjectReference> item2, Tuple<Property, ProcedureDeclaration> item3, ImmutableArray<Position> item4) => new Interface(item1, item2, item3, item4);
    /// <summary>
    /// Tag 19, the highest code in Tags.
    /// </summary>
    [Serializable] public class Interface : AlObject
    {
        internal readonly string item1; internal readonly FSharpList<ObjectReference> item2; internal readonly Tuple<Property, ProcedureDeclaration> item3; internal readonly ImmutableArray<Position> item4;
        public string Item1 => this.item1; public FSharpList<ObjectReference> Item2 => this.item2; public Tuple<Property, ProcedureDeclaration> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Interface(string item1, FSharpList<ObjectReference> item2, Tuple<Property, ProcedureDeclaration> item3, ImmutableArray<Position> item4) : base(19) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(AlObject o) => o is Interface x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Maps the tag to ObjectType using literals that mirror Tags. For example, an object built by
    /// NewCodeunit has tag 6 and yields ObjectType.Codeunit. A tag outside 0 to 19 yields
    /// ObjectType.Implicit, and no constructor in this class produces such a tag.
    /// </summary>
    internal ObjectType objectType => Tag switch { 0 => ObjectType.Table, 1 => ObjectType.TableExtension, 2 => ObjectType.Page, 3 => ObjectType.PageExtension, 4 => ObjectType.Report, 5 => ObjectType.ReportExtension, 6 => ObjectType.Codeunit, 7 => ObjectType.XmlPort, 8 => ObjectType.Query, 9 => ObjectType.ControlAddIn, 10 => ObjectType.Enum, 11 => ObjectType.EnumExtension, 12 => ObjectType.PageCustomization, 13 => ObjectType.Profile, 14 => ObjectType.ProfileExtension, 15 => ObjectType.PermissionSet, 16 => ObjectType.PermissionSetExtension, 17 => ObjectType.Entitlement, 18 => ObjectType.DotNet, 19 => ObjectType.Interface, _ => ObjectType.Implicit };
    /// <summary>
    /// Returns the object number, or null for the seven cases that carry none: control add-in, page
    /// customization, profile, profile extension, entitlement, dotnet and interface. Each of the
    /// thirteen numbered cases keeps its number in item1. A new numbered case must be listed here
    /// explicitly, or it falls to the null arm.
    /// </summary>
    internal int? id => this switch { Table x => x.item1, TableExtension x => x.item1, Page x => x.item1, PageExtension x => x.item1, Report x => x.item1, ReportExtension x => x.item1, Codeunit x => x.item1, XmlPort x => x.item1, Query x => x.item1, Enum x => x.item1, EnumExtension x => x.item1, PermissionSet x => x.item1, PermissionSetExtension x => x.item1, _ => null };
    /// <summary>
    /// Matches on the runtime case, not on the tag. Numbered cases keep the name in item2 and
    /// unnumbered ones in item1. DotNet, and any case not listed, gets the empty string. For
    /// NewCodeunit(5, "Post", ...) this returns "Post", and id returns 5.
    /// </summary>
    internal string name => this switch { Table x => x.item2, TableExtension x => x.item2, Page x => x.item2, PageExtension x => x.item2, Report x => x.item2, ReportExtension x => x.item2, Codeunit x => x.item2, XmlPort x => x.item2, Query x => x.item2, ControlAddIn x => x.item1, Enum x => x.item2, EnumExtension x => x.item2, PageCustomization x => x.item1, Profile x => x.item1, ProfileExtension x => x.item1, PermissionSet x => x.item2, PermissionSetExtension x => x.item2, Entitlement x => x.item1, Interface x => x.item1, _ => "" };
    /// <summary>
    /// Positions always sit in a case's last field, so the index follows its arity. It is item4 for
    /// table, page, report, xmlport, query, page customization, profile extension, permission set
    /// and interface. It is item5 for the table, page, report, enum and permission set extensions,
    /// codeunit and enum. It is item3 for control add-in, profile and entitlement, and item2 for
    /// dotnet. Empty is returned only for an unlisted subclass.
    /// </summary>
    internal ImmutableArray<Position> positions => this switch { Table x => x.item4, TableExtension x => x.item5, Page x => x.item4, PageExtension x => x.item5, Report x => x.item4, ReportExtension x => x.item5, Codeunit x => x.item5, XmlPort x => x.item4, Query x => x.item4, ControlAddIn x => x.item3, Enum x => x.item5, EnumExtension x => x.item5, PageCustomization x => x.item4, Profile x => x.item3, ProfileExtension x => x.item4, PermissionSet x => x.item4, PermissionSetExtension x => x.item5, Entitlement x => x.item3, DotNet x => x.item2, Interface x => x.item4, _ => ImmutableArray<Position>.Empty };
}

// A property (Name = value), one case per kind of value; Properties is a property list (of an object or element).
[Serializable]
public partial class Property
{
    /// <summary>
    /// Codes 0 to 35 for the property cases. Cases 0 to 34 each wrap a Tuple whose first element is
    /// an Identifier, the Name of the Name = value form, while case 35 wraps a list of properties
    /// instead. Each constructor passes its own literal to the base, so the constants and the
    /// literals must be kept equal by hand.
    /// </summary>
    public static class Tags
    {
        public const int BooleanProperty = 0;
        public const int StringLiteralProperty = 1;
        public const int EnumLiteralProperty = 2;
        public const int IntegerProperty = 3;
        public const int DecimalPlacesProperty = 4;
        public const int LabelProperty = 5;
        public const int MultiLanguageProperty = 6;
        public const int ReferenceProperty = 7;
        public const int ObjectReferenceProperty = 8;
        public const int CommaSeparatedReferencesProperty = 9;
        public const int CommaSeparatedFieldsProperty = 10;
        public const int CommaSeparatedEnumLiteralsProperty = 11;
        public const int CommaSeparatedStringsProperty = 12;
        public const int CommaSeparatedIdentifierOrLiteralProperty = 13;
        public const int IdentifierEqualsStringListProperty = 14;
        public const int LiteralProperty = 15;
        public const int LiteralOrEnumLiteralProperty = 16;
        public const int LabelOrEnumLiteralProperty = 17;
        public const int ClientSideBooleanExpressionProperty = 18;
        public const int IntegerExpressionProperty = 19;
        public const int StyleExpressionProperty = 20;
        public const int TextExpressionProperty = 21;
        public const int MemberReferenceProperty = 22;
        public const int PageFieldReferenceProperty = 23;
        public const int ImageProperty = 24;
        public const int OptionValuesProperty = 25;
        public const int TableRelationProperty = 26;
        public const int CalcFormulaProperty = 27;
        public const int DataItemLinkProperty = 28;
        public const int FiltersProperty = 29;
        public const int TableFilterProperty = 30;
        public const int TableViewProperty = 31;
        public const int OrderByProperty = 32;
        public const int PermissionProperty = 33;
        public const int InterfaceImplementationsProperty = 34;
        public const int Properties = 35;
    }
    /// <summary>
    /// Set once at construction. Equals compares it before the payloads, and that comparison is the
    /// only thing separating cases whose payload types are identical.
    /// </summary>
    internal readonly int _tag;
    public int Tag => _tag;
    /// <summary>
    /// Internal, so outside code creates properties only through the New factories below.
    /// </summary>
    internal Property(int tag) { _tag = tag; }
    /// <summary>
    /// The tag must match before FieldsEqual runs. This matters more here than in the other unions:
    /// nine cases (tags 15 to 23) all wrap Tuple&lt;Identifier, Expression&gt;, so a
    /// LiteralProperty and a TextExpressionProperty holding the same tuple are unequal only because
    /// their tags differ.
    /// </summary>
    public override bool Equals(object obj) => obj is Property u && u._tag == _tag && FieldsEqual(u);
    /// <summary>
    /// Tag plus payload hash. For the cases that share a payload type, mixing in the tag makes
    /// equal tuples under different tags hash differently in general, though collisions remain
    /// possible as with any hash.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    /// <summary>
    /// Used only by a case with no payload; every Property case below overrides it.
    /// </summary>
    internal virtual bool FieldsEqual(Property o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Boolean value case, holding the name and a bool. Like every single-payload case here, the
    /// factory stores the given tuple as is, with no checks.
    /// </summary>
    public static Property NewBooleanProperty(Tuple<Identifier, bool> item) => new BooleanProperty(item);
    [Serializable] public class BooleanProperty : Property
    {
        internal readonly Tuple<Identifier, bool> item;
        public Tuple<Identifier, bool> Item => this.item;
        internal BooleanProperty(Tuple<Identifier, bool> item) : base(0) { this.item = item; }
        /// <summary>
        /// One Eq call over the whole tuple, so the name and the value are compared together as a
        /// single item rather than field by field in this class.
        /// </summary>
        internal override bool FieldsEqual(Property o) => o is BooleanProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// String literal case; the value is a plain .NET string rather than an Expression.
    /// </summary>
    public static Property NewStringLiteralProperty(Tuple<Identifier, string> item) => new StringLiteralProperty(item);
    [Serializable] public class StringLiteralProperty : Property
    {
        internal readonly Tuple<Identifier, string> item;
        public Tuple<Identifier, string> Item => this.item;
        internal StringLiteralProperty(Tuple<Identifier, string> item) : base(1) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is StringLiteralProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Enum literal case; both the name and the value are Identifiers. ImageProperty (tag 24) has
    /// the same payload type, so only the tag tells the two apart.
    /// </summary>
    public static Property NewEnumLiteralProperty(Tuple<Identifier, Identifier> item) => new EnumLiteralProperty(item);
    [Serializable] public class EnumLiteralProperty : Property
    {
        internal readonly Tuple<Identifier, Identifier> item;
        public Tuple<Identifier, Identifier> Item => this.item;
        internal EnumLiteralProperty(Tuple<Identifier, Identifier> item) : base(2) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is EnumLiteralProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Integer case; the value is an int.
    /// </summary>
    public static Property NewIntegerProperty(Tuple<Identifier, int> item) => new IntegerProperty(item);
    [Serializable] public class IntegerProperty : Property
    {
        internal readonly Tuple<Identifier, int> item;
        public Tuple<Identifier, int> Item => this.item;
        internal IntegerProperty(Tuple<Identifier, int> item) : base(3) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is IntegerProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Decimal places case. The value is a pair of ints nested in the outer (name, value) tuple, so
    /// the two numbers are read as Item.Item2.Item1 and Item.Item2.Item2.
    /// </summary>
    public static Property NewDecimalPlacesProperty(Tuple<Identifier, Tuple<int, int>> item) => new DecimalPlacesProperty(item);
    [Serializable] public class DecimalPlacesProperty : Property
    {
        internal readonly Tuple<Identifier, Tuple<int, int>> item;
        public Tuple<Identifier, Tuple<int, int>> Item => this.item;
        internal DecimalPlacesProperty(Tuple<Identifier, Tuple<int, int>> item) : base(4) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is DecimalPlacesProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Label case. The value pairs the text with optional LabelAttributes. When that option is
    /// None, Item.Item2.Item2 is null, so check it before reading the attributes.
    /// </summary>
    public static Property NewLabelProperty(Tuple<Identifier, Tuple<string, FSharpOption<LabelAttributes>>> item) => new LabelProperty(item);
    [Serializable] public class LabelProperty : Property
    {
        internal readonly Tuple<Identifier, Tuple<string, FSharpOption<LabelAttributes>>> item;
        public Tuple<Identifier, Tuple<string, FSharpOption<LabelAttributes>>> Item => this.item;
        internal LabelProperty(Tuple<Identifier, Tuple<string, FSharpOption<LabelAttributes>>> item) : base(5) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is LabelProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Multi-language case. It holds a list of IdentifierEqualsString entries, each with its own
    /// optional identifier. IdentifierEqualsStringListProperty (tag 14) carries exactly the same
    /// payload type.
    /// </summary>
    public static Property NewMultiLanguageProperty(Tuple<Identifier, FSharpList<IdentifierEqualsString>> item) => new MultiLanguageProperty(item);
    [Serializable] public class MultiLanguageProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<IdentifierEqualsString>> item;
        public Tuple<Identifier, FSharpList<IdentifierEqualsString>> Item => this.item;
        internal MultiLanguageProperty(Tuple<Identifier, FSharpList<IdentifierEqualsString>> item) : base(6) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is MultiLanguageProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Reference case, holding a single Reference value.
    /// </summary>
    public static Property NewReferenceProperty(Tuple<Identifier, Reference> item) => new ReferenceProperty(item);
    [Serializable] public class ReferenceProperty : Property
    {
        internal readonly Tuple<Identifier, Reference> item;
        public Tuple<Identifier, Reference> Item => this.item;
        internal ReferenceProperty(Tuple<Identifier, Reference> item) : base(7) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is ReferenceProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Object reference case, holding a single ObjectReference value.
    /// </summary>
    public static Property NewObjectReferenceProperty(Tuple<Identifier, ObjectReference> item) => new ObjectReferenceProperty(item);
    [Serializable] public class ObjectReferenceProperty : Property
    {
        internal readonly Tuple<Identifier, ObjectReference> item;
        public Tuple<Identifier, ObjectReference> Item => this.item;
        internal ObjectReferenceProperty(Tuple<Identifier, ObjectReference> item) : base(8) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is ObjectReferenceProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Holds a list of Reference values; the list keeps source order.
    /// </summary>
    public static Property NewCommaSeparatedReferencesProperty(Tuple<Identifier, FSharpList<Reference>> item) => new CommaSeparatedReferencesProperty(item);
    [Serializable] public class CommaSeparatedReferencesProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<Reference>> item;
        public Tuple<Identifier, FSharpList<Reference>> Item => this.item;
        internal CommaSeparatedReferencesProperty(Tuple<Identifier, FSharpList<Reference>> item) : base(9) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is CommaSeparatedReferencesProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Holds a list of Identifiers. CommaSeparatedEnumLiteralsProperty (tag 11) has an identical
    /// payload type and differs only by tag.
    /// </summary>
    public static Property NewCommaSeparatedFieldsProperty(Tuple<Identifier, FSharpList<Identifier>> item) => new CommaSeparatedFieldsProperty(item);
    [Serializable] public class CommaSeparatedFieldsProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<Identifier>> item;
        public Tuple<Identifier, FSharpList<Identifier>> Item => this.item;
        internal CommaSeparatedFieldsProperty(Tuple<Identifier, FSharpList<Identifier>> item) : base(10) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is CommaSeparatedFieldsProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Same payload type as tag 10; the choice of factory is the only record of which kind this is.
    /// </summary>
    public static Property NewCommaSeparatedEnumLiteralsProperty(Tuple<Identifier, FSharpList<Identifier>> item) => new CommaSeparatedEnumLiteralsProperty(item);
    [Serializable] public class CommaSeparatedEnumLiteralsProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<Identifier>> item;
        public Tuple<Identifier, FSharpList<Identifier>> Item => this.item;
        internal CommaSeparatedEnumLiteralsProperty(Tuple<Identifier, FSharpList<Identifier>> item) : base(11) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is CommaSeparatedEnumLiteralsProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Holds a list of plain strings.
    /// </summary>
    public static Property NewCommaSeparatedStringsProperty(Tuple<Identifier, FSharpList<string>> item) => new CommaSeparatedStringsProperty(item);
    [Serializable] public class CommaSeparatedStringsProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<string>> item;
        public Tuple<Identifier, FSharpList<string>> Item => this.item;
        internal CommaSeparatedStringsProperty(Tuple<Identifier, FSharpList<string>> item) : base(12) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is CommaSeparatedStringsProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Holds a list of Expressions, unlike the nine cases that follow it with a single Expression.
    /// </summary>
    public static Property NewCommaSeparatedIdentifierOrLiteralProperty(Tuple<Identifier, FSharpList<Expression>> item) => new CommaSeparatedIdentifierOrLiteralProperty(item);
    [Serializable] public class CommaSeparatedIdentifierOrLiteralProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<Expression>> item;
        public Tuple<Identifier, FSharpList<Expression>> Item => this.item;
        internal CommaSeparatedIdentifierOrLiteralProperty(Tuple<Identifier, FSharpList<Expression>> item) : base(13) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is CommaSeparatedIdentifierOrLiteralProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Same payload type as MultiLanguageProperty (tag 6).
    /// </summary>
    public static Property NewIdentifierEqualsStringListProperty(Tuple<Identifier, FSharpList<IdentifierEqualsString>> item) => new IdentifierEqualsStringListProperty(item);
    [Serializable] public class IdentifierEqualsStringListProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<IdentifierEqualsString>> item;
        public Tuple<Identifier, FSharpList<IdentifierEqualsString>> Item => this.item;
        internal IdentifierEqualsStringListProperty(Tuple<Identifier, FSharpList<IdentifierEqualsString>> item) : base(14) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is IdentifierEqualsStringListProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// The first of nine cases (tags 15 to 23) whose payload is Tuple&lt;Identifier,
    /// Expression&gt;. Code that builds one must pick the factory by the property's kind, because
    /// the payload alone cannot show afterwards which case it was.
    /// </summary>
    public static Property NewLiteralProperty(Tuple<Identifier, Expression> item) => new LiteralProperty(item);
    [Serializable] public class LiteralProperty : Property
    {
        internal readonly Tuple<Identifier, Expression> item;
        public Tuple<Identifier, Expression> Item => this.item;
        internal LiteralProperty(Tuple<Identifier, Expression> item) : base(15) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is LiteralProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Second of the Tuple&lt;Identifier, Expression&gt; cases, tag 16.
    /// </summary>
    public static Property NewLiteralOrEnumLiteralProperty(Tuple<Identifier, Expression> item) => new LiteralOrEnumLiteralProperty(item);
    [Serializable] public class LiteralOrEnumLiteralProperty : Property
    {
        internal readonly Tuple<Identifier, Expression> item;
        public Tuple<Identifier, Expression> Item => this.item;
        internal LiteralOrEnumLiteralProperty(Tuple<Identifier, Expression> item) : base(16) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is LiteralOrEnumLiteralProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static Property NewLabelOrEnumLiteralProperty(Tuple<Identifier, Expression> item) => new LabelOrEnumLiteralProperty(item);
    [Serializable] public class LabelOrEnumLiteralProperty : Property
    {
        internal readonly Tuple<Identifier, Expression> item;
        public Tuple<Identifier, Expression> Item => this.item;
        internal LabelOrEnumLiteralProperty(Tuple<Identifier, Expression> item) : base(17) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is LabelOrEnumLiteralProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Tag 18; another Tuple&lt;Identifier, Expression&gt; case, told apart from its siblings only
    /// by the tag and the nested type.
    /// </summary>
    public static Property NewClientSideBooleanExpressionProperty(Tuple<Identifier, Expression> item) => new ClientSideBooleanExpressionProperty(item);
    [Serializable] public class ClientSideBooleanExpressionProperty : Property
    {
        internal readonly Tuple<Identifier, Expression> item;
        public Tuple<Identifier, Expression> Item => this.item;
        internal ClientSideBooleanExpressionProperty(Tuple<Identifier, Expression> item) : base(18) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is ClientSideBooleanExpressionProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static Property NewIntegerExpressionProperty(Tuple<Identifier, Expression> item) => new IntegerExpressionProperty(item);
    [Serializable] public class IntegerExpressionProperty : Property
    {
        internal readonly Tuple<Identifier, Expression> item;
        public Tuple<Identifier, Expression> Item => this.item;
        internal IntegerExpressionProperty(Tuple<Identifier, Expression> item) : base(19) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is IntegerExpressionProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static Property NewStyleExpressionProperty(Tuple<Identifier, Expression> item) => new StyleExpressionProperty(item);
    [Serializable] public class StyleExpressionProperty : Property
    {
        internal readonly Tuple<Identifier, Expression> item;
        public Tuple<Identifier, Expression> Item => this.item;
        internal StyleExpressionProperty(Tuple<Identifier, Expression> item) : base(20) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is StyleExpressionProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static Property NewTextExpressionProperty(Tuple<Identifier, Expression> item) => new TextExpressionProperty(item);
    [Serializable] public class TextExpressionProperty : Property
    {
        internal readonly Tuple<Identifier, Expression> item;
        public Tuple<Identifier, Expression> Item => this.item;
        internal TextExpressionProperty(Tuple<Identifier, Expression> item) : base(21) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is TextExpressionProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    public static Property NewMemberReferenceProperty(Tuple<Identifier, Expression> item) => new MemberReferenceProperty(item);
    [Serializable] public class MemberReferenceProperty : Property
    {
        internal readonly Tuple<Identifier, Expression> item;
        public Tuple<Identifier, Expression> Item => this.item;
        internal MemberReferenceProperty(Tuple<Identifier, Expression> item) : base(22) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is MemberReferenceProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Tag 23, the last of the Tuple&lt;Identifier, Expression&gt; cases.
    /// </summary>
    public static Property NewPageFieldReferenceProperty(Tuple<Identifier, Expression> item) => new PageFieldReferenceProperty(item);
    [Serializable] public class PageFieldReferenceProperty : Property
    {
        internal readonly Tuple<Identifier, Expression> item;
        public Tuple<Identifier, Expression> Item => this.item;
        internal PageFieldReferenceProperty(Tuple<Identifier, Expression> item) : base(23) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is PageFieldReferenceProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Image case, with the same payload type as EnumLiteralProperty (tag 2).
    /// </summary>
    public static Property NewImageProperty(Tuple<Identifier, Identifier> item) => new ImageProperty(item);
    [Serializable] public class ImageProperty : Property
    {
        internal readonly Tuple<Identifier, Identifier> item;
        public Tuple<Identifier, Identifier> Item => this.item;
        internal ImageProperty(Tuple<Identifier, Identifier> item) : base(24) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is ImageProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Option values case. The list elements are F# options, so an element that is None is null.
    /// The list can therefore keep a slot that has no identifier, and iteration needs a null check
    /// per element.
    /// </summary>
    public static Property NewOptionValuesProperty(Tuple<Identifier, FSharpList<FSharpOption<Identifier>>> item) => new OptionValuesProperty(item);
    [Serializable] public class OptionValuesProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<FSharpOption<Identifier>>> item;
        public Tuple<Identifier, FSharpList<FSharpOption<Identifier>>> Item => this.item;
        internal OptionValuesProperty(Tuple<Identifier, FSharpList<FSharpOption<Identifier>>> item) : base(25) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is OptionValuesProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Table relation case, holding a list of TableRelation values.
    /// </summary>
    public static Property NewTableRelationProperty(Tuple<Identifier, FSharpList<TableRelation>> item) => new TableRelationProperty(item);
    [Serializable] public class TableRelationProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<TableRelation>> item;
        public Tuple<Identifier, FSharpList<TableRelation>> Item => this.item;
        internal TableRelationProperty(Tuple<Identifier, FSharpList<TableRelation>> item) : base(26) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is TableRelationProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// CalcFormula case. The value is a triple of an Identifier, a QualifiedName and a list of
    /// Conditions, read as Item.Item2.Item1, Item.Item2.Item2 and Item.Item2.Item3.
    /// </summary>
    public static Property NewCalcFormulaProperty(Tuple<Identifier, Tuple<Identifier, QualifiedName, FSharpList<Condition>>> item) => new CalcFormulaProperty(item);
    [Serializable] public class CalcFormulaProperty : Property
    {
        internal readonly Tuple<Identifier, Tuple<Identifier, QualifiedName, FSharpList<Condition>>> item;
        public Tuple<Identifier, Tuple<Identifier, QualifiedName, FSharpList<Condition>>> Item => this.item;
        internal CalcFormulaProperty(Tuple<Identifier, Tuple<Identifier, QualifiedName, FSharpList<Condition>>> item) : base(27) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is CalcFormulaProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Data item link case, holding a list of Conditions. FiltersProperty (29) and
    /// TableFilterProperty (30) share exactly this payload type.
    /// </summary>
    public static Property NewDataItemLinkProperty(Tuple<Identifier, FSharpList<Condition>> item) => new DataItemLinkProperty(item);
    [Serializable] public class DataItemLinkProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<Condition>> item;
        public Tuple<Identifier, FSharpList<Condition>> Item => this.item;
        internal DataItemLinkProperty(Tuple<Identifier, FSharpList<Condition>> item) : base(28) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is DataItemLinkProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Tag 29; same payload as tags 28 and 30.
    /// </summary>
    public static Property NewFiltersProperty(Tuple<Identifier, FSharpList<Condition>> item) => new FiltersProperty(item);
    [Serializable] public class FiltersProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<Condition>> item;
        public Tuple<Identifier, FSharpList<Condition>> Item => this.item;
        internal FiltersProperty(Tuple<Identifier, FSharpList<Condition>> item) : base(29) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is FiltersProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Tag 30; same payload as tags 28 and 29.
    /// </summary>
    public static Property NewTableFilterProperty(Tuple<Identifier, FSharpList<Condition>> item) => new TableFilterProperty(item);
    [Serializable] public class TableFilterProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<Condition>> item;
        public Tuple<Identifier, FSharpList<Condition>> Item => this.item;
        internal TableFilterProperty(Tuple<Identifier, FSharpList<Condition>> item) : base(30) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is TableFilterProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Table view case. The value holds a list of Identifiers, an optional SortDirection (null when
    /// None) and a list of Conditions.
    /// </summary>
    public static Property NewTableViewProperty(Tuple<Identifier, Tuple<FSharpList<Identifier>, FSharpOption<SortDirection>, FSharpList<Condition>>> item) => new TableViewProperty(item);
    [Serializable] public class TableViewProperty : Property
    {
        internal readonly Tuple<Identifier, Tuple<FSharpList<Identifier>, FSharpOption<SortDirection>, FSharpList<Condition>>> item;
        public Tuple<Identifier, Tuple<FSharpList<Identifier>, FSharpOption<SortDirection>, FSharpList<Condition>>> Item => this.item;
        internal TableViewProperty(Tuple<Identifier, Tuple<FSharpList<Identifier>, FSharpOption<SortDirection>, FSharpList<Condition>>> item) : base(31) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is TableViewProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Order by case. Each list entry pairs an Identifier with its own SortDirection, so the
    /// direction can vary per entry, in list order.
    /// </summary>
    public static Property NewOrderByProperty(Tuple<Identifier, FSharpList<Tuple<Identifier, SortDirection>>> item) => new OrderByProperty(item);
    [Serializable] public class OrderByProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<Tuple<Identifier, SortDirection>>> item;
        public Tuple<Identifier, FSharpList<Tuple<Identifier, SortDirection>>> Item => this.item;
        internal OrderByProperty(Tuple<Identifier, FSharpList<Tuple<Identifier, SortDirection>>> item) : base(32) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is OrderByProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Permission case; each list entry pairs an ObjectReference with a string.
    /// </summary>
    public static Property NewPermissionProperty(Tuple<Identifier, FSharpList<Tuple<ObjectReference, string>>> item) => new PermissionProperty(item);
    [Serializable] public class PermissionProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<Tuple<ObjectReference, string>>> item;
        public Tuple<Identifier, FSharpList<Tuple<ObjectReference, string>>> Item => this.item;
        internal PermissionProperty(Tuple<Identifier, FSharpList<Tuple<ObjectReference, string>>> item) : base(33) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is PermissionProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Interface implementations case; each list entry pairs two ObjectReferences.
    /// </summary>
    public static Property NewInterfaceImplementationsProperty(Tuple<Identifier, FSharpList<Tuple<ObjectReference, ObjectReference>>> item) => new InterfaceImplementationsProperty(item);
    [Serializable] public class InterfaceImplementationsProperty : Property
    {
        internal readonly Tuple<Identifier, FSharpList<Tuple<ObjectReference, ObjectReference>>> item;
        public Tuple<Identifier, FSharpList<Tuple<ObjectReference, ObjectReference>>> Item => this.item;
        internal InterfaceImplementationsProperty(Tuple<Identifier, FSharpList<Tuple<ObjectReference, ObjectReference>>> item) : base(34) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is InterfaceImplementationsProperty x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
    /// <summary>
    /// The list case, and the only one without an Identifier. Fields typed Property elsewhere in
    /// this file, such as Key.properties or PageView.properties, can hold a whole list through this
    /// case. Its items are Property values, so a Properties can also nest another Properties, and
    /// code that walks properties must recurse.
    /// </summary>
    public static Property NewProperties(FSharpList<Property> item) => new Properties(item);
    /// <summary>
    /// Tag 35, the highest code in Property.Tags.
    /// </summary>
    [Serializable] public class Properties : Property
    {
        internal readonly FSharpList<Property> item;
        public FSharpList<Property> Item => this.item;
        internal Properties(FSharpList<Property> item) : base(35) { this.item = item; }
        internal override bool FieldsEqual(Property o) => o is Properties x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
}

// The fields section of a table or table extension.
[Serializable]
public sealed class Fields : IEquatable<Fields>
{
    /// <summary>
    /// The field list and the positions of the section; both take part in equality and hashing.
    /// </summary>
    internal readonly FSharpList<Field> items; internal readonly ImmutableArray<Position> positions;
    public FSharpList<Field> Items => this.items; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Public constructor, unlike the union cases. It stores both arguments as given, with no
    /// checks.
    /// </summary>
    public Fields(FSharpList<Field> items, ImmutableArray<Position> positions) { this.items = items; this.positions = positions; }
    /// <summary>
    /// Returns false for a null argument; otherwise both members must pass SyntaxEquality.Eq, items
    /// first.
    /// </summary>
    public bool Equals(Fields o) => o is not null && SyntaxEquality.Eq(items, o.items) && SyntaxEquality.Eq(positions, o.positions);
    /// <summary>
    /// Routes through the typed overload, so an obj of another type, or null, yields false. The ==
    /// operator on Fields still compares references.
    /// </summary>
    public override bool Equals(object obj) => obj is Fields o && Equals(o);
    /// <summary>
    /// Hashes the items, then the positions, in the same order that Equals compares them.
    /// </summary>
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(items)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A table field: (no, enabled, name, type), or a modify(...) of a field in an extension.
[Serializable]
public partial class Field
{
    /// <summary>
    /// Two cases: 0 is a definition and 1 is a modification. Test Tag against these constants or
    /// match the nested class to tell them apart.
    /// </summary>
    public static class Tags { public const int Definition = 0; public const int Modification = 1; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal Field(int tag) { _tag = tag; }
    /// <summary>
    /// The same tag-then-payload equality as the other unions, so a Definition and a Modification
    /// are never equal.
    /// </summary>
    public override bool Equals(object obj) => obj is Field u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(Field o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Definition. item1 is the (number, enabled flag, name, type) tuple, followed by the
    /// properties, a ProcedureDeclaration and the positions.
    /// </summary>
    public static Field NewDefinition(Tuple<int, bool, Identifier, TypeDefinition> item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) => new Definition(item1, item2, item3, item4);
    /// <summary>
    /// Within Field the name Definition means this class. FieldGroup declares its own Definition,
    /// so code outside these classes writes Field.Definition or FieldGroup.Definition.
    /// </summary>
    [Serializable] public class Definition : Field
    {
        internal readonly Tuple<int, bool, Identifier, TypeDefinition> item1; internal readonly Property item2; internal readonly ProcedureDeclaration item3; internal readonly ImmutableArray<Position> item4;
        public Tuple<int, bool, Identifier, TypeDefinition> Item1 => this.item1; public Property Item2 => this.item2; public ProcedureDeclaration Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Definition(Tuple<int, bool, Identifier, TypeDefinition> item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(Field o) => o is Definition x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Modification. item1 names the field that is modified, and there is no number or type, only
    /// properties, a ProcedureDeclaration and positions.
    /// </summary>
    public static Field NewModification(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) => new Modification(item1, item2, item3, item4);
    [Serializable] public class Modification : Field
    {
        internal readonly Identifier item1; internal readonly Property item2; internal readonly ProcedureDeclaration item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Property Item2 => this.item2; public ProcedureDeclaration Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Modification(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(Field o) => o is Modification x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
}

// The keys section of a table.
[Serializable]
public sealed class Keys : IEquatable<Keys>
{
    /// <summary>
    /// The key list and the section positions, both compared and hashed.
    /// </summary>
    internal readonly FSharpList<Key> items; internal readonly ImmutableArray<Position> positions;
    public FSharpList<Key> Items => this.items; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores both arguments as given.
    /// </summary>
    public Keys(FSharpList<Key> items, ImmutableArray<Position> positions) { this.items = items; this.positions = positions; }
    /// <summary>
    /// Returns false for null; otherwise the items and then the positions must pass
    /// SyntaxEquality.Eq.
    /// </summary>
    public bool Equals(Keys o) => o is not null && SyntaxEquality.Eq(items, o.items) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is Keys o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(items)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A table key: enabled, name, fields, properties.
[Serializable]
public sealed class Key : IEquatable<Key>
{
    /// <summary>
    /// All five members take part in equality, with enabled first. Two keys that differ only in the
    /// flag are unequal.
    /// </summary>
    internal readonly bool enabled; internal readonly Identifier name; internal readonly FSharpList<Identifier> fields; internal readonly Property properties; internal readonly ImmutableArray<Position> positions;
    public bool Enabled => this.enabled; public Identifier Name => this.name; public FSharpList<Identifier> Fields => this.fields; public Property Properties => this.properties; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// fields is a list of field identifiers whose order is kept, and properties is a single
    /// Property that may be a Properties list.
    /// </summary>
    public Key(bool enabled, Identifier name, FSharpList<Identifier> fields, Property properties, ImmutableArray<Position> positions) { this.enabled = enabled; this.name = name; this.fields = fields; this.properties = properties; this.positions = positions; }
    /// <summary>
    /// Compares in declaration order and stops at the first mismatch, so enabled and name are
    /// checked before the field list.
    /// </summary>
    public bool Equals(Key o) => o is not null && SyntaxEquality.Eq(enabled, o.enabled) && SyntaxEquality.Eq(name, o.name) && SyntaxEquality.Eq(fields, o.fields) && SyntaxEquality.Eq(properties, o.properties) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is Key o && Equals(o);
    /// <summary>
    /// Hashes the same five members in the same order as Equals, which keeps equal keys hashing
    /// alike.
    /// </summary>
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(enabled)); h.Add(SyntaxEquality.H(name)); h.Add(SyntaxEquality.H(fields)); h.Add(SyntaxEquality.H(properties)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// The fieldgroups section of a table.
[Serializable]
public sealed class FieldGroups : IEquatable<FieldGroups>
{
    /// <summary>
    /// The field group list and the section positions.
    /// </summary>
    internal readonly FSharpList<FieldGroup> items; internal readonly ImmutableArray<Position> positions;
    public FSharpList<FieldGroup> Items => this.items; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores both arguments as given.
    /// </summary>
    public FieldGroups(FSharpList<FieldGroup> items, ImmutableArray<Position> positions) { this.items = items; this.positions = positions; }
    public bool Equals(FieldGroups o) => o is not null && SyntaxEquality.Eq(items, o.items) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is FieldGroups o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(items)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A field group, or an addlast(...) to one in an extension.
[Serializable]
public partial class FieldGroup
{
    /// <summary>
    /// Two cases: 0 is a definition and 1 is an addlast-style modification.
    /// </summary>
    public static class Tags { public const int Definition = 0; public const int Modification = 1; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal FieldGroup(int tag) { _tag = tag; }
    /// <summary>
    /// Tag first, then the case's FieldsEqual, so a definition never equals a modification.
    /// </summary>
    public override bool Equals(object obj) => obj is FieldGroup u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(FieldGroup o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Definition. item1 is an optional int that is null when None, item2 the group name, item3 the
    /// list of field identifiers, item4 the properties and item5 the positions.
    /// </summary>
    public static FieldGroup NewDefinition(FSharpOption<int> item1, Identifier item2, FSharpList<Identifier> item3, Property item4, ImmutableArray<Position> item5) => new Definition(item1, item2, item3, item4, item5);
    [Serializable] public class Definition : FieldGroup
    {
        internal readonly FSharpOption<int> item1; internal readonly Identifier item2; internal readonly FSharpList<Identifier> item3; internal readonly Property item4; internal readonly ImmutableArray<Position> item5;
        public FSharpOption<int> Item1 => this.item1; public Identifier Item2 => this.item2; public FSharpList<Identifier> Item3 => this.item3; public Property Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal Definition(FSharpOption<int> item1, Identifier item2, FSharpList<Identifier> item3, Property item4, ImmutableArray<Position> item5) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        /// <summary>
        /// The optional number is compared first, so two groups that differ only in whether a
        /// number is present are unequal.
        /// </summary>
        internal override bool FieldsEqual(FieldGroup o) => o is Definition x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Modification. It has no optional number; item1 names the group, item2 lists the field
    /// identifiers and item3 holds the properties.
    /// </summary>
    public static FieldGroup NewModification(Identifier item1, FSharpList<Identifier> item2, Property item3, ImmutableArray<Position> item4) => new Modification(item1, item2, item3, item4);
    [Serializable] public class Modification : FieldGroup
    {
        internal readonly Identifier item1; internal readonly FSharpList<Identifier> item2; internal readonly Property item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public FSharpList<Identifier> Item2 => this.item2; public Property Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Modification(Identifier item1, FSharpList<Identifier> item2, Property item3, ImmutableArray<Position> item4) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(FieldGroup o) => o is Modification x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
}

// A var section (protected var when the modifier is set).
[Serializable]
public sealed class VariableDeclarations : IEquatable<VariableDeclarations>
{
    /// <summary>
    /// A var section. accessModifier is an F# option that is null when None, the plain var form.
    /// variables keeps declaration order.
    /// </summary>
    internal readonly FSharpOption<VariableAccessModifier> accessModifier; internal readonly FSharpList<VariableDeclaration> variables; internal readonly ImmutableArray<Position> positions;
    public FSharpOption<VariableAccessModifier> AccessModifier => this.accessModifier; public FSharpList<VariableDeclaration> Variables => this.variables; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores the three arguments as given.
    /// </summary>
    public VariableDeclarations(FSharpOption<VariableAccessModifier> accessModifier, FSharpList<VariableDeclaration> variables, ImmutableArray<Position> positions) { this.accessModifier = accessModifier; this.variables = variables; this.positions = positions; }
    /// <summary>
    /// The modifier is compared first, so a plain section and a protected section with the same
    /// variables are unequal.
    /// </summary>
    public bool Equals(VariableDeclarations o) => o is not null && SyntaxEquality.Eq(accessModifier, o.accessModifier) && SyntaxEquality.Eq(variables, o.variables) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is VariableDeclarations o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(accessModifier)); h.Add(SyntaxEquality.H(variables)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A variable: name and type.
[Serializable]
public sealed class VariableDeclaration : IEquatable<VariableDeclaration>
{
    /// <summary>
    /// A variable's name, type and positions; all three take part in equality.
    /// </summary>
    internal readonly Identifier name; internal readonly TypeDefinition type; internal readonly ImmutableArray<Position> positions;
    public Identifier Name => this.name; public TypeDefinition Type => this.type; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores the arguments as given.
    /// </summary>
    public VariableDeclaration(Identifier name, TypeDefinition type, ImmutableArray<Position> positions) { this.name = name; this.type = type; this.positions = positions; }
    public bool Equals(VariableDeclaration o) => o is not null && SyntaxEquality.Eq(name, o.name) && SyntaxEquality.Eq(type, o.type) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is VariableDeclaration o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(name)); h.Add(SyntaxEquality.H(type)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A procedure or trigger parameter.
[Serializable]
public sealed class Parameter : IEquatable<Parameter>
{
    /// <summary>
    /// A parameter's evaluation mode, name, type and positions. The mode is compared first, so a
    /// by-value and a by-reference parameter with the same name and type are unequal.
    /// </summary>
    internal readonly ParameterEvaluation evaluation; internal readonly Identifier name; internal readonly TypeDefinition type; internal readonly ImmutableArray<Position> positions;
    public ParameterEvaluation Evaluation => this.evaluation; public Identifier Name => this.name; public TypeDefinition Type => this.type; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores the arguments as given.
    /// </summary>
    public Parameter(ParameterEvaluation evaluation, Identifier name, TypeDefinition type, ImmutableArray<Position> positions) { this.evaluation = evaluation; this.name = name; this.type = type; this.positions = positions; }
    /// <summary>
    /// Evaluation, name, type and positions must all pass SyntaxEquality.Eq, in that order.
    /// </summary>
    public bool Equals(Parameter o) => o is not null && SyntaxEquality.Eq(evaluation, o.evaluation) && SyntaxEquality.Eq(name, o.name) && SyntaxEquality.Eq(type, o.type) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is Parameter o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(evaluation)); h.Add(SyntaxEquality.H(name)); h.Add(SyntaxEquality.H(type)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A procedure return value, optionally named.
[Serializable]
public sealed class ReturnValue : IEquatable<ReturnValue>
{
    /// <summary>
    /// name is an F# option that is null for an unnamed return value, so check it before reading
    /// Value.
    /// </summary>
    internal readonly FSharpOption<Identifier> name; internal readonly TypeDefinition type; internal readonly ImmutableArray<Position> positions;
    public FSharpOption<Identifier> Name => this.name; public TypeDefinition Type => this.type; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores the arguments as given.
    /// </summary>
    public ReturnValue(FSharpOption<Identifier> name, TypeDefinition type, ImmutableArray<Position> positions) { this.name = name; this.type = type; this.positions = positions; }
    public bool Equals(ReturnValue o) => o is not null && SyntaxEquality.Eq(name, o.name) && SyntaxEquality.Eq(type, o.type) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is ReturnValue o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(name)); h.Add(SyntaxEquality.H(type)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A procedure or trigger with its attributes, parameters, return value, locals and body; Declarations is a list of them.
[Serializable]
public partial class ProcedureDeclaration
{
    /// <summary>
    /// Three codes: 0 is a procedure, 1 a trigger and 2 a list. The list case lets a single
    /// ProcedureDeclaration slot, such as the one in the shared body tuple or
    /// Field.Definition.item3, carry any number of declarations.
    /// </summary>
    public static class Tags { public const int Procedure = 0; public const int Trigger = 1; public const int Declarations = 2; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal ProcedureDeclaration(int tag) { _tag = tag; }
    /// <summary>
    /// Tag first, then payload. A Declarations holding one procedure is therefore not equal to that
    /// procedure on its own.
    /// </summary>
    public override bool Equals(object obj) => obj is ProcedureDeclaration u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(ProcedureDeclaration o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// True for the procedure case. No Is property is declared for the list case, so test Tag ==
    /// Tags.Declarations for it.
    /// </summary>
    public bool IsProcedure => Tag == 0;
    /// <summary>
    /// The eight items are, in order: the annotations, the scope, the name, the parameters, an
    /// optional return value (null when None), the var sections, the body Statement and the
    /// positions.
    /// </summary>
    public static ProcedureDeclaration NewProcedure(FSharpList<Annotation> item1, ProcedureScope item2, Identifier item3, FSharpList<Parameter> item4, FSharpOption<ReturnValue> item5, FSharpList<VariableDeclarations> item6, Statement item7, ImmutableArray<Position> item8) => new Procedure(item1, item2, item3, item4, item5, item6, item7, item8);
    [Serializable] public class Procedure : ProcedureDeclaration
    {
        internal readonly FSharpList<Annotation> item1; internal readonly ProcedureScope item2; internal readonly Identifier item3; internal readonly FSharpList<Parameter> item4; internal readonly FSharpOption<ReturnValue> item5; internal readonly FSharpList<VariableDeclarations> item6; internal readonly Statement item7; internal readonly ImmutableArray<Position> item8;
        public FSharpList<Annotation> Item1 => this.item1; public ProcedureScope Item2 => this.item2; public Identifier Item3 => this.item3; public FSharpList<Parameter> Item4 => this.item4; public FSharpOption<ReturnValue> Item5 => this.item5; public FSharpList<VariableDeclarations> Item6 => this.item6; public Statement Item7 => this.item7; public ImmutableArray<Position> Item8 => this.item8;
        internal Procedure(FSharpList<Annotation> item1, ProcedureScope item2, Identifier item3, FSharpList<Parameter> item4, FSharpOption<ReturnValue> item5, FSharpList<VariableDeclarations> item6, Statement item7, ImmutableArray<Position> item8) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; this.item6 = item6; this.item7 = item7; this.item8 = item8; }
        /// <summary>
        /// Compares all eight items in order, stopping at the first mismatch; annotations and scope
        /// come before the name.
        /// </summary>
        internal override bool FieldsEqual(ProcedureDeclaration o) => o is Procedure x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5) && SyntaxEquality.Eq(item6, x.item6) && SyntaxEquality.Eq(item7, x.item7) && SyntaxEquality.Eq(item8, x.item8);
        /// <summary>
        /// Hashes the eight items in the same order as FieldsEqual, so a field added to one must be
        /// added to both.
        /// </summary>
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); h.Add(SyntaxEquality.H(item6)); h.Add(SyntaxEquality.H(item7)); h.Add(SyntaxEquality.H(item8)); return h.ToHashCode(); }
    }
    /// <summary>
    /// True for the trigger case.
    /// </summary>
    public bool IsTrigger => Tag == 1;
    /// <summary>
    /// Trigger. It holds a name, parameters, var sections, a body and positions, with no
    /// annotations, scope or return value, so code shared with procedures must not expect those.
    /// </summary>
    public static ProcedureDeclaration NewTrigger(Identifier item1, FSharpList<Parameter> item2, FSharpList<VariableDeclarations> item3, Statement item4, ImmutableArray<Position> item5) => new Trigger(item1, item2, item3, item4, item5);
    [Serializable] public class Trigger : ProcedureDeclaration
    {
        internal readonly Identifier item1; internal readonly FSharpList<Parameter> item2; internal readonly FSharpList<VariableDeclarations> item3; internal readonly Statement item4; internal readonly ImmutableArray<Position> item5;
        public Identifier Item1 => this.item1; public FSharpList<Parameter> Item2 => this.item2; public FSharpList<VariableDeclarations> Item3 => this.item3; public Statement Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal Trigger(Identifier item1, FSharpList<Parameter> item2, FSharpList<VariableDeclarations> item3, Statement item4, ImmutableArray<Position> item5) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(ProcedureDeclaration o) => o is Trigger x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Wraps a list of declarations. Items are themselves ProcedureDeclaration values and can be
    /// further Declarations, so walkers must recurse to reach every procedure and trigger.
    /// </summary>
    public static ProcedureDeclaration NewDeclarations(FSharpList<ProcedureDeclaration> item) => new Declarations(item);
    /// <summary>
    /// Tag 2; an empty list is a valid payload, as the type allows it.
    /// </summary>
    [Serializable] public class Declarations : ProcedureDeclaration
    {
        internal readonly FSharpList<ProcedureDeclaration> item;
        public FSharpList<ProcedureDeclaration> Item => this.item;
        internal Declarations(FSharpList<ProcedureDeclaration> item) : base(2) { this.item = item; }
        internal override bool FieldsEqual(ProcedureDeclaration o) => o is Declarations x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
}

// An event (of a control add-in); Declarations is a list of them.
[Serializable]
public partial class EventDeclaration
{
    /// <summary>
    /// Two codes: 0 is a single event and 1 a list of events, mirroring the list case of
    /// ProcedureDeclaration.
    /// </summary>
    public static class Tags { public const int Event = 0; public const int Declarations = 1; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal EventDeclaration(int tag) { _tag = tag; }
    /// <summary>
    /// Tag first, then payload, so a one-item Declarations does not equal its single Event.
    /// </summary>
    public override bool Equals(object obj) => obj is EventDeclaration u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(EventDeclaration o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// True for the single-event case; for the list case compare Tag with Tags.Declarations.
    /// </summary>
    public bool IsEvent => Tag == 0;
    /// <summary>
    /// Event. It holds annotations, a name, parameters and positions, with no body, variables or
    /// return value.
    /// </summary>
    public static EventDeclaration NewEvent(FSharpList<Annotation> item1, Identifier item2, FSharpList<Parameter> item3, ImmutableArray<Position> item4) => new Event(item1, item2, item3, item4);
    [Serializable] public class Event : EventDeclaration
    {
        internal readonly FSharpList<Annotation> item1; internal readonly Identifier item2; internal readonly FSharpList<Parameter> item3; internal readonly ImmutableArray<Position> item4;
        public FSharpList<Annotation> Item1 => this.item1; public Identifier Item2 => this.item2; public FSharpList<Parameter> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Event(FSharpList<Annotation> item1, Identifier item2, FSharpList<Parameter> item3, ImmutableArray<Position> item4) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(EventDeclaration o) => o is Event x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Wraps a list whose items may themselves be Declarations, so traversal must recurse.
    /// </summary>
    public static EventDeclaration NewDeclarations(FSharpList<EventDeclaration> item) => new Declarations(item);
    [Serializable] public class Declarations : EventDeclaration
    {
        internal readonly FSharpList<EventDeclaration> item;
        public FSharpList<EventDeclaration> Item => this.item;
        internal Declarations(FSharpList<EventDeclaration> item) : base(1) { this.item = item; }
        internal override bool FieldsEqual(EventDeclaration o) => o is Declarations x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
}

// The access of a procedure.
[Serializable]
public partial class ProcedureScope
{
    /// <summary>
    /// Four access codes with no payload: 0 Local, 1 Protected, 2 Internal, 3 Global.
    /// </summary>
    public static class Tags { public const int Local = 0; public const int Protected = 1; public const int Internal = 2; public const int Global = 3; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal ProcedureScope(int tag) { _tag = tag; }
    /// <summary>
    /// No case overrides FieldsEqual, so any two ProcedureScope values with the same tag are equal,
    /// whatever their references.
    /// </summary>
    public override bool Equals(object obj) => obj is ProcedureScope u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(ProcedureScope o) => true;
    internal virtual int FieldsHash() => 0;
    public bool IsLocal => Tag == 0;
    /// <summary>
    /// Created once when the type is initialized and shared by every caller. The == operator still
    /// compares references, and a deserialized copy is a new object, so use Equals or Tag rather
    /// than == to test the scope.
    /// </summary>
    public static ProcedureScope Local { get; } = new ProcedureScope(0);
    public bool IsProtected => Tag == 1;
    /// <summary>
    /// Shared Protected instance, tag 1.
    /// </summary>
    public static ProcedureScope Protected { get; } = new ProcedureScope(1);
    public bool IsInternal => Tag == 2;
    /// <summary>
    /// Shared Internal instance, tag 2.
    /// </summary>
    public static ProcedureScope Internal { get; } = new ProcedureScope(2);
    public bool IsGlobal => Tag == 3;
    /// <summary>
    /// Shared Global instance, tag 3.
    /// </summary>
    public static ProcedureScope Global { get; } = new ProcedureScope(3);
}

// Where a variable lives: local, or global (protected when the modifier is set).
[Serializable]
public partial class VariableScope
{
    /// <summary>
    /// Two codes: 0 Local, with no payload, and 1 Global, with an optional access modifier.
    /// </summary>
    public static class Tags { public const int Local = 0; public const int Global = 1; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal VariableScope(int tag) { _tag = tag; }
    /// <summary>
    /// Tag first, then payload. Two Global scopes are equal only if their modifiers also pass
    /// SyntaxEquality.Eq.
    /// </summary>
    public override bool Equals(object obj) => obj is VariableScope u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(VariableScope o) => true;
    internal virtual int FieldsHash() => 0;
    public bool IsLocal => Tag == 0;
    /// <summary>
    /// Shared Local instance; it uses the base FieldsEqual and FieldsHash, so every Local equals
    /// every other Local.
    /// </summary>
    public static VariableScope Local { get; } = new VariableScope(0);
    /// <summary>
    /// True for any Global scope, with or without a modifier.
    /// </summary>
    public bool IsGlobal => Tag == 1;
    /// <summary>
    /// The global case. item is an F# option that is null when None, the unprotected form.
    /// </summary>
    [Serializable] public class Global : VariableScope
    {
        internal readonly FSharpOption<VariableAccessModifier> item;
        public FSharpOption<VariableAccessModifier> Item => this.item;
        /// <summary>
        /// Internal constructor; it passes 1, matching Tags.Global.
        /// </summary>
        internal Global(FSharpOption<VariableAccessModifier> item) : base(1) { this.item = item; }
        internal override bool FieldsEqual(VariableScope o) => o is Global x && SyntaxEquality.Eq(item, x.item);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item)); return h.ToHashCode(); }
    }
}

// By value, or by reference (var).
[Serializable]
public partial class ParameterEvaluation
{
    /// <summary>
    /// Two codes: 0 ByValue and 1 ByReference.
    /// </summary>
    public static class Tags { public const int ByValue = 0; public const int ByReference = 1; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal ParameterEvaluation(int tag) { _tag = tag; }
    /// <summary>
    /// Equality is by tag alone, because neither value has a payload.
    /// </summary>
    public override bool Equals(object obj) => obj is ParameterEvaluation u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(ParameterEvaluation o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// The two shared instances. No Is properties are declared here, so callers compare Tag or use
    /// Equals against these instances.
    /// </summary>
    public static ParameterEvaluation ByValue { get; } = new ParameterEvaluation(0);
    public static ParameterEvaluation ByReference { get; } = new ParameterEvaluation(1);
}

// Sort order of a key or view.
[Serializable]
public partial class SortDirection
{
    /// <summary>
    /// Two codes: 0 Ascending and 1 Descending.
    /// </summary>
    public static class Tags { public const int Ascending = 0; public const int Descending = 1; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal SortDirection(int tag) { _tag = tag; }
    /// <summary>
    /// Equality is by tag alone.
    /// </summary>
    public override bool Equals(object obj) => obj is SortDirection u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(SortDirection o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Shared instances. TableViewProperty wraps one in an F# option, so a missing direction there
    /// is null rather than either of these values.
    /// </summary>
    public static SortDirection Ascending { get; } = new SortDirection(0);
    public static SortDirection Descending { get; } = new SortDirection(1);
}

// Where an extension adds or moves elements relative to an anchor.
[Serializable]
public partial class Positioning
{
    /// <summary>
    /// Four anchor codes: 0 After, 1 Before, 2 First, 3 Last.
    /// </summary>
    public static class Tags { public const int After = 0; public const int Before = 1; public const int First = 2; public const int Last = 3; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal Positioning(int tag) { _tag = tag; }
    /// <summary>
    /// Equality is by tag alone, since no case carries data. The anchor name is stored next to the
    /// Positioning in each change case, not inside it.
    /// </summary>
    public override bool Equals(object obj) => obj is Positioning u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(Positioning o) => true;
    internal virtual int FieldsHash() => 0;
    public bool IsAfter => Tag == 0;
    /// <summary>
    /// Shared After instance; the Before, First and Last instances follow the same pattern with
    /// tags 1 to 3.
    /// </summary>
    public static Positioning After { get; } = new Positioning(0);
    public bool IsBefore => Tag == 1;
    public static Positioning Before { get; } = new Positioning(1);
    public bool IsFirst => Tag == 2;
    public static Positioning First { get; } = new Positioning(2);
    public bool IsLast => Tag == 3;
    public static Positioning Last { get; } = new Positioning(3);
}

// The Comment, Locked and MaxLength attributes of a label.
[Serializable]
public sealed class LabelAttributes : IEquatable<LabelAttributes>
{
    /// <summary>
    /// comment and maxLength are F# options that are null when None, and locked is a plain bool.
    /// All three take part in equality, so two labels that differ only in Locked are unequal.
    /// </summary>
    internal readonly FSharpOption<string> comment; internal readonly bool locked; internal readonly FSharpOption<int> maxLength;
    public FSharpOption<string> Comment => this.comment; public bool Locked => this.locked; public FSharpOption<int> MaxLength => this.maxLength;
    /// <summary>
    /// Stores the three arguments as given.
    /// </summary>
    public LabelAttributes(FSharpOption<string> comment, bool locked, FSharpOption<int> maxLength) { this.comment = comment; this.locked = locked; this.maxLength = maxLength; }
    public bool Equals(LabelAttributes o) => o is not null && SyntaxEquality.Eq(comment, o.comment) && SyntaxEquality.Eq(locked, o.locked) && SyntaxEquality.Eq(maxLength, o.maxLength);
    public override bool Equals(object obj) => obj is LabelAttributes o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(comment)); h.Add(SyntaxEquality.H(locked)); h.Add(SyntaxEquality.H(maxLength)); return h.ToHashCode(); }
}

// One entry of a multi-language text (ENU = 'text').
[Serializable]
public sealed class IdentifierEqualsString : IEquatable<IdentifierEqualsString>
{
    internal readonly FSharpOption<Identifier> identifier; internal readonly string @string;
    public FSharpOption<Identifier> Identifier => this.identifier; public string String => this.@string;
    /// <summary>
    /// Stores both arguments as given; a null string is not rejected.
    /// </summary>
    public IdentifierEqualsString(FSharpOption<Identifier> identifier, string @string) { this.identifier = identifier; this.@string = @string; }
    /// <summary>
    /// Compares the optional identifier first, then the text.
    /// </summary>
    public bool Equals(IdentifierEqualsString o) => o is not null && SyntaxEquality.Eq(identifier, o.identifier) && SyntaxEquality.Eq(@string, o.@string);
    public override bool Equals(object obj) => obj is IdentifierEqualsString o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(identifier)); h.Add(SyntaxEquality.H(@string)); return h.ToHashCode(); }
}

// A value of an enum or enum extension.
[Serializable]
public sealed class EnumValue : IEquatable<EnumValue>
{
    /// <summary>
    /// An enum value's ordinal, name, properties and positions. The ordinal is an int and is
    /// compared first, so values with the same name but different ordinals are unequal.
    /// </summary>
    internal readonly int ordinal; internal readonly Identifier name; internal readonly Property properties; internal readonly ImmutableArray<Position> positions;
    public int Ordinal => this.ordinal; public Identifier Name => this.name; public Property Properties => this.properties; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores the arguments as given, with no range check on the ordinal.
    /// </summary>
    public EnumValue(int ordinal, Identifier name, Property properties, ImmutableArray<Position> positions) { this.ordinal = ordinal; this.name = name; this.properties = properties; this.positions = positions; }
    public bool Equals(EnumValue o) => o is not null && SyntaxEquality.Eq(ordinal, o.ordinal) && SyntaxEquality.Eq(name, o.name) && SyntaxEquality.Eq(properties, o.properties) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is EnumValue o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(ordinal)); h.Add(SyntaxEquality.H(name)); h.Add(SyntaxEquality.H(properties)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// The kind of a page group control.
[Serializable]
public partial class PageGroupKind
{
    /// <summary>
    /// Five codes for group controls: 0 CueGroup, 1 Fixed, 2 Grid, 3 Group, 4 Repeater.
    /// </summary>
    public static class Tags { public const int CueGroup = 0; public const int Fixed = 1; public const int Grid = 2; public const int Group = 3; public const int Repeater = 4; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal PageGroupKind(int tag) { _tag = tag; }
    /// <summary>
    /// Equality is by tag alone.
    /// </summary>
    public override bool Equals(object obj) => obj is PageGroupKind u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(PageGroupKind o) => true;
    internal virtual int FieldsHash() => 0;
    public bool IsCueGroup => Tag == 0;
    /// <summary>
    /// Shared instances, one per kind; each Is property tests one tag.
    /// </summary>
    public static PageGroupKind CueGroup { get; } = new PageGroupKind(0);
    public bool IsFixed => Tag == 1;
    public static PageGroupKind Fixed { get; } = new PageGroupKind(1);
    public bool IsGrid => Tag == 2;
    public static PageGroupKind Grid { get; } = new PageGroupKind(2);
    public bool IsGroup => Tag == 3;
    public static PageGroupKind Group { get; } = new PageGroupKind(3);
    public bool IsRepeater => Tag == 4;
    public static PageGroupKind Repeater { get; } = new PageGroupKind(4);
}

// The layout section of a page.
[Serializable]
public sealed class PageLayout : IEquatable<PageLayout>
{
    /// <summary>
    /// The control list of a page layout and its positions; the list keeps source order.
    /// </summary>
    internal readonly FSharpList<PageControl> controls; internal readonly ImmutableArray<Position> positions;
    public FSharpList<PageControl> Controls => this.controls; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores both arguments as given.
    /// </summary>
    public PageLayout(FSharpList<PageControl> controls, ImmutableArray<Position> positions) { this.controls = controls; this.positions = positions; }
    public bool Equals(PageLayout o) => o is not null && SyntaxEquality.Eq(controls, o.controls) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is PageLayout o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(controls)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A page layout control.
[Serializable]
public partial class PageControl
{
    /// <summary>
    /// Eight control codes, 0 to 7. Area and Group hold child control lists, so a layout is a tree
    /// and walkers must recurse through them.
    /// </summary>
    public static class Tags
    {
        public const int Area = 0;
        public const int Group = 1;
        public const int Field = 2;
        public const int Label = 3;
        public const int Part = 4;
        public const int ChartPart = 5;
        public const int SystemPart = 6;
        public const int UserControl = 7;
    }
    internal readonly int _tag;
    public int Tag => _tag;
    internal PageControl(int tag) { _tag = tag; }
    /// <summary>
    /// Tag first, then payload. Because Part, ChartPart and SystemPart differ in payload types
    /// while ChartPart and SystemPart share them, the tag is what separates the last two.
    /// </summary>
    public override bool Equals(object obj) => obj is PageControl u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(PageControl o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Is properties are declared for Area, Group and Field only; for the other five cases compare
    /// Tag with the Tags constants.
    /// </summary>
    public bool IsArea => Tag == 0;
    /// <summary>
    /// Area. It holds a name, its child controls and positions, with no properties.
    /// </summary>
    public static PageControl NewArea(Identifier item1, FSharpList<PageControl> item2, ImmutableArray<Position> item3) => new Area(item1, item2, item3);
    [Serializable] public class Area : PageControl
    {
        internal readonly Identifier item1; internal readonly FSharpList<PageControl> item2; internal readonly ImmutableArray<Position> item3;
        public Identifier Item1 => this.item1; public FSharpList<PageControl> Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal Area(Identifier item1, FSharpList<PageControl> item2, ImmutableArray<Position> item3) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(PageControl o) => o is Area x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    public bool IsGroup => Tag == 1;
    /// <summary>
    /// Group. It holds the group kind, a name, properties, its child controls and positions. The
    /// children are full PageControl values, so groups can nest.
    /// </summary>
    public static PageControl NewGroup(PageGroupKind item1, Identifier item2, Property item3, FSharpList<PageControl> item4, ImmutableArray<Position> item5) => new Group(item1, item2, item3, item4, item5);
    [Serializable] public class Group : PageControl
    {
        internal readonly PageGroupKind item1; internal readonly Identifier item2; internal readonly Property item3; internal readonly FSharpList<PageControl> item4; internal readonly ImmutableArray<Position> item5;
        public PageGroupKind Item1 => this.item1; public Identifier Item2 => this.item2; public Property Item3 => this.item3; public FSharpList<PageControl> Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal Group(PageGroupKind item1, Identifier item2, Property item3, FSharpList<PageControl> item4, ImmutableArray<Position> item5) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(PageControl o) => o is Group x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    public bool IsField => Tag == 2;
    /// <summary>
    /// Field control. It holds a name, the source Expression, properties, a ProcedureDeclaration
    /// and positions.
    /// </summary>
    public static PageControl NewField(Identifier item1, Expression item2, Property item3, ProcedureDeclaration item4, ImmutableArray<Position> item5) => new Field(item1, item2, item3, item4, item5);
    /// <summary>
    /// Inside PageControl the name Field means this class and hides the top-level Field union of
    /// table fields. Code in this class must write global::Vallavan.Syntax.Field to reach the table
    /// field type.
    /// </summary>
    [Serializable] public class Field : PageControl
    {
        internal readonly Identifier item1; internal readonly Expression item2; internal readonly Property item3; internal readonly ProcedureDeclaration item4; internal readonly ImmutableArray<Position> item5;
        public Identifier Item1 => this.item1; public Expression Item2 => this.item2; public Property Item3 => this.item3; public ProcedureDeclaration Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal Field(Identifier item1, Expression item2, Property item3, ProcedureDeclaration item4, ImmutableArray<Position> item5) : base(2) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(PageControl o) => o is Field x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Label control. It holds only a name, properties and positions.
    /// </summary>
    public static PageControl NewLabel(Identifier item1, Property item2, ImmutableArray<Position> item3) => new Label(item1, item2, item3);
    [Serializable] public class Label : PageControl
    {
        internal readonly Identifier item1; internal readonly Property item2; internal readonly ImmutableArray<Position> item3;
        public Identifier Item1 => this.item1; public Property Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal Label(Identifier item1, Property item2, ImmutableArray<Position> item3) : base(3) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(PageControl o) => o is Label x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Part. It holds a name, the ObjectReference of the embedded object, properties and positions.
    /// </summary>
    public static PageControl NewPart(Identifier item1, ObjectReference item2, Property item3, ImmutableArray<Position> item4) => new Part(item1, item2, item3, item4);
    [Serializable] public class Part : PageControl
    {
        internal readonly Identifier item1; internal readonly ObjectReference item2; internal readonly Property item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public ObjectReference Item2 => this.item2; public Property Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Part(Identifier item1, ObjectReference item2, Property item3, ImmutableArray<Position> item4) : base(4) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageControl o) => o is Part x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// ChartPart. Its second item is an Identifier, not an ObjectReference as in Part. SystemPart
    /// has the same payload types and is told apart only by tag.
    /// </summary>
    public static PageControl NewChartPart(Identifier item1, Identifier item2, Property item3, ImmutableArray<Position> item4) => new ChartPart(item1, item2, item3, item4);
    [Serializable] public class ChartPart : PageControl
    {
        internal readonly Identifier item1; internal readonly Identifier item2; internal readonly Property item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Identifier Item2 => this.item2; public Property Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal ChartPart(Identifier item1, Identifier item2, Property item3, ImmutableArray<Position> item4) : base(5) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageControl o) => o is ChartPart x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// SystemPart, with the same item types as ChartPart; tag 6.
    /// </summary>
    public static PageControl NewSystemPart(Identifier item1, Identifier item2, Property item3, ImmutableArray<Position> item4) => new SystemPart(item1, item2, item3, item4);
    [Serializable] public class SystemPart : PageControl
    {
        internal readonly Identifier item1; internal readonly Identifier item2; internal readonly Property item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Identifier Item2 => this.item2; public Property Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal SystemPart(Identifier item1, Identifier item2, Property item3, ImmutableArray<Position> item4) : base(6) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageControl o) => o is SystemPart x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// UserControl. It holds a name, an ObjectReference, properties, a ProcedureDeclaration and
    /// positions, the only control carrying both a reference and triggers.
    /// </summary>
    public static PageControl NewUserControl(Identifier item1, ObjectReference item2, Property item3, ProcedureDeclaration item4, ImmutableArray<Position> item5) => new UserControl(item1, item2, item3, item4, item5);
    [Serializable] public class UserControl : PageControl
    {
        internal readonly Identifier item1; internal readonly ObjectReference item2; internal readonly Property item3; internal readonly ProcedureDeclaration item4; internal readonly ImmutableArray<Position> item5;
        public Identifier Item1 => this.item1; public ObjectReference Item2 => this.item2; public Property Item3 => this.item3; public ProcedureDeclaration Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal UserControl(Identifier item1, ObjectReference item2, Property item3, ProcedureDeclaration item4, ImmutableArray<Position> item5) : base(7) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(PageControl o) => o is UserControl x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
}

// The actions section of a page.
[Serializable]
public sealed class PageActions : IEquatable<PageActions>
{
    /// <summary>
    /// The action list of a page and its positions.
    /// </summary>
    internal readonly FSharpList<PageAction> actions; internal readonly ImmutableArray<Position> positions;
    public FSharpList<PageAction> Actions => this.actions; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores both arguments as given.
    /// </summary>
    public PageActions(FSharpList<PageAction> actions, ImmutableArray<Position> positions) { this.actions = actions; this.positions = positions; }
    public bool Equals(PageActions o) => o is not null && SyntaxEquality.Eq(actions, o.actions) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is PageActions o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(actions)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A page action element.
[Serializable]
public partial class PageAction
{
    /// <summary>
    /// Eight action codes, 0 to 7. Area and Group hold nested action lists, so actions form a tree.
    /// </summary>
    public static class Tags
    {
        public const int Area = 0;
        public const int Group = 1;
        public const int Action = 2;
        public const int ActionRef = 3;
        public const int CustomAction = 4;
        public const int SystemAction = 5;
        public const int FileUploadAction = 6;
        public const int Separator = 7;
    }
    internal readonly int _tag;
    public int Tag => _tag;
    internal PageAction(int tag) { _tag = tag; }
    /// <summary>
    /// Tag first, then payload. SystemAction and ActionRef share payload types and differ only by
    /// tag.
    /// </summary>
    public override bool Equals(object obj) => obj is PageAction u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(PageAction o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Is properties are declared for Area and Group only; test the other cases by Tag.
    /// </summary>
    public bool IsArea => Tag == 0;
    /// <summary>
    /// Area. It holds a name and its child actions, with no properties.
    /// </summary>
    public static PageAction NewArea(Identifier item1, FSharpList<PageAction> item2, ImmutableArray<Position> item3) => new Area(item1, item2, item3);
    [Serializable] public class Area : PageAction
    {
        internal readonly Identifier item1; internal readonly FSharpList<PageAction> item2; internal readonly ImmutableArray<Position> item3;
        public Identifier Item1 => this.item1; public FSharpList<PageAction> Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal Area(Identifier item1, FSharpList<PageAction> item2, ImmutableArray<Position> item3) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(PageAction o) => o is Area x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    public bool IsGroup => Tag == 1;
    /// <summary>
    /// Group. It holds a name, properties and its child actions, which may include further groups.
    /// </summary>
    public static PageAction NewGroup(Identifier item1, Property item2, FSharpList<PageAction> item3, ImmutableArray<Position> item4) => new Group(item1, item2, item3, item4);
    [Serializable] public class Group : PageAction
    {
        internal readonly Identifier item1; internal readonly Property item2; internal readonly FSharpList<PageAction> item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Property Item2 => this.item2; public FSharpList<PageAction> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Group(Identifier item1, Property item2, FSharpList<PageAction> item3, ImmutableArray<Position> item4) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageAction o) => o is Group x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Action. It holds a name, properties, a ProcedureDeclaration and positions.
    /// </summary>
    public static PageAction NewAction(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) => new Action(item1, item2, item3, item4);
    /// <summary>
    /// Inside PageAction the name Action means this class and hides System.Action, so delegates of
    /// that type must be written System.Action in this class.
    /// </summary>
    [Serializable] public class Action : PageAction
    {
        internal readonly Identifier item1; internal readonly Property item2; internal readonly ProcedureDeclaration item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Property Item2 => this.item2; public ProcedureDeclaration Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Action(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) : base(2) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageAction o) => o is Action x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// ActionRef. Its two Identifiers are its own name and the name it refers to, followed by
    /// properties and positions.
    /// </summary>
    public static PageAction NewActionRef(Identifier item1, Identifier item2, Property item3, ImmutableArray<Position> item4) => new ActionRef(item1, item2, item3, item4);
    [Serializable] public class ActionRef : PageAction
    {
        internal readonly Identifier item1; internal readonly Identifier item2; internal readonly Property item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Identifier Item2 => this.item2; public Property Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal ActionRef(Identifier item1, Identifier item2, Property item3, ImmutableArray<Position> item4) : base(3) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageAction o) => o is ActionRef x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// CustomAction. It holds a name, properties and positions, with no trigger slot.
    /// </summary>
    public static PageAction NewCustomAction(Identifier item1, Property item2, ImmutableArray<Position> item3) => new CustomAction(item1, item2, item3);
    [Serializable] public class CustomAction : PageAction
    {
        internal readonly Identifier item1; internal readonly Property item2; internal readonly ImmutableArray<Position> item3;
        public Identifier Item1 => this.item1; public Property Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal CustomAction(Identifier item1, Property item2, ImmutableArray<Position> item3) : base(4) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(PageAction o) => o is CustomAction x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// SystemAction. It has the same item types as ActionRef, two Identifiers, properties and
    /// positions, and only the tag tells them apart.
    /// </summary>
    public static PageAction NewSystemAction(Identifier item1, Identifier item2, Property item3, ImmutableArray<Position> item4) => new SystemAction(item1, item2, item3, item4);
    [Serializable] public class SystemAction : PageAction
    {
        internal readonly Identifier item1; internal readonly Identifier item2; internal readonly Property item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Identifier Item2 => this.item2; public Property Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal SystemAction(Identifier item1, Identifier item2, Property item3, ImmutableArray<Position> item4) : base(5) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageAction o) => o is SystemAction x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// FileUploadAction. It has the same item types as Action and is distinguished by tag 6.
    /// </summary>
    public static PageAction NewFileUploadAction(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) => new FileUploadAction(item1, item2, item3, item4);
    [Serializable] public class FileUploadAction : PageAction
    {
        internal readonly Identifier item1; internal readonly Property item2; internal readonly ProcedureDeclaration item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Property Item2 => this.item2; public ProcedureDeclaration Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal FileUploadAction(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) : base(6) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageAction o) => o is FileUploadAction x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Separator. It holds a name, properties and positions.
    /// </summary>
    public static PageAction NewSeparator(Identifier item1, Property item2, ImmutableArray<Position> item3) => new Separator(item1, item2, item3);
    [Serializable] public class Separator : PageAction
    {
        internal readonly Identifier item1; internal readonly Property item2; internal readonly ImmutableArray<Position> item3;
        public Identifier Item1 => this.item1; public Property Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal Separator(Identifier item1, Property item2, ImmutableArray<Position> item3) : base(7) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(PageAction o) => o is Separator x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
}

// The views section of a page.
[Serializable]
public sealed class PageViews : IEquatable<PageViews>
{
    /// <summary>
    /// The view list of a page and its positions.
    /// </summary>
    internal readonly FSharpList<PageView> views; internal readonly ImmutableArray<Position> positions;
    public FSharpList<PageView> Views => this.views; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores both arguments as given.
    /// </summary>
    public PageViews(FSharpList<PageView> views, ImmutableArray<Position> positions) { this.views = views; this.positions = positions; }
    public bool Equals(PageViews o) => o is not null && SyntaxEquality.Eq(views, o.views) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is PageViews o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(views)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A page view.
[Serializable]
public sealed class PageView : IEquatable<PageView>
{
    /// <summary>
    /// A view's name, properties and positions; all three take part in equality.
    /// </summary>
    internal readonly Identifier name; internal readonly Property properties; internal readonly ImmutableArray<Position> positions;
    public Identifier Name => this.name; public Property Properties => this.properties; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores the arguments as given.
    /// </summary>
    public PageView(Identifier name, Property properties, ImmutableArray<Position> positions) { this.name = name; this.properties = properties; this.positions = positions; }
    public bool Equals(PageView o) => o is not null && SyntaxEquality.Eq(name, o.name) && SyntaxEquality.Eq(properties, o.properties) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is PageView o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(name)); h.Add(SyntaxEquality.H(properties)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// The layout changes of a page extension or customization.
[Serializable]
public sealed class PageExtensionLayout : IEquatable<PageExtensionLayout>
{
    /// <summary>
    /// The layout change list of a page extension or customization, in source order, with its
    /// positions.
    /// </summary>
    internal readonly FSharpList<PageControlChange> changes; internal readonly ImmutableArray<Position> positions;
    public FSharpList<PageControlChange> Changes => this.changes; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores both arguments as given.
    /// </summary>
    public PageExtensionLayout(FSharpList<PageControlChange> changes, ImmutableArray<Position> positions) { this.changes = changes; this.positions = positions; }
    public bool Equals(PageExtensionLayout o) => o is not null && SyntaxEquality.Eq(changes, o.changes) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is PageExtensionLayout o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(changes)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A layout change: add controls, move controls, modify a control.
[Serializable]
public partial class PageControlChange
{
    /// <summary>
    /// Three change codes: 0 adds controls, 1 moves existing controls, 2 modifies one control.
    /// </summary>
    public static class Tags { public const int AddControls = 0; public const int MoveControls = 1; public const int ModifyControl = 2; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal PageControlChange(int tag) { _tag = tag; }
    /// <summary>
    /// Tag first, then payload. AddControls and MoveControls share the Positioning and anchor slots
    /// but differ in their third item, so both the tag and the types separate them.
    /// </summary>
    public override bool Equals(object obj) => obj is PageControlChange u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(PageControlChange o) => true;
    internal virtual int FieldsHash() => 0;
    public bool IsAddControls => Tag == 0;
    /// <summary>
    /// Adds controls at an anchor. item1 is the Positioning, item2 the anchor name and item3 the
    /// new controls as full PageControl trees.
    /// </summary>
    public static PageControlChange NewAddControls(Positioning item1, Identifier item2, FSharpList<PageControl> item3, ImmutableArray<Position> item4) => new AddControls(item1, item2, item3, item4);
    [Serializable] public class AddControls : PageControlChange
    {
        internal readonly Positioning item1; internal readonly Identifier item2; internal readonly FSharpList<PageControl> item3; internal readonly ImmutableArray<Position> item4;
        public Positioning Item1 => this.item1; public Identifier Item2 => this.item2; public FSharpList<PageControl> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal AddControls(Positioning item1, Identifier item2, FSharpList<PageControl> item3, ImmutableArray<Position> item4) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageControlChange o) => o is AddControls x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    public bool IsMoveControls => Tag == 1;
    /// <summary>
    /// Moves controls at an anchor. Unlike AddControls, item3 lists only the Identifiers of
    /// existing controls, not control definitions.
    /// </summary>
    public static PageControlChange NewMoveControls(Positioning item1, Identifier item2, FSharpList<Identifier> item3, ImmutableArray<Position> item4) => new MoveControls(item1, item2, item3, item4);
    [Serializable] public class MoveControls : PageControlChange
    {
        internal readonly Positioning item1; internal readonly Identifier item2; internal readonly FSharpList<Identifier> item3; internal readonly ImmutableArray<Position> item4;
        public Positioning Item1 => this.item1; public Identifier Item2 => this.item2; public FSharpList<Identifier> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal MoveControls(Positioning item1, Identifier item2, FSharpList<Identifier> item3, ImmutableArray<Position> item4) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageControlChange o) => o is MoveControls x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    public bool IsModifyControl => Tag == 2;
    /// <summary>
    /// Modifies a control. It holds the control's name, the properties to apply, a
    /// ProcedureDeclaration and positions, with no Positioning.
    /// </summary>
    public static PageControlChange NewModifyControl(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) => new ModifyControl(item1, item2, item3, item4);
    [Serializable] public class ModifyControl : PageControlChange
    {
        internal readonly Identifier item1; internal readonly Property item2; internal readonly ProcedureDeclaration item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Property Item2 => this.item2; public ProcedureDeclaration Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal ModifyControl(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) : base(2) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageControlChange o) => o is ModifyControl x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
}

// The action changes of a page extension or customization.
[Serializable]
public sealed class PageExtensionActions : IEquatable<PageExtensionActions>
{
    /// <summary>
    /// The action change list of a page extension or customization, with its positions.
    /// </summary>
    internal readonly FSharpList<PageActionChange> changes; internal readonly ImmutableArray<Position> positions;
    public FSharpList<PageActionChange> Changes => this.changes; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores both arguments as given.
    /// </summary>
    public PageExtensionActions(FSharpList<PageActionChange> changes, ImmutableArray<Position> positions) { this.changes = changes; this.positions = positions; }
    public bool Equals(PageExtensionActions o) => o is not null && SyntaxEquality.Eq(changes, o.changes) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is PageExtensionActions o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(changes)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// An actions change: add actions, move actions, modify an action.
[Serializable]
public partial class PageActionChange
{
    /// <summary>
    /// Three change codes: 0 adds actions, 1 moves existing actions, 2 modifies one action,
    /// mirroring PageControlChange.
    /// </summary>
    public static class Tags { public const int AddActions = 0; public const int MoveActions = 1; public const int ModifyAction = 2; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal PageActionChange(int tag) { _tag = tag; }
    /// <summary>
    /// Tag first, then payload, as in the other change unions.
    /// </summary>
    public override bool Equals(object obj) => obj is PageActionChange u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(PageActionChange o) => true;
    internal virtual int FieldsHash() => 0;
    public bool IsAddActions => Tag == 0;
    /// <summary>
    /// Adds actions at an anchor. item3 holds full PageAction trees.
    /// </summary>
    public static PageActionChange NewAddActions(Positioning item1, Identifier item2, FSharpList<PageAction> item3, ImmutableArray<Position> item4) => new AddActions(item1, item2, item3, item4);
    [Serializable] public class AddActions : PageActionChange
    {
        internal readonly Positioning item1; internal readonly Identifier item2; internal readonly FSharpList<PageAction> item3; internal readonly ImmutableArray<Position> item4;
        public Positioning Item1 => this.item1; public Identifier Item2 => this.item2; public FSharpList<PageAction> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal AddActions(Positioning item1, Identifier item2, FSharpList<PageAction> item3, ImmutableArray<Position> item4) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageActionChange o) => o is AddActions x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    public bool IsMoveActions => Tag == 1;
    /// <summary>
    /// Moves actions at an anchor; item3 lists the Identifiers of the actions to move.
    /// </summary>
    public static PageActionChange NewMoveActions(Positioning item1, Identifier item2, FSharpList<Identifier> item3, ImmutableArray<Position> item4) => new MoveActions(item1, item2, item3, item4);
    [Serializable] public class MoveActions : PageActionChange
    {
        internal readonly Positioning item1; internal readonly Identifier item2; internal readonly FSharpList<Identifier> item3; internal readonly ImmutableArray<Position> item4;
        public Positioning Item1 => this.item1; public Identifier Item2 => this.item2; public FSharpList<Identifier> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal MoveActions(Positioning item1, Identifier item2, FSharpList<Identifier> item3, ImmutableArray<Position> item4) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageActionChange o) => o is MoveActions x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    public bool IsModifyAction => Tag == 2;
    /// <summary>
    /// Modifies one action by name, with properties and a ProcedureDeclaration.
    /// </summary>
    public static PageActionChange NewModifyAction(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) => new ModifyAction(item1, item2, item3, item4);
    [Serializable] public class ModifyAction : PageActionChange
    {
        internal readonly Identifier item1; internal readonly Property item2; internal readonly ProcedureDeclaration item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Property Item2 => this.item2; public ProcedureDeclaration Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal ModifyAction(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) : base(2) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(PageActionChange o) => o is ModifyAction x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
}

// The view changes of a page extension or customization.
[Serializable]
public sealed class PageExtensionViews : IEquatable<PageExtensionViews>
{
    /// <summary>
    /// The view change list of a page extension or customization, with its positions.
    /// </summary>
    internal readonly FSharpList<PageViewChange> changes; internal readonly ImmutableArray<Position> positions;
    public FSharpList<PageViewChange> Changes => this.changes; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores both arguments as given.
    /// </summary>
    public PageExtensionViews(FSharpList<PageViewChange> changes, ImmutableArray<Position> positions) { this.changes = changes; this.positions = positions; }
    public bool Equals(PageExtensionViews o) => o is not null && SyntaxEquality.Eq(changes, o.changes) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is PageExtensionViews o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(changes)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A views change: add views, move views (anchor name if any, and the keyword), modify a view.
[Serializable]
public partial class PageViewChange
{
    /// <summary>
    /// Three change codes: 0 adds views, 1 moves views, 2 modifies a view.
    /// </summary>
    public static class Tags { public const int AddViews = 0; public const int MoveViews = 1; public const int ModifyView = 2; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal PageViewChange(int tag) { _tag = tag; }
    /// <summary>
    /// Tag first, then payload.
    /// </summary>
    public override bool Equals(object obj) => obj is PageViewChange u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(PageViewChange o) => true;
    internal virtual int FieldsHash() => 0;
    public bool IsAddViews => Tag == 0;
    /// <summary>
    /// Adds views. item1 is the Positioning, item2 the anchor name as an F# option (null when there
    /// is no anchor) and item3 the keyword Identifier. These come before the new views, so this
    /// case has five items where the control and action add cases have four.
    /// </summary>
    public static PageViewChange NewAddViews(Positioning item1, FSharpOption<Identifier> item2, Identifier item3, FSharpList<PageView> item4, ImmutableArray<Position> item5) => new AddViews(item1, item2, item3, item4, item5);
    [Serializable] public class AddViews : PageViewChange
    {
        internal readonly Positioning item1; internal readonly FSharpOption<Identifier> item2; internal readonly Identifier item3; internal readonly FSharpList<PageView> item4; internal readonly ImmutableArray<Position> item5;
        public Positioning Item1 => this.item1; public FSharpOption<Identifier> Item2 => this.item2; public Identifier Item3 => this.item3; public FSharpList<PageView> Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal AddViews(Positioning item1, FSharpOption<Identifier> item2, Identifier item3, FSharpList<PageView> item4, ImmutableArray<Position> item5) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        /// <summary>
        /// The optional anchor and the keyword are both compared, so two additions that differ only
        /// in keyword are unequal.
        /// </summary>
        internal override bool FieldsEqual(PageViewChange o) => o is AddViews x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    public bool IsMoveViews => Tag == 1;
    /// <summary>
    /// Moves views, with the same optional-anchor-then-keyword layout as AddViews. item4 lists the
    /// Identifiers of the views moved.
    /// </summary>
    public static PageViewChange NewMoveViews(Positioning item1, FSharpOption<Identifier> item2, Identifier item3, FSharpList<Identifier> item4, ImmutableArray<Position> item5) => new MoveViews(item1, item2, item3, item4, item5);
    [Serializable] public class MoveViews : PageViewChange
    {
        internal readonly Positioning item1; internal readonly FSharpOption<Identifier> item2; internal readonly Identifier item3; internal readonly FSharpList<Identifier> item4; internal readonly ImmutableArray<Position> item5;
        public Positioning Item1 => this.item1; public FSharpOption<Identifier> Item2 => this.item2; public Identifier Item3 => this.item3; public FSharpList<Identifier> Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal MoveViews(Positioning item1, FSharpOption<Identifier> item2, Identifier item3, FSharpList<Identifier> item4, ImmutableArray<Position> item5) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(PageViewChange o) => o is MoveViews x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    public bool IsModifyView => Tag == 2;
    /// <summary>
    /// Modifies one view by name; it carries no ProcedureDeclaration, unlike the control and action
    /// modify cases.
    /// </summary>
    public static PageViewChange NewModifyView(Identifier item1, Property item2, ImmutableArray<Position> item3) => new ModifyView(item1, item2, item3);
    [Serializable] public class ModifyView : PageViewChange
    {
        internal readonly Identifier item1; internal readonly Property item2; internal readonly ImmutableArray<Position> item3;
        public Identifier Item1 => this.item1; public Property Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal ModifyView(Identifier item1, Property item2, ImmutableArray<Position> item3) : base(2) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(PageViewChange o) => o is ModifyView x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
}

// A report dataset element: a data item (name, table, children) or a column (name, source).
[Serializable]
public partial class ReportDataItemElement
{
    /// <summary>
    /// Two dataset codes: 0 is a data item and 1 a column.
    /// </summary>
    public static class Tags { public const int DataItem = 0; public const int Column = 1; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal ReportDataItemElement(int tag) { _tag = tag; }
    /// <summary>
    /// Tag first, then payload.
    /// </summary>
    public override bool Equals(object obj) => obj is ReportDataItemElement u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(ReportDataItemElement o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Data item. It holds a name, the ObjectReference of the table, its child elements,
    /// properties, a ProcedureDeclaration and positions. The children are ReportDataItemElement
    /// values, so data items nest, and walkers must recurse through item3.
    /// </summary>
    public static ReportDataItemElement NewDataItem(Identifier item1, ObjectReference item2, FSharpList<ReportDataItemElement> item3, Property item4, ProcedureDeclaration item5, ImmutableArray<Position> item6) => new DataItem(item1, item2, item3, item4, item5, item6);
    [Serializable] public class DataItem : ReportDataItemElement
    {
        internal readonly Identifier item1; internal readonly ObjectReference item2; internal readonly FSharpList<ReportDataItemElement> item3; internal readonly Property item4; internal readonly ProcedureDeclaration item5; internal readonly ImmutableArray<Position> item6;
        public Identifier Item1 => this.item1; public ObjectReference Item2 => this.item2; public FSharpList<ReportDataItemElement> Item3 => this.item3; public Property Item4 => this.item4; public ProcedureDeclaration Item5 => this.item5; public ImmutableArray<Position> Item6 => this.item6;
        internal DataItem(Identifier item1, ObjectReference item2, FSharpList<ReportDataItemElement> item3, Property item4, ProcedureDeclaration item5, ImmutableArray<Position> item6) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; this.item6 = item6; }
        internal override bool FieldsEqual(ReportDataItemElement o) => o is DataItem x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5) && SyntaxEquality.Eq(item6, x.item6);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); h.Add(SyntaxEquality.H(item6)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Column. It holds a name, the source Expression, properties and positions, with no children
    /// and no triggers.
    /// </summary>
    public static ReportDataItemElement NewColumn(Identifier item1, Expression item2, Property item3, ImmutableArray<Position> item4) => new Column(item1, item2, item3, item4);
    [Serializable] public class Column : ReportDataItemElement
    {
        internal readonly Identifier item1; internal readonly Expression item2; internal readonly Property item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Expression Item2 => this.item2; public Property Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Column(Identifier item1, Expression item2, Property item3, ImmutableArray<Position> item4) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(ReportDataItemElement o) => o is Column x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
}

// A report extension dataset change.
[Serializable]
public partial class ReportDataItemChange
{
    /// <summary>
    /// Three codes for report extension dataset changes: 0 adds columns, 1 adds data items, 2
    /// modifies a data item.
    /// </summary>
    public static class Tags { public const int AddColumns = 0; public const int AddDataItems = 1; public const int ModifyDataItem = 2; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal ReportDataItemChange(int tag) { _tag = tag; }
    /// <summary>
    /// Tag first, then payload.
    /// </summary>
    public override bool Equals(object obj) => obj is ReportDataItemChange u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(ReportDataItemChange o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Adds columns. item1 names the data item and item2 holds the new elements; no Positioning is
    /// stored, unlike AddDataItems.
    /// </summary>
    public static ReportDataItemChange NewAddColumns(Identifier item1, FSharpList<ReportDataItemElement> item2, ImmutableArray<Position> item3) => new AddColumns(item1, item2, item3);
    [Serializable] public class AddColumns : ReportDataItemChange
    {
        internal readonly Identifier item1; internal readonly FSharpList<ReportDataItemElement> item2; internal readonly ImmutableArray<Position> item3;
        public Identifier Item1 => this.item1; public FSharpList<ReportDataItemElement> Item2 => this.item2; public ImmutableArray<Position> Item3 => this.item3;
        internal AddColumns(Identifier item1, FSharpList<ReportDataItemElement> item2, ImmutableArray<Position> item3) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        internal override bool FieldsEqual(ReportDataItemChange o) => o is AddColumns x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Adds data items at an anchor. item1 is the Positioning, item2 the anchor name and item3 the
    /// new element trees.
    /// </summary>
    public static ReportDataItemChange NewAddDataItems(Positioning item1, Identifier item2, FSharpList<ReportDataItemElement> item3, ImmutableArray<Position> item4) => new AddDataItems(item1, item2, item3, item4);
    [Serializable] public class AddDataItems : ReportDataItemChange
    {
        internal readonly Positioning item1; internal readonly Identifier item2; internal readonly FSharpList<ReportDataItemElement> item3; internal readonly ImmutableArray<Position> item4;
        public Positioning Item1 => this.item1; public Identifier Item2 => this.item2; public FSharpList<ReportDataItemElement> Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal AddDataItems(Positioning item1, Identifier item2, FSharpList<ReportDataItemElement> item3, ImmutableArray<Position> item4) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(ReportDataItemChange o) => o is AddDataItems x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Modifies a data item by name, with properties and a ProcedureDeclaration.
    /// </summary>
    public static ReportDataItemChange NewModifyDataItem(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) => new ModifyDataItem(item1, item2, item3, item4);
    [Serializable] public class ModifyDataItem : ReportDataItemChange
    {
        internal readonly Identifier item1; internal readonly Property item2; internal readonly ProcedureDeclaration item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Property Item2 => this.item2; public ProcedureDeclaration Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal ModifyDataItem(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) : base(2) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(ReportDataItemChange o) => o is ModifyDataItem x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
}

// A report label.
[Serializable]
public sealed class ReportLabel : IEquatable<ReportLabel>
{
    /// <summary>
    /// A report label. It holds a name, a plain string text, optional LabelAttributes (null when
    /// None) and positions.
    /// </summary>
    internal readonly Identifier name; internal readonly string text; internal readonly FSharpOption<LabelAttributes> attributes; internal readonly ImmutableArray<Position> positions;
    public Identifier Name => this.name; public string Text => this.text; public FSharpOption<LabelAttributes> Attributes => this.attributes; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores the arguments as given.
    /// </summary>
    public ReportLabel(Identifier name, string text, FSharpOption<LabelAttributes> attributes, ImmutableArray<Position> positions) { this.name = name; this.text = text; this.attributes = attributes; this.positions = positions; }
    /// <summary>
    /// Name, text, attributes and positions are compared in that order.
    /// </summary>
    public bool Equals(ReportLabel o) => o is not null && SyntaxEquality.Eq(name, o.name) && SyntaxEquality.Eq(text, o.text) && SyntaxEquality.Eq(attributes, o.attributes) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is ReportLabel o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(name)); h.Add(SyntaxEquality.H(text)); h.Add(SyntaxEquality.H(attributes)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A report rendering layout.
[Serializable]
public sealed class ReportLayout : IEquatable<ReportLayout>
{
    /// <summary>
    /// A report layout's name, properties and positions.
    /// </summary>
    internal readonly Identifier name; internal readonly Property properties; internal readonly ImmutableArray<Position> positions;
    public Identifier Name => this.name; public Property Properties => this.properties; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores the arguments as given.
    /// </summary>
    public ReportLayout(Identifier name, Property properties, ImmutableArray<Position> positions) { this.name = name; this.properties = properties; this.positions = positions; }
    public bool Equals(ReportLayout o) => o is not null && SyntaxEquality.Eq(name, o.name) && SyntaxEquality.Eq(properties, o.properties) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is ReportLayout o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(name)); h.Add(SyntaxEquality.H(properties)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// The request page of a report or xmlport.
[Serializable]
public sealed class RequestPage : IEquatable<RequestPage>
{
    /// <summary>
    /// The request page. It holds a keyword Identifier, properties, an optional layout and optional
    /// actions (each null when None), a ProcedureDeclaration for triggers and positions. The layout
    /// and actions use the same PageLayout and PageActions types as a page.
    /// </summary>
    internal readonly Identifier keyword; internal readonly Property properties; internal readonly FSharpOption<PageLayout> layout; internal readonly FSharpOption<PageActions> actions; internal readonly ProcedureDeclaration triggers; internal readonly ImmutableArray<Position> positions;
    public Identifier Keyword => this.keyword; public Property Properties => this.properties; public FSharpOption<PageLayout> Layout => this.layout; public FSharpOption<PageActions> Actions => this.actions; public ProcedureDeclaration Triggers => this.triggers; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores all six arguments as given.
    /// </summary>
    public RequestPage(Identifier keyword, Property properties, FSharpOption<PageLayout> layout, FSharpOption<PageActions> actions, ProcedureDeclaration triggers, ImmutableArray<Position> positions) { this.keyword = keyword; this.properties = properties; this.layout = layout; this.actions = actions; this.triggers = triggers; this.positions = positions; }
    /// <summary>
    /// Compares all six members in declaration order, stopping at the first mismatch, so the
    /// keyword is checked first.
    /// </summary>
    public bool Equals(RequestPage o) => o is not null && SyntaxEquality.Eq(keyword, o.keyword) && SyntaxEquality.Eq(properties, o.properties) && SyntaxEquality.Eq(layout, o.layout) && SyntaxEquality.Eq(actions, o.actions) && SyntaxEquality.Eq(triggers, o.triggers) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is RequestPage o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(keyword)); h.Add(SyntaxEquality.H(properties)); h.Add(SyntaxEquality.H(layout)); h.Add(SyntaxEquality.H(actions)); h.Add(SyntaxEquality.H(triggers)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A query element: data item (name, table, children), column or filter (name, field).
[Serializable]
public partial class QueryElement
{
    /// <summary>
    /// Three query element codes: 0 is a data item, 1 a column, 2 a filter.
    /// </summary>
    public static class Tags { public const int DataItem = 0; public const int Column = 1; public const int Filter = 2; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal QueryElement(int tag) { _tag = tag; }
    /// <summary>
    /// Tag first, then payload. Column and Filter have identical item types, so only the tag
    /// separates a column from a filter with the same name and field.
    /// </summary>
    public override bool Equals(object obj) => obj is QueryElement u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(QueryElement o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Data item. It holds a name, the ObjectReference of the table, child elements, properties and
    /// positions, with no ProcedureDeclaration slot. The children are QueryElement values, so
    /// traversal must recurse.
    /// </summary>
    public static QueryElement NewDataItem(Identifier item1, ObjectReference item2, FSharpList<QueryElement> item3, Property item4, ImmutableArray<Position> item5) => new DataItem(item1, item2, item3, item4, item5);
    [Serializable] public class DataItem : QueryElement
    {
        internal readonly Identifier item1; internal readonly ObjectReference item2; internal readonly FSharpList<QueryElement> item3; internal readonly Property item4; internal readonly ImmutableArray<Position> item5;
        public Identifier Item1 => this.item1; public ObjectReference Item2 => this.item2; public FSharpList<QueryElement> Item3 => this.item3; public Property Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal DataItem(Identifier item1, ObjectReference item2, FSharpList<QueryElement> item3, Property item4, ImmutableArray<Position> item5) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(QueryElement o) => o is DataItem x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Column. It holds a name, the Identifier of the source field, properties and positions.
    /// </summary>
    public static QueryElement NewColumn(Identifier item1, Identifier item2, Property item3, ImmutableArray<Position> item4) => new Column(item1, item2, item3, item4);
    [Serializable] public class Column : QueryElement
    {
        internal readonly Identifier item1; internal readonly Identifier item2; internal readonly Property item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Identifier Item2 => this.item2; public Property Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Column(Identifier item1, Identifier item2, Property item3, ImmutableArray<Position> item4) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(QueryElement o) => o is Column x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Filter, with the same item types as Column and distinguished only by tag 2.
    /// </summary>
    public static QueryElement NewFilter(Identifier item1, Identifier item2, Property item3, ImmutableArray<Position> item4) => new Filter(item1, item2, item3, item4);
    [Serializable] public class Filter : QueryElement
    {
        internal readonly Identifier item1; internal readonly Identifier item2; internal readonly Property item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Identifier Item2 => this.item2; public Property Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal Filter(Identifier item1, Identifier item2, Property item3, ImmutableArray<Position> item4) : base(2) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(QueryElement o) => o is Filter x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
}

// An xmlport schema node.
[Serializable]
public partial class XmlPortNode
{
    /// <summary>
    /// Five node codes: 0 table element, 1 text element, 2 field element, 3 text attribute, 4 field
    /// attribute. Only TableElement and TextElement hold child node lists.
    /// </summary>
    public static class Tags { public const int TableElement = 0; public const int TextElement = 1; public const int FieldElement = 2; public const int TextAttribute = 3; public const int FieldAttribute = 4; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal XmlPortNode(int tag) { _tag = tag; }
    /// <summary>
    /// Tag first, then payload. FieldElement and FieldAttribute have identical item types and
    /// differ only by tag.
    /// </summary>
    public override bool Equals(object obj) => obj is XmlPortNode u && u._tag == _tag && FieldsEqual(u);
    public override int GetHashCode() => HashCode.Combine(_tag, FieldsHash());
    internal virtual bool FieldsEqual(XmlPortNode o) => true;
    internal virtual int FieldsHash() => 0;
    /// <summary>
    /// Table element. It holds a name, the ObjectReference of the table, child nodes, properties, a
    /// ProcedureDeclaration and positions, the only node with six items.
    /// </summary>
    public static XmlPortNode NewTableElement(Identifier item1, ObjectReference item2, FSharpList<XmlPortNode> item3, Property item4, ProcedureDeclaration item5, ImmutableArray<Position> item6) => new TableElement(item1, item2, item3, item4, item5, item6);
    [Serializable] public class TableElement : XmlPortNode
    {
        internal readonly Identifier item1; internal readonly ObjectReference item2; internal readonly FSharpList<XmlPortNode> item3; internal readonly Property item4; internal readonly ProcedureDeclaration item5; internal readonly ImmutableArray<Position> item6;
        public Identifier Item1 => this.item1; public ObjectReference Item2 => this.item2; public FSharpList<XmlPortNode> Item3 => this.item3; public Property Item4 => this.item4; public ProcedureDeclaration Item5 => this.item5; public ImmutableArray<Position> Item6 => this.item6;
        internal TableElement(Identifier item1, ObjectReference item2, FSharpList<XmlPortNode> item3, Property item4, ProcedureDeclaration item5, ImmutableArray<Position> item6) : base(0) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; this.item6 = item6; }
        internal override bool FieldsEqual(XmlPortNode o) => o is TableElement x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5) && SyntaxEquality.Eq(item6, x.item6);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); h.Add(SyntaxEquality.H(item6)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Text element. It holds a name, child nodes, properties, a ProcedureDeclaration and
    /// positions, with no table reference.
    /// </summary>
    public static XmlPortNode NewTextElement(Identifier item1, FSharpList<XmlPortNode> item2, Property item3, ProcedureDeclaration item4, ImmutableArray<Position> item5) => new TextElement(item1, item2, item3, item4, item5);
    [Serializable] public class TextElement : XmlPortNode
    {
        internal readonly Identifier item1; internal readonly FSharpList<XmlPortNode> item2; internal readonly Property item3; internal readonly ProcedureDeclaration item4; internal readonly ImmutableArray<Position> item5;
        public Identifier Item1 => this.item1; public FSharpList<XmlPortNode> Item2 => this.item2; public Property Item3 => this.item3; public ProcedureDeclaration Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal TextElement(Identifier item1, FSharpList<XmlPortNode> item2, Property item3, ProcedureDeclaration item4, ImmutableArray<Position> item5) : base(1) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(XmlPortNode o) => o is TextElement x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Field element. It holds a name, the source Expression, properties, a ProcedureDeclaration
    /// and positions, with no children.
    /// </summary>
    public static XmlPortNode NewFieldElement(Identifier item1, Expression item2, Property item3, ProcedureDeclaration item4, ImmutableArray<Position> item5) => new FieldElement(item1, item2, item3, item4, item5);
    [Serializable] public class FieldElement : XmlPortNode
    {
        internal readonly Identifier item1; internal readonly Expression item2; internal readonly Property item3; internal readonly ProcedureDeclaration item4; internal readonly ImmutableArray<Position> item5;
        public Identifier Item1 => this.item1; public Expression Item2 => this.item2; public Property Item3 => this.item3; public ProcedureDeclaration Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal FieldElement(Identifier item1, Expression item2, Property item3, ProcedureDeclaration item4, ImmutableArray<Position> item5) : base(2) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(XmlPortNode o) => o is FieldElement x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Text attribute. It holds a name, properties, a ProcedureDeclaration and positions, with
    /// neither a source expression nor children.
    /// </summary>
    public static XmlPortNode NewTextAttribute(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) => new TextAttribute(item1, item2, item3, item4);
    [Serializable] public class TextAttribute : XmlPortNode
    {
        internal readonly Identifier item1; internal readonly Property item2; internal readonly ProcedureDeclaration item3; internal readonly ImmutableArray<Position> item4;
        public Identifier Item1 => this.item1; public Property Item2 => this.item2; public ProcedureDeclaration Item3 => this.item3; public ImmutableArray<Position> Item4 => this.item4;
        internal TextAttribute(Identifier item1, Property item2, ProcedureDeclaration item3, ImmutableArray<Position> item4) : base(3) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        internal override bool FieldsEqual(XmlPortNode o) => o is TextAttribute x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); return h.ToHashCode(); }
    }
    /// <summary>
    /// Field attribute, with the same item types as FieldElement; tag 4 alone marks it as an
    /// attribute.
    /// </summary>
    public static XmlPortNode NewFieldAttribute(Identifier item1, Expression item2, Property item3, ProcedureDeclaration item4, ImmutableArray<Position> item5) => new FieldAttribute(item1, item2, item3, item4, item5);
    [Serializable] public class FieldAttribute : XmlPortNode
    {
        internal readonly Identifier item1; internal readonly Expression item2; internal readonly Property item3; internal readonly ProcedureDeclaration item4; internal readonly ImmutableArray<Position> item5;
        public Identifier Item1 => this.item1; public Expression Item2 => this.item2; public Property Item3 => this.item3; public ProcedureDeclaration Item4 => this.item4; public ImmutableArray<Position> Item5 => this.item5;
        internal FieldAttribute(Identifier item1, Expression item2, Property item3, ProcedureDeclaration item4, ImmutableArray<Position> item5) : base(4) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
        internal override bool FieldsEqual(XmlPortNode o) => o is FieldAttribute x && SyntaxEquality.Eq(item1, x.item1) && SyntaxEquality.Eq(item2, x.item2) && SyntaxEquality.Eq(item3, x.item3) && SyntaxEquality.Eq(item4, x.item4) && SyntaxEquality.Eq(item5, x.item5);
        internal override int FieldsHash() { var h = new HashCode(); h.Add(SyntaxEquality.H(item1)); h.Add(SyntaxEquality.H(item2)); h.Add(SyntaxEquality.H(item3)); h.Add(SyntaxEquality.H(item4)); h.Add(SyntaxEquality.H(item5)); return h.ToHashCode(); }
    }
}

// An assembly of a dotnet declaration.
[Serializable]
public sealed class DotNetAssembly : IEquatable<DotNetAssembly>
{
    /// <summary>
    /// An assembly's name, its list of types, properties and positions, all compared in that order.
    /// </summary>
    internal readonly Identifier name; internal readonly FSharpList<DotNetType> types; internal readonly Property properties; internal readonly ImmutableArray<Position> positions;
    public Identifier Name => this.name; public FSharpList<DotNetType> Types => this.types; public Property Properties => this.properties; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores the arguments as given.
    /// </summary>
    public DotNetAssembly(Identifier name, FSharpList<DotNetType> types, Property properties, ImmutableArray<Position> positions) { this.name = name; this.types = types; this.properties = properties; this.positions = positions; }
    public bool Equals(DotNetAssembly o) => o is not null && SyntaxEquality.Eq(name, o.name) && SyntaxEquality.Eq(types, o.types) && SyntaxEquality.Eq(properties, o.properties) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is DotNetAssembly o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(name)); h.Add(SyntaxEquality.H(types)); h.Add(SyntaxEquality.H(properties)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}

// A .NET type with its optional alias.
[Serializable]
public sealed class DotNetType : IEquatable<DotNetType>
{
    /// <summary>
    /// A type's name, an optional alias that is null when None, properties and positions. The alias
    /// is compared, so two entries that differ only in alias are unequal.
    /// </summary>
    internal readonly Identifier name; internal readonly FSharpOption<Identifier> alias; internal readonly Property properties; internal readonly ImmutableArray<Position> positions;
    public Identifier Name => this.name; public FSharpOption<Identifier> Alias => this.alias; public Property Properties => this.properties; public ImmutableArray<Position> Positions => this.positions;
    /// <summary>
    /// Stores the arguments as given.
    /// </summary>
    public DotNetType(Identifier name, FSharpOption<Identifier> alias, Property properties, ImmutableArray<Position> positions) { this.name = name; this.alias = alias; this.properties = properties; this.positions = positions; }
    public bool Equals(DotNetType o) => o is not null && SyntaxEquality.Eq(name, o.name) && SyntaxEquality.Eq(alias, o.alias) && SyntaxEquality.Eq(properties, o.properties) && SyntaxEquality.Eq(positions, o.positions);
    public override bool Equals(object obj) => obj is DotNetType o && Equals(o);
    public override int GetHashCode() { var h = new HashCode(); h.Add(SyntaxEquality.H(name)); h.Add(SyntaxEquality.H(alias)); h.Add(SyntaxEquality.H(properties)); h.Add(SyntaxEquality.H(positions)); return h.ToHashCode(); }
}
