/*
 * Represents a two-case manifest file kind as shared instances that differ only in an integer tag.
 * Equality, hashing and ordering use that tag alone.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.Workspace;

/// <summary>
/// The kind of manifest file a module was read from.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class ModuleFileType : IEquatable<ModuleFileType>, IStructuralEquatable, IComparable<ModuleFileType>, IComparable, IStructuralComparable
{
    internal readonly int _tag;

    /// <summary>
    /// AppJson has tag 0 and NavxManifestXml has tag 1, so AppJson sorts first.
    /// </summary>
    internal static readonly ModuleFileType AppJsonCase = new ModuleFileType(0);

    internal static readonly ModuleFileType NavxManifestXmlCase = new ModuleFileType(1);

    internal ModuleFileType(int tag)
    {
        _tag = tag;
    }

    public static ModuleFileType AppJson { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => AppJsonCase; }

    public bool IsAppJson => Tag == 0;

    public static ModuleFileType NavxManifestXml { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get => NavxManifestXmlCase; }

    public bool IsNavxManifestXml => Tag == 1;

    public int Tag => _tag;

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ModuleFileType, string>>(
            new PrintfFormat<FSharpFunc<ModuleFileType, string>, Unit, string, string, ModuleFileType>("%+A")).Invoke(this);
    }

    public int CompareTo(ModuleFileType obj)
    {
        if (obj is null)
        {
            // A null argument sorts below both cases.
            return 1;
        }

        // The result is the tag difference, so NavxManifestXml against AppJson gives 1.
        return _tag == obj._tag ? 0 : _tag - obj._tag;
    }

    public int CompareTo(object obj)
    {
        return CompareTo((ModuleFileType)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        // The comparer is not consulted, and a non-null object of another type makes the cast
        // throw InvalidCastException.
        return CompareTo((ModuleFileType)obj);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // The tag is the hash, so the two cases hash to 0 and 1.
        return _tag;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ModuleFileType obj, IEqualityComparer comp)
    {
        // A null argument is never equal, and two instances with the same tag are equal even if
        // they are distinct objects.
        return obj is not null && _tag == obj._tag;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is ModuleFileType other && Equals(other, comp);
    }

    public bool Equals(ModuleFileType obj)
    {
        return obj is not null && _tag == obj._tag;
    }

    public override bool Equals(object obj)
    {
        return obj is ModuleFileType other && Equals(other);
    }
}
