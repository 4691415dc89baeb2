/*
 * Holds four lookups for one module, each keyed by an int objectId. Two of them map to a tree
 * index, one to a list of table relations, and one to a list of ints. Values are set once through
 * the constructor and can only be read through getters. Unlike BuildContext there are no With
 * helpers, so changing any table means building a new instance. Equality and hashing cover all
 * four tables, with or without a caller-supplied comparer.
 */
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Vallavan.Syntax;

namespace Vallavan.Graph
{
    /// <summary>
    /// Per-module indices built from the object node tree.
    ///
    /// IdentifierIndex: objectId (int) → treeIndex (int)
    /// DeclarationIndex: objectId (int) → treeIndex (int)
    /// TableRelationIndex: objectId (int) → list of table relations
    /// FlowExpressionIndex: objectId (int) → list of ints
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ObjectNodeIndices : IEquatable<ObjectNodeIndices>, IStructuralEquatable
    {
        /// <summary>
        /// Fields are internal and not readonly, so only code in the same assembly can reassign
        /// them after construction.
        /// </summary>
        internal FrozenDictionary<int, int> identifierIndex;
        internal FrozenDictionary<int, int> declarationIndex;
        internal FrozenDictionary<int, FSharpList<TableRelation>> tableRelationIndex;
        internal FrozenDictionary<int, FSharpList<int>> flowExpressionIndex;

        /// <summary>
        /// The CompilationMapping numbers 0 to 3 give each field's position and match the
        /// constructor's parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FrozenDictionary<int, int> IdentifierIndex => this.identifierIndex;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FrozenDictionary<int, int> DeclarationIndex => this.declarationIndex;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FrozenDictionary<int, FSharpList<TableRelation>> TableRelationIndex => this.tableRelationIndex;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FrozenDictionary<int, FSharpList<int>> FlowExpressionIndex => this.flowExpressionIndex;

        /// <summary>
        /// DynamicDependency keeps the fields and properties from being trimmed; arguments are
        /// stored without null checks.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ObjectNodeIndices))]
        public ObjectNodeIndices(
            FrozenDictionary<int, int> identifierIndex,
            FrozenDictionary<int, int> declarationIndex,
            FrozenDictionary<int, FSharpList<TableRelation>> tableRelationIndex,
            FrozenDictionary<int, FSharpList<int>> flowExpressionIndex)
        {
            this.identifierIndex = identifierIndex;
            this.declarationIndex = declarationIndex;
            this.tableRelationIndex = tableRelationIndex;
            this.flowExpressionIndex = flowExpressionIndex;
        }

        public override string ToString()
        {
            // Prints every field through the F# "%+A" structured formatter.
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<ObjectNodeIndices, string>, Unit, string, string, ObjectNodeIndices>("%+A")).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Folds fields in reverse order, flowExpressionIndex first and identifierIndex last.
            // Each step adds the constant, the field hash, and h shifted left 6 plus right 2. From
            // h = 0 with a first hash of 7: -1640531527 + 7 = -1640531520, which seeds the next
            // step.
            int h = 0;

            h = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.flowExpressionIndex)
                   + ((h << 6) + (h >> 2)));

            h = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.tableRelationIndex)
                   + ((h << 6) + (h >> 2)));

            h = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.declarationIndex)
                   + ((h << 6) + (h >> 2)));

            h = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.identifierIndex)
                   + ((h << 6) + (h >> 2)));

            return h;
        }

        public override int GetHashCode()
        {
            // Uses the F# generic comparer so the default hash matches the parameterless Equals.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(ObjectNodeIndices obj, IEqualityComparer comp)
        {
            // Compares in declaration order and stops at the first mismatch; null yields false.
            // The dictionaries compare by their own Equals, which FrozenDictionary does not
            // override.
            return obj != null
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.identifierIndex, obj.identifierIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.declarationIndex, obj.declarationIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.tableRelationIndex, obj.tableRelationIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.flowExpressionIndex, obj.flowExpressionIndex);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Non-matching types and null return false.
            if (obj is ObjectNodeIndices other)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(ObjectNodeIndices obj)
        {
            // Same order as the comparer overload, but uses the F# ER equality helper with no
            // comparer.
            return obj != null
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.identifierIndex, obj.identifierIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.declarationIndex, obj.declarationIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.tableRelationIndex, obj.tableRelationIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.flowExpressionIndex, obj.flowExpressionIndex);
        }

        public override bool Equals(object obj)
        {
            // Delegates to the typed overload so Equals(object) and GetHashCode() agree.
            if (obj is ObjectNodeIndices other)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
