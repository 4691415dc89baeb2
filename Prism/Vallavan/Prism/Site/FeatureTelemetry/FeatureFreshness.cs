/*
 * Defines a three-valued freshness marker and a field attribute that carries an id and optional
 * introduced and updated versions. Each freshness value is one of three shared instances told
 * apart by an integer tag. Equality, hashing and ordering all read only that tag, so Unchanged
 * sorts before New, and New before Updated.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.Prism.Site.FeatureTelemetry;

/// <summary>
/// Formal representations of a feature description's staleness at any given version.
/// </summary>
[Serializable]
public sealed class FeatureFreshness : IEquatable<FeatureFreshness>, IStructuralEquatable, IComparable<FeatureFreshness>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Holds 0, 1 or 2 to select the case.
    /// </summary>
    internal readonly int tag;

    /// <summary>
    /// The public static properties hand out these shared instances, so reference equality and tag
    /// equality agree for them.
    /// </summary>
    internal static readonly FeatureFreshness unchanged = new FeatureFreshness(0);
    internal static readonly FeatureFreshness @new = new FeatureFreshness(1);
    internal static readonly FeatureFreshness updated = new FeatureFreshness(2);

    internal FeatureFreshness(int tag)
    {
        this.tag = tag;
    }

    /// <summary>
    /// The feature has not changed in this version.
    /// </summary>
    public static FeatureFreshness Unchanged => unchanged;

    public bool IsUnchanged => Tag == 0;

    /// <summary>
    /// This version is the first release of the feature.
    /// </summary>
    public static FeatureFreshness New => @new;

    public bool IsNew => Tag == 1;

    /// <summary>
    /// This version introduces a feature expansion or enhancement.
    /// </summary>
    public static FeatureFreshness Updated => updated;

    public bool IsUpdated => Tag == 2;

    public int Tag => tag;

    public override string ToString()
    {
        switch (tag)
        {
            case 0:
                return "Unchanged";
            case 1:
                return "New";
            default:
                // Any tag other than 0 or 1 also prints as Updated.
                return "Updated";
        }
    }

    public int CompareTo(FeatureFreshness obj)
    {
        if (obj is null)
        {
            return 1;
        }
        // The sign of the difference follows tag order, e.g. New (1) against Updated (2) gives -1.
        // A non-null instance sorts after null.
        return tag - obj.tag;
    }

    public int CompareTo(object obj)
    {
        // A null argument passes through the cast and yields 1, while any other type throws
        // InvalidCastException.
        return CompareTo((FeatureFreshness)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        // The supplied comparer is ignored.
        return CompareTo((FeatureFreshness)obj);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // The comparer is ignored and the hash is the tag itself, so equal values hash alike.
        return tag;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(FeatureFreshness obj, IEqualityComparer comp)
    {
        return obj is not null && tag == obj.tag;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is FeatureFreshness other && Equals(other, comp);
    }

    public bool Equals(FeatureFreshness obj)
    {
        return obj is not null && tag == obj.tag;
    }

    public override bool Equals(object obj)
    {
        return obj is FeatureFreshness other && Equals(other);
    }
}

[Serializable]
[Sealed]
[AttributeUsage(AttributeTargets.Field)]
public sealed partial class FeatureIdAttribute(string id, FSharpValueOption<Version> introducedInVersion, FSharpValueOption<Version> updatedInVersion) : Attribute
{
    internal string id = id;
    /// <summary>
    /// ValueNone here means no version was given.
    /// </summary>
    internal FSharpValueOption<Version> introducedInVersion = introducedInVersion;
    internal FSharpValueOption<Version> updatedInVersion = updatedInVersion;

    public string Id => id;

    public FSharpValueOption<Version> IntroducedInVersion => introducedInVersion;

    public FSharpValueOption<Version> UpdatedInVersion => updatedInVersion;
}
