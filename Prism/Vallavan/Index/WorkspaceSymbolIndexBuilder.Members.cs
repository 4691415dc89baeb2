/*
 * Builds the workspace symbol index in two stages, then freezes it into a WorkspaceSymbolIndex.
 * First, IndexWorkspaceFileAsync takes one file at a time. It records modules, appends each object
 * to objectNodes, registers the object's module-qualified references, and queues its dependencies
 * as syntactic nodes. Then ToImmutable resolves three phases in a fixed order: module
 * dependencies, extension topology and object dependencies. That last phase also derives
 * enum-literal, lookup-page-run and field-trigger-event entries. All of this shares the builder's
 * dictionaries, and Candidates resolves references through moduleScopes and a per-module cache in
 * visibleModules. ObjectGraphFormatter renders objects and modules for the builder's log messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using ReportIndexHelpers;
using Vallavan.Basis;
using Vallavan.Basis.Graph;
using Vallavan.FileSystem;
using Vallavan.FileSystem.Internal;
using Vallavan.Syntax;
using Vallavan.Workspace;

namespace Vallavan.Index;

// The builder's construction, the indexing of one workspace file at a time, and the resolution that freezes the index.
public sealed partial class WorkspaceSymbolIndexBuilder
{
    /// The compilation units that failed to parse, have syntax errors, or declare an object twice.
    internal Dictionary<FilePath, CompilationUnitFile> compilationUnitFilesWithErrors;
    /// Each module with the modules it depends on, as references from it resolve.
    Dictionary<Guid, ImmutableHashSet<Guid>> visibleModules = [];
    /// <summary>
    /// Shared by every builder and incremented atomically, so each builder gets a distinct
    /// descriptor in logs and traces.
    /// </summary>
    static int lastId;

    static WorkspaceSymbolIndexBuilder() => trace = new Trace<WorkspaceSymbolIndexBuilder>(PrismActivitySources.activitySource);

    public WorkspaceSymbolIndexBuilder(WorkspaceSymbolIndexBuilderOptions options)
    {
        this.options = options;
        descriptor = $"WorkspaceSymbolIndexBuilder#{Interlocked.Increment(ref lastId)}";
        logger = options.logger;
        mutationScope = new NonInterleavingScope(descriptor);
        isMutable = true;
        // Paths in the error dictionaries are compared the way the file provider compares them.
        filePathEqComparer = FilePathEqualityComparer.New(options.fileProvider.Comparison);
        resolutionCompletions = [];
        objectNodes = [];
        indexFileErrorByFilePath = new(filePathEqComparer);
        compilationUnitFilesWithErrors = new(filePathEqComparer);
        modulesByGuid = [];
        objectTopologyMap = [];
        moduleDependencyGraph = new();
        // A multimap, because one module may declare the same reference more than once;
        // IndexObject relies on this to detect duplicates.
        objectNodesByQualifiedRef = new MultiMap<QualifiedObjectReference, int>(EqualityComparer<QualifiedObjectReference>.Default);
        // .NET type names match ignoring case.
        dotNetTypesByName = new MultiMap<string, DotNetTypeIndexNode<SymbolContext>>(StringComparer.OrdinalIgnoreCase);
        moduleScopes = [];
        namespaces = NamespaceIndexHelpers.NewBuilder();
        objectGraphBuilder = new();
        moduleTopologyMap = [];
        lookupPageIdUsage = [];
        objectsUsingPageRun0 = [];
        databaseFieldTriggerEvents = [];
        objectsWithPotentialEnumReferences = new(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Indexes a module file (its module) or a compilation unit file (its objects, their references, namespaces, .NET types
    /// and what their code names). A file that failed to parse is recorded and its failure is the task's; a failure of the
    /// indexing itself is a <see cref="SymbolIndexingException"/>.
    /// </summary>
    internal Task IndexWorkspaceFileAsync(WorkspaceFile file)
    {
        assertMutable();
        using var span = trace.Verbose();
        // Indexing and ToImmutable both mutate inside this scope, under the same builder-wide
        // NonInterleavingScope.
        using var scope = mutationScope.Start();
        tryAddWorkspaceFileCount++;
        Exception failure;
        try
        {
            // Any other file kind yields null, so it counts as a success and adds nothing.
            failure = file switch
            {
                WorkspaceFile.ModuleFile m => IndexModuleFile(m.item),
                WorkspaceFile.CompilationUnitFile c => IndexCompilationUnitFile(c.item),
                _ => null,
            };
        }
        catch (Exception ex)
        {
            // Parse failures arrive as values, not exceptions; only an exception thrown while
            // indexing is wrapped here, naming the file.
            failure = new SymbolIndexingException($"Could not index workspace file {file.FileStamp.filePath.Name}.", ex);
        }
        // The work runs synchronously; the task only carries success or the failure.
        if (failure is null) return Task.CompletedTask;
        failAddWorkspaceFileCount++;
        return Task.FromException(failure);
    }

    Exception IndexModuleFile(ModuleFile file)
    {
        // A module that failed to parse is recorded under its path and becomes the task's failure,
        // but it is not listed among compilation units with errors.
        if (file.moduleResult.IsError) return indexFileErrorByFilePath[file.fileStamp.filePath] = file.moduleResult.ErrorValue;
        var module = file.moduleResult.ResultValue;
        // A later module with the same Id replaces the earlier one.
        modulesByGuid[module.Id] = module;
        // Creates the module's scope now, so a module that declares no objects still has one.
        ModuleScope(module.Id);
        return null;
    }

    Exception IndexCompilationUnitFile(CompilationUnitFile file)
    {
        var path = file.fileStamp.filePath;
        if (file.compilationUnitResult.IsError)
        {
            compilationUnitFilesWithErrors[path] = file;
            // A unit that failed to parse is both listed with errors and recorded with its
            // exception, which is also returned as the failure.
            return indexFileErrorByFilePath[path] = file.compilationUnitResult.ErrorValue;
        }
        var info = file.compilationUnitResult.ResultValue;
        // A unit with syntax errors is listed but still indexed.
        if (!info.errors.IsEmpty) compilationUnitFilesWithErrors[path] = file;
        foreach (var namespaceName in info.namespaces) namespaces.AddNamespace(namespaceName);
        // Every object of the unit takes the first namespace it declares, or the default value
        // when it declares none.
        var objectNamespace = info.namespaces.IsEmpty ? default : info.namespaces.Head;
        foreach (var objectInfo in info.objects) IndexObject(file, info, objectNamespace, objectInfo);
        return null;
    }

    void IndexObject(CompilationUnitFile file, CompilationUnitInfo info, NamespaceName namespaceName, AlObjectInfo objectInfo)
    {
        // Nodes are only ever appended, so a symbol is the node's position; the frozen index
        // relies on this when it reads objects[symbol].
        var symbol = objectNodes.Count;
        var descriptor = new ObjectDescriptor(symbol, file.id, objectInfo.idReference, objectInfo.nameReference, namespaceName, objectInfo.fileStamp);
        // Without a syntax tree, the object gets an empty member index, no extends target and no
        // dependency scan.
        var alObject = objectInfo.contextObject?.Value;
        var scan = alObject is null ? null : ObjectDependencyScan.Of(alObject);
        var extends = alObject is null ? null : Extends(alObject);
        // Distinct keeps an object whose id and name references are equal from being registered
        // twice.
        var references = new[] { descriptor.idReference, descriptor.nameReference }.Distinct().ToList();
        // Looked up before this object's references are added, so only earlier objects of the same
        // module appear. For example, a second file redeclaring the number of symbol 0 finds [0].
        var declared = references.SelectMany(r => objectNodesByQualifiedRef.GetValues(new QualifiedObjectReference(file.id, r))).Distinct().ToList();

        var objectIndex = alObject is null ? new ObjectSnapshotIndexNode<SymbolContext>([]) : ObjectSymbolIndexer.Index(new ObjectSymbolIndexer.Options(new SymbolContext(symbol)), alObject);
        objectNodes.Add(new ObjectSymbolIndexNode(descriptor, objectIndex, extends, info.usings,
            scan is null ? FSharpList<Tuple<ObjectReference, string>>.Empty : ListModule.OfSeq(scan.fieldEvents)));
        // The duplicate is still indexed and registered; both objects stay in the index.
        if (declared.Count > 0) IndexDuplicate(file, descriptor, declared);
        foreach (var reference in references) objectNodesByQualifiedRef.Add(new QualifiedObjectReference(file.id, reference), symbol);
        ModuleScope(file.id).Add(descriptor);
        NamespaceIndexHelpers.AddObject(namespaces, namespaceName, symbol, file.id);
        foreach (var dotNetType in objectIndex.results.OfType<ObjectIndexSearchResult<SymbolContext>.DotNetTypeIndex>()) AddDotNetType(dotNetType.item);
        // The extended object stays a syntactic node until ResolveObjectDependencies resolves it.
        if (extends is not null) objectGraphBuilder.Add(symbol, ObjectDependencyType.Extends, Syntactic(extends.Value));
        if (scan is null) return;
        foreach (var (dependencyType, reference) in scan.references) objectGraphBuilder.Add(symbol, dependencyType, Syntactic(reference));
        if (scan.usesPageRun0) objectsUsingPageRun0.Add(symbol);
        foreach (var name in scan.potentialEnumNames)
        {
            // Each name's user set is created on first use.
            if (!objectsWithPotentialEnumReferences.TryGetValue(name, out var users)) objectsWithPotentialEnumReferences[name] = users = [];
            users.Add(symbol);
        }
    }

    // An object declared again under a number or name that the module already declares: both are kept, and the file of
    // the second is reported.
    void IndexDuplicate(CompilationUnitFile file, ObjectDescriptor duplicate, List<int> declared)
    {
        var path = file.fileStamp.filePath;
        var others = string.Join(", ", declared.Select(d => Formattable(ObjectGraphNode.NewSymbolic(d), FSharpOption<bool>.Some(false)) + " in " + objectNodes[d].descriptor.fileStamp.filePath.Name));
        var message = $"{Formattable(ObjectGraphNode.NewSymbolic(duplicate.symbol))} is declared more than once in its module: also as {others}.";
        // A file that already has an indexing error keeps one exception, whose message grows with
        // each duplicate.
        indexFileErrorByFilePath[path] = indexFileErrorByFilePath.TryGetValue(path, out var earlier) ? new SymbolIndexingException(earlier.Message + " " + message) : new SymbolIndexingException(message);
        compilationUnitFilesWithErrors[path] = file;
        logger.Warning("{builder:l} indexed an object twice in {file}: {message}", descriptor, path.Name, message);
    }

    /// <summary>
    /// The qualifier is left at its default; resolution later searches the modules visible from the
    /// source object.
    /// </summary>
    static ObjectGraphNode Syntactic(ObjectReference reference) => ObjectGraphNode.NewSyntactic(new QualifiableObjectReference(default, reference));

    static FSharpOption<ObjectReference> Extends(AlObject alObject)
    {
        // Maps each extension kind to the object type it extends; any other object yields no
        // extends target.
        var (type, extended) = alObject switch
        {
            AlObject.TableExtension x => (ObjectType.Table, x.item3),
            AlObject.PageExtension x => (ObjectType.Page, x.item3),
            AlObject.ReportExtension x => (ObjectType.Report, x.item3),
            AlObject.EnumExtension x => (ObjectType.Enum, x.item3),
            AlObject.PageCustomization x => (ObjectType.Page, x.item2),
            AlObject.ProfileExtension x => (ObjectType.Profile, x.item2),
            AlObject.PermissionSetExtension x => (ObjectType.PermissionSet, x.item3),
            _ => (ObjectType.Implicit, null),
        };
        return extended is null ? null : FSharpOption<ObjectReference>.Some(new ObjectReference(type, extended.reference));
    }

    /// <summary>
    /// Creates the module's scope lazily and remembers it.
    /// </summary>
    ModuleSymbolIndexBuilder ModuleScope(Guid moduleId) =>
        moduleScopes.TryGetValue(moduleId, out var scope) ? scope : moduleScopes[moduleId] = new ModuleSymbolIndexBuilder();

    /// <summary>
    /// Resolves, phase by phase, what the indexed files name (module dependencies, the objects that extensions extend, the
    /// objects that objects depend on), reports each phase as it starts, and freezes the index; the builder then takes no
    /// more files.
    /// </summary>
    public WorkspaceSymbolIndex ToImmutable(IProgress<WorkspaceSymbolIndexResolutionPhase> progress)
    {
        // ToImmutable can run only once; after it, assertMutable refuses further files.
        assertMutable();
        using var span = trace.Info();
        using (mutationScope.Start())
        {
            // The order matters: later phases call Candidates, which reads module dependencies,
            // and the lookup-page step reads objectTopologyMap from the topology phase.
            Resolve(WorkspaceSymbolIndexResolutionPhase.ModuleDependencies, ResolveModuleDependencies);
            Resolve(WorkspaceSymbolIndexResolutionPhase.ObjectTopology, ResolveObjectTopology);
            Resolve(WorkspaceSymbolIndexResolutionPhase.ObjectDependencies, ResolveObjectDependencies);
            isMutable = false;
        }
        return new WorkspaceSymbolIndex(this);

        void Resolve(WorkspaceSymbolIndexResolutionPhase phase, Action resolve)
        {
            // Each phase is reported before it runs; progress may be null.
            progress?.Report(phase);
            resolve();
            resolutionCompletions.Add(phase);
        }
    }

    void ResolveModuleDependencies()
    {
        // Edges are added only to modules the workspace holds; other dependencies are logged at
        // debug level and dropped.
        foreach (var module in modulesByGuid.Values)
            foreach (var dependency in module.Dependencies)
                if (modulesByGuid.ContainsKey(dependency.moduleId)) moduleDependencyGraph.AddEdge(module.Id, new DependsOn(dependency), dependency.moduleId);
                else logger.Debug("{builder:l}: module {module} depends on {dependency}, which the workspace does not hold", descriptor, Formattable(module.Id).Value, dependency.moduleId);
    }

    void ResolveObjectTopology()
    {
        foreach (var node in objectNodes)
        {
            var symbol = node.descriptor.symbol;
            // Each non-extension is its own basis. An extension gets an entry only when exactly
            // one candidate answers, so BasisObject returns an unresolved or ambiguous extension
            // itself.
            if (node.extends is null) objectTopologyMap[symbol] = symbol;
            else if (Candidates(symbol, node.extends.Value) is [var basis]) objectTopologyMap[symbol] = basis;
        }
    }

    void ResolveObjectDependencies()
    {
        var ambiguous = new Dictionary<int, List<ObjectDependencyResult>>();
        // The callback returns the node each edge should keep.
        objectGraphBuilder.Resolve((source, result) =>
        {
            if (result.node is not ObjectGraphNode.Syntactic named) return result.node;
            var candidates = Candidates(source, named.item.objectReference);
            // A reference becomes symbolic only when exactly one candidate answers. With none, it
            // silently stays syntactic; with several, it stays syntactic and is logged below, once
            // per source object.
            if (candidates.Count == 1) return ObjectGraphNode.NewSymbolic(candidates[0]);
            if (candidates.Count > 1)
            {
                if (!ambiguous.TryGetValue(source, out var results)) ambiguous[source] = results = [];
                results.Add(result);
            }
            return result.node;
        });
        foreach (var (source, results) in ambiguous)
            logger.Warning("{builder:l}: {object} names objects that more than one visible object answers to: {references}", descriptor,
                Formattable(ObjectGraphNode.NewSymbolic(source)), string.Join(", ", results.Select(r => Formattable(r.node))));

        // A potential enum name becomes a literal dependency only when exactly one enum candidate
        // answers it.
        foreach (var (name, users) in objectsWithPotentialEnumReferences)
            foreach (var user in users)
                if (Candidates(user, new ObjectReference(ObjectType.Enum, Reference.NewName(name))) is [var enumSymbol])
                    objectGraphBuilder.Add(user, ObjectDependencyType.Literal, ObjectGraphNode.NewSymbolic(enumSymbol));

        // Lookup pages are keyed by the declaring object's basis, so a lookup page declared by an
        // extension counts for the object it extends.
        foreach (var (source, result) in objectGraphBuilder.Edges.ToList())
            if (result.dependencyType == ObjectDependencyType.LookupPage && result.node is ObjectGraphNode.Symbolic page && objectTopologyMap.TryGetValue(source, out var table))
                Set(lookupPageIdUsage, table).Add(page.item);
        // For example, a user depending on symbol 5, whose basis 2 has lookup page 7, gains a
        // LookupPageRun edge to 7. ToList snapshots the dependencies because edges are added
        // inside the loop.
        foreach (var user in objectsUsingPageRun0)
            foreach (var result in objectGraphBuilder.Dependencies(user).ToList())
                if (result.node is ObjectGraphNode.Symbolic used && objectTopologyMap.TryGetValue(used.item, out var table) && lookupPageIdUsage.TryGetValue(table, out var pages))
                    foreach (var page in pages) objectGraphBuilder.Add(user, ObjectDependencyType.LookupPageRun, ObjectGraphNode.NewSymbolic(page));

        // An event subscription is recorded only when the publisher resolves to exactly one
        // object, and that object is a table.
        foreach (var node in objectNodes)
            foreach (var (publisher, field) in node.fieldEvents)
                if (Candidates(node.descriptor.symbol, publisher) is [var published] && objectNodes[published].descriptor.ObjectType == ObjectType.Table)
                    AddDatabaseFieldTriggerEvent(published, field, ObjectDependencyType.EventSubscriber);
    }

    /// <summary>
    /// Returns the key's set, creating and storing an empty one on first use.
    /// </summary>
    static HashSet<int> Set(Dictionary<int, HashSet<int>> sets, int key) => sets.TryGetValue(key, out var set) ? set : sets[key] = [];

    /// The objects that a reference from an object answers to: those of its module and of the modules that module depends
    /// on, narrowed, when several answer, to those in the global namespace, the object's own or one its compilation unit uses.
    List<int> Candidates(int source, ObjectReference reference)
    {
        var node = objectNodes[source];
        var moduleId = node.descriptor.moduleId;
        // The visible modules are computed once per module and cached, which is why module
        // dependencies must resolve before any call.
        if (!visibleModules.TryGetValue(moduleId, out var modules)) visibleModules[moduleId] = modules = ModuleDependencies(moduleId).Add(moduleId);
        var found = modules
            .SelectMany(m => moduleScopes.TryGetValue(m, out var scope) ? scope.Find(reference) : [])
            .Distinct().ToList();
        // Zero or one candidate is returned as is; namespace narrowing applies only to several.
        if (found.Count <= 1) return found;
        // For example, if two visible modules declare the same reference, one in the global
        // namespace and one in an unrelated namespace, only the global one remains.
        var inScope = found.Where(c => objectNodes[c].descriptor.namespaceName is var ns
            && (ns.IsGlobal || ns.Equals(node.descriptor.namespaceName) || node.usings.Contains(ns))).ToList();
        // If narrowing removes every candidate, all are returned, so callers still see the
        // ambiguity.
        return inScope.Count > 0 ? inScope : found;
    }
}

/// An object reference as log messages write it.
public interface IFormattableObjectReference { }

/// A module reference as log messages write it.
public interface IFormattableModuleReference { }

/// Writes indexed objects, references that name no indexed object, and modules for log messages.
internal static class ObjectGraphFormatter
{
    /// An indexed object: its namespace, kind, number and name and, when precise (the default), its module.
    internal static IFormattableObjectReference FormatQualifiable(WorkspaceSymbolIndexBuilder builder, FSharpOption<bool> precise, int symbol)
    {
        var descriptor = builder.objectNodes[symbol].descriptor;
        var text = descriptor.namespaceName.IsGlobal ? descriptor.ToString() : $"{descriptor.namespaceName}.{descriptor}";
        // A null precise counts as true; the module is appended only when the builder can format
        // it.
        return new FormattableObjectReference((precise?.Value ?? true) && builder.Formattable(descriptor.moduleId) is { } module ? $"{text} ({module.Value})" : text);
    }

    /// <summary>
    /// Syntactic references print as written; precise is not used.
    /// </summary>
    internal static IFormattableObjectReference FormatSyntactic(FSharpOption<bool> precise, QualifiableObjectReference reference) =>
        new FormattableObjectReference(reference.ToString());

    sealed class FormattableObjectReference(string text) : IFormattableObjectReference
    {
        public override string ToString() => text;
    }

    internal sealed class FormattableModuleReference(Module module) : IFormattableModuleReference
    {
        public override string ToString() => $"{module.Publisher} {module.Name} {module.Version}";
    }
}
