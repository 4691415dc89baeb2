/*
 * Holds one dependency of a module as an F#-style record of an id, a name, a publisher, two
 * version strings, a compatibility id and an optional kind. Equality, hashing and ordering are all
 * field by field. Ordering walks the fields in declaration order and stops at the first
 * difference, while hashing folds them in in the reverse order. The two Equals overloads run the
 * same field checks and differ only in how the optional kind is compared.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.Workspace;

/// <summary>
/// A dependency of a module on another module.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ModuleDependency : IEquatable<ModuleDependency>, IStructuralEquatable, IComparable<ModuleDependency>, IComparable, IStructuralComparable
{
    internal Guid moduleId;

    internal string moduleName;

    internal string publisherName;

    internal string versionNumber;

    internal string minimumVersion;

    internal string compatibilityKey;

    /// <summary>
    /// A null value here is F# None, meaning no kind was given, and every comparison and hash below
    /// handles it before touching the option.
    /// </summary>
    internal FSharpOption<DependencyMagic> magicScope;

    /// <summary>
    /// Values are stored exactly as passed and nothing is checked, so any string field and the kind
    /// may be null.
    /// </summary>
    public ModuleDependency(Guid id, string name, string publisher, string version, string minVersion, string compatibilityId, FSharpOption<DependencyMagic> magic)
    {
        moduleId = id;
        moduleName = name;
        publisherName = publisher;
        versionNumber = version;
        minimumVersion = minVersion;
        compatibilityKey = compatibilityId;
        magicScope = magic;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public Guid Id => moduleId;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Name => moduleName;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Publisher => publisherName;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Version => versionNumber;

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string MinVersion => minimumVersion;

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string CompatibilityId => compatibilityKey;

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpOption<DependencyMagic> Magic => magicScope;

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ModuleDependency, string>>(
            new PrintfFormat<FSharpFunc<ModuleDependency, string>, Unit, string, string, ModuleDependency>("%+A")).Invoke(this);
    }

    public int CompareTo(ModuleDependency obj)
    {
        // Public comparisons pass the F# generic comparer, which only affects how the optional
        // kind is compared.
        return CompareTo(obj, LanguagePrimitives.GenericComparer);
    }

    public int CompareTo(object obj)
    {
        return CompareTo((ModuleDependency)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        return CompareTo((ModuleDependency)obj, comp);
    }

    private int CompareTo(ModuleDependency obj, IComparer comp)
    {
        if (obj is null)
        {
            return 1;
        }

        // The Guid decides first, so dependencies with different ids order by id whatever their
        // names or versions.
        var result = moduleId.CompareTo(obj.moduleId);
        if (result != 0)
        {
            return result;
        }

        // Ordinal comparison uses character codes and ignores culture, so "B" sorts before "a" and
        // a null string sorts before any non-null one. Versions are compared as text too, so
        // "10.0" sorts before "9.0".
        result = string.CompareOrdinal(moduleName, obj.moduleName);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(publisherName, obj.publisherName);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(versionNumber, obj.versionNumber);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(minimumVersion, obj.minimumVersion);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(compatibilityKey, obj.compatibilityKey);
        if (result != 0)
        {
            return result;
        }

        // The kind comes last, so it only decides between dependencies whose other six fields are
        // equal.
        return CompareMagic(magicScope, obj.magicScope, comp);
    }

    private static int CompareMagic(FSharpOption<DependencyMagic> left, FSharpOption<DependencyMagic> right, IComparer comp)
    {
        // None sorts below any Some, so two Nones give 0 and None against Some gives -1. Two Somes
        // go to the option's structural comparison, which compares the wrapped kinds.
        if (left is null)
        {
            return right is null ? 0 : -1;
        }

        if (right is null)
        {
            return 1;
        }

        return ((IStructuralComparable)left).CompareTo(right, comp);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // Each step adds the running hash shifted left by 6, the running hash shifted right by 2,
        // the field value and a fixed constant. The int arithmetic wraps around in the default
        // unchecked context.
        static int Combine(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

        // With no kind set, the first step gives Combine(0, 0) = -1640531527, and every later
        // field mixes into that value.
        var hash = 0;
        hash = Combine(hash, magicScope is null ? 0 : ((IStructuralEquatable)magicScope).GetHashCode(comp));
        // A null string contributes 0, the same as a missing kind, which keeps equal records
        // hashing alike.
        hash = Combine(hash, compatibilityKey?.GetHashCode() ?? 0);
        hash = Combine(hash, minimumVersion?.GetHashCode() ?? 0);
        hash = Combine(hash, versionNumber?.GetHashCode() ?? 0);
        hash = Combine(hash, publisherName?.GetHashCode() ?? 0);
        hash = Combine(hash, moduleName?.GetHashCode() ?? 0);
        hash = Combine(hash, moduleId.GetHashCode());
        return hash;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ModuleDependency obj, IEqualityComparer comp)
    {
        if (obj is null)
        {
            return false;
        }

        // The string checks are ordinal, matching CompareOrdinal, so records that are equal here
        // also compare as 0. A kind that is None on one side only makes the result false.
        return moduleId == obj.moduleId
            && string.Equals(moduleName, obj.moduleName)
            && string.Equals(publisherName, obj.publisherName)
            && string.Equals(versionNumber, obj.versionNumber)
            && string.Equals(minimumVersion, obj.minimumVersion)
            && string.Equals(compatibilityKey, obj.compatibilityKey)
            && (magicScope is null
                ? obj.magicScope is null
                : ((IStructuralEquatable)magicScope).Equals(obj.magicScope, comp));
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is ModuleDependency other && Equals(other, comp);
    }

    public bool Equals(ModuleDependency obj)
    {
        if (obj is null)
        {
            return false;
        }

        // This overload uses static object.Equals for the kind, which is true when both are None
        // and otherwise defers to the option's own Equals.
        return moduleId == obj.moduleId
            && string.Equals(moduleName, obj.moduleName)
            && string.Equals(publisherName, obj.publisherName)
            && string.Equals(versionNumber, obj.versionNumber)
            && string.Equals(minimumVersion, obj.minimumVersion)
            && string.Equals(compatibilityKey, obj.compatibilityKey)
            && Equals(magicScope, obj.magicScope);
    }

    public override bool Equals(object obj)
    {
        return obj is ModuleDependency other && Equals(other);
    }
}
