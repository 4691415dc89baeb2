using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.FSharp.Core;
using Vallavan.Folding;
using Vallavan.Syntax;
using Vallavan.Workspace;

namespace Vallavan.Index;

/// How an object depends on another: what its AL code names the other object by.
public enum ObjectDependencyType
{
    /// The extension (or customization) extends the object.
    Extends,
    /// The codeunit or enum implements the interface (or names the codeunit that implements it).
    Implements,
    /// SourceTable, TableNo, or the table of a report or query data item or an xmlport table element.
    SourceTable,
    /// A field's TableRelation.
    TableRelation,
    /// A FlowField's CalcFormula.
    CalcFormula,
    /// The table's LookupPageId.
    LookupPage,
    /// The table's DrillDownPageId.
    DrillDownPage,
    /// The list page's CardPageId.
    CardPage,
    /// A page part or control add-in of a page.
    PagePart,
    /// Another object-valued property (RoleCenter, Customizations).
    ObjectProperty,
    /// Permissions (tabledata X = RIMD), or an included or excluded permission set.
    Permission,
    /// The type of a variable, parameter, return value or field.
    Variable,
    /// A literal in code: Database::X, Page::X, Enum::X...
    Literal,
    /// Page.Run, Codeunit.Run, Report.Run (and RunModal, Execute, SaveAs...), Xmlport.Run/Import/Export, RunObject.
    Run,
    /// An event subscriber subscribes to an event that the object publishes.
    EventSubscriber,
    /// Page.Run(0, ...) on a record may open the lookup page of the record's table.
    LookupPageRun,
}

/// An end of an object dependency: an indexed object (its symbol), or a reference that names no one indexed object.
[Serializable]
public abstract class ObjectGraphNode : IEquatable<ObjectGraphNode>
{
    /// <summary>
    /// The Tag values name the two cases. Equals, GetHashCode and ToString test the subclass
    /// itself, not Tag.
    /// </summary>
    public static class Tags { public const int Symbolic = 0; public const int Syntactic = 1; }
    public abstract int Tag { get; }
    public bool IsSymbolic => Tag == Tags.Symbolic;
    public static ObjectGraphNode NewSymbolic(int item) => new Symbolic(item);
    public static ObjectGraphNode NewSyntactic(QualifiableObjectReference item) => new Syntactic(item);

    [Serializable]
    public sealed class Symbolic(int item) : ObjectGraphNode
    {
        internal readonly int item = item;
        public int Item => item;
        public override int Tag => Tags.Symbolic;
    }

    [Serializable]
    public sealed class Syntactic(QualifiableObjectReference item) : ObjectGraphNode
    {
        internal readonly QualifiableObjectReference item = item;
        public QualifiableObjectReference Item => item;
        public override int Tag => Tags.Syntactic;
    }

    /// <summary>
    /// Nodes are equal only when both are the same case with equal items. A null argument fails
    /// both patterns and gives false.
    /// </summary>
    public bool Equals(ObjectGraphNode o) => this switch
    {
        Symbolic s => o is Symbolic t && s.item == t.item,
        _ => o is Syntactic t && ((Syntactic)this).item.Equals(t.item),
    };
    public override bool Equals(object obj) => Equals(obj as ObjectGraphNode);
    /// <summary>
    /// A symbolic node hashes to its own id, so Symbolic 7 hashes to 7.
    /// </summary>
    public override int GetHashCode() => this is Symbolic s ? s.item : ((Syntactic)this).item.GetHashCode();
    public override string ToString() => this is Symbolic s ? $"Symbolic {s.item}" : $"Syntactic {((Syntactic)this).item}";
}

/// One dependency of an object as the index answers it: how, and the object at its other end (F# record).
[Serializable]
public sealed class ObjectDependencyResult(ObjectDependencyType dependencyType, ObjectGraphNode node) : IEquatable<ObjectDependencyResult>
{
    internal readonly ObjectDependencyType dependencyType = dependencyType;
    internal readonly ObjectGraphNode node = node;
    public ObjectDependencyType DependencyType => dependencyType;
    public ObjectGraphNode Node => node;
    /// <summary>
    /// Compares the node by value, so two results built separately for the same edge are equal.
    /// Edge deduplication relies on this.
    /// </summary>
    public bool Equals(ObjectDependencyResult o) => o is not null && o.dependencyType == dependencyType && o.node.Equals(node);
    public override bool Equals(object obj) => Equals(obj as ObjectDependencyResult);
    /// <summary>
    /// Consistent with Equals, because ObjectGraphNode hashes by value too.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(dependencyType, node);
    public override string ToString() => $"{dependencyType} {node}";
}

/// A field of a table or page that an object depends on through a field trigger event (F# record).
[Serializable]
public sealed class FieldDependency(ObjectDependencyType dependencyType, string field)
{
    internal readonly ObjectDependencyType dependencyType = dependencyType;
    internal readonly string field = field;
    public ObjectDependencyType DependencyType => dependencyType;
    public string Field => this.field;
}

/// The label of a module dependency edge: the dependency as the module declares it (F# record).
[Serializable]
public sealed class DependsOn(ModuleDependency dependency) : IEquatable<DependsOn>
{
    internal readonly ModuleDependency dependency = dependency;
    public bool Equals(DependsOn o) => o is not null && dependency.Equals(o.dependency);
    public override bool Equals(object obj) => Equals(obj as DependsOn);
    public override int GetHashCode() => dependency.GetHashCode();
}

/// The dependencies between the indexed objects: named while each object is indexed, then resolved to objects.
[Serializable]
internal sealed class ObjectDependencyGraphBuilder
{
    /// <summary>
    /// outgoing keeps each source's dependencies in the order they were added, and edges rejects
    /// repeats. ToImmutable reverses the symbolic edges into usages. For example, edge (3,
    /// SourceTable, Symbolic 7) becomes usage (SourceTable, Symbolic 3) under key 7. Objects with
    /// no edges get no key in either dictionary.
    /// </summary>
    Dictionary<int, List<ObjectDependencyResult>> outgoing = [];
    HashSet<(int, ObjectDependencyResult)> edges = [];

    internal IEnumerable<(int Source, ObjectDependencyResult Result)> Edges => edges;

    /// <summary>
    /// An object with no dependencies gets an empty list, not a missing key.
    /// </summary>
    internal IReadOnlyList<ObjectDependencyResult> Dependencies(int source) =>
        outgoing.TryGetValue(source, out var results) ? results : [];

    /// Adds a dependency once; an object's references to itself are no dependency.
    internal void Add(int source, ObjectDependencyType dependencyType, ObjectGraphNode node)
    {
        // Only a symbolic self-reference is dropped here. A syntactic name of the object itself is
        // kept until Resolve turns it into a symbolic node.
        if (node is ObjectGraphNode.Symbolic s && s.item == source) return;
        var result = new ObjectDependencyResult(dependencyType, node);
        // The duplicate check runs before anything is appended, so outgoing lists each edge once.
        if (!edges.Add((source, result))) return;
        if (!outgoing.TryGetValue(source, out var results)) outgoing.Add(source, results = []);
        results.Add(result);
    }

    /// Replaces every dependency by what resolve makes of it.
    internal void Resolve(Func<int, ObjectDependencyResult, ObjectGraphNode> resolve)
    {
        // The edges are snapshotted before both collections are reset, because Add refills the
        // same fields.
        var named = edges.ToList();
        (outgoing, edges) = ([], []);
        // Each edge goes back through Add, so two names resolving to the same object collapse into
        // one edge. A name resolving to its own source is dropped.
        foreach (var (source, result) in named) Add(source, result.dependencyType, resolve(source, result));
    }

    /// The dependencies of each object, and the objects that depend on each.
    internal (FrozenDictionary<int, ImmutableArray<ObjectDependencyResult>> Dependencies, FrozenDictionary<int, ImmutableArray<ObjectDependencyResult>> Usages) ToImmutable() =>
        (outgoing.ToFrozenDictionary(kv => kv.Key, kv => kv.Value.ToImmutableArray()),
         edges.Where(e => e.Item2.node.IsSymbolic)
              .GroupBy(e => ((ObjectGraphNode.Symbolic)e.Item2.node).item)
              .ToFrozenDictionary(g => g.Key, g => g.Select(e => new ObjectDependencyResult(e.Item2.dependencyType, ObjectGraphNode.NewSymbolic(e.Item1))).ToImmutableArray()));
}

/// What the AL code of an object names: the objects it depends on and how, the names before :: that may be enums, the
/// field events it subscribes to (publisher, field), and whether it runs page 0 (the lookup page of a record's table).
internal sealed class ObjectDependencyScan
{
    /// <summary>
    /// This may hold the same reference more than once; ObjectDependencyGraphBuilder.Add removes
    /// the repeats.
    /// </summary>
    internal readonly List<Tuple<ObjectDependencyType, ObjectReference>> references = [];
    internal readonly HashSet<string> potentialEnumNames = new(StringComparer.OrdinalIgnoreCase);
    internal readonly List<Tuple<ObjectReference, string>> fieldEvents = [];
    internal bool usesPageRun0;
    /// <summary>
    /// Compared by reference. A literal already taken as an event publisher or a run target is not
    /// counted again as a Literal. This works only if the fold visits an annotation or call before
    /// the expressions inside it.
    /// </summary>
    readonly HashSet<Expression> consumedLiterals = new(ReferenceEqualityComparer.Instance);

    /// <summary>
    /// The literal kind for tables is Database, not Table, so Database::Customer names the table
    /// Customer.
    /// </summary>
    internal static readonly Dictionary<string, ObjectType> LiteralKinds = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Database"] = ObjectType.Table, ["Page"] = ObjectType.Page, ["Report"] = ObjectType.Report, ["Codeunit"] = ObjectType.Codeunit,
        ["Query"] = ObjectType.Query, ["XmlPort"] = ObjectType.XmlPort, ["Enum"] = ObjectType.Enum,
    };

    /// <summary>
    /// These are the names accepted after ObjectType:: as an event publisher. Enum and Interface
    /// are absent, so such a publisher records nothing.
    /// </summary>
    static readonly Dictionary<string, ObjectType> PublisherKinds = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Table"] = ObjectType.Table, ["Page"] = ObjectType.Page, ["Report"] = ObjectType.Report, ["Codeunit"] = ObjectType.Codeunit,
        ["Query"] = ObjectType.Query, ["XmlPort"] = ObjectType.XmlPort,
    };

    /// <summary>
    /// Only these receiver and method pairs count as running an object. Page.SetRecord records
    /// nothing, and Query has no Run.
    /// </summary>
    static readonly Dictionary<string, (ObjectType Type, HashSet<string> Methods)> RunMethods = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Page"] = (ObjectType.Page, new(StringComparer.OrdinalIgnoreCase) { "Run", "RunModal" }),
        ["Codeunit"] = (ObjectType.Codeunit, new(StringComparer.OrdinalIgnoreCase) { "Run" }),
        ["Report"] = (ObjectType.Report, new(StringComparer.OrdinalIgnoreCase) { "Run", "RunModal", "Execute", "Print", "RunRequestPage", "SaveAs", "SaveAsPdf", "SaveAsWord", "SaveAsExcel", "SaveAsHtml", "SaveAsXml" }),
        ["XmlPort"] = (ObjectType.XmlPort, new(StringComparer.OrdinalIgnoreCase) { "Run", "Import", "Export" }),
        ["Query"] = (ObjectType.Query, new(StringComparer.OrdinalIgnoreCase) { "SaveAsCsv", "SaveAsXml", "SaveAsJson", "SaveAsExcel" }),
    };

    /// <summary>
    /// TableNo and DataItemTable are both treated as a source table.
    /// </summary>
    static readonly Dictionary<string, (ObjectDependencyType DependencyType, ObjectType Type)> ReferenceProperties = new(StringComparer.OrdinalIgnoreCase)
    {
        ["SourceTable"] = (ObjectDependencyType.SourceTable, ObjectType.Table), ["TableNo"] = (ObjectDependencyType.SourceTable, ObjectType.Table),
        ["DataItemTable"] = (ObjectDependencyType.SourceTable, ObjectType.Table), ["LookupPageId"] = (ObjectDependencyType.LookupPage, ObjectType.Page),
        ["DrillDownPageId"] = (ObjectDependencyType.DrillDownPage, ObjectType.Page), ["CardPageId"] = (ObjectDependencyType.CardPage, ObjectType.Page),
        ["RoleCenter"] = (ObjectDependencyType.ObjectProperty, ObjectType.Page),
    };

    /// <summary>
    /// The fold threads one scan through every node, which is why Visit returns this.
    /// </summary>
    internal static ObjectDependencyScan Of(AlObject alObject) => AlObjectFolding.Fold(alObject, new ObjectDependencyScan(), (scan, node) => scan.Visit(node));

    ObjectDependencyScan Visit(object node)
    {
        switch (node)
        {
            case AlObject.Codeunit x: foreach (var i in x.item3) Add(ObjectDependencyType.Implements, ObjectType.Interface, i.reference); break;
            case AlObject.Enum x: foreach (var i in x.item3) Add(ObjectDependencyType.Implements, ObjectType.Interface, i.reference); break;
            case TypeDefinition type: TypeReference(type); break;
            case Property property: Property(property); break;
            case PageControl.Part x: Add(ObjectDependencyType.PagePart, ObjectType.Page, x.item2.reference); break;
            case PageControl.UserControl x: Add(ObjectDependencyType.PagePart, ObjectType.ControlAddIn, x.item2.reference); break;
            case ReportDataItemElement.DataItem x: Add(ObjectDependencyType.SourceTable, ObjectType.Table, x.item2.reference); break;
            case QueryElement.DataItem x: Add(ObjectDependencyType.SourceTable, ObjectType.Table, x.item2.reference); break;
            case XmlPortNode.TableElement x: Add(ObjectDependencyType.SourceTable, ObjectType.Table, x.item2.reference); break;
            case Annotation annotation: EventSubscriber(annotation); break;
            case Expression.Call call: RunCall(call); break;
            // Only :: expressions not already consumed by EventSubscriber or RunCall are read as
            // literals.
            case Expression.BinaryOp x when x.item.Item2.Tag == BinaryOperator.Tags.Namespace && !consumedLiterals.Contains(x): Literal(x); break;
        }
        return this;
    }

    void Add(ObjectDependencyType dependencyType, ObjectType type, Reference reference) =>
        references.Add(Tuple.Create(dependencyType, new ObjectReference(type, reference)));

    void TypeReference(TypeDefinition type)
    {
        // TestRequestPage points at a report. Any other type gives a null reference, and so no
        // dependency.
        var (kind, reference) = type switch
        {
            TypeDefinition.TypeRecord x => (ObjectType.Table, x.item1),
            TypeDefinition.TypeTemporaryRecord x => (ObjectType.Table, x.item1),
            TypeDefinition.TypeCodeunit x => (ObjectType.Codeunit, x.item1),
            TypeDefinition.TypeInterface x => (ObjectType.Interface, x.item1),
            TypeDefinition.TypeControlAddIn x => (ObjectType.ControlAddIn, x.item1),
            TypeDefinition.TypePage x => (ObjectType.Page, x.item1),
            TypeDefinition.TypeTestPage x => (ObjectType.Page, x.item1),
            TypeDefinition.TypeTestRequestPage x => (ObjectType.Report, x.item1),
            TypeDefinition.TypeReport x => (ObjectType.Report, x.item1),
            TypeDefinition.TypeXmlPort x => (ObjectType.XmlPort, x.item1),
            TypeDefinition.TypeQuery x => (ObjectType.Query, x.item1),
            TypeDefinition.TypeEnum x => (ObjectType.Enum, x.item1),
            _ => (ObjectType.Implicit, null),
        };
        if (reference is not null) Add(ObjectDependencyType.Variable, kind, reference.reference);
    }

    void Property(Property property)
    {
        switch (property)
        {
            // A reference property missing from ReferenceProperties matches no case and records
            // nothing.
            case Syntax.Property.ReferenceProperty x when ReferenceProperties.TryGetValue(x.item.Item1.Name, out var kind):
                Add(kind.DependencyType, kind.Type, x.item.Item2);
                break;
            // An object-valued property such as RunObject counts as running the object.
            case Syntax.Property.ObjectReferenceProperty x: Add(ObjectDependencyType.Run, x.item.Item2.Type, x.item.Item2.Reference); break;
            case Syntax.Property.CommaSeparatedReferencesProperty x:
                // Every comma-separated list other than Customizations is read as permission sets.
                // For example, IncludedPermissionSets = A, B gives two Permission edges.
                var permissionSets = !x.item.Item1.Name.Equals("Customizations", StringComparison.OrdinalIgnoreCase);
                foreach (var reference in x.item.Item2)
                    Add(permissionSets ? ObjectDependencyType.Permission : ObjectDependencyType.ObjectProperty,
                        permissionSets ? ObjectType.PermissionSet : ObjectType.PageCustomization, reference);
                break;
            case Syntax.Property.TableRelationProperty x:
                // Only the first identifier is kept as the table: "Customer"."No." names Customer.
                foreach (var relation in x.item.Item2) Add(ObjectDependencyType.TableRelation, ObjectType.Table, Reference.NewName(relation.name.identifiers[0].Name));
                break;
            case Syntax.Property.CalcFormulaProperty x:
                // As with TableRelation, the first identifier of the formula's reference is the
                // table.
                Add(ObjectDependencyType.CalcFormula, ObjectType.Table, Reference.NewName(x.item.Item2.Item2.identifiers[0].Name));
                break;
            case Syntax.Property.PermissionProperty x:
                foreach (var permission in x.item.Item2) Add(ObjectDependencyType.Permission, permission.Item1.Type, permission.Item1.Reference);
                break;
            case Syntax.Property.InterfaceImplementationsProperty x:
                foreach (var (implemented, implementation) in x.item.Item2)
                {
                    // Each pair depends on both the interface and the codeunit implementing it.
                    Add(ObjectDependencyType.Implements, ObjectType.Interface, implemented.Reference);
                    Add(ObjectDependencyType.Implements, ObjectType.Codeunit, implementation.Reference);
                }
                break;
        }
    }

    // [EventSubscriber(ObjectType::Table, Database::Customer, 'OnAfterValidateEvent', 'No.', false, false)]
    void EventSubscriber(Annotation annotation)
    {
        // At least three arguments are needed: the object type, the publisher and the event name.
        if (!annotation.identifier.Name.Equals("EventSubscriber", StringComparison.OrdinalIgnoreCase)
            || annotation.arguments is not Expression.ListLiteral { item1: { Length: >= 3 } arguments }) return;
        ObjectReference publisher;
        // The publisher is either a literal, which is then consumed, or an integer id typed by
        // argument 0. For example, (ObjectType::Table, 18, ...) gives table id 18.
        if (arguments[1] is Expression.BinaryOp x && TryLiteral(x) is { } literal) { consumedLiterals.Add(x); publisher = literal; }
        else if (arguments[1] is Expression.IntegerLiteral n && arguments[0] is Expression.BinaryOp { item.Item3: Expression.Identifier kind }
            && PublisherKinds.TryGetValue(kind.item.Name, out var type)) publisher = new ObjectReference(type, Reference.NewId(n.item1));
        else return;
        references.Add(Tuple.Create(ObjectDependencyType.EventSubscriber, publisher));
        // Only a non-empty fourth argument records a field event; an empty string records none.
        if (arguments.Length > 3 && arguments[3] is Expression.StringLiteral { item1: { Length: > 0 } field })
            fieldEvents.Add(Tuple.Create(publisher, field));
    }

    // Page.Run(Page::"Customer Card"), Codeunit.Run(80), Report.RunModal(Report::X, ...), Page.Run(0, Rec)
    void RunCall(Expression.Call call)
    {
        // Only receiver.method(...) with plain identifiers on both sides, a listed method and at
        // least one argument is examined.
        if (call.item1 is not Expression.BinaryOp { item: (Expression.Identifier receiver, { Tag: BinaryOperator.Tags.Member }, Expression.Identifier method, _) }
            || !RunMethods.TryGetValue(receiver.item.Name, out var run) || !run.Methods.Contains(method.item.Name) || call.item2.IsEmpty) return;
        switch (call.item2.Head)
        {
            // Page.Run(0, Rec) sets a flag instead of naming object 0. A 0 for any other kind
            // falls through and becomes a Run on id 0.
            case Expression.IntegerLiteral { item1: 0 } when run.Type == ObjectType.Page: usesPageRun0 = true; break;
            case Expression.IntegerLiteral n: Add(ObjectDependencyType.Run, run.Type, Reference.NewId(n.item1)); break;
            // A first argument that is neither an integer nor a known literal names no object.
            case Expression.BinaryOp x when TryLiteral(x) is { } literal:
                consumedLiterals.Add(x);
                references.Add(Tuple.Create(ObjectDependencyType.Run, literal));
                break;
        }
    }

    /// <summary>
    /// Returns null when the left name is not in LiteralKinds, as with "Sales Document
    /// Type"::Order.
    /// </summary>
    internal static ObjectReference TryLiteral(Expression.BinaryOp x) =>
        x.item is (Expression.Identifier kind, { Tag: BinaryOperator.Tags.Namespace }, Expression.Identifier name, _) && LiteralKinds.TryGetValue(kind.item.Name, out var type)
            ? new ObjectReference(type, Reference.NewName(name.item.Name)) : null;

    // Database::Customer names a table; "Sales Document Type"::Order may name an enum.
    void Literal(Expression.BinaryOp x)
    {
        // For a :: that is not an object literal, only the left name is kept, as a possible enum.
        if (TryLiteral(x) is { } literal) references.Add(Tuple.Create(ObjectDependencyType.Literal, literal));
        else if (x.item is (Expression.Identifier name, _, Expression.Identifier, _)) potentialEnumNames.Add(name.item.Name);
    }
}
