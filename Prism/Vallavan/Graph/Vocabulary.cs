namespace Vallavan.Graph;

using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;

/// The node classes of the Code Graph. The RDF class of a node is `:` followed by the member name, and the
/// graph server reports it under that name (`module` is spelled as the graph spells it). Values start at 1 so
/// that a node with no label is none of them.
public enum NodeLabel
{
    /// <summary>
    /// A member's name is its RDF literal, so renaming a member changes the class written and
    /// breaks reading older graphs back. A new object label must go between Table and DotNet.
    /// </summary>
    module = 1,
    // objects (NodeLabelActivePatterns.TryObjectType maps them to their ObjectType)
    Table, TableExtension, Page, PageExtension, PageCustomization, Report, ReportExtension, Codeunit, XmlPort, Query,
    Enum, EnumExtension, Interface, ControlAddIn, PermissionSet, PermissionSetExtension, Profile, ProfileExtension,
    Entitlement, ReportLayout, DotNet,
    // code
    Procedure, Trigger, Event, BuiltInFunction, UserAction,
    // declarations
    Variable, ReturnVariable, Parameter, Field, Key, FieldGroup, Property, Annotation, EnumValue, DotNetType,
    OptionIdentifier, OptionEmpty, LanguageText, ConditionExpressionField, ViewExpression, OrderByExpression,
    TableRelation, ReportRendering,
    // page and extension changes
    Action, AddActions, MoveAction, ModifyAction, AddControls, MoveControl, ModifyControl, AddViews, MoveView, ModifyView,
    ChartPartControl, SystemPartControl,
    // database triggers: dispatchers and the event publishers they raise
    SelfInsertDispatcher, AnyInsertDispatcher, OtherInsertDispatcher, SelfModifyDispatcher, AnyModifyDispatcher,
    OtherModifyDispatcher, SelfDeleteDispatcher, AnyDeleteDispatcher, OtherDeleteDispatcher, RenameDispatcher,
    PreInsertPublisher, PostInsertPublisher, PreModifyPublisher, PostModifyPublisher, PreDeletePublisher,
    PostDeletePublisher, PreRenamePublisher, PostRenamePublisher,
    // record reads and changes (RIMD: read, insert, modify, delete; True/False/Undefined: whether triggers run)
    Rimd_Read, Rimd_InsertTrue, Rimd_InsertFalse, Rimd_InsertUndefined, Rimd_ModifyTrue, Rimd_ModifyFalse,
    Rimd_ModifyUndefined, Rimd_DeleteTrue, Rimd_DeleteFalse, Rimd_DeleteUndefined, Rimd_Rename,
}

/// The edge predicates of the Code Graph (`:` followed by the member name).
public enum EdgeLabel
{
    /// <summary>
    /// A new label is neither a containment nor a flow until it is added to the switch in
    /// SemanticMeta.SuperEdge.
    /// </summary>
    Contains = 1, Dispatcher, Annotation,
    Flow, PossiblyCommittingFlow, PossiblyCommittingProceduralFlow,
    VariableType, ParameterType, ReturnType, FieldType, ExpressionType,
    // name resolution: from a name in code to its declaration
    Declaration,
}

/// The node properties (`:` followed by the member name).
public enum NodePropertyName
{
    /// <summary>
    /// These start at 1, as the node labels do.
    /// </summary>
    Name = 1, Position, LocalKey, StringValue, IntegerValue, BooleanValue, Positioning, No, AccessModifier, Type,
    SortDirection, IsVar, Enabled, Alias, UpperLimit, Filter,
}

/// The edge properties, written as RDF-star annotations of the edge.
public enum EdgePropertyName
{
    MaxLength = 1, Dimensions, Temporary, SeqNo,
}

/// The super edge an edge label specialises: a containment or a procedural flow.
[Flags]
public enum SuperEdge
{
    /// <summary>
    /// None is 0, so HasFlag(None) holds for every value. The filters test only Contains and
    /// ProceduralFlow.
    /// </summary>
    None = 0,
    Contains = 1,
    ProceduralFlow = 2,
}

/// How `Certainty.ToString(kind)` spells a value.
public enum CertaintyStringKind
{
    Name, Letter, LogicSymbol,
}

/// The literal (RDF local name) of each member of a vocabulary enumeration, both ways.
public sealed class IndexedSemanticMetadata<T> where T : struct, System.Enum
{
    internal readonly FrozenDictionary<T, string> literals;
    internal readonly FrozenDictionary<string, T> members;

    internal IndexedSemanticMetadata(FrozenDictionary<T, string> literals)
    {
        this.literals = literals;
        // Literals are inverted with ordinal comparison, so parsing is case-sensitive. Two members
        // with the same literal would make construction throw.
        this.members = literals.ToFrozenDictionary(kv => kv.Value, kv => kv.Key, StringComparer.Ordinal);
    }

    /// <summary>
    /// This throws for a value that is not a member, such as 0 or a cast integer.
    /// </summary>
    public string Literal(T value) => this.literals[value];

    /// <summary>
    /// An unknown or wrongly cased literal gives ValueNone.
    /// </summary>
    public FSharpValueOption<T> TryParse(string literal) =>
        this.members.TryGetValue(literal, out var value) ? FSharpValueOption<T>.NewValueSome(value) : FSharpValueOption<T>.ValueNone;
}

public static class SemanticLiteralEnumeration
{
    public static IndexedSemanticMetadata<T> index<T>() where T : struct, System.Enum =>
        new(System.Enum.GetValues<T>().ToFrozenDictionary(v => v, v => System.Enum.GetName(v)));
}

/// The Code Graph's vocabulary: literals and the edge label hierarchy.
public static class SemanticMeta
{
    public static IndexedSemanticMetadata<NodeLabel> nodeLabels => global::DispatchSupport.SemanticIndexTables.NodeLabelIndex;
    public static IndexedSemanticMetadata<EdgeLabel> edgeLabels => global::DispatchSupport.SemanticIndexTables.EdgeLabelIndex;
    public static IndexedSemanticMetadata<NodePropertyName> nodePropertyNames => global::DispatchSupport.SemanticIndexTables.NodePropertyNameIndex;
    public static IndexedSemanticMetadata<EdgePropertyName> edgePropertyNames => global::DispatchSupport.SemanticIndexTables.EdgePropertyNameIndex;

    /// The edge labels that are containments (parent to child), `Contains` included.
    public static FrozenSet<EdgeLabel> containsSubtypeEdgeLabels => global::DispatchSupport.SemanticIndexTables.PrimaryEdgeLabelSet;

    /// The edge labels that are procedural flows, `Flow` included.
    public static FrozenSet<EdgeLabel> proceduralFlowSubtypeEdgeLabels => global::DispatchSupport.SemanticIndexTables.SecondaryEdgeLabelSet;

    /// <summary>
    /// Both give every member, unfiltered.
    /// </summary>
    internal static IEnumerable<EdgeLabel> allEdgeLabels => System.Enum.GetValues<EdgeLabel>();
    internal static IEnumerable<EdgeLabel> allEdgeLabelsForFlows => System.Enum.GetValues<EdgeLabel>();

    /// <summary>
    /// The receiver is unused; it lets the call be written as edgeLabels.SuperEdge(label). Each
    /// label gets exactly one flag; Declaration and the type edges get None.
    /// </summary>
    public static SuperEdge SuperEdge(this IndexedSemanticMetadata<EdgeLabel> _, EdgeLabel label) => label switch
    {
        EdgeLabel.Contains or EdgeLabel.Dispatcher or EdgeLabel.Annotation => global::Vallavan.Graph.SuperEdge.Contains,
        EdgeLabel.Flow or EdgeLabel.PossiblyCommittingFlow or EdgeLabel.PossiblyCommittingProceduralFlow => global::Vallavan.Graph.SuperEdge.ProceduralFlow,
        _ => global::Vallavan.Graph.SuperEdge.None,
    };

    internal static class EdgeLabelFilters
    {
        internal static readonly FSharpFunc<EdgeLabel, bool> IsContainsSubtype =
            FSharpFunc<EdgeLabel, bool>.FromConverter(l => edgeLabels.SuperEdge(l).HasFlag(global::Vallavan.Graph.SuperEdge.Contains));
    }

    internal static class EdgeLabelFilterSet
    {
        internal static readonly FSharpFunc<EdgeLabel, bool> IsProceduralFlowSubtype =
            FSharpFunc<EdgeLabel, bool>.FromConverter(l => edgeLabels.SuperEdge(l).HasFlag(global::Vallavan.Graph.SuperEdge.ProceduralFlow));
    }
}

/// The words of the node property values that have a fixed vocabulary.
public static class NodePropertyValues
{
    public static class ProcedureAccessModifier
    {
        /// <summary>
        /// Any scope not listed, public included, gives "public".
        /// </summary>
        public static string toSemanticString(ProcedureScope scope) => scope.Tag switch
        {
            ProcedureScope.Tags.Local => "local",
            ProcedureScope.Tags.Protected => "protected",
            ProcedureScope.Tags.Internal => "internal",
            _ => "public",
        };
    }

    public static class Positioning
    {
        /// <summary>
        /// Any tag not listed gives "last".
        /// </summary>
        public static string toSemanticString(global::Vallavan.Syntax.Positioning positioning) => positioning.Tag switch
        {
            global::Vallavan.Syntax.Positioning.Tags.After => "after",
            global::Vallavan.Syntax.Positioning.Tags.Before => "before",
            global::Vallavan.Syntax.Positioning.Tags.First => "first",
            _ => "last",
        };
    }
}

public sealed partial class RdfNamespace
{
    public RdfNamespace(string prefix, string uri)
    {
        this.prefix = prefix;
        this.uri = uri;
    }

    public string TurtlePrefix => $"@prefix {this.prefix}: <{this.uri}> .";

    /// <summary>
    /// Node gives "PREFIX aln: &lt;urn:vallavan:prism:node:&gt;".
    /// </summary>
    public string SparqlPrefix => $"PREFIX {this.prefix}: <{this.uri}>";
}

/// The namespaces of the Code Graph and the prologues that declare them.
public static class RdfNamespaces
{
    /// The vocabulary: node classes, edge predicates and properties (the default prefix).
    public static readonly RdfNamespace Core = new("", "urn:vallavan:prism:graph#");

    /// The nodes, by id (`aln:42`).
    public static readonly RdfNamespace Node = new("aln", "urn:vallavan:prism:node:");

    public static readonly RdfNamespace Rdf = new("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");

    /// <summary>
    /// The order here is the order of the lines in both prologues.
    /// </summary>
    public static readonly RdfNamespace[] All = [Core, Node, Rdf];

    /// What a Turtle file of the Code Graph starts with.
    public static readonly string TurtlePrologue = string.Join("\n", All.Select(ns => ns.TurtlePrefix)) + "\n";

    /// What a SPARQL query over the Code Graph starts with.
    public static readonly string SparqlPrologue = string.Join("\n", All.Select(ns => ns.SparqlPrefix)) + "\n";
}

/// Reads the URIs of the Code Graph back.
public static class RdfUriActivePatterns
{
    /// <summary>
    /// The node URI "urn:vallavan:prism:node:42" gives 42. The prefix must match exactly, and the
    /// rest must parse as an int. Null gives ValueNone.
    /// </summary>
    public static FSharpValueOption<int> TryParseNodeId(string uri) =>
        uri is not null && uri.StartsWith(RdfNamespaces.Node.uri, StringComparison.Ordinal)
            && int.TryParse(uri.AsSpan(RdfNamespaces.Node.uri.Length), out var id)
            ? FSharpValueOption<int>.NewValueSome(id)
            : FSharpValueOption<int>.ValueNone;

    /// <summary>
    /// The local name after the core URI must equal a NodeLabel name exactly, case included.
    /// </summary>
    public static FSharpValueOption<NodeLabel> TryParseNodeLabel(string uri) =>
        uri is not null && uri.StartsWith(RdfNamespaces.Core.uri, StringComparison.Ordinal)
            ? SemanticMeta.nodeLabels.TryParse(uri.Substring(RdfNamespaces.Core.uri.Length))
            : FSharpValueOption<NodeLabel>.ValueNone;
}

/// <summary>
/// The range test needs the object labels to stay contiguous from Table to DotNet, each named as an
/// ObjectType member. The parse is case-sensitive. A label outside the range, or one with no
/// matching member, gives ValueNone.
/// </summary>
public static class NodeLabelActivePatterns
{
    /// The object type of an object's node label.
    public static FSharpValueOption<ObjectType> TryObjectType(NodeLabel label) =>
        label >= NodeLabel.Table && label <= NodeLabel.DotNet
            && System.Enum.TryParse<ObjectType>(System.Enum.GetName(label), out var objectType)
            ? FSharpValueOption<ObjectType>.NewValueSome(objectType)
            : FSharpValueOption<ObjectType>.ValueNone;
}

/// The SPARQL text of the vocabulary's values (`:Procedure`, `true`); other values are written as they are.
public static class LiteralTranslation
{
    /// <summary>
    /// For example, NodeLabel.Procedure gives ":Procedure" and true gives "true". Strings and
    /// numbers give ValueNone.
    /// </summary>
    public static FSharpValueOption<string> tryOf(object value) => value switch
    {
        NodeLabel l => FSharpValueOption<string>.NewValueSome(":" + SemanticMeta.nodeLabels.Literal(l)),
        EdgeLabel l => FSharpValueOption<string>.NewValueSome(":" + SemanticMeta.edgeLabels.Literal(l)),
        NodePropertyName n => FSharpValueOption<string>.NewValueSome(":" + SemanticMeta.nodePropertyNames.Literal(n)),
        EdgePropertyName n => FSharpValueOption<string>.NewValueSome(":" + SemanticMeta.edgePropertyNames.Literal(n)),
        bool b => FSharpValueOption<string>.NewValueSome(b ? "true" : "false"),
        _ => FSharpValueOption<string>.ValueNone,
    };
}
