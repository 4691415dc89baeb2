/*
 * Bundles the lookup tables used while building the graph into one value: module, object,
 * dispatch, type and .NET-member tables, plus an optional workspace symbol index. Empty gives a
 * blank starting point, and each With method returns a new instance with one table replaced. The
 * new instance shares every other table with the old one by reference, and the old instance is
 * left unchanged. Equality and hashing walk all six fields, either with a caller-supplied
 * IEqualityComparer or with the F# default comparers.
 */
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;
using Vallavan.Index;

namespace Vallavan.Graph
{
    /// <summary>
    /// Build-phase index lookups.
    ///
    /// ModuleIndex:             Guid (module) → int
    ///
    /// ObjectIndex:             int (synthetic objectId) → int (treeIndex)
    ///
    /// TypeIndex:               TypeId (dotnet type) → int (synthetic typeId)
    ///
    /// DotNetIndex:             outer key = typeId (from TypeIndex above),
    ///                          inner key = name within that type → int
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class BuildContext : IEquatable<BuildContext>, IStructuralEquatable
    {
        /// <summary>
        /// The six fields are internal and not readonly, so code in the same assembly can reassign
        /// them; outside callers only read them through the getters and replace them through the
        /// With methods.
        /// </summary>
        internal FrozenDictionary<Guid, int> moduleIndex;
        internal FrozenDictionary<int, int> objectIndex;
        /// <summary>
        /// dispatchIndex is the only part that is not a FrozenDictionary or option, and it is
        /// hashed and compared through its own GetHashCode and Equals methods rather than the
        /// generic F# helpers.
        /// </summary>
        internal DispatchIndex dispatchIndex;
        internal FrozenDictionary<TypeId, int> typeIndex;
        internal FrozenDictionary<int, FrozenDictionary<string, int>> dotNetIndex;
        /// Optional workspace-wide symbol index built after per-module build.
        /// None = not yet built (e.g. during per-module build). Some = populated.
        internal FSharpOption<WorkspaceSymbolIndex> symbolIndex;

        /// <summary>
        /// The number in each CompilationMapping attribute is the field's position, 0 through 5,
        /// and matches the constructor's parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FrozenDictionary<Guid, int> ModuleIndex => this.moduleIndex;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FrozenDictionary<int, int> ObjectIndex => this.objectIndex;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public DispatchIndex DispatchIndex => this.dispatchIndex;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FrozenDictionary<TypeId, int> TypeIndex => this.typeIndex;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FrozenDictionary<int, FrozenDictionary<string, int>> DotNetIndex => this.dotNetIndex;

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpOption<WorkspaceSymbolIndex> SymbolIndex => this.symbolIndex;

        /// <summary>
        /// DynamicDependency tells the trimmer to keep this type's fields and properties; the
        /// constructor stores each argument as given, with no null checks.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BuildContext))]
        public BuildContext(
            FrozenDictionary<Guid, int> moduleIndex,
            FrozenDictionary<int, int> objectIndex,
            DispatchIndex dispatchIndex,
            FrozenDictionary<TypeId, int> typeIndex,
            FrozenDictionary<int, FrozenDictionary<string, int>> dotNetIndex,
            FSharpOption<WorkspaceSymbolIndex> symbolIndex)
        {
            this.moduleIndex = moduleIndex;
            this.objectIndex = objectIndex;
            this.dispatchIndex = dispatchIndex;
            this.typeIndex = typeIndex;
            this.dotNetIndex = dotNetIndex;
            this.symbolIndex = symbolIndex;
        }

        public override string ToString()
        {
            // Uses the F# "%+A" structured printer, which writes the record's fields and their
            // contents.
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<BuildContext, string>, Unit, string, string, BuildContext>("%+A")).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Fields are folded in reverse declaration order, symbolIndex first and moduleIndex
            // last. Each step adds the constant, the field's hash, and h shifted left 6 plus h
            // shifted right 2, so swapping the order changes the result. Traced from h = 0 with a
            // symbolIndex hash of 5: -1640531527 + (5 + 0 + 0) = -1640531522, which then feeds the
            // dotNetIndex step.
            int h = 0;

            h = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.symbolIndex)
                   + ((h << 6) + (h >> 2)));

            h = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.dotNetIndex)
                   + ((h << 6) + (h >> 2)));

            h = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.typeIndex)
                   + ((h << 6) + (h >> 2)));

            // The comparer is passed through to DispatchIndex so its hash follows the same rules
            // as the other fields.
            h = -1640531527 + (this.dispatchIndex.GetHashCode(comp) + ((h << 6) + (h >> 2)));

            h = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.objectIndex)
                   + ((h << 6) + (h >> 2)));

            h = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.moduleIndex)
                   + ((h << 6) + (h >> 2)));

            return h;
        }

        public override int GetHashCode()
        {
            // The default hash runs the same fold with the F# generic comparer, so it stays in
            // step with the parameterless Equals.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(BuildContext obj, IEqualityComparer comp)
        {
            // Fields are checked in declaration order and the first mismatch ends the check; a
            // null argument gives false. FrozenDictionary does not override Equals, so for the
            // dictionaries generic equality comes down to reference identity: two contexts with
            // equal contents but separate dictionary instances are not equal.
            return obj != null
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.moduleIndex, obj.moduleIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.objectIndex, obj.objectIndex)
                && this.dispatchIndex.Equals(obj.dispatchIndex, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.typeIndex, obj.typeIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.dotNetIndex, obj.dotNetIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.symbolIndex, obj.symbolIndex);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // A null or any other type returns false rather than throwing.
            if (obj is BuildContext other)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// True if the object, type and .NET indices are all empty.
        public bool IsEmpty =>
            this.objectIndex.Count == 0
            && this.typeIndex.Count == 0
            && this.dotNetIndex.Count == 0;

        /// <summary>
        /// Each read builds a new instance with empty tables and symbolIndex set to None.
        /// </summary>
        public static BuildContext Empty =>
            new BuildContext(
                FrozenDictionary<Guid, int>.Empty,
                FrozenDictionary<int, int>.Empty,
                DispatchIndex.Empty,
                FrozenDictionary<TypeId, int>.Empty,
                FrozenDictionary<int, FrozenDictionary<string, int>>.Empty,
                FSharpOption<WorkspaceSymbolIndex>.None);

        /// <summary>
        /// Only the type table changes; the other five parts are the same object references as in
        /// this instance.
        /// </summary>
        public BuildContext WithTypeIndex(FrozenDictionary<TypeId, int> typeIndex)
        {
            return new BuildContext(
                this.moduleIndex,
                this.objectIndex,
                this.dispatchIndex,
                typeIndex,
                this.dotNetIndex,
                this.symbolIndex);
        }

        /// <summary>
        /// Replaces the whole per-type name table; no entries from the current one are merged in.
        /// </summary>
        public BuildContext WithDotNetIndex(FrozenDictionary<int, FrozenDictionary<string, int>> dotNetIndex)
        {
            return new BuildContext(
                this.moduleIndex,
                this.objectIndex,
                this.dispatchIndex,
                this.typeIndex,
                dotNetIndex,
                this.symbolIndex);
        }

        /// <summary>
        /// Keeps the existing type and .NET tables, so callers that rebuild objects must also keep
        /// those tables consistent themselves.
        /// </summary>
        public BuildContext WithObjectIndex(FrozenDictionary<int, int> objectIndex)
        {
            return new BuildContext(
                this.moduleIndex,
                objectIndex,
                this.dispatchIndex,
                this.typeIndex,
                this.dotNetIndex,
                this.symbolIndex);
        }

        /// <summary>
        /// The module table is swapped wholesale, like the others; this instance keeps its old
        /// table.
        /// </summary>
        public BuildContext WithModuleIndex(FrozenDictionary<Guid, int> moduleIndex)
        {
            return new BuildContext(
                moduleIndex,
                this.objectIndex,
                this.dispatchIndex,
                this.typeIndex,
                this.dotNetIndex,
                this.symbolIndex);
        }

        /// <summary>
        /// The argument is stored as is; a null here would fail later in GetHashCode or Equals,
        /// which call methods on it.
        /// </summary>
        public BuildContext WithDispatchIndex(DispatchIndex dispatchIndex)
        {
            return new BuildContext(
                this.moduleIndex,
                this.objectIndex,
                dispatchIndex,
                this.typeIndex,
                this.dotNetIndex,
                this.symbolIndex);
        }

        /// Attach a WorkspaceSymbolIndex after the per-module build completes.
        public BuildContext WithSymbolIndex(WorkspaceSymbolIndex symbolIndex)
        {
            // Always wraps the argument in Some; no With method sets the option back to None, so
            // clearing it needs the constructor.
            return new BuildContext(
                this.moduleIndex,
                this.objectIndex,
                this.dispatchIndex,
                this.typeIndex,
                this.dotNetIndex,
                FSharpOption<WorkspaceSymbolIndex>.Some(symbolIndex));
        }

        public bool Equals(BuildContext obj)
        {
            // Same field order as the comparer overload, but uses the F# ER equality helper and
            // DispatchIndex.Equals without a comparer; IEquatable and Equals(object) both end up
            // here.
            return obj != null
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.moduleIndex, obj.moduleIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.objectIndex, obj.objectIndex)
                && this.dispatchIndex.Equals(obj.dispatchIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.typeIndex, obj.typeIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.dotNetIndex, obj.dotNetIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.symbolIndex, obj.symbolIndex);
        }

        public override bool Equals(object obj)
        {
            // Routes through the typed Equals so object-based lookups agree with the parameterless
            // GetHashCode.
            if (obj is BuildContext other)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
