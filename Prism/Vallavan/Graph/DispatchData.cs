// Code graph: what the dispatch indices, the translation data and their writers call and no surviving file declares.
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Index;
using Vallavan.Semantics;
using Vallavan.Syntax;
using Vallavan.Workspace;

namespace Vallavan.Graph
{
    /// How code changes the records of a table. The dispatch index names the manipulations Insert...Remove, the built-in
    /// functions the triggers they run, OnInsert...OnTruncate: the same values under both names.
    public enum TableManipulation
    {
        /// <summary>
        /// The two name sets share values, so OnTruncate == Remove and OnInsert == Insert. Because
        /// of that, ToString may give either name for a value.
        /// </summary>
        Insert, Modify, Delete, Rename, Remove,
        OnInsert = Insert, OnModify = Modify, OnDelete = Delete, OnRename = Rename, OnTruncate = Remove,
    }

    /// What a syntax node of the graph is: a declaration, or a name in code that refers to one.
    public enum SyntaxKind { Declaration, Reference }

    /// A table's database trigger event.
    public readonly record struct TableEvent(int Table, DatabaseTriggerEvent Event);

    /// A database trigger event of a table's field (names compare as AL compares them, ignoring case).
    public readonly record struct TableFieldEvent(int Table, string Field, DatabaseTriggerEvent Event)
    {
        /// <summary>
        /// Field compares ignoring case, so the hash must too: "No." and "NO." are the same key and
        /// must hash alike. A null Field hashes like an empty one.
        /// </summary>
        public bool Equals(TableFieldEvent o) => Table == o.Table && Event == o.Event && string.Equals(Field, o.Field, StringComparison.OrdinalIgnoreCase);
        public override int GetHashCode() => HashCode.Combine(Table, Event, StringComparer.OrdinalIgnoreCase.GetHashCode(Field ?? ""));
    }

    /// A page's trigger event.
    public readonly record struct PageEvent(int Page, PageTriggerEvent Event);

    /// A trigger event of a page's field.
    public readonly record struct PageFieldEvent(int Page, string Field, PageTriggerEvent Event)
    {
        public bool Equals(PageFieldEvent o) => Page == o.Page && Event == o.Event && string.Equals(Field, o.Field, StringComparison.OrdinalIgnoreCase);
        public override int GetHashCode() => HashCode.Combine(Page, Event, StringComparer.OrdinalIgnoreCase.GetHashCode(Field ?? ""));
    }

    /// The validation of a table's field.
    public readonly record struct TableFieldDispatch(int Table, string Field)
    {
        /// <summary>
        /// Same rule as the event keys: the table number must match exactly, the field name
        /// ignoring case.
        /// </summary>
        public bool Equals(TableFieldDispatch o) => Table == o.Table && string.Equals(Field, o.Field, StringComparison.OrdinalIgnoreCase);
        public override int GetHashCode() => HashCode.Combine(Table, StringComparer.OrdinalIgnoreCase.GetHashCode(Field ?? ""));
    }

    /// A declaration of an object by its name (a page field or action, a report data item).
    public readonly record struct DeclarationNameDispatchKey(int Symbol, string Name)
    {
        /// <summary>
        /// Name compares ignoring case, and the hash uses the same comparer so equal keys hash
        /// alike.
        /// </summary>
        public bool Equals(DeclarationNameDispatchKey o) => Symbol == o.Symbol && string.Equals(Name, o.Name, StringComparison.OrdinalIgnoreCase);
        public override int GetHashCode() => HashCode.Combine(Symbol, StringComparer.OrdinalIgnoreCase.GetHashCode(Name ?? ""));
    }

    /// A declaration of an object by its number (an xmlport field).
    public readonly record struct DeclarationIdDispatchKey(int Symbol, int Id);

    /// Where to navigate to: a declaration or name of an object, by its local key (the position of its name).
    public sealed record NavigationKey(ObjectReference ObjectReference, int LocalKey);

    public static partial class CodeGraphWriterExtensions
    {
        /// The Comment, Locked and MaxLength attributes of a label as properties of the node being written.
        public static void WriteLabelAttributes(this ICodeGraphWriter @this, FSharpOption<LabelAttributes> attributesOpt)
        {
            // An F# None option arrives as null: no attributes, no properties.
            if (attributesOpt is null) return;
            var attributes = attributesOpt.Value;
            // Each attribute is written only when present. Comment becomes a string value and
            // MaxLength an integer value. Locked is written only when true, so an unlocked label
            // has no boolean property at all.
            if (attributes.Comment is not null) @this.WriteProperty(NodePropertyName.StringValue, attributes.Comment.Value);
            if (attributes.Locked) @this.WriteProperty(NodePropertyName.BooleanValue, true);
            if (attributes.MaxLength is not null) @this.WriteProperty(NodePropertyName.IntegerValue, attributes.MaxLength.Value);
        }

        /// A node that publishes a database trigger event, held by its owner (a dispatcher or a table).
        public static int WritePublisherNode(this ICodeGraphWriter @this, NodeLabel label, int owner)
        {
            // The node must be stopped to get its id before the Contains edge from the owner can
            // point at it.
            @this.StartWriteNode(label);
            var publisher = @this.StopWriteNode();
            @this.StartWriteEdge(owner, EdgeLabel.Contains, publisher);
            @this.StopWriteEdge();
            return publisher;
        }

        /// The node label of an object's node.
        public static NodeLabel toNodeLabel(this ObjectType objectType) => Enum.Parse<NodeLabel>(objectType.ToString());
    }

    public static partial class BuiltInFunctionExtensions
    {
        // The object a Run, RunModal, EnqueueBackgroundTask or StartSession call names among its arguments: Codeunit::X or a number.
        static FSharpValueOption<ObjectReference> TryObjectArgument(FSharpValueOption<Expression> argsOpt, int index, ObjectType type) =>
            argsOpt.IsSome && argsOpt.Value is Expression.ListLiteral { Item1: var arguments } && arguments.Length > index
                ? arguments[index] switch
                {
                    Expression.BinaryOp { Item: (Expression.Identifier, { Tag: BinaryOperator.Tags.Namespace }, Expression.Identifier name, _) } =>
                        FSharpValueOption<ObjectReference>.NewValueSome(new ObjectReference(type, Reference.NewName(name.Item.Name))),
                    Expression.IntegerLiteral number => FSharpValueOption<ObjectReference>.NewValueSome(new ObjectReference(type, Reference.NewId(number.Item1))),
                    _ => FSharpValueOption<ObjectReference>.ValueNone,
                }
                : FSharpValueOption<ObjectReference>.ValueNone;

        /// Codeunit.Run(codeunit, ...): argsOpt is the call's arguments.
        public static FSharpValueOption<ObjectReference> TryGetRunCodeunit(FSharpValueOption<Expression> argsOpt, Unit _) => TryObjectArgument(argsOpt, 0, ObjectType.Codeunit);

        /// Page.Run(page, ...) and Page.RunModal(page, ...).
        public static FSharpValueOption<ObjectReference> TryGetRunPage(FSharpValueOption<Expression> argsOpt, Unit _) => TryObjectArgument(argsOpt, 0, ObjectType.Page);

        /// CurrPage.EnqueueBackgroundTask(taskId, codeunit, ...).
        public static FSharpValueOption<ObjectReference> TryGetBackgroundTaskCodeunit(FSharpValueOption<Expression> argsOpt, Unit _) => TryObjectArgument(argsOpt, 1, ObjectType.Codeunit);

        /// StartSession(sessionId, codeunit, ...).
        public static FSharpValueOption<ObjectReference> TryGetSessionCodeunit(FSharpValueOption<Expression> argsOpt, Unit _) => TryObjectArgument(argsOpt, 1, ObjectType.Codeunit);
    }

    public sealed partial class WorkspaceGraphMetricsStringBuilder
    {
        public WorkspaceGraphMetricsStringBuilder() => this.metrics = [];

        void Count(string index, string subindex, int count) => AddMetric(index, subindex, FSharpOption<int>.Some(count));

        void CountEach<K, V>(string index, FrozenDictionary<K, FrozenDictionary<V, int>> lookup)
        {
            Count(index, "objects", lookup.Count);
            // Counts both outer keys and inner entries. E.g. two objects with 3 and 4 entries give
            // objects 2, entries 7.
            Count(index, "entries", lookup.Values.Sum(v => v.Count));
        }

        public void AddModules(FrozenDictionary<Guid, int> modules) => Count("Modules", "nodes", modules.Count);

        public void AddObjects(FrozenDictionary<int, int> objects) => Count("Objects", "nodes", objects.Count);

        public void AddTypes(FrozenDictionary<TypeId, int> types) => Count("Types", "nodes", types.Count);

        public void AddDispatch(FSharpOption<DispatchIndex> dispatch)
        {
            // An F# None index arrives as null; it is recorded as a "none" metric with no count.
            if (dispatch is null) { AddMetric("Dispatch", "none", null); return; }
            var index = dispatch.Value;
            Count("Dispatch", "table manipulations", index.tableIndex.manipulationEntries.Count);
            Count("Dispatch", "table events", index.tableIndex.eventEntries.Count);
            Count("Dispatch", "page events", index.pageIndex.eventEntries.Count);
            Count("Dispatch", "page runs", index.pageIndex.runEntries.Count);
            Count("Dispatch", "report runs", index.reportIndex.RunLookup.Count);
            Count("Dispatch", "codeunit runs", index.codeunitIndex.runIndex.Count);
        }

        public void AddBuiltInFunctions(FrozenDictionary<TypeId, FrozenDictionary<string, int>> builtIns)
        {
            Count("Built-in functions", "types", builtIns.Count);
            // Node count is the sum over all types, e.g. types with 10 and 5 functions give 15.
            Count("Built-in functions", "nodes", builtIns.Values.Sum(v => v.Count));
        }

        public void AddIdentifiers(FrozenDictionary<int, FrozenDictionary<int, int>> identifiers) => CountEach("Identifiers", identifiers);

        public void AddDeclarations(FrozenDictionary<int, FrozenDictionary<int, int>> declarations) => CountEach("Declarations", declarations);

        public void AddDotNet(FrozenDictionary<int, FrozenDictionary<string, int>> dotNet) => CountEach(".NET types", dotNet);

        public void AddSyntaxTranslationErrors(FrozenDictionary<int, Exception> errors) => Count("Errors", "syntax translation", errors.Count);

        public void AddNameResolutionTranslationErrors(FrozenDictionary<int, Exception> errors) => Count("Errors", "name resolution translation", errors.Count);

        public override string ToString() => ToTextTable(null);
    }

    public static partial class CodeGraphPrinter
    {
        /// A node of a forest and, indented below it, its children.
        internal static void printGraphNode(WorkspaceSymbolIndex symbols, StringBuilder sb, bool includePos, Forest<int, GraphNode> forest, int depth, int nodeId)
        {
            // A module whose symbol is missing is shown by its id. A syntax node's local key is
            // appended only when includePos is set and it has one.
            var text = forest.Nodes[nodeId] switch
            {
                GraphNode.Module m => $"Module {symbols.TryGetModule(m.ModuleId)?.Value.Name ?? m.ModuleId.ToString()}",
                GraphNode.Syntax s => $"{s.Label} {(s.Name.IsSome ? s.Name.Value : "")}" + (includePos && s.LocalKey.IsSome ? $" @{s.LocalKey.Value}" : ""),
                var node => node.ToString(),
            };
            // Indents two spaces per level: depth 2 gives four spaces.
            StringBuilderOperators.op_PlusDivideEquals(sb, $"{new string(' ', 2 * depth)}{nodeId}: {text}");
            // Recursion depth equals tree depth.
            foreach (var child in forest.Topology.Children(nodeId)) printGraphNode(symbols, sb, includePos, forest, depth + 1, child);
        }

        internal sealed partial class PrintTempFileState
        {
            /// Prints the nodes and trees into a new temporary text file, and logs where.
            public override FSharpAsync<Unit> Invoke(Unit unitVar) => FSharpAsync.AwaitTask(System.Threading.Tasks.Task.Run(async () =>
            {
                // Context-free nodes come first, then an empty line, then the flow trees.
                printContextFreeGraphNodes(stringBuilder, contextFreeNodes);
                StringBuilderOperators.op_PlusDivideEquals(stringBuilder, "");
                printFlowTrees(stringBuilder, nodeForest, workspaceSymbolIndex, includePos);
                // GetTempFileName creates an empty file. The text goes to the same name with a
                // .txt extension.
                var path = System.IO.Path.ChangeExtension(System.IO.Path.GetTempFileName(), ".txt");
                await System.IO.File.WriteAllTextAsync(path, stringBuilder.ToString());
                // Logged only when the index has a workspace.
                workspaceSymbolIndex.Workspace?.Logger.Information("Code graph nodes printed to {path}", path);
            }));
        }
    }

    /// A node of the graph in its context: the node, and its ancestors up to its module.
    public sealed class NodeContext(int nodeId, FSharpList<GraphNode> path)
    {
        public int NodeId => nodeId;

        /// The node, then its parent, up to the module.
        public FSharpList<GraphNode> Path => path;

        public static NodeContext FromForest(int nodeId, Forest<int, GraphNode> forest)
        {
            var path = new List<GraphNode>();
            // Walks from the node up through its parents until tryFindParent finds none. An id not
            // in the forest gives an empty path.
            for (var node = forest.Nodes.GetValueOrDefault(nodeId); node is not null; node = Forest.tryFindParent(node, forest)?.Value) path.Add(node);
            return new NodeContext(nodeId, Microsoft.FSharp.Collections.ListModule.OfSeq(path));
        }

        /// The name the node stands for in its object's code (a name node, by its local key), with its declaration.
        public FSharpAsync<FSharpOption<SemanticReference>> TrySemanticReferenceAsync(WorkspaceSymbolIndex symbols)
        {
            // The syntax node is the one in the path with this node's id, not merely the nearest
            // one.
            var syntax = path.OfType<GraphNode.Syntax>().FirstOrDefault(n => n.Id == nodeId);
            var objectNode = path.OfType<GraphNode.Object>().FirstOrDefault();
            var module = path.OfType<GraphNode.Module>().FirstOrDefault();
            // A lookup is made only when that node has a local key and the path reaches both an
            // object and a module. Otherwise the result is None.
            var symbol = syntax is { LocalKey.IsSome: true } && objectNode is not null && module is not null
                ? symbols.TryObjectSymbol(new QualifiedObjectReference(module.ModuleId, new ObjectReference(objectNode.ObjectType, Reference.NewName(objectNode.Name))))
                : FSharpValueOption<int>.ValueNone;
            // F# None is null, so this returns an async None.
            if (symbol.IsNone) return ExtraTopLevelOperators.DefaultAsyncBuilder.Return<FSharpOption<SemanticReference>>(null);
            // The object is looked up again by the reference its symbol holds, which may differ
            // from the name in the path.
            var objectRef = new QualifiedObjectReference(module.ModuleId, symbols.Object(symbol.Value).idReference);
            // The first resolved name whose identifier starts at the local key is taken. If none
            // starts there, the result is None.
            return FSharpAsync.AwaitTask(FSharpAsync.StartAsTask(IWorkspaceAgentExtensions.GetObject(symbols.Workspace, objectRef, ObjectLookupAction.FromMemory), null, null)
                .ContinueWith(loaded => SemanticAnalysis.resolveNames(symbols, symbol.Value, loaded.Result.Item)
                    .FirstOrDefault(r => r.Identifier.Position.StartIndex == syntax.LocalKey.Value) is { } found ? FSharpOption<SemanticReference>.Some(found) : null));
        }
    }

    public static partial class CodeGraphServiceExtensions
    {
        /// The node of a declaration or name of an object, by its local key.
        public static FSharpValueOption<int> FindNavigationSymbol(this ICodeGraphService @this, int objectSymbol, int localKey)
        {
            var index = @this.Configuration._InternalSymbolTableIndex;
            // Declarations are searched before identifiers, so a key present in both gives the
            // declaration's node.
            foreach (var lookup in new[] { index.DeclarationLookup, index.IdentifierLookup })
                if (lookup.TryGetValue(objectSymbol, out var nodes) && nodes.TryGetValue(localKey, out var node)) return FSharpValueOption<int>.NewValueSome(node);
            return FSharpValueOption<int>.ValueNone;
        }
    }
}

namespace Vallavan.Workspace
{
    public static class ObjectLookupActionExtensions
    {
        /// How the translator loads an object: from the tree the workspace keeps (the workspace parses its file again when it keeps none).
        public static ObjectLookupAction GetLookupAction(Vallavan.Index.WorkspaceSymbolIndex symbols, QualifiedObjectReference objectRef) => ObjectLookupAction.FromMemory;
    }

    public static class ActivityQualifiedObjectReferenceExtension
    {
        /// <summary>
        /// A null span is skipped; a null reference sets the tag to null.
        /// </summary>
        public static void SetAttribute(Activity span, string name, QualifiedObjectReference objectRef) => span?.SetTag(name, objectRef?.ToString());
    }
}

namespace DispatchSupport
{
    using Vallavan.Graph;

    /// The structural hash and equality of the code graph index.
    internal static class IndexComparers
    {
        internal static int ComputeHash(IEqualityComparer comp, WorkspaceCodeGraphIndex index, Unit _)
        {
            var hash = 0;
            // Each field folds in as constant + its hash + (hash << 6) + (hash >> 2), so field
            // order changes the result. Starting at 0, after the first field hash = constant + h1.
            foreach (var field in new object[] { index.ModuleLookup, index.ObjectLookup, index.ReverseObjectLookup, index.TypeLookup, index.BuiltInFunctionLookup,
                         index.IdentifierLookup, index.DeclarationLookup, index.DotNetLookup, index.SyntaxErrorLookup, index.NameResolutionErrorLookup })
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, field) + ((hash << 6) + (hash >> 2)));
            // The dispatch lookup is folded in last, through its own comparer-aware hash.
            return -1640531527 + (index.DispatchLookup.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        }

        /// The fields after the module, object and reverse object lookups.
        internal static bool EqualsWithComparer(WorkspaceCodeGraphIndex index, WorkspaceCodeGraphIndex other, IEqualityComparer comp, Unit _) =>
            LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, index.TypeLookup, other.TypeLookup)
            && index.DispatchLookup.Equals(other.DispatchLookup, comp)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, index.BuiltInFunctionLookup, other.BuiltInFunctionLookup)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, index.IdentifierLookup, other.IdentifierLookup)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, index.DeclarationLookup, other.DeclarationLookup)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, index.DotNetLookup, other.DotNetLookup)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, index.SyntaxErrorLookup, other.SyntaxErrorLookup)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, index.NameResolutionErrorLookup, other.NameResolutionErrorLookup);

        /// The fields after the module lookup.
        internal static bool EqualsEquivalence(WorkspaceCodeGraphIndex index, WorkspaceCodeGraphIndex other, Unit _) =>
            LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(index.ObjectLookup, other.ObjectLookup)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(index.ReverseObjectLookup, other.ReverseObjectLookup)
            && EqualsWithComparer(index, other, LanguagePrimitives.GenericEqualityERComparer, null);
    }

    internal static partial class AsyncWorkflows
    {
        internal static ATrace DataTranslationTrace { get; } = Tracers.atrace("GraphServerDataTranslation");
    }
}
