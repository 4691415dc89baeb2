using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.FileSystem;
using Vallavan.Syntax;
using Vallavan.Workspace;

namespace Vallavan.Index;

/// <summary>
/// The symbols of a workspace, frozen: its modules, its objects (each by its symbol, a number from 0), where each is
/// declared, which object depends on which and how, its namespaces and .NET types, and its compilation units with errors.
/// Built by <see cref="WorkspaceSymbolIndexBuilder"/>.
/// </summary>
[Serializable]
public sealed class WorkspaceSymbolIndex
{
    internal readonly WorkspaceSymbolIndexBuilderOptions options;
    internal readonly ILogger logger;
    internal readonly ImmutableArray<ObjectSymbolIndexNode> objects;
    internal readonly FrozenDictionary<Guid, Module> modules;
    internal readonly FrozenDictionary<QualifiedObjectReference, ImmutableArray<int>> objectsByQualifiedRef;
    internal readonly FrozenDictionary<ObjectReference, ImmutableArray<int>> objectsByContextFreeRef;
    internal readonly FrozenDictionary<int, int> basisObjects;
    internal readonly FrozenDictionary<int, ImmutableArray<int>> extensions;
    internal readonly FrozenDictionary<int, ImmutableArray<ObjectDependencyResult>> dependencies, usages;
    internal readonly FrozenDictionary<int, FSharpList<FieldDependency>> databaseFieldTriggerEvents;
    internal readonly ImmutableArray<CompilationUnitFile> compilationUnitsWithErrors;
    internal readonly FrozenDictionary<FilePath, Exception> indexFileErrors;
    internal readonly NamespaceSymbolIndex namespaces;
    internal readonly FrozenDictionary<string, ImmutableArray<DotNetTypeIndexNode<SymbolContext>>> dotNetTypesByName;

    internal WorkspaceSymbolIndex(WorkspaceSymbolIndexBuilder builder)
    {
        options = builder.options;
        logger = builder.logger;
        // Each symbol is the position of its node here, because the builder gives an object the
        // node count as its symbol just before appending it.
        objects = [.. builder.objectNodes];
        modules = builder.modulesByGuid.ToFrozenDictionary();
        objectsByQualifiedRef = builder.objectNodesByQualifiedRef.ToBlockFrozenDictionary();
        // Distinct stops an object whose number and name references are equal from being listed
        // twice under one key, which would make it ambiguous to itself. The key ignores the
        // module, so a reference that two modules declare maps to two symbols.
        objectsByContextFreeRef = objects.SelectMany(o => new[] { o.descriptor.idReference, o.descriptor.nameReference }.Distinct().Select(r => (r, o.descriptor.symbol)))
            .GroupBy(p => p.r, p => p.symbol).ToFrozenDictionary(g => g.Key, g => g.ToImmutableArray());
        basisObjects = builder.objectTopologyMap.ToFrozenDictionary();
        // Self-entries are dropped so only extension-to-basis pairs remain, grouped by basis. An
        // extension whose basis did not resolve to exactly one object has no entry and appears in
        // no list.
        extensions = basisObjects.Where(b => b.Key != b.Value).GroupBy(b => b.Value, b => b.Key)
            .ToFrozenDictionary(g => g.Key, g => g.Order().ToImmutableArray());
        (dependencies, usages) = builder.objectGraphBuilder.ToImmutable();
        databaseFieldTriggerEvents = builder.databaseFieldTriggerEvents.ToFrozenDictionary();
        compilationUnitsWithErrors = [.. builder.compilationUnitFilesWithErrors.Values];
        // Uses the builder's comparer, so paths match by the file system's comparison rules, as
        // they did while indexing.
        indexFileErrors = builder.indexFileErrorByFilePath.ToFrozenDictionary(builder.filePathEqComparer);
        namespaces = ReportIndexHelpers.NamespaceIndexHelpers.ToImmutable(builder.namespaces);
        dotNetTypesByName = builder.dotNetTypesByName.ToBlockFrozenDictionary();
    }

    public IWorkspaceAgent Workspace => options.workspace;

    public int ObjectCount => objects.Length;

    /// The indexed object with this symbol.
    public ObjectDescriptor Object(int symbol) => objects[symbol].descriptor;

    public string Name(int symbol) => objects[symbol].descriptor.Name;

    public Guid ModuleId(int symbol) => objects[symbol].descriptor.moduleId;

    /// The module that declares the object.
    public Module Module(int symbol) => modules[ModuleId(symbol)];

    public FSharpOption<Module> TryGetModule(Guid moduleId) =>
        modules.TryGetValue(moduleId, out var module) ? FSharpOption<Module>.Some(module) : null;

    /// The object that a module declares under this number or name reference, if it declares exactly one.
    public FSharpValueOption<int> TryObjectSymbol(QualifiedObjectReference reference) =>
        ExactlyOne(objectsByQualifiedRef, reference);

    /// The object that this reference names in the whole workspace, whatever module or namespace declares it, if exactly one.
    public FSharpValueOption<int> TryContextFreeObjectSymbol(ObjectReference reference) =>
        ExactlyOne(objectsByContextFreeRef, reference);

    /// The members of the object that match a search: its procedures, variables, fields, keys, controls...
    public ImmutableArray<ObjectIndexSearchResult<SymbolContext>> SearchObject(int symbol, ObjectIndexSearch search) => objects[symbol].objectIndex.Search(search);

    /// The object that an object or extension is about: the object itself, or the one object the extension extends.
    public FSharpValueOption<int> TryExactlyOneBasisObject(int symbol) =>
        basisObjects.TryGetValue(symbol, out var basis) ? FSharpValueOption<int>.NewValueSome(basis) : FSharpValueOption<int>.ValueNone;

    /// The basis object of an object or extension, else the object itself.
    public int BasisObject(int symbol) => basisObjects.TryGetValue(symbol, out var basis) ? basis : symbol;

    /// The objects that extend an object, by their symbols in ascending order.
    public ImmutableArray<int> Extensions(int symbol) =>
        extensions.TryGetValue(symbol, out var found) ? found : [];

    /// How the object depends on other objects; a node that stayed syntactic names no one indexed object.
    public ImmutableArray<ObjectDependencyResult> ObjectDependencies(int symbol) =>
        dependencies.TryGetValue(symbol, out var results) ? results : [];

    /// The objects that depend on the object, and how.
    public ImmutableArray<ObjectDependencyResult> ObjectUsages(int symbol) =>
        usages.TryGetValue(symbol, out var results) ? results : [];

    /// The fields of a table whose trigger events objects subscribe to.
    public FSharpList<FieldDependency> DatabaseFieldTriggerEvents(int table) =>
        databaseFieldTriggerEvents.TryGetValue(table, out var events) ? events : FSharpList<FieldDependency>.Empty;

    /// The compilation units that failed to parse, have syntax errors, or declare an object twice.
    public ImmutableArray<CompilationUnitFile> CompilationUnitsWithErrors => compilationUnitsWithErrors;

    public int CompilationUnitErrorCount => compilationUnitsWithErrors.Length;

    /// The errors of a compilation unit: why it failed to parse, its syntax errors, and what indexing found wrong in it.
    public FSharpList<Exception> CompilationUnitErrors(CompilationUnitFile file)
    {
        var result = file.compilationUnitResult;
        var errors = result.IsError ? ListModule.Singleton(result.ErrorValue) : result.ResultValue.errors;
        // A parse failure is also stored as the file's indexing error, so it is added only when it
        // is not already in the list.
        return indexFileErrors.TryGetValue(file.fileStamp.filePath, out var indexError) && !errors.Contains(indexError)
            ? ListModule.Append(errors, ListModule.Singleton(indexError)) : errors;
    }

    public void LogStatistics()
    {
        // Only symbolic nodes count as resolved; syntactic nodes (zero or several candidates) are
        // the unresolved ones.
        var resolved = dependencies.Values.Sum(d => d.Count(r => r.node.IsSymbolic));
        var unresolved = dependencies.Values.Sum(d => d.Length) - resolved;
        logger.Information("Workspace symbol index: {modules} modules, {objects} objects, {dependencies} object dependencies ({unresolved} unresolved), "
            + "{namespaces} namespaces, {dotNetTypes} .NET types, {errors} compilation units with errors",
            modules.Count, objects.Length, resolved, unresolved, namespaces.all.Count, dotNetTypesByName.Count, compilationUnitsWithErrors.Length);
    }

    /// <summary>
    /// None for a missing key and for several symbols; ambiguity is never settled here.
    /// </summary>
    static FSharpValueOption<int> ExactlyOne<TKey>(FrozenDictionary<TKey, ImmutableArray<int>> symbols, TKey key) =>
        symbols.TryGetValue(key, out var found) && found.Length == 1 ? FSharpValueOption<int>.NewValueSome(found[0]) : FSharpValueOption<int>.ValueNone;
}
