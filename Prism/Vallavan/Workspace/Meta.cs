/*
 * Models three small closed sets of named cases as readonly structs, each holding one integer tag.
 * The static properties hand out values with fixed tags, and the Is* checks and ToString map a tag
 * back to its case. Equality, hashing and ordering all work on the tag alone, so two values built
 * separately for the same case are equal and sort by their declaration order. None of the structs
 * keeps any other state.
 */
using System;
using System.Collections;

namespace Vallavan.Workspace;

[Serializable]
public readonly partial struct InternalsVisibleToAppProperty : IEquatable<InternalsVisibleToAppProperty>, IStructuralEquatable, IComparable<InternalsVisibleToAppProperty>, IComparable, IStructuralComparable
{
    /// <summary>
    /// The tag is the struct's only state, so default(InternalsVisibleToAppProperty) has tag 0 and
    /// equals Id.
    /// </summary>
    internal readonly int _tag;

    internal InternalsVisibleToAppProperty(int tag)
    {
        _tag = tag;
    }

    /// <summary>
    /// Each access builds a new value, and equality by tag makes it match any other Id value.
    /// </summary>
    public static InternalsVisibleToAppProperty Id => new InternalsVisibleToAppProperty(0);
    public static InternalsVisibleToAppProperty Name => new InternalsVisibleToAppProperty(1);
    public static InternalsVisibleToAppProperty Publisher => new InternalsVisibleToAppProperty(2);

    public int Tag => _tag;

    public bool IsId => Tag == 0;
    public bool IsName => Tag == 1;
    public bool IsPublisher => Tag == 2;

    /// <summary>
    /// A tag outside the named cases, which only the internal constructor can create, prints as its
    /// number, so a tag of 7 gives "7".
    /// </summary>
    public override string ToString() => _tag switch
    {
        0 => "Id",
        1 => "Name",
        2 => "Publisher",
        _ => _tag.ToString()
    };

    /// <summary>
    /// Orders by tag: Name.CompareTo(Publisher) is 1 - 2 = -1, and Publisher.CompareTo(Id) is 2 - 0
    /// = 2.
    /// </summary>
    public int CompareTo(InternalsVisibleToAppProperty obj) => _tag == obj._tag ? 0 : _tag - obj._tag;

    /// <summary>
    /// Unboxes directly, so null throws a NullReferenceException and an object of any other type
    /// throws an InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((InternalsVisibleToAppProperty)obj);

    /// <summary>
    /// The comparer is ignored, and the order is the tag order.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) => CompareTo((InternalsVisibleToAppProperty)obj);

    /// <summary>
    /// The hash is the tag itself, so values that are equal always hash alike.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => _tag;

    public override int GetHashCode() => _tag;

    /// <summary>
    /// The comparer is ignored, and values match by tag only.
    /// </summary>
    public bool Equals(InternalsVisibleToAppProperty obj, IEqualityComparer comp) => _tag == obj._tag;

    public bool Equals(object obj, IEqualityComparer comp) =>
        obj is InternalsVisibleToAppProperty other && Equals(other, comp);

    public bool Equals(InternalsVisibleToAppProperty obj) => _tag == obj._tag;

    public override bool Equals(object obj) =>
        obj is InternalsVisibleToAppProperty other && Equals(other);
}

[Serializable]
public readonly partial struct SourceAppProperty : IEquatable<SourceAppProperty>, IStructuralEquatable, IComparable<SourceAppProperty>, IComparable, IStructuralComparable
{
    /// <summary>
    /// A default SourceAppProperty has tag 0 and therefore equals RepositoryUrl.
    /// </summary>
    internal readonly int _tag;

    internal SourceAppProperty(int tag)
    {
        _tag = tag;
    }

    public static SourceAppProperty RepositoryUrl => new SourceAppProperty(0);
    public static SourceAppProperty Commit => new SourceAppProperty(1);
    public static SourceAppProperty Source => new SourceAppProperty(2);

    public int Tag => _tag;

    public bool IsRepositoryUrl => Tag == 0;
    public bool IsCommit => Tag == 1;
    public bool IsSource => Tag == 2;

    public override string ToString() => _tag switch
    {
        0 => "RepositoryUrl",
        1 => "Commit",
        2 => "Source",
        _ => _tag.ToString()
    };

    /// <summary>
    /// Orders by tag: Source.CompareTo(RepositoryUrl) gives 2 - 0 = 2, so Source sorts last.
    /// </summary>
    public int CompareTo(SourceAppProperty obj) => _tag == obj._tag ? 0 : _tag - obj._tag;

    public int CompareTo(object obj) => CompareTo((SourceAppProperty)obj);

    public int CompareTo(object obj, IComparer comp) => CompareTo((SourceAppProperty)obj);

    public int GetHashCode(IEqualityComparer comp) => _tag;

    public override int GetHashCode() => _tag;

    public bool Equals(SourceAppProperty obj, IEqualityComparer comp) => _tag == obj._tag;

    /// <summary>
    /// Returns false for null or for any object that is not a SourceAppProperty.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) =>
        obj is SourceAppProperty other && Equals(other, comp);

    public bool Equals(SourceAppProperty obj) => _tag == obj._tag;

    public override bool Equals(object obj) =>
        obj is SourceAppProperty other && Equals(other);
}

[Serializable]
public readonly partial struct BuildAppProperty : IEquatable<BuildAppProperty>, IStructuralEquatable, IComparable<BuildAppProperty>, IComparable, IStructuralComparable
{
    /// <summary>
    /// There are four cases with tags 0 to 3, and a default value equals By.
    /// </summary>
    internal readonly int _tag;

    internal BuildAppProperty(int tag)
    {
        _tag = tag;
    }

    public static BuildAppProperty By => new BuildAppProperty(0);
    public static BuildAppProperty Url => new BuildAppProperty(1);
    public static BuildAppProperty Timestamp => new BuildAppProperty(2);
    public static BuildAppProperty CompilerVersion => new BuildAppProperty(3);

    public int Tag => _tag;

    public bool IsBy => Tag == 0;
    public bool IsUrl => Tag == 1;
    public bool IsTimestamp => Tag == 2;
    public bool IsCompilerVersion => Tag == 3;

    public override string ToString() => _tag switch
    {
        0 => "By",
        1 => "Url",
        2 => "Timestamp",
        3 => "CompilerVersion",
        _ => _tag.ToString()
    };

    /// <summary>
    /// Orders by tag: CompilerVersion.CompareTo(By) gives 3 - 0 = 3.
    /// </summary>
    public int CompareTo(BuildAppProperty obj) => _tag == obj._tag ? 0 : _tag - obj._tag;

    public int CompareTo(object obj) => CompareTo((BuildAppProperty)obj);

    public int CompareTo(object obj, IComparer comp) => CompareTo((BuildAppProperty)obj);

    public int GetHashCode(IEqualityComparer comp) => _tag;

    public override int GetHashCode() => _tag;

    public bool Equals(BuildAppProperty obj, IEqualityComparer comp) => _tag == obj._tag;

    /// <summary>
    /// Returns false for null or for any object that is not a BuildAppProperty.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) =>
        obj is BuildAppProperty other && Equals(other, comp);

    public bool Equals(BuildAppProperty obj) => _tag == obj._tag;

    public override bool Equals(object obj) =>
        obj is BuildAppProperty other && Equals(other);
}
