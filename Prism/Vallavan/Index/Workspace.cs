/*
 * Holds the state of a symbol index that covers the whole workspace: per-file compilation units
 * and errors, modules by Guid, a module dependency graph, object nodes, and several side tables
 * keyed by int ids. Object references resolve through multimaps to int positions in objectNodes,
 * which TryExactlyOneObjectNode turns back into nodes. The trigger-event tables hold one immutable
 * F# list per table or page id, and their add methods drop duplicates. Lookup helpers return F#
 * options, where a null return means None. assertMutable throws once isMutable is false, so
 * callers can check it before changing the index.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.Metrics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using ReportIndexHelpers;
using Serilog;
using Serilog.Context;
using Vallavan.Basis;
using Vallavan.Basis.Graph;
using Vallavan.FileSystem;
using Vallavan.Folding;
using Vallavan.Syntax;
using Vallavan.Workspace;
using static Vallavan.Basis.Reflection;

namespace Vallavan.Index;
    /// <summary>
    /// The <c>WorkspaceSymbolIndexBuilder</c> records the topology and structure of the AL application workspace.
    /// </summary>
    [Serializable]
    public sealed partial class WorkspaceSymbolIndexBuilder
    {
        internal WorkspaceSymbolIndexBuilderOptions options;
        internal static Trace<WorkspaceSymbolIndexBuilder> trace;
        internal string descriptor;
        internal ILogger logger;
        internal NonInterleavingScope mutationScope;
        /// <summary>
        /// Read by assertMutable, which throws when this is false.
        /// </summary>
        internal bool isMutable;
        internal IEqualityComparer<FilePath> filePathEqComparer;
        /// <summary>
        /// IsResolutionCompleted is true only when this set holds every union case of
        /// WorkspaceSymbolIndexResolutionPhase.
        /// </summary>
        internal HashSet<WorkspaceSymbolIndexResolutionPhase> resolutionCompletions;
        /// <summary>
        /// Exposed through TryAddWorkspaceFileCount and checked by
        /// AssertNonZeroTryAddWorkspaceFileCount.
        /// </summary>
        internal int tryAddWorkspaceFileCount;
        internal int failAddWorkspaceFileCount;
        /// <summary>
        /// ObjectCount is this list's length, and the values stored in objectNodesByQualifiableRef
        /// are positions in this list.
        /// </summary>
        internal List<ObjectSymbolIndexNode> objectNodes;
        internal Dictionary<FilePath, Guid> compilationUnitModuleRelationship;
        internal Dictionary<FilePath, CompilationUnitInfo> compilationUnitsByFilePath;
        internal Dictionary<FilePath, Exception> indexFileErrorByFilePath;
        internal Dictionary<Guid, Module> modulesByGuid;
        internal Dictionary<int, int> objectTopologyMap;
        internal MutableDirectedLabeledGraph<Guid, DependsOn> moduleDependencyGraph;
        internal IMultiMap<QualifiableObjectReference, int> objectNodesByQualifiableRef;
        internal IMultiMap<QualifiedObjectReference, int> objectNodesByQualifiedRef;
        /// <summary>
        /// Keyed by the identifier name that AddDotNetType derives, and a multimap, so several
        /// nodes can share one name.
        /// </summary>
        internal IMultiMap<string, DotNetTypeIndexNode<SymbolContext>> dotNetTypesByName;
        internal Dictionary<string, string> objectNameByTranslationHash;
        internal Dictionary<Guid, ModuleSymbolIndexBuilder> moduleScopes;
        internal NamespaceSymbolIndexBuilder namespaces;
        internal Dictionary<int, ImmutableArray<ObjectDependencyResult>> ambiguousObjectDependencyResultsTemp;
        internal ObjectDependencyGraphBuilder objectGraphBuilder;
        internal Dictionary<int, CompilationUnitInfo> compilationUnitsByObject;
        internal Dictionary<Guid, int> moduleTopologyMap;
        internal Dictionary<int, HashSet<int>> incomingPotentialTwoStepUsages;
        internal Dictionary<int, HashSet<int>> lookupPageIdUsage;
        internal HashSet<int> objectsUsingPageRun0;
        /// <summary>
        /// One list per table id, with each (dependency type, field) pair held at most once through
        /// AddDatabaseFieldTriggerEvent.
        /// </summary>
        internal Dictionary<int, FSharpList<FieldDependency>> databaseFieldTriggerEvents;
        internal Dictionary<int, FSharpList<FieldDependency>> pageFieldTriggerEvents;
        internal Dictionary<string, HashSet<int>> objectsWithPotentialEnumReferences;

        public int ObjectCount => objectNodes.Count;

        /// <summary>
        /// Returns the indexing task without awaiting it, so any exception surfaces only when the
        /// caller awaits the result.
        /// </summary>
        public Task AddAsync(WorkspaceFile file) =>
            this.IndexWorkspaceFileAsync(file);

        public int TryAddWorkspaceFileCount => tryAddWorkspaceFileCount;

        public int FailAddWorkspaceFileCount => failAddWorkspaceFileCount;

        public void AssertNonZeroTryAddWorkspaceFileCount()
        {
            // Throws when nothing has been attempted, which separates an empty run from one where
            // every file failed.
            if (this.TryAddWorkspaceFileCount == 0)
                throw new Exception("Zero attempts to add workspace files to the workspace symbol index");
        }

        public bool IsResolutionCompleted
        {
            get
            {
                // A new phase case added to the union makes this false until that phase is
                // recorded in resolutionCompletions.
                return getAllUnionCases<WorkspaceSymbolIndexResolutionPhase>()
                    .All(this.resolutionCompletions.Contains);
            }
        }

        internal void AddDotNetType(DotNetTypeIndexNode<SymbolContext> node)
        {
            // A node for which no referenceable identifier can be derived is not indexed, so
            // lookups by name will never find it.
            var identOpt = DotNetTypeIndexNode<SymbolContext>.TryReferenceIdentfier(
                node.identifier,
                node.alias,
                node.typeExpression);

            if (identOpt is { } ident)
            {
                dotNetTypesByName.Add(ident.Value.Name, node);
            }
        }

        internal void AddDatabaseFieldTriggerEvent(int table, string field, ObjectDependencyType dependencyType)
        {
            // The first event for a table creates a one-element list and returns early.
            if (!databaseFieldTriggerEvents.TryGetValue(table, out var events))
            {
                databaseFieldTriggerEvents[table] = ListModule.Singleton(
                    new FieldDependency(dependencyType, field));

                return;
            }

            // The duplicate check compares field names with string ==, which is ordinal and
            // case-sensitive. Adding "Amount" twice with the same type keeps one entry, while
            // "amount" adds a second.
            if (!ListModule.Exists(
                    FSharpFunc<FieldDependency, bool>.FromConverter(e => e.field == field && Equals(e.dependencyType, dependencyType)),
                    events))
            {
                // Cons prepends, so the list runs newest first, and because F# lists are immutable
                // the dictionary slot must be reassigned.
                databaseFieldTriggerEvents[table] = FSharpList<FieldDependency>.Cons(
                    new FieldDependency(dependencyType, field), events);
            }
        }


        internal void AddPageFieldTriggerEvent(int page, string field, ObjectDependencyType dependencyType)
        {
            // Same rules as AddDatabaseFieldTriggerEvent, applied to page ids and their own table.
            if (!pageFieldTriggerEvents.TryGetValue(page, out var events))
            {
                pageFieldTriggerEvents[page] = ListModule.Singleton(
                    new FieldDependency(dependencyType, field));

                return;
            }

            if (!ListModule.Exists(
                    FSharpFunc<FieldDependency, bool>.FromConverter(e => e.field == field && Equals(e.dependencyType, dependencyType)),
                    events))
            {
                pageFieldTriggerEvents[page] = FSharpList<FieldDependency>.Cons(
                    new FieldDependency(dependencyType, field), events);
            }
        }


        // Helpers

        internal FSharpOption<Module> TryGetModule(Guid moduleId)
        {
            if (modulesByGuid.TryGetValue(moduleId, out var module))
                return FSharpOption<Module>.Some(module);

            // In F# a null option is None, so unknown ids read as None to callers.
            return null;
        }

        internal FSharpOption<ObjectSymbolIndexNode> TryExactlyOneObjectNode(QualifiableObjectReference qualifiableObjectRef)
        {
            // The int found is a position in objectNodes. When the multimap returns no value, the
            // result is None.
            if (((IReadOnlyMultiMap<QualifiableObjectReference, int>)objectNodesByQualifiableRef)
                .TryExactlyOneValue(qualifiableObjectRef) is { } objectNodeIndex)
            {
                return FSharpOption<ObjectSymbolIndexNode>.Some(objectNodes[objectNodeIndex.Value]);
            }

            return null;
        }

        internal FSharpOption<IFormattableModuleReference> Formattable(Guid moduleId)
        {
            // An unknown module id gives None here as well, not an exception.
            var moduleOpt = this.TryGetModule(moduleId);

            if (moduleOpt is { } module)
            {
                return FSharpOption<IFormattableModuleReference>.Some(new ObjectGraphFormatter.FormattableModuleReference(module.Value));
            }

            return null;
        }

        internal IFormattableObjectReference Formattable(ObjectGraphNode node, FSharpOption<bool> precise = null)
        {
            // Symbolic nodes need this builder to resolve their qualifiable reference. Any other
            // node is cast to Syntactic, so a third node kind would throw InvalidCastException.
            return node switch
            {
                ObjectGraphNode.Symbolic symbolic =>
                    ObjectGraphFormatter.FormatQualifiable(this, precise, symbolic.Item),

                _ => ObjectGraphFormatter.FormatSyntactic(precise, ((ObjectGraphNode.Syntactic)node).Item)
            };
        }

        internal ImmutableHashSet<Guid> ModuleDependencies(Guid moduleId)
        {
            // Each edge reached from moduleId is projected to its item1 Guid, and the set then
            // removes duplicates when several edges lead to the same module.
            IReadOnlySet<Triple<Guid, DependsOn>> edges = moduleDependencyGraph.SearchFrom(moduleId);
            var collection = SeqModule.Map(
                FSharpFunc<Triple<Guid, DependsOn>, Guid>.FromConverter(e => e.item1),
                edges);
            return ImmutableHashSet.CreateRange(collection);
        }

        internal void assertMutable()
        {
            // Throws a plain Exception, so any mutating caller that calls this first fails once
            // work is completed.
            if (this.isMutable) return;
            else throw new Exception("Builder has completed work and is now immutable.");
        }
    }
