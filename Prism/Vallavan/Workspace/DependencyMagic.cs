/*
 * Represents a three-case dependency kind as shared instances that differ only in an integer tag.
 * Equality, hashing and ordering all look at the tag alone. The public static properties hand out
 * the preallocated cases, and each Is… property tests the tag.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.Workspace;

/// <summary>
/// The kind of a module dependency.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class DependencyMagic : IEquatable<DependencyMagic>, IStructuralEquatable, IComparable<DependencyMagic>, IComparable, IStructuralComparable
{
    internal readonly int _tag;

    /// <summary>
    /// Tags 0, 1 and 2 fix the sort order, so System sorts before Application, which sorts before
    /// Propagated.
    /// </summary>
    internal static readonly DependencyMagic SystemCase = new DependencyMagic(0);

    internal static readonly DependencyMagic ApplicationCase = new DependencyMagic(1);

    internal static readonly DependencyMagic PropagatedCase = new DependencyMagic(2);

    internal DependencyMagic(int tag)
    {
        _tag = tag;
    }

    public static DependencyMagic System { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => SystemCase; }

    public bool IsSystem => Tag == 0;

    public static DependencyMagic Application { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get => ApplicationCase; }

    public bool IsApplication => Tag == 1;

    public static DependencyMagic Propagated { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get => PropagatedCase; }

    public bool IsPropagated => Tag == 2;

    public int Tag => _tag;

    public override string ToString()
    {
        // Text comes from the F# "%+A" structured printer applied to this case, not from any
        // hand-written format.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DependencyMagic, string>>(
            new PrintfFormat<FSharpFunc<DependencyMagic, string>, Unit, string, string, DependencyMagic>("%+A")).Invoke(this);
    }

    public int CompareTo(DependencyMagic obj)
    {
        // A null argument sorts below every instance, so CompareTo(null) returns 1.
        if (obj is null)
        {
            return 1;
        }

        // The result is the tag difference, so System (0) against Propagated (2) gives -2; callers
        // should rely only on the sign.
        return _tag == obj._tag ? 0 : _tag - obj._tag;
    }

    public int CompareTo(object obj)
    {
        // The cast throws InvalidCastException for an object of another type, while a null object
        // passes the cast and reaches the null rule.
        return CompareTo((DependencyMagic)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        return CompareTo((DependencyMagic)obj);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // The tag itself is the hash, so the cases hash to 0, 1 and 2, and the comparer argument
        // is not consulted.
        return _tag;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(DependencyMagic obj, IEqualityComparer comp)
    {
        return obj is not null && _tag == obj._tag;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is DependencyMagic other && Equals(other, comp);
    }

    public bool Equals(DependencyMagic obj)
    {
        return obj is not null && _tag == obj._tag;
    }

    public override bool Equals(object obj)
    {
        return obj is DependencyMagic other && Equals(other);
    }
}
