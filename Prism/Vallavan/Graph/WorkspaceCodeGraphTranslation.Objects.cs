// Code graph: the translation of one object, its syntax then its name resolution (WorkspaceCodeGraphTranslator).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Folding;
using Vallavan.Index;
using Vallavan.Semantics;
using Vallavan.Syntax;
using Decl = Vallavan.Semantics.SemanticAnalysis.DeclarationReference;

namespace Vallavan.Graph;

/// One object of AL code as the translator writes it, with one writer of the pool.
internal sealed class ObjectTranslation(WorkspaceCodeGraphTranslator translator, ICodeGraphWriter writer, int symbol, AlObject alObject)
{
    /// <summary>
    /// The workspace's symbol index from the translator's options, used here for the object's index
    /// results, for basis objects and for name resolution.
    /// </summary>
    readonly WorkspaceSymbolIndex symbols = translator.options.Workspace;

    /// <summary>
    /// Writes one edge with this translation's pooled writer, so every node and edge of one object
    /// goes through the same writer.
    /// </summary>
    void Edge(int source, EdgeLabel label, int target) => WorkspaceCodeGraphTranslator.Edge(writer, source, label, target);

    /// The object's declarations, held by the object (a field's triggers by the field, a routine's parameters, return value
    /// and locals by the routine), each by the position of its name; the extent of each routine's code; the table relations
    /// of each field; and the table's event publishers and the triggers a dispatch reaches.
    internal void TranslateSyntax(ConcurrentDictionary<int, IReadOnlyDictionary<int, FSharpList<int>>> flowExpressionIndices,
        ConcurrentDictionary<int, IReadOnlyDictionary<int, FSharpList<TableRelation>>> tableRelationIndices)
    {
        // The object's node, written earlier by WriteModulesAndObjects; an object with no node
        // makes this lookup throw, and the failure reaches TranslateObject's handler.
        var objectNode = translator.objectNodes[symbol];
        // Maps the start index of each declaration's name to its node; stored as
        // translator.declarations[symbol] at the end, where name resolution finds declaration
        // nodes.
        var declared = new Dictionary<int, int>();
        // Maps a routine's node to a two-item list: the start of its first position and the stop
        // of its last. Routine reads them as Head and Tail.Head.
        var extents = new Dictionary<int, FSharpList<int>>();
        var relations = new Dictionary<int, FSharpList<TableRelation>>();
        // Keyed by reference, so a routine held by a field is matched as that very instance and
        // not as an equal value of another field.
        var owners = new Dictionary<ProcedureDeclaration, int>(ReferenceEqualityComparer.Instance);
        // Records the node under its name's start index and links it to its holder; a second name
        // at the same index replaces the first entry.
        int Declare(Identifier name, int node, int parent)
        {
            declared[name.Position.StartIndex] = node;
            Edge(parent, EdgeLabel.Contains, node);
            return node;
        }

        // All routines of the object, field triggers included; owners below tells the field-held
        // ones apart from the object's own.
        var routines = AlObjectFolding.Routines(alObject);
        // Only tables and table extensions have fields, keys and field groups; any other object
        // gets null and skips that block.
        var parts = alObject switch { AlObject.Table x => x.Item3, AlObject.TableExtension x => x.Item4, _ => null };
        if (parts is not null)
        {
            foreach (var field in parts.Item2?.Items ?? FSharpList<Field>.Empty)
                if (field is Field.Definition d)
                {
                    // The field's node is written before the routine loop, so owners can point its
                    // triggers at it.
                    var node = Declare(d.Item1.Item3, writer.WriteFieldNode(d.Item1.Item3, d.Item1.Item1), objectNode);
                    // Holds searches the field's trigger declarations, nested lists included, for
                    // each routine.
                    foreach (var routine in routines.Where(r => Holds(d.Item3, r))) owners[routine] = node;
                    // Flattens nested property lists and gathers every relation of each
                    // TableRelation property; only a field with at least one relation gets an
                    // entry.
                    var fieldRelations = Properties(d.Item2).OfType<Property.TableRelationProperty>().SelectMany(p => p.Item.Item2).ToList();
                    if (fieldRelations.Count > 0) relations[node] = ListModule.OfSeq(fieldRelations);
                }
            // A missing keys section reads as empty; each key's node carries whether it is
            // enabled.
            foreach (var key in parts.Item3?.Items ?? FSharpList<Key>.Empty) Declare(key.Name, writer.WriteKeyNode(key.Name, key.Enabled), objectNode);
            foreach (var group in parts.Item4?.Value.Items ?? FSharpList<FieldGroup>.Empty)
                if (group is FieldGroup.Definition g) Declare(g.Item2, writer.WriteFieldGroupNode(g.Item2, g.Item1), objectNode);
        }
        // Enum values come from enums and enum extensions; every other object yields an empty
        // list.
        var enumValues = alObject switch { AlObject.Enum x => x.Item4.Item2, AlObject.EnumExtension x => x.Item4.Item2, _ => FSharpList<EnumValue>.Empty };
        foreach (var value in enumValues) Declare(value.Name, writer.WriteEnumValueNode(value.Name, value.Ordinal), objectNode);
        // Page actions are taken from the object's index results, not from the syntax tree.
        foreach (var action in symbols.objects[symbol].objectIndex.results.OfType<ObjectIndexSearchResult<SymbolContext>.PageActionIndex>())
            Declare(action.Item.Identifier, writer.WriteIdentifierNode(action.Item.Identifier, NodeLabel.Action), objectNode);
        // Global variables, from the code part that CodeOf picks; objects without code give null
        // and declare none.
        foreach (var section in CodeOf(alObject)?.Item1 ?? FSharpList<VariableDeclarations>.Empty)
            foreach (var variable in section.Variables)
                Declare(variable.Name, writer.WriteVariableNode(variable.Name, new VariableScope.Global(section.AccessModifier)), objectNode);

        // Only tables, not table extensions, get database event publishers. Each is keyed by table
        // and event, for every manipulation (create, update, delete, then rename) and every
        // timing, so DispatcherNode can later link to it.
        if (alObject is AlObject.Table)
            foreach (var manipulation in TableManipulationModule.createUpdateDelete.Append(TableManipulation.Rename))
                foreach (var timing in EventPublisherTiming.All)
                    translator.tableEvents[new TableEvent(symbol, DatabaseTriggerEventExtensions.ToDatabaseTriggerEvent(manipulation, timing))] =
                        writer.WriteEventPublisherNode(manipulation, timing, objectNode);

        foreach (var routine in routines)
        {
            // A field trigger hangs under its field; any other routine hangs under the object.
            var parent = owners.GetValueOrDefault(routine, objectNode);
            // Name, parameters, locals and code positions sit in different items for procedures
            // and triggers; any other case throws, and the object's translation fails.
            var (name, parameters, locals, positions) = routine switch
            {
                ProcedureDeclaration.Procedure p => (p.Item3, p.Item4, p.Item6, p.Item8),
                ProcedureDeclaration.Trigger t => (t.Item1, t.Item2, t.Item3, t.Item5),
                _ => throw new InvalidOperationException(),
            };
            var node = Declare(name, routine is ProcedureDeclaration.Procedure procedure ? writer.WriteProcedureNode(name, procedure.Item2) : writer.WriteTriggerNode(name), parent);
            // Each attribute of a procedure gets its own node, linked by an Annotation edge.
            if (routine is ProcedureDeclaration.Procedure { Item1: var attributes })
                foreach (var attribute in attributes) Edge(node, EdgeLabel.Annotation, WriteAttribute(attribute));
            foreach (var parameter in parameters) Declare(parameter.Name, writer.WriteParameterNode(parameter.Name, parameter.Evaluation), node);
            // A return value gets a node only when it is named.
            if (routine is ProcedureDeclaration.Procedure { Item5: { Value.Name: { } returned } }) Declare(returned.Value, writer.WriteReturnVariableNode(returned.Value), node);
            foreach (var section in locals)
                foreach (var variable in section.Variables) Declare(variable.Name, writer.WriteVariableNode(variable.Name, VariableScope.Local), node);
            // A routine with no positions gets no extent, so Routine never attributes a name to
            // it.
            if (!positions.IsDefaultOrEmpty) extents[node] = ListModule.OfArray([positions[0].StartIndex, positions[^1].StopIndex]);
            // Only the object's own triggers are dispatch targets; a field trigger's parent is its
            // field node.
            if (routine is ProcedureDeclaration.Trigger && parent == objectNode) Dispatch(name.Name, node);
        }

        // The three results are published only after the whole object is translated, each under
        // this object's symbol.
        translator.declarations[symbol] = declared;
        flowExpressionIndices[symbol] = extents;
        tableRelationIndices[symbol] = relations;
    }

    /// An attribute of a procedure ([Scope('OnPrem')]): its name, and its first argument when that is text.
    int WriteAttribute(Annotation attribute)
    {
        writer.StartWriteNode(NodeLabel.Annotation);
        writer.WriteProperty(NodePropertyName.Name, attribute.Identifier.Name);
        writer.WriteProperty(NodePropertyName.Position, attribute.Identifier.Position.StartIndex);
        // Only a first argument that is a string literal is kept; other arguments are left out.
        if (attribute.Arguments is Expression.ListLiteral { Item1: { IsEmpty: false, Head: Expression.StringLiteral text } })
            writer.WriteProperty(NodePropertyName.StringValue, text.Item1);
        return writer.StopWriteNode();
    }

    /// <summary>
    /// True when routine is the declaration itself or is found, at any depth, inside nested
    /// Declarations lists.
    /// </summary>
    static bool Holds(ProcedureDeclaration declarations, ProcedureDeclaration routine) =>
        ReferenceEquals(declarations, routine) || declarations is ProcedureDeclaration.Declarations list && list.Item.Any(d => Holds(d, routine));

    /// <summary>
    /// A Properties list is flattened recursively; null yields nothing; any other property yields
    /// itself.
    /// </summary>
    static IEnumerable<Property> Properties(Property property) =>
        property is Property.Properties list ? list.Item.SelectMany(Properties) : property is null ? [] : [property];

    /// <summary>
    /// Picks the code part (globals, routines, events, positions) from the item where each object
    /// kind keeps it; object kinds without code give null.
    /// </summary>
    static Tuple<FSharpList<VariableDeclarations>, ProcedureDeclaration, EventDeclaration, ImmutableArray<Position>> CodeOf(AlObject o) => o switch
    {
        AlObject.Table x => x.Item3.Item5, AlObject.TableExtension x => x.Item4.Item5, AlObject.Page x => x.Item3.Item5, AlObject.PageExtension x => x.Item4.Item5,
        AlObject.Report x => x.Item3.Item6, AlObject.ReportExtension x => x.Item4.Item6, AlObject.Codeunit x => x.Item4.Item2, AlObject.XmlPort x => x.Item3.Item4,
        AlObject.Query x => x.Item3.Item3, _ => null,
    };

    /// <summary>
    /// Finds the public static property of T named like the trigger, in any casing, and returns its
    /// value, or null when there is none. An unknown trigger name then matches no case in Dispatch.
    /// </summary>
    static T Case<T>(string name) where T : class =>
        typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)?.GetValue(null) as T;

    /// What an object trigger is the target of: a table's (or table extension's) trigger runs when a manipulation of its
    /// records does, a page's trigger is its event (OnOpenPage when the page runs), a codeunit's OnRun and a report's
    /// OnPreReport run when the object runs.
    void Dispatch(string trigger, int node)
    {
        // Table extensions and pages, and page extensions, register their triggers under this
        // basis symbol; tables, codeunits and reports use their own symbol.
        var basis = symbols.BasisObject(symbol);
        switch (alObject)
        {
            case AlObject.Table when Case<SemanticAnalysis.TableTrigger>(trigger) is { } tableTrigger:
                // A bag per table and manipulation, so the triggers of a table and of its
                // extensions all collect there.
                translator.tableTriggers.GetOrAdd((symbol, TableManipulationModule.ofTableTrigger(tableTrigger)), _ => []).Add(node);
                break;
            case AlObject.TableExtension when Case<SemanticAnalysis.TableExtensionTrigger>(trigger) is { } extensionTrigger:
                translator.tableTriggers.GetOrAdd((basis, TableManipulationModule.ofTableExtensionTrigger(extensionTrigger)), _ => []).Add(node);
                break;
            case AlObject.Page or AlObject.PageExtension when Enum.TryParse(trigger, true, out PageTriggerEvent pageEvent):
                // TryAdd keeps the first page or extension to register an event; later ones are
                // ignored.
                translator.pageEvents.TryAdd(new PageEvent(basis, pageEvent), node);
                if (pageEvent == PageTriggerEvent.OnOpenPage) translator.pageRuns.TryAdd(basis, node);
                break;
            // A later OnRun for the same symbol replaces the earlier node.
            case AlObject.Codeunit when trigger.Equals("OnRun", StringComparison.OrdinalIgnoreCase): translator.codeunitRuns[symbol] = node; break;
            case AlObject.Report when trigger.Equals("OnPreReport", StringComparison.OrdinalIgnoreCase): translator.reportRuns[symbol] = node; break;
        }
    }

    /// A node for each name of the object's code that refers to a declaration with a node, held by its routine, with an
    /// edge to the declaration (a subscription's attribute: from the event's publisher to the routine); the flows of calls,
    /// of table manipulations to their dispatchers and of runs to the objects they run.
    internal void TranslateNameResolution(ConcurrentDictionary<int, IReadOnlyDictionary<int, FSharpList<int>>> flowExpressionIndices)
    {
        // An object whose syntax step left no extents (for example because it failed) gets no name
        // resolution.
        if (!flowExpressionIndices.TryGetValue(symbol, out var extents)) return;
        // One fold collects each call's arguments under the start index of the callee's name
        // (plain or after a member operator), plus the start indices of attribute names.
        var (arguments, attributes) = AlObjectFolding.Fold(alObject, (new Dictionary<int, FSharpList<Expression>>(), new HashSet<int>()), (found, node) =>
        {
            switch (node)
            {
                case Expression.Call { Item1: Expression.Identifier callee } call: found.Item1[callee.Item.Position.StartIndex] = call.Item2; break;
                case Expression.Call { Item1: Expression.BinaryOp { Item: (_, { Tag: BinaryOperator.Tags.Member }, Expression.Identifier method, _) } } call:
                    found.Item1[method.Item.Position.StartIndex] = call.Item2; break;
                case Annotation annotation: found.Item2.Add(annotation.Identifier.Position.StartIndex); break;
            }
            return found;
        });
        var uses = new Dictionary<int, int>();
        // Shortest extents first, so the innermost routine that holds a position wins; byStart
        // serves the fallback for attributes, which come before their routine.
        var bySize = extents.OrderBy(e => e.Value.Tail.Head - e.Value.Head).ToList();
        var byStart = extents.OrderBy(e => e.Value.Head).ToList();
        foreach (var reference in SemanticAnalysis.resolveNames(symbols, symbol, alObject))
        {
            var position = reference.Identifier.Position.StartIndex;
            var routine = Routine(bySize, byStart, position);
            // Names that resolve to no declaration, or that lie in no routine, are skipped.
            if (reference.TryDeclarationReference(symbols) is not { } found || routine < 0) continue;
            var declaration = found.Value;
            if (declaration is Decl.BuiltInFunctionReference builtIn)
            {
                BuiltIn(routine, builtIn, arguments.GetValueOrDefault(position));
                continue;
            }
            // References to whole objects, and declarations without a node, add nothing.
            if (declaration.IsObjectDeclarationReference
                || NodeLookup.tryDeclarationNode(translator.dispatchIndex, translator.declarations, declaration.TryObjectSymbol.Value, declaration) is not { IsSome: true } target)
                continue;
            // A name at an attribute's position is a subscription: the publisher it names flows to
            // the subscribing routine.
            if (attributes.Contains(position))
            {
                var annotation = writer.WriteAnnotationNode(reference.Identifier);
                Edge(routine, EdgeLabel.Contains, annotation);
                Edge(annotation, EdgeLabel.Declaration, target.Value);
                Edge(target.Value, EdgeLabel.Flow, routine);
                uses[position] = annotation;
            }
            else if (ALSemanticExtensions.TryGetNodeLabel(declaration) is { } label)
            {
                writer.StartWriteNode(label.Value);
                writer.WriteProperty(NodePropertyName.Name, reference.Identifier.Name);
                writer.WriteProperty(NodePropertyName.Position, position);
                // The position doubles as the local key, so each use node is unique within the
                // object.
                writer.WriteProperty(NodePropertyName.LocalKey, position);
                var use = uses[position] = writer.StopWriteNode();
                Edge(routine, EdgeLabel.Contains, use);
                Edge(use, EdgeLabel.Declaration, target.Value);
                // Only a data-method target gets a Flow edge from the routine as well.
                if (declaration.Localize.Tag == SemanticAnalysis.NamedDeclaration.Tags.DataMethod) Edge(routine, EdgeLabel.Flow, target.Value);
            }
        }
        // Maps the start index of each name to its use or annotation node.
        translator.identifiers[symbol] = uses;
    }

    /// The routine whose code holds a position: the innermost one, else (an attribute) the first after it (-1: none); the
    /// extents of the routines come shortest first, and first first.
    static int Routine(List<KeyValuePair<int, FSharpList<int>>> bySize, List<KeyValuePair<int, FSharpList<int>>> byStart, int position)
    {
        // Example: with extents A=[10,100] and B=[40,60], position 50 gives B, since B is shorter
        // and is tried first; position 5 is inside neither, so the second loop gives A, the first
        // to start after it; position 200 gives -1.
        foreach (var extent in bySize)
            if (extent.Value.Head <= position && position <= extent.Value.Tail.Head) return extent.Key;
        foreach (var extent in byStart)
            if (extent.Value.Head > position) return extent.Key;
        return -1;
    }

    /// A call of a built-in function: a flow to its node (a commit possibly commits), to the dispatcher of the table
    /// manipulation it does, and to the trigger of the object it runs.
    void BuiltIn(int routine, Decl.BuiltInFunctionReference builtIn, FSharpList<Expression> arguments)
    {
        var function = builtIn.Item;
        // A commit function gets a PossiblyCommittingFlow edge; any other built-in gets a plain
        // Flow edge to its shared node.
        Edge(routine, BuiltInFunctionExtensions.IsCommitFunction(function) ? EdgeLabel.PossiblyCommittingFlow : EdgeLabel.Flow, translator.BuiltInNode(writer, function));
        // Manipulation edges are written only when the receiver's basis object is a table.
        if (builtIn.receiverSymbol.IsSome && symbols.BasisObject(builtIn.receiverSymbol.Value) is var table && symbols.Object(table).ObjectType == ObjectType.Table)
        {
            if (BuiltInFunctionExtensions.TryGetTableManipulation(function) is { IsSome: true } manipulation)
                Edge(routine, EdgeLabel.Flow, translator.DispatcherNode(writer, table, manipulation.Value, RunTrigger(function, arguments)));
            else if (BuiltInFunctionExtensions.IsRenameFunction(function))
                Edge(routine, EdgeLabel.Flow, translator.DispatcherNode(writer, table, TableManipulation.Rename, ThreeValuedLogic.True));
        }
        // The binders take the arguments as one list literal, or none when no call was found at
        // this name.
        var argumentsOpt = arguments is null ? FSharpValueOption<Expression>.ValueNone
            : FSharpValueOption<Expression>.NewValueSome(Expression.NewListLiteral(arguments, ImmutableArray<Position>.Empty));
        // Each binder is paired with the run lookup of the object kind it targets; several may
        // bind, and each bound object with a registered run trigger gets a flow.
        foreach (var (run, runs) in new[]
                 {
                     (BuiltInFunctionExtensions.TryBindRunCall(function, argumentsOpt), translator.dispatchIndex.Codeunit.Run),
                     (BuiltInFunctionExtensions.TryBindRunOrRunModal(function, argumentsOpt), translator.dispatchIndex.Page.Run),
                     (BuiltInFunctionExtensions.TryBindEnqueueBackgroundTask(function, argumentsOpt), translator.dispatchIndex.Codeunit.Run),
                     (BuiltInFunctionExtensions.TryBindStartSession(function, argumentsOpt), translator.dispatchIndex.Codeunit.Run),
                 })
            if (run.IsSome && SemanticAnalysis.tryResolveObject(symbols, symbol, run.Value) is { IsSome: true } target && runs.TryGetValue(target.Value, out var trigger))
                Edge(routine, EdgeLabel.Flow, trigger);
    }

    /// Whether a manipulation runs the table's trigger: its RunTrigger argument (the third of ModifyAll, else the first),
    /// false when not given, undefined when not a literal.
    static ThreeValuedLogic RunTrigger(BuiltInFunctionDefinition function, FSharpList<Expression> arguments)
    {
        // Example: ModifyAll(Field, Value, true) reads index 2 and gives True; Insert() has no
        // arguments and gives False; Modify(flag), with a variable, gives Undefined.
        var index = function.Name.Equals("ModifyAll", StringComparison.OrdinalIgnoreCase) ? 2 : 0;
        if (arguments is null || arguments.Length <= index) return ThreeValuedLogic.False;
        return arguments[index] is Expression.BooleanLiteral literal ? literal.Item1 ? ThreeValuedLogic.True : ThreeValuedLogic.False : ThreeValuedLogic.Undefined;
    }
}
