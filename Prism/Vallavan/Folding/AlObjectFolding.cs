/*
 * Walks an AL syntax tree once, threading a caller's state through a folder function that receives
 * each node as an object. Fold creates a NodeCollector holding the state, starts it at the object,
 * and returns whatever state the last folder call produced. Routines is one such fold. The
 * collector's methods call each other recursively by node kind, so a procedure is reached wherever
 * one can occur, such as field, control, action, data item or request page triggers, followed by
 * its parameters, variables, statements and expressions. Null sections and absent options are
 * skipped, and grouping nodes for lists of properties, procedures or events are flattened and
 * never passed to the folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;

namespace Vallavan.Folding;

// A left fold over the syntax nodes of an AL object: the object, its properties, fields, keys, variables, types, procedures
// and triggers with their attributes, statements and expressions, page, report, query and xmlport elements and their
// extension changes, in source order, each node before the nodes it holds.
public static class AlObjectFolding
{
    public static TState Fold<TState>(AlObject alObject, TState state, Func<TState, object, TState> folder)
    {
        // The collector holds the state during the walk; after every node, the folder's return
        // value replaces it.
        var collector = new NodeCollector<TState>(state, folder);
        collector.Object(alObject);
        return collector.State;
    }

    /// The procedures and triggers of an object, in source order.
    public static List<ProcedureDeclaration> Routines(AlObject alObject) => Fold(alObject, new List<ProcedureDeclaration>(), (list, node) =>
    {
        // Both kinds are collected wherever the walk meets them, so triggers of fields, controls
        // and actions come back along with object-level ones. One list is created per call, and
        // the folder adds to it and returns it each time.
        if (node is ProcedureDeclaration.Procedure or ProcedureDeclaration.Trigger) list.Add((ProcedureDeclaration)node);
        return list;
    });

    /// <summary>
    /// The primary-constructor parameters act as fields: Add overwrites state, and State reads the
    /// latest value.
    /// </summary>
    sealed class NodeCollector<TState>(TState state, Func<TState, object, TState> folder)
    {
        internal TState State => state;

        void Add(object node) => state = folder(state, node);

        internal void Object(AlObject o)
        {
            // The object node comes first, then its parts in the order each case lists them.
            Add(o);
            switch (o)
            {
                // Table and table extension share TableParts, each taking the parts tuple from its
                // own position.
                case AlObject.Table x: TableParts(x.item3); break;
                case AlObject.TableExtension x: TableParts(x.item4); break;
                // Properties come first, then layout controls, actions and views when present,
                // then the code section.
                case AlObject.Page x: Properties(x.item3.Item1); Option(x.item3.Item2, l => Controls(l.controls)); Option(x.item3.Item3, a => Actions(a.actions)); Option(x.item3.Item4, v => Views(v.views)); Code(x.item3.Item5); break;
                case AlObject.PageExtension x: Properties(x.item4.Item1); PageChanges(x.item4.Item2, x.item4.Item3, x.item4.Item4); Code(x.item4.Item5); break;
                // A page customization has no code section, unlike a page extension.
                case AlObject.PageCustomization x: Properties(x.item3.Item1); PageChanges(x.item3.Item2, x.item3.Item3, x.item3.Item4); break;
                case AlObject.Report x: Properties(x.item3.Item1); DataItems(x.item3.Item2); ReportParts(x.item3.Item3, x.item3.Item4, x.item3.Item5); Code(x.item3.Item6); break;
                case AlObject.ReportExtension x:
                    Properties(x.item4.Item1);
                    // Each data item change is visited with its children before the request page,
                    // labels, layouts and code.
                    foreach (var change in x.item4.Item2) DataItemChange(change);
                    ReportParts(x.item4.Item3, x.item4.Item4, x.item4.Item5); Code(x.item4.Item6);
                    break;
                case AlObject.Codeunit x: Properties(x.item4.Item1); Code(x.item4.Item2); break;
                case AlObject.XmlPort x: Properties(x.item3.Item1); XmlPortNodes(x.item3.Item2); Option(x.item3.Item3, RequestPage); Code(x.item3.Item4); break;
                case AlObject.Query x: Properties(x.item3.Item1); QueryElements(x.item3.Item2); Code(x.item3.Item3); break;
                case AlObject.ControlAddIn x: Properties(x.item2.Item1); Events(x.item2.Item2); Procedures(x.item2.Item3); break;
                case AlObject.Enum x: Properties(x.item4.Item1); EnumValues(x.item4.Item2); break;
                case AlObject.EnumExtension x: Properties(x.item4.Item1); EnumValues(x.item4.Item2); break;
                case AlObject.Profile x: Properties(x.item2); break;
                case AlObject.ProfileExtension x: Properties(x.item3); break;
                case AlObject.PermissionSet x: Properties(x.item3); break;
                case AlObject.PermissionSetExtension x: Properties(x.item4); break;
                case AlObject.Entitlement x: Properties(x.item2); break;
                case AlObject.Interface x: Properties(x.item3.Item1); Procedures(x.item3.Item2); break;
                // Each assembly is followed by its properties and then its types, and each type is
                // followed by its own properties.
                case AlObject.DotNet x:
                    foreach (var assembly in x.item1)
                    {
                        Add(assembly); Properties(assembly.properties);
                        foreach (var type in assembly.types) { Add(type); Properties(type.properties); }
                    }
                    break;
            }
        }

        /// <summary>
        /// F# None is represented as null, so a missing option runs nothing.
        /// </summary>
        static void Option<T>(FSharpOption<T> option, Action<T> action) { if (option is not null) action(option.Value); }

        void TableParts(Tuple<Property, Fields, Keys, FSharpOption<FieldGroups>, Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>>> parts)
        {
            Properties(parts.Item1);
            // A null fields or keys section counts as empty.
            foreach (var field in parts.Item2?.items ?? FSharpList<Field>.Empty)
            {
                Add(field);
                switch (field)
                {
                    // A defined field visits its type, then its properties and triggers; a
                    // modification has no type to visit.
                    case Field.Definition d: Type(d.item1.Item4); Properties(d.item2); Procedures(d.item3); break;
                    case Field.Modification m: Properties(m.item2); Procedures(m.item3); break;
                }
            }
            foreach (var key in parts.Item3?.items ?? FSharpList<Key>.Empty) { Add(key); Properties(key.properties); }
            Option(parts.Item4, groups =>
            {
                foreach (var group in groups.items)
                {
                    Add(group);
                    // Other field group kinds give null, which Properties ignores.
                    Properties(group switch { FieldGroup.Definition d => d.item4, FieldGroup.Modification m => m.item3, _ => null });
                }
            });
            Code(parts.Item5);
        }

        void Code(Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>> code)
        {
            // Objects without a code section pass null here.
            if (code is null) return;
            Variables(code.Item1); Procedures(code.Item2); Events(code.Item3);
        }

        void Properties(Property property)
        {
            switch (property)
            {
                // A property list is not itself a node: its members are visited one by one, nested
                // lists included, and null is skipped.
                case null: return;
                case Property.Properties list: foreach (var p in list.item) Properties(p); return;
            }
            Add(property);
            switch (property)
            {
                // Properties that carry expressions visit them after the property node.
                case Property.CommaSeparatedIdentifierOrLiteralProperty x: foreach (var e in x.item.Item2) Expression(e); break;
                case Property.LiteralProperty x: Expression(x.item.Item2); break;
                case Property.LiteralOrEnumLiteralProperty x: Expression(x.item.Item2); break;
                case Property.LabelOrEnumLiteralProperty x: Expression(x.item.Item2); break;
                case Property.ClientSideBooleanExpressionProperty x: Expression(x.item.Item2); break;
                case Property.IntegerExpressionProperty x: Expression(x.item.Item2); break;
                case Property.StyleExpressionProperty x: Expression(x.item.Item2); break;
                case Property.TextExpressionProperty x: Expression(x.item.Item2); break;
                case Property.MemberReferenceProperty x: Expression(x.item.Item2); break;
                case Property.PageFieldReferenceProperty x: Expression(x.item.Item2); break;
                // Each relation is a node, followed by its if conditions and then its where
                // conditions.
                case Property.TableRelationProperty x:
                    foreach (var relation in x.item.Item2) { Add(relation); Conditions(relation.ifConditions); Conditions(relation.whereConditions); }
                    break;
                // Only the conditions item of the formula tuple is visited.
                case Property.CalcFormulaProperty x: Conditions(x.item.Item2.Item3); break;
                case Property.DataItemLinkProperty x: Conditions(x.item.Item2); break;
                case Property.FiltersProperty x: Conditions(x.item.Item2); break;
                case Property.TableFilterProperty x: Conditions(x.item.Item2); break;
                case Property.TableViewProperty x: Conditions(x.item.Item2.Item3); break;
            }
        }

        void Conditions(FSharpList<Condition> conditions)
        {
            // A null list counts as empty. Each condition comes before the constant expression or
            // filter it holds.
            foreach (var condition in conditions ?? FSharpList<Condition>.Empty)
            {
                Add(condition);
                switch (condition.expression)
                {
                    case ConditionExpression.CONST c: Expression(c.item); break;
                    case ConditionExpression.FILTER f: Filter(f.item); break;
                }
            }
        }

        /// <summary>
        /// Filter nodes are never passed to the folder; only the expressions at their leaves are,
        /// from the first item to the last.
        /// </summary>
        void Filter(FilterExpression filter)
        {
            switch (filter)
            {
                case FilterExpression.UnaryFilterExpression x: Expression(x.item2); break;
                case FilterExpression.CompositeBinaryFilterExpression x: Filter(x.item1); Filter(x.item3); break;
                case FilterExpression.SimpleBinaryFilterExpression x: Expression(x.item1); Expression(x.item3); break;
                case FilterExpression.RangeFromFilterExpression x: Expression(x.item); break;
                case FilterExpression.AtomicFilterExpression x: Expression(x.item); break;
                case FilterExpression.ParenthesizedFilterExpression x: Filter(x.item); break;
            }
        }

        void Variables(FSharpList<VariableDeclarations> sections)
        {
            // Each variable comes before its type; a null list of sections counts as empty.
            foreach (var section in sections ?? FSharpList<VariableDeclarations>.Empty)
                foreach (var variable in section.variables) { Add(variable); Type(variable.type); }
        }

        void Parameters(FSharpList<Parameter> parameters)
        {
            foreach (var parameter in parameters) { Add(parameter); Type(parameter.type); }
        }

        void Annotations(FSharpList<Annotation> annotations)
        {
            // An annotation's arguments are visited as one expression.
            foreach (var annotation in annotations) { Add(annotation); Expression(annotation.arguments); }
        }

        void Type(TypeDefinition type)
        {
            if (type is null) return;
            Add(type);
            switch (type)
            {
                // The element types follow the collection type: an array's element, a list's
                // element, and a dictionary's two items in order.
                case TypeDefinition.TypeArray x: Type(x.item2); break;
                case TypeDefinition.TypeList x: Type(x.item1); break;
                case TypeDefinition.TypeDictionary x: Type(x.item1); Type(x.item2); break;
            }
        }

        void Procedures(ProcedureDeclaration declaration)
        {
            switch (declaration)
            {
                // Declaration groups are flattened like property lists and are not passed to the
                // folder.
                case ProcedureDeclaration.Declarations list: foreach (var d in list.item) Procedures(d); break;
                case ProcedureDeclaration.Procedure p:
                    // Procedure order is the node, its annotations, parameters, the optional
                    // return value and its type, locals, then the body.
                    Add(p); Annotations(p.item1); Parameters(p.item4);
                    Option(p.item5, r => { Add(r); Type(r.type); });
                    Variables(p.item6); Statement(p.item7);
                    break;
                // A trigger has no annotations or return value to visit.
                case ProcedureDeclaration.Trigger t: Add(t); Parameters(t.item2); Variables(t.item3); Statement(t.item4); break;
            }
        }

        void Events(EventDeclaration declaration)
        {
            switch (declaration)
            {
                // Event groups are flattened the same way; each event visits its annotations and
                // parameters.
                case EventDeclaration.Declarations list: foreach (var d in list.item) Events(d); break;
                case EventDeclaration.Event e: Add(e); Annotations(e.item1); Parameters(e.item3); break;
            }
        }

        void Statement(Statement statement)
        {
            // Optional bodies and branches may be null and are skipped.
            if (statement is null) return;
            Add(statement);
            switch (statement)
            {
                case Syntax.Statement.Assignment x: Expression(x.item1); Expression(x.item2); break;
                case Syntax.Statement.CompoundAssignment x: Expression(x.item1); Expression(x.item3); break;
                // The condition comes first, then the then-branch, then the optional else-branch.
                case Syntax.Statement.If x: Expression(x.item1); Statement(x.item2); Option(x.item3, Statement); break;
                case Syntax.Statement.Case x:
                    Expression(x.item1);
                    // Each branch lists its values before its statement, and the optional else
                    // statement comes last.
                    foreach (var branch in x.item2) { foreach (var value in branch.values) Expression(value); Statement(branch.statement); }
                    Option(x.item3, Statement);
                    break;
                case Syntax.Statement.While x: Expression(x.item1); Statement(x.item2); break;
                // The body statements come before the loop condition, as in the source.
                case Syntax.Statement.Repeat x: foreach (var s in x.item1) Statement(s); Expression(x.item2); break;
                case Syntax.Statement.For x: Expression(x.item2); Expression(x.item4); Statement(x.item5); break;
                case Syntax.Statement.Foreach x: Expression(x.item2); Statement(x.item3); break;
                case Syntax.Statement.With x: Expression(x.item1); Statement(x.item2); break;
                case Syntax.Statement.Exit x: Option(x.item1, Expression); break;
                case Syntax.Statement.Call x: Expression(x.item1); break;
                case Syntax.Statement.Block x: foreach (var s in x.item1) Statement(s); break;
            }
        }

        void Expression(Expression expression)
        {
            if (expression is null) return;
            Add(expression);
            // Only list literals, calls, indexing, binary and unary operations have
            // sub-expressions walked; every other kind is a leaf. For calls and indexing, the
            // target comes before the arguments.
            switch (expression)
            {
                case Syntax.Expression.ListLiteral x: foreach (var e in x.item1) Expression(e); break;
                case Syntax.Expression.Call x: Expression(x.item1); foreach (var e in x.item2) Expression(e); break;
                case Syntax.Expression.Index x: Expression(x.item1); foreach (var e in x.item2) Expression(e); break;
                case Syntax.Expression.BinaryOp x: Expression(x.item.Item1); Expression(x.item.Item3); break;
                case Syntax.Expression.UnaryOp x: Expression(x.item.Item2); break;
            }
        }

        /// <summary>
        /// Controls nest: areas and groups recurse into their child controls, while fields and user
        /// controls also reach their triggers.
        /// </summary>
        void Controls(FSharpList<PageControl> controls)
        {
            foreach (var control in controls)
            {
                Add(control);
                switch (control)
                {
                    case PageControl.Area x: Controls(x.item2); break;
                    // A group's properties come before its child controls.
                    case PageControl.Group x: Properties(x.item3); Controls(x.item4); break;
                    // A field visits its expression, then its properties, then its triggers.
                    case PageControl.Field x: Expression(x.item2); Properties(x.item3); Procedures(x.item4); break;
                    case PageControl.Label x: Properties(x.item2); break;
                    case PageControl.Part x: Properties(x.item3); break;
                    case PageControl.ChartPart x: Properties(x.item3); break;
                    case PageControl.SystemPart x: Properties(x.item3); break;
                    case PageControl.UserControl x: Properties(x.item3); Procedures(x.item4); break;
                }
            }
        }

        /// <summary>
        /// Actions nest through areas and groups the same way controls do; plain actions and file
        /// upload actions also reach their triggers.
        /// </summary>
        void Actions(FSharpList<PageAction> actions)
        {
            foreach (var action in actions)
            {
                Add(action);
                switch (action)
                {
                    case PageAction.Area x: Actions(x.item2); break;
                    case PageAction.Group x: Properties(x.item2); Actions(x.item3); break;
                    case PageAction.Action x: Properties(x.item2); Procedures(x.item3); break;
                    case PageAction.ActionRef x: Properties(x.item3); break;
                    case PageAction.CustomAction x: Properties(x.item2); break;
                    case PageAction.SystemAction x: Properties(x.item3); break;
                    case PageAction.FileUploadAction x: Properties(x.item2); Procedures(x.item3); break;
                    case PageAction.Separator x: Properties(x.item2); break;
                }
            }
        }

        void Views(FSharpList<PageView> views)
        {
            // Each view is followed by its properties.
            foreach (var view in views) { Add(view); Properties(view.properties); }
        }

        /// <summary>
        /// Layout, action and view changes are each optional. Each change is a node; added entries
        /// recurse through Controls, Actions or Views, and modified ones visit their properties
        /// and, for controls and actions, their triggers.
        /// </summary>
        void PageChanges(FSharpOption<PageExtensionLayout> layout, FSharpOption<PageExtensionActions> actions, FSharpOption<PageExtensionViews> views)
        {
            Option(layout, l =>
            {
                foreach (var change in l.changes)
                {
                    Add(change);
                    switch (change)
                    {
                        case PageControlChange.AddControls x: Controls(x.item3); break;
                        case PageControlChange.ModifyControl x: Properties(x.item2); Procedures(x.item3); break;
                    }
                }
            });
            Option(actions, a =>
            {
                foreach (var change in a.changes)
                {
                    Add(change);
                    switch (change)
                    {
                        case PageActionChange.AddActions x: Actions(x.item3); break;
                        case PageActionChange.ModifyAction x: Properties(x.item2); Procedures(x.item3); break;
                    }
                }
            });
            Option(views, v =>
            {
                foreach (var change in v.changes)
                {
                    Add(change);
                    switch (change)
                    {
                        case PageViewChange.AddViews x: Views(x.item4); break;
                        case PageViewChange.ModifyView x: Properties(x.item2); break;
                    }
                }
            });
        }

        void DataItems(FSharpList<ReportDataItemElement> elements)
        {
            foreach (var element in elements)
            {
                Add(element);
                switch (element)
                {
                    // A data item visits its properties, then its nested data items, then its
                    // triggers, which is not the order of its tuple items.
                    case ReportDataItemElement.DataItem x: Properties(x.item4); DataItems(x.item3); Procedures(x.item5); break;
                    case ReportDataItemElement.Column x: Expression(x.item2); Properties(x.item3); break;
                }
            }
        }

        void DataItemChange(ReportDataItemChange change)
        {
            // The change node comes first; added columns and added data items recurse through
            // DataItems.
            Add(change);
            switch (change)
            {
                case ReportDataItemChange.AddColumns x: DataItems(x.item2); break;
                case ReportDataItemChange.AddDataItems x: DataItems(x.item3); break;
                case ReportDataItemChange.ModifyDataItem x: Properties(x.item2); Procedures(x.item3); break;
            }
        }

        void ReportParts(FSharpOption<RequestPage> requestPage, FSharpList<ReportLabel> labels, FSharpList<ReportLayout> layouts)
        {
            // The request page comes before labels and layouts; a null label or layout list counts
            // as empty.
            Option(requestPage, RequestPage);
            // Labels are leaves with no children walked.
            foreach (var label in labels ?? FSharpList<ReportLabel>.Empty) Add(label);
            foreach (var layout in layouts ?? FSharpList<ReportLayout>.Empty) { Add(layout); Properties(layout.properties); }
        }

        void RequestPage(RequestPage requestPage)
        {
            // Request page order is the node, its properties, layout controls and actions when
            // present, then its triggers.
            Add(requestPage);
            Properties(requestPage.properties);
            Option(requestPage.layout, l => Controls(l.controls));
            Option(requestPage.actions, a => Actions(a.actions));
            Procedures(requestPage.triggers);
        }

        void QueryElements(FSharpList<QueryElement> elements)
        {
            foreach (var element in elements)
            {
                Add(element);
                switch (element)
                {
                    // A query data item visits its properties before its nested elements; columns
                    // and filters have only properties.
                    case QueryElement.DataItem x: Properties(x.item4); QueryElements(x.item3); break;
                    case QueryElement.Column x: Properties(x.item3); break;
                    case QueryElement.Filter x: Properties(x.item3); break;
                }
            }
        }

        void XmlPortNodes(FSharpList<XmlPortNode> xmlPortNodes)
        {
            foreach (var node in xmlPortNodes)
            {
                Add(node);
                switch (node)
                {
                    // Table and text elements recurse into child nodes between their properties
                    // and their triggers; field elements and field attributes visit their
                    // expression first.
                    case XmlPortNode.TableElement x: Properties(x.item4); XmlPortNodes(x.item3); Procedures(x.item5); break;
                    case XmlPortNode.TextElement x: Properties(x.item3); XmlPortNodes(x.item2); Procedures(x.item4); break;
                    case XmlPortNode.FieldElement x: Expression(x.item2); Properties(x.item3); Procedures(x.item4); break;
                    case XmlPortNode.TextAttribute x: Properties(x.item2); Procedures(x.item3); break;
                    case XmlPortNode.FieldAttribute x: Expression(x.item2); Properties(x.item3); Procedures(x.item4); break;
                }
            }
        }

        void EnumValues(FSharpList<EnumValue> values)
        {
            // Each enum value is followed by its properties.
            foreach (var value in values) { Add(value); Properties(value.properties); }
        }
    }
}
