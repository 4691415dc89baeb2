/*
 * Holds one immutable snapshot of a procedural graph. Every node is an integer id, per-node facts
 * live in frozen dictionaries keyed by that id, and labels sit in an array indexed by it. NodeView
 * and BuiltInFunctionView read these fields directly, so a model is built once through the
 * constructor and then shared by any number of views. Besides the per-node maps, it carries a
 * commit number and several frozen sets of ints exposed as indexes. Equality is structural: maps
 * are compared one after another, the first mismatch ends the check, and the remaining fields are
 * handed to ProceduralModelOperations.
 */
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using DispatchSupport;
using Microsoft.FSharp.Core;

namespace Vallavan.Graph.Procedural
{
    /// <summary>
    /// This is a sealed class rather than a struct, so views hold a reference and copying a view
    /// never copies the maps.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ProceduralModel : IEquatable<ProceduralModel>, IStructuralEquatable
    {
        /// <summary>
        /// Maps an int key to a Guid. Both typed Equals overloads compare this map before anything
        /// else.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenDictionary<int, Guid> moduleIdMap;

        /// <summary>
        /// Maps an int key to another int. It is the second map compared in
        /// Equals(ProceduralModel).
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenDictionary<int, int> objectSymbolMap;

        /// <summary>
        /// Maps a node id to its parent id. NodeView.Parent reports ValueNone for absent keys, so a
        /// node without an entry has no parent.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenDictionary<int, int> parentMap;

        /// <summary>
        /// Maps a node id to the frozen set of its child ids, read by NodeView.Children. Nothing
        /// here checks that it agrees with parentMap.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenDictionary<int, FrozenSet<int>> childrenMap;

        /// <summary>
        /// Maps a node id to the ids flowing into it. NodeView.FlowIn falls back to an empty set
        /// when a key is missing.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenDictionary<int, FrozenSet<int>> flowInMap;

        /// <summary>
        /// Read by NodeView.FlowOut. Nothing here keeps it consistent with flowInMap.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenDictionary<int, FrozenSet<int>> flowOutMap;

        /// <summary>
        /// Maps a node id to an int position, exposed as an optional value by NodeView.Position.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenDictionary<int, int> positionMap;

        /// <summary>
        /// Maps a node id to a name; only nodes with an entry report one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenDictionary<int, string> nameMap;

        /// <summary>
        /// Maps a node id to a MethodKind. It is not among the maps compared directly in
        /// Equals(ProceduralModel).
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenDictionary<int, MethodKind> methodKindMap;

        /// <summary>
        /// Indexed directly by node id, so every id a view is built with must lie in 0..Length-1.
        /// Unlike the maps, it has no missing-key fallback.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ImmutableArray<ProceduralNodeLabel> labelArray;

        /// <summary>
        /// Commit number, stored as given; nothing here derives or checks it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int commitId;

        /// <summary>
        /// This set and the ones below are stored and exposed as given. No member of this type or
        /// of the views reads them or checks them against the maps.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenSet<int> modulesIndexSet;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenSet<int> alObjectsIndexSet;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenSet<int> declarationsIndexSet;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenSet<int> proceduresIndexSet;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenSet<int> triggersIndexSet;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenSet<int> userActionsIndexSet;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FrozenSet<int> rimdsIndexSet;

        /// <summary>
        /// Each property returns the stored collection itself. The CompilationMapping index fixes
        /// the field order that F# uses, for example when %+A prints the record.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FrozenDictionary<int, Guid> ModuleIds
        {
            [DebuggerNonUserCode]
            get
            {
                return moduleIdMap;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FrozenDictionary<int, int> ObjectSymbols
        {
            [DebuggerNonUserCode]
            get
            {
                return objectSymbolMap;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FrozenDictionary<int, int> Parents
        {
            [DebuggerNonUserCode]
            get
            {
                return parentMap;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FrozenDictionary<int, FrozenSet<int>> Children
        {
            [DebuggerNonUserCode]
            get
            {
                return childrenMap;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FrozenDictionary<int, FrozenSet<int>> FlowIn
        {
            [DebuggerNonUserCode]
            get
            {
                return flowInMap;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FrozenDictionary<int, FrozenSet<int>> FlowOut
        {
            [DebuggerNonUserCode]
            get
            {
                return flowOutMap;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public FrozenDictionary<int, int> Positions
        {
            [DebuggerNonUserCode]
            get
            {
                return positionMap;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FrozenDictionary<int, string> Names
        {
            [DebuggerNonUserCode]
            get
            {
                return nameMap;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FrozenDictionary<int, MethodKind> MethodKinds
        {
            [DebuggerNonUserCode]
            get
            {
                return methodKindMap;
            }
        }

        /// <summary>
        /// Indexing the returned array by node id gives the same entry that NodeView.Label reads.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public ImmutableArray<ProceduralNodeLabel> Labels
        {
            [DebuggerNonUserCode]
            get
            {
                return labelArray;
            }
        }

        /// <summary>
        /// Returned exactly as passed to the constructor.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public int Commit
        {
            [DebuggerNonUserCode]
            get
            {
                return commitId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public FrozenSet<int> ModulesIndex
        {
            [DebuggerNonUserCode]
            get
            {
                return modulesIndexSet;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public FrozenSet<int> AlObjectsIndex
        {
            [DebuggerNonUserCode]
            get
            {
                return alObjectsIndexSet;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public FrozenSet<int> DeclarationsIndex
        {
            [DebuggerNonUserCode]
            get
            {
                return declarationsIndexSet;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public FrozenSet<int> ProceduresIndex
        {
            [DebuggerNonUserCode]
            get
            {
                return proceduresIndexSet;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public FrozenSet<int> TriggersIndex
        {
            [DebuggerNonUserCode]
            get
            {
                return triggersIndexSet;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public FrozenSet<int> UserActionsIndex
        {
            [DebuggerNonUserCode]
            get
            {
                return userActionsIndexSet;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public FrozenSet<int> RimdsIndex
        {
            [DebuggerNonUserCode]
            get
            {
                return rimdsIndexSet;
            }
        }

        /// <summary>
        /// DynamicDependency keeps every field and property of this type from being trimmed. %+A
        /// formatting reaches them by reflection.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProceduralModel))]
        public ProceduralModel(FrozenDictionary<int, Guid> moduleIds, FrozenDictionary<int, int> objectSymbols, FrozenDictionary<int, int> parents, FrozenDictionary<int, FrozenSet<int>> children, FrozenDictionary<int, FrozenSet<int>> flowIn, FrozenDictionary<int, FrozenSet<int>> flowOut, FrozenDictionary<int, int> positions, FrozenDictionary<int, string> names, FrozenDictionary<int, MethodKind> methodKinds, ImmutableArray<ProceduralNodeLabel> labels, int commit, FrozenSet<int> modulesIndex, FrozenSet<int> alObjectsIndex, FrozenSet<int> declarationsIndex, FrozenSet<int> proceduresIndex, FrozenSet<int> triggersIndex, FrozenSet<int> userActionsIndex, FrozenSet<int> rimdsIndex)
        {
            // Every argument is stored by reference, with no copying, validation or null check, so
            // the model is only as consistent as the collections passed in. The collection types
            // are immutable, but the fields can be reassigned from inside the assembly.
            moduleIdMap = moduleIds;
            objectSymbolMap = objectSymbols;
            parentMap = parents;
            childrenMap = children;
            flowInMap = flowIn;
            flowOutMap = flowOut;
            positionMap = positions;
            nameMap = names;
            methodKindMap = methodKinds;
            // ImmutableArray is a struct. A default, uninitialized one would make every label read
            // fail.
            labelArray = labels;
            commitId = commit;
            modulesIndexSet = modulesIndex;
            alObjectsIndexSet = alObjectsIndex;
            declarationsIndexSet = declarationsIndex;
            proceduresIndexSet = proceduresIndex;
            triggersIndexSet = triggersIndex;
            userActionsIndexSet = userActionsIndex;
            rimdsIndexSet = rimdsIndex;
        }

        public override string ToString()
        {
            // %+A prints every public field in mapping order, so the text grows with the size of
            // all the maps and sets.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ProceduralModel, string>>(new PrintfFormat<FSharpFunc<ProceduralModel, string>, Unit, string, string, ProceduralModel>("%+A")).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                // The hash comes from ProceduralModelOperations.ComputeHash using the supplied
                // comparer. It must agree with Equals(ProceduralModel, IEqualityComparer) for
                // models used as dictionary or set keys.
                return ProceduralModelOperations.ComputeHash(comp, this, null);
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Uses F#'s generic equality comparer, the same one NodeView and BuiltInFunctionView
            // pass down when they hash.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Comparer-based equality used through IStructuralEquatable and by
        /// NodeView.Equals(NodeView, IEqualityComparer).
        /// </summary>
        public bool Equals(ProceduralModel? obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                // A null argument is never equal to an existing model.
                if (obj != null)
                {
                    // moduleIdMap is compared first through the comparer. Only when it matches
                    // does AreAllFieldsEqual decide the rest, and any mismatch returns false.
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, moduleIdMap, obj.moduleIdMap))
                    {
                        return ProceduralModelOperations.AreAllFieldsEqual(this, obj, comp, null);
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        public bool Equals(object? obj, IEqualityComparer comp)
        {
            // Any object that is not a ProceduralModel, including null, is unequal.
            if (obj is ProceduralModel other)
            {
                return Equals(other, comp);
            }

            return false;
        }

        /// <summary>
        /// Plain typed equality, used by NodeView.Equals(NodeView) and by Equals(object).
        /// </summary>
        public bool Equals(ProceduralModel? obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // The eight maps are compared in declaration order with F#
                    // equivalence-relation equality. The first map that differs returns false
                    // without looking at the rest.
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(moduleIdMap, obj.moduleIdMap))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(objectSymbolMap, obj.objectSymbolMap))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(parentMap, obj.parentMap))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(childrenMap, obj.childrenMap))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(flowInMap, obj.flowInMap))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(flowOutMap, obj.flowOutMap))
                                        {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(positionMap, obj.positionMap))
                                            {
                                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(nameMap, obj.nameMap))
                                                {
                                                    // Fields after nameMap, from methodKindMap onward,
                                                    // are not compared in this method. The result of
                                                    // AreEqualByEquality decides them.
                                                    return ProceduralModelOperations.AreEqualByEquality(this, obj, null);
                                                }

                                                return false;
                                            }

                                            return false;
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        public sealed override bool Equals(object? obj)
        {
            // The type test filters out null and other types before the typed Equals. NodeView
            // equality skips this path and calls the typed overload directly.
            if (obj is ProceduralModel other)
            {
                return Equals(other);
            }

            return false;
        }
    }
}
