/*
 * Compares and hashes TraceableVersionConstraint values by case tag and then by field. Fields lays
 * out each case's fields in order. ComputeHashCode folds them into a hash seeded with the tag. The
 * equality methods need equal tags before comparing fields pairwise. The comparer class handles
 * nulls and delegates the rest.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Vallavan.Workspace;

namespace Support;

// Structural hash and equality of TraceableVersionConstraint, case by case over its fields.
internal static class StructuralEqualityHelper
{
    /// <summary>
    /// A case not listed here yields no fields, so its values compare by tag alone and hash to
    /// their tag.
    /// </summary>
    static object[] Fields(TraceableVersionConstraint c) => c switch
    {
        TraceableVersionConstraint.Application a => [a.item1, a.item2, a.item3, a.item4],
        TraceableVersionConstraint.Dependency d => [d.item1, d.item2, d.item3, d.item4, d.item5],
        TraceableVersionConstraint.Intrinsic i => [i.item1, i.item2, i.item3],
        _ => []
    };

    /// <summary>
    /// Each field mixes in as constant + fieldHash + (h &lt;&lt; 6) + (h &gt;&gt; 2), and a null
    /// field counts as 0. Example: tag 1 with one field hashing to 0 gives -1640531527 + 0 + 64 + 0
    /// = -1640531463.
    /// </summary>
    internal static int ComputeHashCode(IEqualityComparer comp, TraceableVersionConstraint c, Unit unitVar) =>
        Fields(c).Aggregate(c.Tag, (h, f) => -1640531527 + ((f is null ? 0 : comp.GetHashCode(f)) + ((h << 6) + (h >> 2))));

    /// <summary>
    /// Equal tags give both lists the same length, so Zip pairs every field.
    /// </summary>
    internal static bool EqualsWithComparer(TraceableVersionConstraint x, TraceableVersionConstraint y, IEqualityComparer comp, Unit unitVar) =>
        x.Tag == y.Tag && Fields(x).Zip(Fields(y)).All(p => comp.Equals(p.First, p.Second));

    internal static bool EqualsDefault(TraceableVersionConstraint x, TraceableVersionConstraint y, Unit unitVar) =>
        EqualsWithComparer(x, y, LanguagePrimitives.GenericEqualityERComparer, unitVar);
}

// Equality of traceable version constraints: Strict compares every field.
internal sealed class TraceableVersionConstraintEqualityComparer : IEqualityComparer<TraceableVersionConstraint>
{
    internal static readonly TraceableVersionConstraintEqualityComparer Strict = new();
    /// <summary>
    /// Null equals only null; two non-null values go through the ER comparer.
    /// </summary>
    public bool Equals(TraceableVersionConstraint x, TraceableVersionConstraint y) => x is null ? y is null : y is not null && StructuralEqualityHelper.EqualsDefault(x, y, null);
    public int GetHashCode(TraceableVersionConstraint c) => StructuralEqualityHelper.ComputeHashCode(LanguagePrimitives.GenericEqualityComparer, c, null);
}
