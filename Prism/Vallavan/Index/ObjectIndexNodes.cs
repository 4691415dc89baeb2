using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;

namespace Vallavan.Index
{
    /// A member that an object declares under a name.
    public interface IDeclarationIndexNode<c>
    {
        Identifier Identifier { get; }
    }

    /// A declared member of an object: the context it belongs to, and its name (whose position is the declaration's).
    [Serializable]
    public abstract class AbstractDeclarationIndexNode<c>(FSharpOption<c> context, Identifier identifier) : IDeclarationIndexNode<c>
    {
        internal readonly FSharpOption<c> context = context;
        internal readonly Identifier identifier = identifier;
        public Identifier Identifier => identifier;
    }

    /// A member known by its name alone: an event, parameter, assembly, field group change, report label or layout, query
    /// data item, xmlport node, request page.
    [Serializable]
    public sealed class DeclarationIndexNode<c>(FSharpOption<c> context, Identifier identifier) : AbstractDeclarationIndexNode<c>(context, identifier);

    /// <summary>
    /// Procedures and triggers have separate node types so that results and searches can tell them
    /// apart by case.
    /// </summary>
    [Serializable]
    public sealed class ProcedureIndexNode<c>(FSharpOption<c> context, Identifier identifier) : AbstractDeclarationIndexNode<c>(context, identifier);

    [Serializable]
    public sealed class TriggerIndexNode<c>(FSharpOption<c> context, Identifier identifier) : AbstractDeclarationIndexNode<c>(context, identifier);

    /// A type as declared, with the types it is built from (element types of arrays, lists and dictionaries).
    [Serializable]
    public sealed class TypeDefinitionIndexNode<c>(FSharpOption<c> context, TypeDefinition td, FSharpList<TypeDefinitionIndexNode<c>> children)
    {
        internal readonly FSharpOption<c> context = context;
        internal readonly TypeDefinition td = td;
        internal readonly FSharpList<TypeDefinitionIndexNode<c>> children = children;
    }

    [Serializable]
    public sealed class VariableIndexNode<c>(FSharpOption<c> context, Identifier identifier, TypeDefinitionIndexNode<c> type) : AbstractDeclarationIndexNode<c>(context, identifier)
    {
        internal readonly TypeDefinitionIndexNode<c> type = type;
    }

    [Serializable]
    public sealed class PropertyIndexNode<c>(FSharpOption<c> context, Identifier identifier, Property node) : AbstractDeclarationIndexNode<c>(context, identifier)
    {
        internal readonly Property node = node;
    }

    /// A table field: its number (index), type, ObsoleteState, triggers, the declaration that holds it when not the object
    /// itself, and whether it is enabled.
    [Serializable]
    public sealed class FieldIndexNode<c>(FSharpOption<c> context, Identifier identifier, TypeDefinitionIndexNode<c> type, FSharpList<PropertyIndexNode<c>> properties,
        FSharpList<TriggerIndexNode<c>> triggers, FSharpOption<AbstractDeclarationIndexNode<c>> parent, bool enabled, int index) : AbstractDeclarationIndexNode<c>(context, identifier)
    {
        internal readonly TypeDefinitionIndexNode<c> type = type;
        internal readonly FSharpList<PropertyIndexNode<c>> properties = properties;
        internal readonly FSharpList<TriggerIndexNode<c>> triggers = triggers;
        internal readonly FSharpOption<AbstractDeclarationIndexNode<c>> parent = parent;
        internal readonly bool enabled = enabled;
        /// <summary>
        /// This is the field's number, which FieldNumberSearch looks up instead of the name.
        /// </summary>
        internal readonly int index = index;
    }

    [Serializable]
    public sealed class FieldModificationIndexNode<c>(FSharpOption<c> context, Identifier identifier, FSharpList<PropertyIndexNode<c>> properties) : AbstractDeclarationIndexNode<c>(context, identifier)
    {
        internal readonly FSharpList<PropertyIndexNode<c>> properties = properties;
    }

    [Serializable]
    public sealed class KeyIndexNode<c>(FSharpOption<c> context, Identifier identifier, FSharpList<Identifier> fields, FSharpList<PropertyIndexNode<c>> properties,
        FSharpOption<AbstractDeclarationIndexNode<c>> parent, bool enabled) : AbstractDeclarationIndexNode<c>(context, identifier)
    {
        internal readonly FSharpList<Identifier> fields = fields;
        internal readonly FSharpList<PropertyIndexNode<c>> properties = properties;
        internal readonly FSharpOption<AbstractDeclarationIndexNode<c>> parent = parent;
        internal readonly bool enabled = enabled;
    }

    [Serializable]
    public sealed class FieldGroupIndexNode<c>(FSharpOption<c> context, Identifier identifier, FSharpList<Identifier> fields, FSharpList<PropertyIndexNode<c>> properties) : AbstractDeclarationIndexNode<c>(context, identifier)
    {
        internal readonly FSharpList<Identifier> fields = fields;
        internal readonly FSharpList<PropertyIndexNode<c>> properties = properties;
    }

    [Serializable]
    public sealed class EnumValueIndexNode<c>(FSharpOption<c> context, Identifier identifier, int ordinal) : AbstractDeclarationIndexNode<c>(context, identifier)
    {
        /// <summary>
        /// The ordinal is stored separately from the name, so two values can share an ordinal or a
        /// name, as far as this class is concerned.
        /// </summary>
        internal readonly int ordinal = ordinal;
    }

    /// A page control or action, or a page extension's change of one, and its kind.
    [Serializable]
    public abstract class KindedDeclarationIndexNode<c>(FSharpOption<c> context, Identifier identifier, string kind) : AbstractDeclarationIndexNode<c>(context, identifier)
    {
        /// <summary>
        /// Kind is a plain string, not checked against the kinds listed above.
        /// </summary>
        public string Kind => kind;
    }

    /// A page control (Kind: Area, Group, Field, Label, Part, ChartPart, SystemPart or UserControl).
    [Serializable]
    public sealed class PageControlIndexNode<c>(FSharpOption<c> context, Identifier identifier, string kind) : KindedDeclarationIndexNode<c>(context, identifier, kind);

    /// A page extension's change of a control (Kind: AddControls, MoveControls or ModifyControl): the control it adds next to, moves, or modifies.
    [Serializable]
    public sealed class PageControlChangeIndexNode<c>(FSharpOption<c> context, Identifier identifier, string kind) : KindedDeclarationIndexNode<c>(context, identifier, kind);

    /// A page action (Kind: Area, Group, Action, ActionRef, CustomAction, SystemAction, FileUploadAction or Separator).
    [Serializable]
    public sealed class PageActionIndexNode<c>(FSharpOption<c> context, Identifier identifier, string kind) : KindedDeclarationIndexNode<c>(context, identifier, kind);

    /// A page extension's change of an action (Kind: AddActions, MoveActions or ModifyAction): the action it adds next to, moves, or modifies.
    [Serializable]
    public sealed class PageActionChangeIndexNode<c>(FSharpOption<c> context, Identifier identifier, string kind) : KindedDeclarationIndexNode<c>(context, identifier, kind);

    [Serializable]
    public sealed class PageViewIndexNode<c>(FSharpOption<c> context, Identifier identifier) : AbstractDeclarationIndexNode<c>(context, identifier);

    /// A page extension's change of its views: the view it adds next to, moves, or modifies (none: the first or last place).
    [Serializable]
    public class PageViewChangeIndexNode<c>(FSharpOption<c> context, FSharpOption<Identifier> identifier)
    {
        internal readonly FSharpOption<c> context = context;
        internal readonly FSharpOption<Identifier> identifier = identifier;
        public FSharpOption<Identifier> Identifier => identifier;
    }

    /// Views a page extension adds (its controls).
    [Serializable]
    public sealed class AddViewChangeIndexNode<c>(FSharpOption<c> context, FSharpOption<Identifier> identifier, FSharpList<PageViewIndexNode<c>> controls) : PageViewChangeIndexNode<c>(context, identifier)
    {
        /// <summary>
        /// The added views are the views themselves. Identifier is where they go among the page's
        /// views.
        /// </summary>
        internal readonly FSharpList<PageViewIndexNode<c>> controls = controls;
    }

    /// A report data item: its table, the data items inside it (dataItems), its properties and, once indexed, the data item it is in.
    [Serializable]
    public sealed class ReportDataItemIndexNode<c>(FSharpOption<c> context, Identifier identifier, ObjectReference table, FSharpList<ReportDataItemIndexNode<c>> dataItems,
        FSharpList<PropertyIndexNode<c>> properties) : AbstractDeclarationIndexNode<c>(context, identifier)
    {
        internal readonly ObjectReference table = table;
        internal readonly FSharpList<ReportDataItemIndexNode<c>> dataItems = dataItems;
        internal readonly FSharpList<PropertyIndexNode<c>> properties = properties;
        /// <summary>
        /// A new data item counts as being in the report's dataset until its parent is set to
        /// another data item.
        /// </summary>
        public ReportDataItemParentRef<c> Parent { get; set; } = ReportDataItemParentRef<c>.Report;
    }

    /// What a report data item is in: the report's dataset, or another data item (F# union).
    [Serializable]
    public abstract class ReportDataItemParentRef<c>
    {
        /// <summary>
        /// These numbers must match the Tag of each case. ToImmutable selects top-level data items
        /// by comparing against Tags.Report.
        /// </summary>
        public static class Tags { public const int Report = 0; public const int DataItem = 1; }
        public abstract int Tag { get; }
        /// <summary>
        /// One shared instance serves every data item in the dataset, so its type (ReportCase) is
        /// enough to tell the case apart.
        /// </summary>
        public static ReportDataItemParentRef<c> Report { get; } = new ReportCase();
        /// <summary>
        /// The data item passed in becomes the parent. Nothing here checks that it is not the child
        /// itself.
        /// </summary>
        public static ReportDataItemParentRef<c> NewDataItem(ReportDataItemIndexNode<c> item) => new DataItem(item);
        /// <summary>
        /// The case is private, so the Report property is the only way to obtain it.
        /// </summary>
        [Serializable] sealed class ReportCase : ReportDataItemParentRef<c> { public override int Tag => Tags.Report; }
        [Serializable]
        public sealed class DataItem(ReportDataItemIndexNode<c> item) : ReportDataItemParentRef<c>
        {
            internal readonly ReportDataItemIndexNode<c> item = item;
            public ReportDataItemIndexNode<c> Item => item;
            public override int Tag => Tags.DataItem;
        }
    }

    /// A report column: its properties and source expression, with the source's position.
    [Serializable]
    public sealed class ReportColumnIndexNode<c>(FSharpOption<c> context, Identifier identifier, FSharpList<PropertyIndexNode<c>> properties, Expression source, Position sourcePosition)
        : AbstractDeclarationIndexNode<c>(context, identifier)
    {
        internal readonly FSharpList<PropertyIndexNode<c>> properties = properties;
        internal readonly Expression source = source;
        internal readonly Position sourcePosition = sourcePosition;
    }

    /// A report extension's change of its dataset (add columns or data items, modify a data item) and the data item it is about.
    [Serializable]
    public sealed class ReportChangeIndexNode<c>(FSharpOption<c> context, IDeclarationIndexNode<c> declaration)
    {
        /// <summary>
        /// A report change has no name of its own. Its identifier comes from Declaration.
        /// </summary>
        internal readonly FSharpOption<c> context = context;
        /// <summary>
        /// The declaration can be any member kind, such as a column or a data item, depending on
        /// the change.
        /// </summary>
        public IDeclarationIndexNode<c> Declaration => declaration;
    }

    /// A query column or filter, and the field it reads.
    [Serializable]
    public sealed class QueryColumnIndexNode<c>(FSharpOption<c> context, Identifier identifier, Identifier field) : AbstractDeclarationIndexNode<c>(context, identifier)
    {
        internal readonly Identifier field = field;
    }

    [Serializable]
    public sealed class QueryFilterIndexNode<c>(FSharpOption<c> context, Identifier identifier, Identifier field) : AbstractDeclarationIndexNode<c>(context, identifier)
    {
        internal readonly Identifier field = field;
    }

    /// What an object index is searched for (F# union).
    [Serializable]
    public abstract class ObjectIndexSearch
    {
        public abstract int Tag { get; }

        /// <summary>
        /// Each case carries a fixed tag number. ProcedureSearch (2) and RequestPage (11) do not
        /// derive from Case&lt;T&gt;, yet keep their place in the sequence, so tags run 0 to 15
        /// without gaps.
        /// </summary>
        [Serializable]
        public abstract class Case<T>(int tag, T item) : ObjectIndexSearch
        {
            internal readonly T item = item;
            public override int Tag => tag;
        }

        /// <summary>
        /// The key's fields are given in order, since a key's field sequence is compared position
        /// by position.
        /// </summary>
        [Serializable] public sealed class KeySearch(FSharpList<Identifier> item) : Case<FSharpList<Identifier>>(0, item);
        [Serializable] public sealed class VariableSearch(string item) : Case<string>(1, item);
        /// A procedure by name (item1) and, when given, number of parameters (item2).
        [Serializable]
        public sealed class ProcedureSearch(string item1, FSharpOption<int> item2) : ObjectIndexSearch
        {
            internal readonly string item1 = item1;
            internal readonly FSharpOption<int> item2 = item2;
            public override int Tag => 2;
        }
        [Serializable] public sealed class PropertySearch(string item) : Case<string>(3, item);
        [Serializable] public sealed class TriggerSearch(string item) : Case<string>(4, item);
        [Serializable] public sealed class FieldSearch(string item) : Case<string>(5, item);
        /// <summary>
        /// The search uses the field's number, not its name.
        /// </summary>
        [Serializable] public sealed class FieldNumberSearch(int item) : Case<int>(6, item);
        [Serializable] public sealed class PageControlSearch(string item) : Case<string>(7, item);
        [Serializable] public sealed class PageControlChangeSearch(string item) : Case<string>(8, item);
        [Serializable] public sealed class PageActionSearch(string item) : Case<string>(9, item);
        [Serializable] public sealed class PageActionChangeSearch(string item) : Case<string>(10, item);
        /// <summary>
        /// The case is private and has no data, so RequestPage is its only instance.
        /// </summary>
        [Serializable] sealed class RequestPageCase : ObjectIndexSearch { public override int Tag => 11; }
        [Serializable] public sealed class ReportDataItemSearch(string item) : Case<string>(12, item);
        [Serializable] public sealed class QueryColumnSearch(string item) : Case<string>(13, item);
        [Serializable] public sealed class QueryFilterSearch(string item) : Case<string>(14, item);
        [Serializable] public sealed class EnumValueSearch(string item) : Case<string>(15, item);

        /// The request page of a report or xmlport.
        public static ObjectIndexSearch RequestPage { get; } = new RequestPageCase();
    }

    /// A member found in an object index (F# union of 40 cases, one a kind of member).
    public abstract partial class ObjectIndexSearchResult<c>
    {
        public abstract int Tag { get; }
        /// <summary>
        /// The item is exposed untyped so that equality and hashing work across all 40 cases from
        /// the base class.
        /// </summary>
        internal abstract object Node { get; }

        /// <summary>
        /// Equality needs both the same case tag and equal nodes. The same DeclarationIndexNode
        /// found as an EventIndex and as a ParameterIndex gives two unequal results. The static
        /// object.Equals call also accepts a null Node on either side.
        /// </summary>
        public bool Equals(ObjectIndexSearchResult<c> obj) => obj is not null && obj.Tag == Tag && Equals(obj.Node, Node);
        public override bool Equals(object obj) => Equals(obj as ObjectIndexSearchResult<c>);
        /// <summary>
        /// The comparer is ignored, so structural comparison falls back to the Tag and Node
        /// equality above.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
        /// <summary>
        /// The hash uses the same two values as Equals, so equal results always hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Tag, Node);
        /// <summary>
        /// The comparer is ignored here too, matching the Equals overload that takes a comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();

        /// <summary>
        /// Only these four cases have factory methods. The others are built with their
        /// constructors.
        /// </summary>
        public static ObjectIndexSearchResult<c> NewKeyIndex(KeyIndexNode<c> item) => new KeyIndex(item);
        public static ObjectIndexSearchResult<c> NewFieldIndex(FieldIndexNode<c> item) => new FieldIndex(item);
        public static ObjectIndexSearchResult<c> NewFieldGroupIndex(FieldGroupIndexNode<c> item) => new FieldGroupIndex(item);
        public static ObjectIndexSearchResult<c> NewReportColumnIndex(ReportColumnIndexNode<c> item) => new ReportColumnIndex(item);

        /// <summary>
        /// Tags follow the declaration order of the cases, 0 to 39, and each case class is built
        /// with one fixed tag.
        /// </summary>
        [Serializable]
        public abstract class Case<TNode>(int tag, TNode item) : ObjectIndexSearchResult<c>
        {
            internal readonly TNode item = item;
            public TNode Item => item;
            public override int Tag => tag;
            internal override object Node => item;
        }

        [Serializable] public sealed class ProcedureIndex(ProcedureIndexNode<c> item) : Case<ProcedureIndexNode<c>>(0, item);
        [Serializable] public sealed class EventIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(1, item);
        [Serializable] public sealed class AnnotationIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(2, item);
        [Serializable] public sealed class TypeDefinitionIndex(TypeDefinitionIndexNode<c> item) : Case<TypeDefinitionIndexNode<c>>(3, item);
        [Serializable] public sealed class ReturnTypeIndex(TypeDefinitionIndexNode<c> item) : Case<TypeDefinitionIndexNode<c>>(4, item);
        [Serializable] public sealed class VariableIndex(VariableIndexNode<c> item) : Case<VariableIndexNode<c>>(5, item);
        [Serializable] public sealed class ParameterIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(6, item);
        [Serializable] public sealed class PropertyIndex(PropertyIndexNode<c> item) : Case<PropertyIndexNode<c>>(7, item);
        [Serializable] public sealed class ConditionIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(8, item);
        [Serializable] public sealed class TableRelationIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(9, item);
        [Serializable] public sealed class TriggerIndex(TriggerIndexNode<c> item) : Case<TriggerIndexNode<c>>(10, item);
        [Serializable] public sealed class FieldIndex(FieldIndexNode<c> item) : Case<FieldIndexNode<c>>(11, item);
        [Serializable] public sealed class FieldModificationIndex(FieldModificationIndexNode<c> item) : Case<FieldModificationIndexNode<c>>(12, item);
        [Serializable] public sealed class FieldGroupIndex(FieldGroupIndexNode<c> item) : Case<FieldGroupIndexNode<c>>(13, item);
        [Serializable] public sealed class FieldGroupModificationIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(14, item);
        [Serializable] public sealed class KeyIndex(KeyIndexNode<c> item) : Case<KeyIndexNode<c>>(15, item);
        [Serializable] public sealed class EnumValueIndex(EnumValueIndexNode<c> item) : Case<EnumValueIndexNode<c>>(16, item);
        [Serializable] public sealed class DotNetAssemblyIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(17, item);
        [Serializable] public sealed class DotNetTypeIndex(DotNetTypeIndexNode<c> item) : Case<DotNetTypeIndexNode<c>>(18, item);
        [Serializable] public sealed class PageControlIndex(PageControlIndexNode<c> item) : Case<PageControlIndexNode<c>>(19, item);
        [Serializable] public sealed class PageControlChangeIndex(PageControlChangeIndexNode<c> item) : Case<PageControlChangeIndexNode<c>>(20, item);
        [Serializable] public sealed class PageActionIndex(PageActionIndexNode<c> item) : Case<PageActionIndexNode<c>>(21, item);
        [Serializable] public sealed class PageActionChangeIndex(PageActionChangeIndexNode<c> item) : Case<PageActionChangeIndexNode<c>>(22, item);
        [Serializable] public sealed class PageViewIndex(PageViewIndexNode<c> item) : Case<PageViewIndexNode<c>>(23, item);
        [Serializable] public sealed class PageViewChangeIndex(PageViewChangeIndexNode<c> item) : Case<PageViewChangeIndexNode<c>>(24, item);
        [Serializable] public sealed class RequestPageIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(25, item);
        [Serializable] public sealed class ReportExtensionRequestPageIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(26, item);
        [Serializable] public sealed class ReportDataItemIndex(ReportDataItemIndexNode<c> item) : Case<ReportDataItemIndexNode<c>>(27, item);
        [Serializable] public sealed class ReportLayoutIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(28, item);
        [Serializable] public sealed class ReportLabelIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(29, item);
        [Serializable] public sealed class ReportChangeIndex(ReportChangeIndexNode<c> item) : Case<ReportChangeIndexNode<c>>(30, item);
        [Serializable] public sealed class ReportColumnIndex(ReportColumnIndexNode<c> item) : Case<ReportColumnIndexNode<c>>(31, item);
        [Serializable] public sealed class QueryDataItemIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(32, item);
        [Serializable] public sealed class QueryColumnIndex(QueryColumnIndexNode<c> item) : Case<QueryColumnIndexNode<c>>(33, item);
        [Serializable] public sealed class QueryFilterIndex(QueryFilterIndexNode<c> item) : Case<QueryFilterIndexNode<c>>(34, item);
        [Serializable] public sealed class XmlPortTableElementIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(35, item);
        [Serializable] public sealed class XmlPortTextElementIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(36, item);
        [Serializable] public sealed class XmlPortFieldElementIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(37, item);
        [Serializable] public sealed class XmlPortTextAttributeIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(38, item);
        [Serializable] public sealed class XmlPortFieldAttributeIndex(DeclarationIndexNode<c> item) : Case<DeclarationIndexNode<c>>(39, item);
    }

    /// An index's read-only lookup by name, which the index fills (Unsafe) while it indexes an object.
    [Serializable]
    public sealed class NamedIndexNodes<TNode>
    {
        /// <summary>
        /// The comparison is ordinal and ignores case, so "Sales" and "SALES" find the same node
        /// whatever the culture.
        /// </summary>
        internal readonly Dictionary<string, TNode> Unsafe = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// An unknown name returns false and leaves node at its default value.
        /// </summary>
        public bool TryGetValue(string name, out TNode node) => Unsafe.TryGetValue(name, out node);
    }

    /// The index of one object: its members as search results, and its page views and report data items by name.
    [Serializable]
    public sealed class ObjectSnapshotIndexNode<c>(ImmutableArray<ObjectIndexSearchResult<c>> results)
    {
        /// <summary>
        /// Search scans every result for each query, so its cost grows with the number of members.
        /// </summary>
        internal readonly ImmutableArray<ObjectIndexSearchResult<c>> results = results;
        /// The page views, by name.
        internal readonly NamedIndexNodes<PageViewIndexNode<c>> pageViews = new();
        /// The report data items at every level, by name.
        internal readonly NamedIndexNodes<ReportDataItemIndexNode<c>> reportDataItems = new();

        /// The members that match a search, in the order the object declares them.
        public ImmutableArray<ObjectIndexSearchResult<c>> Search(ObjectIndexSearch search) => [.. results.Where(r => r.Matches(search))];
    }

    /// Collects an object's members while it is indexed; its report data items are indexed by name as they come.
    [Serializable]
    public sealed class ObjectSnapshotIndexNodeBuilder<c>
    {
        /// <summary>
        /// The order of Add calls is the order Search returns matches in. Add does not check for
        /// duplicates, so adding a result twice makes it match twice.
        /// </summary>
        internal readonly List<ObjectIndexSearchResult<c>> results = [];
        /// <summary>
        /// Names that differ only in case share one entry, so a later data item with such a name
        /// can stand in for an earlier one here.
        /// </summary>
        internal readonly Dictionary<string, ReportDataItemIndexNode<c>> reportDataItemsByName = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Any result is accepted. Only report data items get extra indexing.
        /// </summary>
        public void Add(ObjectIndexSearchResult<c> result)
        {
            results.Add(result);
            // Data items go into the name lookup at the moment they are added, so the lookup holds
            // exactly the ReportDataItemIndex results added so far.
            if (result is ObjectIndexSearchResult<c>.ReportDataItemIndex dataItem) ReportIndexHelpers.SnapshotDataItemIndexer.IndexBuilderDataItems(this, dataItem.item);
        }

        /// The object's index: its members, its data items (each top-level one with those inside it), its own page views,
        /// then the views that its page view changes add.
        public ObjectSnapshotIndexNode<c> ToImmutable()
        {
            // The spread copies the list into a new ImmutableArray. Results added to the builder
            // afterwards do not appear in this node's Search.
            var node = new ObjectSnapshotIndexNode<c>([.. results]);
            // Only data items whose Parent is still Report are walked from here, because Report is
            // the default until indexing sets another parent. A data item that never got a parent
            // is therefore treated as top-level.
            foreach (var dataItem in reportDataItemsByName.Values.Where(d => d.Parent.Tag == ReportDataItemParentRef<c>.Tags.Report))
                ReportIndexHelpers.ObjectSnapshotIndexExtensions.IndexObjectDataItems(node, dataItem);
            foreach (var result in results)
                switch (result)
                {
                    // Dictionary.Add throws on a duplicate key, and the key comparison ignores
                    // case. Two views named "All" and "ALL" in one object make ToImmutable throw
                    // instead of keeping one.
                    case ObjectIndexSearchResult<c>.PageViewIndex view: node.pageViews.Unsafe.Add(view.item.identifier.Name, view.item); break;
                    // Only page view changes that add views reach the lookup. Other kinds of
                    // PageViewChangeIndexNode stay in results but are not indexed by name. Views
                    // and added views are handled in one pass, in the order results holds them.
                    case ObjectIndexSearchResult<c>.PageViewChangeIndex { item: AddViewChangeIndexNode<c> added }: ReportIndexHelpers.ObjectSnapshotIndexExtensions.AddPageViewsToIndex(node, added, null); break;
                }
            return node;
        }
    }
}

namespace ReportIndexHelpers
{
    /// How key fields are matched: by their names written in camel case (spaces and punctuation dropped), ignoring case.
    internal static class ObjectIndex
    {
        /// <summary>
        /// Two names that differ only in spaces, punctuation or the case of a word's first letter
        /// map to the same string. "No." and "NO" map to "no" and "nO", which the ignore-case match
        /// treats as equal.
        /// </summary>
        internal static string CamlCaseIdentifier(Identifier identifier)
        {
            // Every character that is not a letter or digit becomes a space, and the split drops
            // empty pieces. So runs of punctuation never produce empty words, and w[0] below
            // always exists. For example, "Sell-to Customer No." gives the words Sell, to,
            // Customer, No.
            var words = new string(identifier.Name.Select(ch => char.IsLetterOrDigit(ch) ? ch : ' ').ToArray()).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Only the first character of each word changes: lower case for the first word and
            // upper case for the rest. The rest of each word stays as written. "Sell-to Customer
            // No." becomes "sellToCustomerNo", and "VAT Amount" becomes "vATAmount". A name with
            // no letters or digits, such as "%", becomes an empty string.
            return string.Concat(words.Select((w, i) => (i == 0 ? char.ToLowerInvariant(w[0]) : char.ToUpperInvariant(w[0])) + w[1..]));
        }

        /// Whether the searched fields are the key's fields, in order.
        internal static bool Matches(FSharpList<string> source, FSharpList<string> target) =>
            source.SequenceEqual(target, StringComparer.OrdinalIgnoreCase);
    }
}
