/*
 * Turns one parsed object into a flat list of index results and loads them into an immutable
 * snapshot node. Index runs a Walker over the object. The Walker switches on the object kind and
 * appends results in a fixed order: properties first, then the object's elements, then its code
 * sections (variables, procedures, events). Elements with parts go through factories or sequences
 * that receive each part paired with the results already indexed from it. A container's node can
 * then keep only what it needs, while the part's own results still follow it in the output. Every
 * node built by one walk carries the same context, taken from Options.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Folder;
using Vallavan.Syntax;
using R = Vallavan.Index.ObjectIndexSearchResult<Vallavan.Index.SymbolContext>;

namespace Vallavan.Index
{
    /// <summary>
    /// Indexes the members of an object: procedures, variables, triggers, events, properties, fields, keys and field groups,
    /// enum values, page controls, actions and views and the changes of page extensions, report data items, columns, labels,
    /// layouts and request pages and the dataset changes of report extensions, query data items, columns and filters,
    /// xmlport nodes, .NET assemblies and types. Each element is folded from its parts (<see cref="Folded{TSource, TResult}"/>):
    /// its properties, type, data items or columns are indexed first, and the element's node takes what it keeps of them.
    /// </summary>
    public static partial class ObjectSymbolIndexer
    {
        /// What the indexer indexes with: the context (the object) its nodes carry (F# record).
        [Serializable]
        public sealed class Options(SymbolContext context)
        {
            /// <summary>
            /// The single value copied into every node of a walk; the Walker wraps it once as Some
            /// and reuses it.
            /// </summary>
            internal readonly SymbolContext context = context;
        }

        /// The type among the folded parts of an element.
        internal static TypeDefinitionIndexNode<SymbolContext> FoldedTypeDefinition(IEnumerable<R> results) => results.OfType<R.TypeDefinitionIndex>().First().item;

        /// The properties of a name among the folded parts of an element.
        internal static FSharpFunc<IEnumerable<R>, FSharpList<PropertyIndexNode<SymbolContext>>> FoldedPropertiesNamed(string name) =>
            FSharpFunc<IEnumerable<R>, FSharpList<PropertyIndexNode<SymbolContext>>>.FromConverter(results => ListModule.OfSeq(
                results.OfType<R.PropertyIndex>().Select(p => p.item).Where(p => string.Equals(p.identifier.Name, name, StringComparison.OrdinalIgnoreCase))));

        /// The index of an object, to search for its members.
        public static ObjectSnapshotIndexNode<SymbolContext> Index(Options options, AlObject alObject)
        {
            // Results go into the builder in exactly the order the Walker produced them, so a
            // container's node is added before the results of its parts.
            var builder = new ObjectSnapshotIndexNodeBuilder<SymbolContext>();
            // The Walker is created per call and keeps no state beyond the wrapped context, so
            // each Index call is independent.
            foreach (var result in new Walker(options).Object(alObject)) builder.Add(result);
            return builder.ToImmutable();
        }

        /// <summary>
        /// Caches the reflected "Item" property per runtime property case, so PropertyName pays the
        /// reflection lookup once per case type and not once per property. PropertyName reads that
        /// tuple's first element as the name. If two threads race on a new type, GetOrAdd may run
        /// the lookup twice, but both results describe the same property.
        /// </summary>
        static readonly ConcurrentDictionary<Type, System.Reflection.PropertyInfo> PropertyItems = new();

        // Every property case holds (name, value).
        static Identifier PropertyName(Property property) =>
            (Identifier)((ITuple)PropertyItems.GetOrAdd(property.GetType(), t => t.GetProperty("Item")).GetValue(property))[0];

        /// <summary>
        /// Walks one object's syntax tree and returns index results as plain lists; a recursive
        /// method either appends to a caller's list or returns a new one, which the caller then
        /// appends.
        /// </summary>
        sealed class Walker(Options options)
        {
            /// <summary>
            /// Built once per walker so every node shares the same Some(context) instance instead
            /// of wrapping the context again for each node.
            /// </summary>
            readonly FSharpOption<SymbolContext> ctx = FSharpOption<SymbolContext>.Some(options.context);

            /// <summary>
            /// Pairs a syntax part with the results already indexed from it; factories use the
            /// source for positions or children and the results for what the node keeps.
            /// </summary>
            static Folded<TSource, IEnumerable<R>> Fold<TSource>(TSource source, IEnumerable<R> results) => new(source, results);

            /// <summary>
            /// Kinds not matched below produce an empty list; the order inside each case decides
            /// the order of results in the snapshot.
            /// </summary>
            internal List<R> Object(AlObject alObject)
            {
                var r = new List<R>();
                // The numbered tuple items differ per kind because each case's payload has a
                // different shape, e.g. a Table's parts sit in item3 and a TableExtension's in
                // item4.
                switch (alObject)
                {
                    // A table and a table extension share one routine because their parts tuples
                    // have the same shape.
                    case AlObject.Table x: Table(r, x.item3); break;
                    case AlObject.TableExtension x: Table(r, x.item4); break;
                    // A page's layout, actions and views are optional; a missing one adds nothing,
                    // and controls and actions come back in depth-first order.
                    case AlObject.Page x:
                        r.AddRange(Properties(x.item3.Item1));
                        // The optional is unwrapped through Value only after the pattern has shown
                        // it is present.
                        if (x.item3.Item2 is { } layout) r.AddRange(Controls(layout.Value.controls));
                        if (x.item3.Item3 is { } actions) r.AddRange(Actions(actions.Value.actions));
                        if (x.item3.Item4 is { } views) r.AddRange(views.Value.views.Select(v => new R.PageViewIndex(View(v))));
                        Code(r, x.item3.Item5);
                        break;
                    // A page extension indexes its changes instead of a full layout, then its
                    // code; a customization below has the same changes but no code section.
                    case AlObject.PageExtension x: r.AddRange(Properties(x.item4.Item1)); PageChanges(r, x.item4.Item2, x.item4.Item3, x.item4.Item4); Code(r, x.item4.Item5); break;
                    case AlObject.PageCustomization x: r.AddRange(Properties(x.item3.Item1)); PageChanges(r, x.item3.Item2, x.item3.Item3, x.item3.Item4); break;
                    // Top-level report data items are indexed at object level; nested ones switch
                    // to element level inside DataItems.
                    case AlObject.Report x:
                        r.AddRange(Properties(x.item3.Item1)); r.AddRange(DataItems(x.item3.Item2, ContainerLevel.Object));
                        // A request page is recorded only by its keyword's declaration node, not
                        // by its contents.
                        if (x.item3.Item3 is { } requestPage) r.Add(new R.RequestPageIndex(new DeclarationIndexNode<SymbolContext>(ctx, requestPage.Value.keyword)));
                        ReportParts(r, x.item3.Item4, x.item3.Item5); Code(r, x.item3.Item6);
                        break;
                    // Report extensions index each dataset change in turn, then the request page,
                    // labels, layouts and code in the same order as a report.
                    case AlObject.ReportExtension x:
                        r.AddRange(Properties(x.item4.Item1));
                        // Each change appends its own change node followed by the data items it
                        // adds.
                        foreach (var change in x.item4.Item2) DataItemChange(r, change);
                        if (x.item4.Item3 is { } extensionRequestPage) r.Add(new R.ReportExtensionRequestPageIndex(new DeclarationIndexNode<SymbolContext>(ctx, extensionRequestPage.Value.keyword)));
                        ReportParts(r, x.item4.Item4, x.item4.Item5); Code(r, x.item4.Item6);
                        break;
                    case AlObject.Codeunit x: r.AddRange(Properties(x.item4.Item1)); Code(r, x.item4.Item2); break;
                    case AlObject.XmlPort x:
                        r.AddRange(Properties(x.item3.Item1)); XmlPortNodes(r, x.item3.Item2);
                        if (x.item3.Item3 is { } xmlPortRequestPage) r.Add(new R.RequestPageIndex(new DeclarationIndexNode<SymbolContext>(ctx, xmlPortRequestPage.Value.keyword)));
                        Code(r, x.item3.Item4);
                        break;
                    case AlObject.Query x: r.AddRange(Properties(x.item3.Item1)); r.AddRange(QueryElements(x.item3.Item2)); Code(r, x.item3.Item3); break;
                    // A control add-in has no full code section, only events and procedures, so
                    // they are indexed directly rather than through Code.
                    case AlObject.ControlAddIn x: r.AddRange(Properties(x.item2.Item1)); Events(r, x.item2.Item2); Procedures(r, x.item2.Item3); break;
                    case AlObject.Enum x: r.AddRange(Properties(x.item4.Item1)); EnumValues(r, x.item4.Item2); break;
                    case AlObject.EnumExtension x: r.AddRange(Properties(x.item4.Item1)); EnumValues(r, x.item4.Item2); break;
                    case AlObject.Profile x: r.AddRange(Properties(x.item2)); break;
                    case AlObject.ProfileExtension x: r.AddRange(Properties(x.item3)); break;
                    case AlObject.PermissionSet x: r.AddRange(Properties(x.item3)); break;
                    case AlObject.PermissionSetExtension x: r.AddRange(Properties(x.item4)); break;
                    case AlObject.Entitlement x: r.AddRange(Properties(x.item2)); break;
                    case AlObject.Interface x: r.AddRange(Properties(x.item3.Item1)); Procedures(r, x.item3.Item2); break;
                    // Each assembly is followed by its types, and each type node repeats its
                    // assembly name; for an assembly with types A and B the order is assembly, A,
                    // B.
                    case AlObject.DotNet x:
                        foreach (var assembly in x.item1)
                        {
                            r.Add(new R.DotNetAssemblyIndex(new DeclarationIndexNode<SymbolContext>(ctx, assembly.name)));
                            r.AddRange(assembly.types.Select(t => new R.DotNetTypeIndex(new DotNetTypeIndexNode<SymbolContext>(ctx, t.name, t.alias, assembly.name))));
                        }
                        break;
                }
                return r;
            }

            /// <summary>
            /// Flattens a nested property list into one result per leaf property. For a list
            /// holding a property and a list of two more, it yields three PropertyIndex results in
            /// source order.
            /// </summary>
            List<R> Properties(Property property)
            {
                var r = new List<R>();
                switch (property)
                {
                    // A missing property section is null and yields nothing, so callers can pass
                    // an absent section without checking.
                    case null: break;
                    case Property.Properties list: foreach (var p in list.item) r.AddRange(Properties(p)); break;
                    // Any non-list case is a leaf; its name comes from the cached reflection read,
                    // and the whole case is kept as the node's value.
                    default: r.Add(new R.PropertyIndex(new PropertyIndexNode<SymbolContext>(ctx, PropertyName(property), property))); break;
                }
                return r;
            }

            /// <summary>
            /// Builds a type node whose children are the element types, recursively. An array keeps
            /// its element type, a list its item type, a dictionary its key then value type, and
            /// any other type has no children. For example, Dictionary of [Text, List of [Integer]]
            /// gives a node with two children, the second having one child.
            /// </summary>
            TypeDefinitionIndexNode<SymbolContext> Type(TypeDefinition type) => new(ctx, type, type switch
            {
                TypeDefinition.TypeArray x => ListModule.Singleton(Type(x.item2)),
                TypeDefinition.TypeList x => ListModule.Singleton(Type(x.item1)),
                TypeDefinition.TypeDictionary x => ListModule.OfArray([Type(x.item1), Type(x.item2)]),
                _ => FSharpList<TypeDefinitionIndexNode<SymbolContext>>.Empty,
            });

            /// <summary>
            /// Parts are properties, fields, keys, optional field groups and the code tuple,
            /// indexed in that order.
            /// </summary>
            void Table(List<R> r, Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> parts)
            {
                r.AddRange(Properties(parts.Item1));
                // A missing fields section counts as empty; the same holds for keys and field
                // groups below.
                foreach (var field in parts.Item2?.items ?? FSharpList<Field>.Empty)
                    switch (field)
                    {
                        // A defined field goes through the factory with its type and properties
                        // folded separately. The type fold holds exactly one TypeDefinitionIndex,
                        // which FoldedTypeDefinition expects and takes with First.
                        case Field.Definition d:
                            // ContainerLevel.Element marks the field as inside the table rather
                            // than at object level.
                            r.AddRange(new FieldIndexFactory(options).Invoke(ContainerLevel.Element, d.item1, Fold(d.item1.Item4, [new R.TypeDefinitionIndex(Type(d.item1.Item4))]),
                                Fold(d.item2, Properties(d.item2)), d.item4));
                            break;
                        // A modified field only records the properties it changes; Properties
                        // yields PropertyIndex results only, so the cast keeps every one.
                        case Field.Modification m:
                            r.Add(new R.FieldModificationIndex(new FieldModificationIndexNode<SymbolContext>(ctx, m.item1, ListModule.OfSeq(Properties(m.item2).Cast<R.PropertyIndex>().Select(p => p.item)))));
                            break;
                    }
                // The key factory returns a function that still needs the key's positions; its
                // fields fold has no indexed results, only the source.
                foreach (var key in parts.Item3?.items ?? FSharpList<Key>.Empty)
                    r.AddRange(new KeyIndexFactory(options).Invoke(ContainerLevel.Element, key.enabled, key.name, Fold(key.fields, []), Fold(key.properties, Properties(key.properties))).Invoke(key.positions));
                // Field groups follow the same two-step factory call as keys.
                foreach (var group in parts.Item4?.Value.items ?? FSharpList<FieldGroup>.Empty)
                    switch (group)
                    {
                        case FieldGroup.Definition d:
                            r.AddRange(new FieldGroupIndexFactory(options).Invoke(ContainerLevel.Element, d.item1, d.item2, Fold(d.item3, []), Fold(d.item4, Properties(d.item4))).Invoke(d.item5));
                            break;
                        // A modified field group is recorded by name only.
                        case FieldGroup.Modification m: r.Add(new R.FieldGroupModificationIndex(new DeclarationIndexNode<SymbolContext>(ctx, m.item1))); break;
                    }
                // The code tuple comes last, so table members precede its variables, procedures
                // and events.
                Code(r, parts.Item5);
            }

            /// <summary>
            /// Indexes variables section by section, then procedures, then events; an object with
            /// no code section passes null and adds nothing.
            /// </summary>
            void Code(List<R> r, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>> code)
            {
                if (code is null) return;
                // Each variable node carries its type tree built by Type.
                foreach (var section in code.Item1)
                    r.AddRange(section.variables.Select(v => new R.VariableIndex(new VariableIndexNode<SymbolContext>(ctx, v.name, Type(v.type)))));
                Procedures(r, code.Item2);
                Events(r, code.Item3);
            }

            /// <summary>
            /// Walks nested declaration lists recursively, so any depth of grouping produces a flat
            /// run of procedure and trigger nodes; other cases add nothing.
            /// </summary>
            void Procedures(List<R> r, ProcedureDeclaration declaration)
            {
                switch (declaration)
                {
                    case ProcedureDeclaration.Declarations list: foreach (var d in list.item) Procedures(r, d); break;
                    case ProcedureDeclaration.Procedure p: r.Add(new R.ProcedureIndex(new ProcedureIndexNode<SymbolContext>(ctx, p.item3))); break;
                    case ProcedureDeclaration.Trigger t: r.Add(new R.TriggerIndex(new TriggerIndexNode<SymbolContext>(ctx, t.item1))); break;
                }
            }

            /// <summary>
            /// Flattens nested event lists the same way; only event cases produce a node, named by
            /// the event's second item.
            /// </summary>
            void Events(List<R> r, EventDeclaration declaration)
            {
                switch (declaration)
                {
                    case EventDeclaration.Declarations list: foreach (var d in list.item) Events(r, d); break;
                    case EventDeclaration.Event e: r.Add(new R.EventIndex(new DeclarationIndexNode<SymbolContext>(ctx, e.item2))); break;
                }
            }

            /// <summary>
            /// Values are indexed in source order, each with its name and ordinal.
            /// </summary>
            void EnumValues(List<R> r, FSharpList<EnumValue> values) =>
                r.AddRange(values.Select(v => new R.EnumValueIndex(new EnumValueIndexNode<SymbolContext>(ctx, v.name, v.ordinal))));

            // A control's kind is its case: Area, Group, Field, Label, Part, ChartPart, SystemPart or UserControl.
            IEnumerable<R> Controls(FSharpList<PageControl> controls) => controls.SelectMany(control =>
            {
                // Only areas and groups have children; for a group the name sits in its second
                // item and the children in its fourth.
                var (name, children) = control switch
                {
                    PageControl.Area x => (x.item1, x.item2),
                    PageControl.Group x => (x.item2, x.item4),
                    PageControl.Field x => (x.item1, null),
                    PageControl.Label x => (x.item1, null),
                    PageControl.Part x => (x.item1, null),
                    PageControl.ChartPart x => (x.item1, null),
                    PageControl.SystemPart x => (x.item1, null),
                    PageControl.UserControl x => (x.item1, null),
                    _ => (null, null),
                };
                // Prepend puts each control before its descendants, giving pre-order. An area
                // "Content" holding group "General" holding field "No." yields Content, General,
                // No.; the kind is the case's runtime type name.
                return Controls(children ?? FSharpList<PageControl>.Empty).Prepend(new R.PageControlIndex(new PageControlIndexNode<SymbolContext>(ctx, name, control.GetType().Name)));
            });

            // An action's kind is its case: Area, Group, Action, ActionRef, CustomAction, SystemAction, FileUploadAction or Separator.
            IEnumerable<R> Actions(FSharpList<PageAction> actions) => actions.SelectMany(action =>
            {
                // Only areas and groups have child actions; a group's children sit in its third
                // item.
                var (name, children) = action switch
                {
                    PageAction.Area x => (x.item1, x.item2),
                    PageAction.Group x => (x.item1, x.item3),
                    PageAction.Action x => (x.item1, null),
                    PageAction.ActionRef x => (x.item1, null),
                    PageAction.CustomAction x => (x.item1, null),
                    PageAction.SystemAction x => (x.item1, null),
                    PageAction.FileUploadAction x => (x.item1, null),
                    PageAction.Separator x => (x.item1, null),
                    _ => (null, null),
                };
                // Same pre-order as controls: each action precedes the actions nested under it.
                return Actions(children ?? FSharpList<PageAction>.Empty).Prepend(new R.PageActionIndex(new PageActionIndexNode<SymbolContext>(ctx, name, action.GetType().Name)));
            });

            /// <summary>
            /// A view node holds only the view's name; page views and added views both go through
            /// here.
            /// </summary>
            PageViewIndexNode<SymbolContext> View(PageView view) => new(ctx, view.name);

            /// <summary>
            /// Each change kind is indexed in its own loop, layout first, then actions, then views;
            /// an absent section adds nothing.
            /// </summary>
            void PageChanges(List<R> r, FSharpOption<PageExtensionLayout> layout, FSharpOption<PageExtensionActions> actions, FSharpOption<PageExtensionViews> views)
            {
                foreach (var change in layout?.Value.changes ?? FSharpList<PageControlChange>.Empty)
                    switch (change)
                    {
                        // Adding controls records the change at its anchor name and then indexes
                        // every added control with its descendants; moves and modifications record
                        // only the change.
                        case PageControlChange.AddControls x: r.Add(ControlChange(x.item2, "AddControls")); r.AddRange(Controls(x.item3)); break;
                        case PageControlChange.MoveControls x: r.Add(ControlChange(x.item2, "MoveControls")); break;
                        case PageControlChange.ModifyControl x: r.Add(ControlChange(x.item1, "ModifyControl")); break;
                    }
                foreach (var change in actions?.Value.changes ?? FSharpList<PageActionChange>.Empty)
                    switch (change)
                    {
                        // Actions mirror controls: an add records its anchor and then the added
                        // actions.
                        case PageActionChange.AddActions x: r.Add(ActionChange(x.item2, "AddActions")); r.AddRange(Actions(x.item3)); break;
                        case PageActionChange.MoveActions x: r.Add(ActionChange(x.item2, "MoveActions")); break;
                        case PageActionChange.ModifyAction x: r.Add(ActionChange(x.item1, "ModifyAction")); break;
                    }
                // An added-views change keeps the added views inside its own node instead of
                // emitting them separately. A modify wraps its name in Some because the node takes
                // an optional name, while a move passes its name as is.
                foreach (var change in views?.Value.changes ?? FSharpList<PageViewChange>.Empty)
                    r.Add(new R.PageViewChangeIndex(change switch
                    {
                        PageViewChange.AddViews x => new AddViewChangeIndexNode<SymbolContext>(ctx, x.item2, ListModule.OfSeq(x.item4.Select(View))),
                        PageViewChange.MoveViews x => new PageViewChangeIndexNode<SymbolContext>(ctx, x.item2),
                        PageViewChange.ModifyView x => new PageViewChangeIndexNode<SymbolContext>(ctx, FSharpOption<Identifier>.Some(x.item1)),
                        _ => null,
                    }));
            }

            /// <summary>
            /// The kind string passed in names the change case, e.g. "MoveControls".
            /// </summary>
            R ControlChange(Identifier name, string kind) => new R.PageControlChangeIndex(new PageControlChangeIndexNode<SymbolContext>(ctx, name, kind));

            R ActionChange(Identifier name, string kind) => new R.PageActionChangeIndex(new PageActionChangeIndexNode<SymbolContext>(ctx, name, kind));

            // A data item folds its data items and columns and its properties; a column its source and properties.
            List<R> DataItems(FSharpList<ReportDataItemElement> elements, ContainerLevel level)
            {
                // Returns results for one level of a dataset; each data item's own result set
                // already includes everything nested below it.
                var r = new List<R>();
                foreach (var element in elements)
                    switch (element)
                    {
                        // The fold's source is the data item itself, not its child list, so the
                        // consumer can read its direct children back from it.
                        case ReportDataItemElement.DataItem d:
                            // Nested elements are indexed at element level, whatever level this
                            // call runs at.
                            r.AddRange(new PositionIndexFactory(options).Invoke(level, d.item1, d.item2, Fold<ReportDataItemElement>(d, DataItems(d.item3, ContainerLevel.Element)),
                                Fold(d.item4, Properties(d.item4))).Invoke(d.item6));
                            break;
                        // A column's source expression is folded with no results; its properties
                        // are folded as usual.
                        case ReportDataItemElement.Column column:
                            // The position taken is the source identifier's when the source is a
                            // plain identifier and the column name's otherwise. For a column
                            // "Amount" reading field Amount it is the field reference; for a
                            // computed expression it is the column name.
                            r.AddRange(new ReportColumnIndexFactory(options).Invoke(level, column.item1, Fold(column.item2, []), Fold(column.item3, Properties(column.item3)),
                                column.item2 is Expression.Identifier source ? source.item.Position : column.item1.Position).Invoke(column.item4));
                            break;
                    }
                return r;
            }

            /// <summary>
            /// Every change produces one change node followed by the data items or columns it adds,
            /// indexed at object level.
            /// </summary>
            void DataItemChange(List<R> r, ReportDataItemChange change)
            {
                // AddColumns names its target in the first item and AddDataItems in the second; a
                // modification has a name but adds no elements.
                var (name, elements) = change switch
                {
                    ReportDataItemChange.AddColumns x => (x.item1, x.item2),
                    ReportDataItemChange.AddDataItems x => (x.item2, x.item3),
                    ReportDataItemChange.ModifyDataItem x => (x.item1, FSharpList<ReportDataItemElement>.Empty),
                    _ => (null, null),
                };
                r.Add(new R.ReportChangeIndex(new ReportChangeIndexNode<SymbolContext>(ctx, new DeclarationIndexNode<SymbolContext>(ctx, name))));
                // ModifyDataItem passes an empty list here, so only its change node is added.
                r.AddRange(DataItems(elements, ContainerLevel.Object));
            }

            /// <summary>
            /// Labels then layouts, each recorded by name only.
            /// </summary>
            void ReportParts(List<R> r, FSharpList<ReportLabel> labels, FSharpList<ReportLayout> layouts)
            {
                r.AddRange(labels.Select(l => new R.ReportLabelIndex(new DeclarationIndexNode<SymbolContext>(ctx, l.name))));
                r.AddRange(layouts.Select(l => new R.ReportLayoutIndex(new DeclarationIndexNode<SymbolContext>(ctx, l.name))));
            }

            /// <summary>
            /// Builds the same nesting as report data items: each data item's sequence receives the
            /// results of its own children folded in advance.
            /// </summary>
            List<R> QueryElements(FSharpList<QueryElement> elements)
            {
                var r = new List<R>();
                foreach (var element in elements)
                    switch (element)
                    {
                        // The sequence starts at state 0 with no current value and yields the data
                        // item's node followed by its folded results.
                        case QueryElement.DataItem d: r.AddRange(new QueryIndexSequence(options, d.item1, d.item2, Fold<QueryElement>(d, QueryElements(d.item3)), 0, null)); break;
                        // Columns and filters are leaves; each node keeps both items of its case.
                        case QueryElement.Column c: r.Add(new R.QueryColumnIndex(new QueryColumnIndexNode<SymbolContext>(ctx, c.item1, c.item2))); break;
                        case QueryElement.Filter f: r.Add(new R.QueryFilterIndex(new QueryFilterIndexNode<SymbolContext>(ctx, f.item1, f.item2))); break;
                    }
                return r;
            }

            /// <summary>
            /// Appends nodes in pre-order: table and text elements recurse into their children
            /// (third and second item), while field elements and attributes are leaves.
            /// </summary>
            void XmlPortNodes(List<R> r, FSharpList<XmlPortNode> nodes)
            {
                foreach (var node in nodes)
                    switch (node)
                    {
                        case XmlPortNode.TableElement x: r.Add(new R.XmlPortTableElementIndex(new DeclarationIndexNode<SymbolContext>(ctx, x.item1))); XmlPortNodes(r, x.item3); break;
                        case XmlPortNode.TextElement x: r.Add(new R.XmlPortTextElementIndex(new DeclarationIndexNode<SymbolContext>(ctx, x.item1))); XmlPortNodes(r, x.item2); break;
                        case XmlPortNode.FieldElement x: r.Add(new R.XmlPortFieldElementIndex(new DeclarationIndexNode<SymbolContext>(ctx, x.item1))); break;
                        case XmlPortNode.TextAttribute x: r.Add(new R.XmlPortTextAttributeIndex(new DeclarationIndexNode<SymbolContext>(ctx, x.item1))); break;
                        case XmlPortNode.FieldAttribute x: r.Add(new R.XmlPortFieldAttributeIndex(new DeclarationIndexNode<SymbolContext>(ctx, x.item1))); break;
                    }
            }
        }

        // A report data item: its node, whose data items are those of its own dataset, then what its dataset folded to.
        internal sealed partial class PositionIndexSequence
        {
            /// <summary>
            /// Fields describe one report data item: its name and table reference, its nested
            /// elements and properties each folded with their results, its positions, and the
            /// stepping state.
            /// </summary>
            internal Options options;
            internal Identifier ItemName;
            internal ObjectReference tref;
            internal Folded<ReportDataItemElement, IEnumerable<R>> rdieacc;
            internal Folded<Property, IEnumerable<R>> pacc;
            internal ImmutableArray<Position> Positions;
            internal int State;
            internal R current;

            internal PositionIndexSequence(Options options, Identifier itemName, ObjectReference tref, Folded<ReportDataItemElement, IEnumerable<R>> rdieacc,
                Folded<Property, IEnumerable<R>> pacc, ImmutableArray<Position> positions, int state, R current)
            {
                (this.options, ItemName, this.tref, this.rdieacc, this.pacc, Positions, State, this.current) = (options, itemName, tref, rdieacc, pacc, positions, state, current);
            }

            /// <summary>
            /// Each call advances State. From 0 it builds the data item's node into current and
            /// returns 1; from 1 it hands all folded results over through next and returns 2; from
            /// any later state it clears current and returns 0 to end.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<R> next)
            {
                switch (State)
                {
                    // The node lists only the direct child data items. For A holding B holding C,
                    // the folded results contain both B's and C's nodes, but own is {B}, so A
                    // keeps only B.
                    case 0:
                        // Direct children are read from the source data item's element list;
                        // columns are skipped.
                        var own = ((ReportDataItemElement.DataItem)rdieacc.Source).item3.OfType<ReportDataItemElement.DataItem>().Select(d => d.item1).ToHashSet();
                        // Matching goes by identifier equality between a child's name and each
                        // indexed node's identifier.
                        var dataItems = rdieacc.Result.OfType<R.ReportDataItemIndex>().Select(d => d.item).Where(d => own.Contains(d.identifier));
                        // Every folded property of this data item becomes part of its node.
                        var properties = pacc.Result.OfType<R.PropertyIndex>().Select(p => p.item);
                        State = 1;
                        current = new R.ReportDataItemIndex(new ReportDataItemIndexNode<SymbolContext>(FSharpOption<SymbolContext>.Some(options.context), ItemName, tref,
                            ListModule.OfSeq(dataItems), ListModule.OfSeq(properties)));
                        return 1;
                    // All folded results, including the nodes the filter dropped from A, still
                    // follow as separate results.
                    case 1:
                        State = 2;
                        next = rdieacc.Result;
                        return 2;
                }
                // Reached once State is 2 or 3; the sequence is finished and stays finished.
                State = 3;
                current = null;
                return 0;
            }

            /// <summary>
            /// Closing jumps to the end state, so a later step returns 0 at once.
            /// </summary>
            public override void Close() => State = 3;
        }

        // A query data item: its node, then what its columns, filters and data items folded to.
        internal sealed partial class QueryIndexSequence
        {
            /// <summary>
            /// Construction sets every field, so a new instance starts at whatever state is passed;
            /// the Walker and GetFreshEnumerator both start at 0.
            /// </summary>
            internal QueryIndexSequence(Options options, Identifier itemName, ObjectReference tref, Folded<QueryElement, IEnumerable<R>> queryAccumulator, int state, R current)
            {
                (this.options, ItemName, this.tref, QueryAccumulator, State, this.current) = (options, itemName, tref, queryAccumulator, state, current);
            }

            /// <summary>
            /// Same stepping as the report data item, but the node is a plain declaration and the
            /// folded results pass through unfiltered.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<R> next)
            {
                switch (State)
                {
                    // Yields the query data item's node first.
                    case 0:
                        State = 1;
                        current = new R.QueryDataItemIndex(new DeclarationIndexNode<SymbolContext>(FSharpOption<SymbolContext>.Some(options.context), ItemName));
                        return 1;
                    // Then hands over the results of its columns, filters and nested data items as
                    // one sequence.
                    case 1:
                        State = 2;
                        next = QueryAccumulator.Result;
                        return 2;
                }
                // Any later call ends the sequence and clears current.
                State = 3;
                current = null;
                return 0;
            }

            public override void Close() => State = 3;

            /// <summary>
            /// Returns false: Close has nothing to release beyond moving State to the end.
            /// </summary>
            public override bool CheckClose => false;

            /// <summary>
            /// The value most recently yielded from state 0, or null once the sequence has ended.
            /// </summary>
            public override R LastGenerated => current;

            /// <summary>
            /// Each enumeration gets its own instance reset to state 0, so enumerating the sequence
            /// again repeats the node and the same folded results.
            /// </summary>
            public override IEnumerator<R> GetFreshEnumerator() => new QueryIndexSequence(options, ItemName, tref, QueryAccumulator, 0, null);
        }
    }
}
