/*
 * Defines small tagged-union value types and a lookup table keyed by JSON property names.
 * DirectoryAppPropsProperty and AppValueProvenance are two-case tags whose equality, hashing and
 * ordering all reduce to their integer tag. AppVariable holds one string in its Free case and two
 * in its Bound case, and it compares and hashes those strings per case. JsonIndex<T> answers name
 * lookups as an F# option and passes element enumeration to IndexedPropertySequence.
 */
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Text.Json;

namespace Vallavan.Workspace;

[System.Serializable]
public readonly partial struct DirectoryAppPropsProperty : IEquatable<DirectoryAppPropsProperty>, IStructuralEquatable, IComparable<DirectoryAppPropsProperty>, IComparable, IStructuralComparable
{
    /// <summary>
    /// The public factories produce only 0 (Variables) and 1 (Properties), and the constructor is
    /// internal, so outside code cannot create other tags.
    /// </summary>
    internal readonly int _tag;

    internal DirectoryAppPropsProperty(int _tag)
    {
        this._tag = _tag;
    }

    public static DirectoryAppPropsProperty Variables => new DirectoryAppPropsProperty(0);

    public static DirectoryAppPropsProperty Properties => new DirectoryAppPropsProperty(1);

    public bool IsVariables => Tag == 0;

    public bool IsProperties => Tag == 1;

    public int Tag => _tag;

    public override string ToString()
    {
        // Any non-zero tag prints as "Properties", not just 1.
        return Tag == 0 ? "Variables" : "Properties";
    }

    public int CompareTo(DirectoryAppPropsProperty obj)
    {
        // Orders by tag difference, so Variables (0) compared with Properties (1) gives -1 and
        // sorts first.
        return _tag == obj._tag ? 0 : _tag - obj._tag;
    }

    public int CompareTo(object obj)
    {
        // Unboxing throws if obj is null or of another type, so this never returns a result for
        // those inputs.
        return CompareTo((DirectoryAppPropsProperty)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        // The comparer is ignored; ordering depends only on the tag.
        return CompareTo((DirectoryAppPropsProperty)obj);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        return _tag;
    }

    public override int GetHashCode()
    {
        return _tag;
    }

    public bool Equals(DirectoryAppPropsProperty obj, IEqualityComparer comp)
    {
        return _tag == obj._tag;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is DirectoryAppPropsProperty other && Equals(other, comp);
    }

    public bool Equals(DirectoryAppPropsProperty obj)
    {
        return _tag == obj._tag;
    }

    public override bool Equals(object obj)
    {
        return obj is DirectoryAppPropsProperty other && Equals(other);
    }
}

[System.Serializable]
public sealed partial class JsonIndex<T>
{
    /// <summary>
    /// Keys are matched with whatever comparer the frozen dictionary was built with.
    /// </summary>
    internal System.Collections.Frozen.FrozenDictionary<string, T> index;
    public Microsoft.FSharp.Core.FSharpOption<T> Item(string name)
    {
        System.Collections.Generic.IReadOnlyDictionary<string, T> dict = index;
        T value, defaultof = default;
        value = defaultof;
        // A hit returns Some(value), even when the stored value is null; a miss returns null,
        // which F# reads as None.
        var result = dict.TryGetValue(name, out value)
            ? new Microsoft.FSharp.Core.FSharpOption<T>(value)
            : null;
        return result;
    }
    public Microsoft.FSharp.Core.FSharpOption<T> Item(System.Text.Json.JsonProperty property)
    {
        System.Collections.Generic.IReadOnlyDictionary<string, T> dict = index;
        // Only the property's name is used as the key; its value plays no part in the lookup.
        string key = property.Name;
        T value, defaultof = default;
        value = defaultof;
        var result = dict.TryGetValue(key, out value)
            ? new Microsoft.FSharp.Core.FSharpOption<T>(value)
            : null;
        return result;
    }
    public System.Collections.Generic.IEnumerable<System.Tuple<T, System.Text.Json.JsonProperty>> Enumerate(System.Text.Json.JsonElement element)
    {
        // Returns a sequence of (value, property) pairs built from this index and the element.
        return new Support.AppJsonIndexes.IndexedPropertySequence<T>(this, element, null, 0, null);
    }
}

/// <summary>
/// A second two-case tag: 0 is Environment and 1 is DirectoryAppProps, with the same tag-only
/// equality, hashing and ordering.
/// </summary>
[System.Serializable]
public readonly struct AppValueProvenance : IEquatable<AppValueProvenance>, IStructuralEquatable, IComparable<AppValueProvenance>, IComparable, IStructuralComparable
{
    internal readonly int _tag;

    internal AppValueProvenance(int _tag)
    {
        this._tag = _tag;
    }

    public static AppValueProvenance Environment => new AppValueProvenance(0);

    public static AppValueProvenance DirectoryAppProps => new AppValueProvenance(1);

    public bool IsEnvironment => Tag == 0;

    public bool IsDirectoryAppProps => Tag == 1;

    public int Tag => _tag;

    public override string ToString()
    {
        // Any non-zero tag prints as "DirectoryAppProps".
        return Tag == 0 ? "Environment" : "DirectoryAppProps";
    }

    public int CompareTo(AppValueProvenance obj)
    {
        return _tag == obj._tag ? 0 : _tag - obj._tag;
    }

    public int CompareTo(object obj)
    {
        return CompareTo((AppValueProvenance)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        return CompareTo((AppValueProvenance)obj);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        return _tag;
    }

    public override int GetHashCode()
    {
        return _tag;
    }

    public bool Equals(AppValueProvenance obj, IEqualityComparer comp)
    {
        return _tag == obj._tag;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is AppValueProvenance other && Equals(other, comp);
    }

    public bool Equals(AppValueProvenance obj)
    {
        return _tag == obj._tag;
    }

    public override bool Equals(object obj)
    {
        return obj is AppValueProvenance other && Equals(other);
    }
}

[System.Serializable]
public readonly partial struct AppVariable : IEquatable<AppVariable>, IStructuralEquatable, IComparable<AppVariable>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Added at every step when the string hashes are folded together in GetHashCode.
    /// </summary>
    private const int HashSeed = -1640531527;

    /// <summary>
    /// The Free case uses only item, and the Bound case uses only item1 and item2; the unused
    /// fields stay null.
    /// </summary>
    internal readonly string item;
    internal readonly string item1;
    internal readonly string item2;
    internal readonly int _tag;

    private AppVariable(int tag, string item, string item1, string item2)
    {
        _tag = tag;
        this.item = item;
        this.item1 = item1;
        this.item2 = item2;
    }

    public static AppVariable NewFree(string item)
    {
        return new AppVariable(0, item, null, null);
    }

    public static AppVariable NewBound(string item1, string item2)
    {
        return new AppVariable(1, null, item1, item2);
    }

    public bool IsFree => Tag == 0;

    public bool IsBound => Tag == 1;

    public string Item => item;

    public string Item1 => item1;

    public string Item2 => item2;

    public int Tag => _tag;

    /// <summary>
    /// Gives item1 for Bound values and item for Free values.
    /// </summary>
    public string Name => Tag == 1 ? item1 : item;

    public override string ToString()
    {
        return Tag == 0
            ? $"Free \"{item}\""
            : $"Bound (\"{item1}\", \"{item2}\")";
    }

    public int CompareTo(AppVariable obj)
    {
        // A tag mismatch decides the order first, so every Free value sorts before every Bound
        // value.
        if (_tag != obj._tag)
        {
            return _tag - obj._tag;
        }
        if (Tag == 0)
        {
            // Ordinal comparison treats a null string as less than any non-null string.
            return string.CompareOrdinal(item, obj.item);
        }
        int result = string.CompareOrdinal(item1, obj.item1);
        if (result != 0)
        {
            return result;
        }
        return string.CompareOrdinal(item2, obj.item2);
    }

    public int CompareTo(object obj)
    {
        return CompareTo((AppVariable)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        return CompareTo((AppVariable)obj);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        int hash;
        if (Tag == 0)
        {
            hash = 0;
            // The hash starts at 0, so the shift terms add nothing and the result is HashSeed plus
            // item's hash, or HashSeed alone when item is null. The arithmetic wraps around on
            // overflow.
            hash = HashSeed + ((item?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
            return hash;
        }
        // Starting at 1, the shift terms add 64 ((1<<6)+(1>>2)), so the first step gives HashSeed
        // + hash(item2) + 64. That result is then folded with item1 in the same way.
        hash = 1;
        hash = HashSeed + ((item2?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = HashSeed + ((item1?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    public override int GetHashCode()
    {
        // No comparer is used, so the hash does not depend on any IEqualityComparer.
        return GetHashCode(null);
    }

    public bool Equals(AppVariable obj, IEqualityComparer comp)
    {
        return Equals(obj);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is AppVariable other && Equals(other, comp);
    }

    public bool Equals(AppVariable obj)
    {
        if (_tag != obj._tag)
        {
            return false;
        }
        if (Tag == 0)
        {
            // An ordinal match, so two null names count as equal.
            return string.Equals(item, obj.item);
        }
        // Both strings must match for two Bound values to be equal.
        return string.Equals(item1, obj.item1) && string.Equals(item2, obj.item2);
    }

    public override bool Equals(object obj)
    {
        return obj is AppVariable other && Equals(other);
    }
}
