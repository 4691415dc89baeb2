/*
 * Holds immutable settings for a file layout: a root path, how deep to recurse, whether to include
 * metadata, whether to sort, and an optional header. It provides structural equality, hashing and
 * ordering over those five fields. The ordering itself is delegated to comparison helpers in
 * Closures.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.FileSystem;

[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class FileLayoutSettings
  : IEquatable<FileLayoutSettings>, IStructuralEquatable, IComparable<FileLayoutSettings>, IComparable, IStructuralComparable
{
  /// <summary>
  /// Added at every CombineHash step, so even all-zero fields give a nonzero hash: with hash 0 and
  /// a null header, the first step yields -1640531527.
  /// </summary>
  private const int HashSeed = -1640531527;

  internal FilePath path;
  internal PathRecursionDepth recursionDepth;
  internal bool includeMetadata;
  internal bool sorted;
  internal string header;

  public FileLayoutSettings(FilePath path, PathRecursionDepth recursionDepth, bool includeMetadata, bool sorted, string header)
  {
    this.path = path;
    this.recursionDepth = recursionDepth;
    this.includeMetadata = includeMetadata;
    this.sorted = sorted;
    this.header = header;
  }

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public FilePath Path => path;

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public PathRecursionDepth RecursionDepth => recursionDepth;

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public bool IncludeMetadata => includeMetadata;

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public bool Sorted => sorted;

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public string Header => header;

  /// <summary>
  /// Creates a new instance on each read, with an empty path, recursion to the bottom, metadata and
  /// sorting on, and no header.
  /// </summary>
  public static FileLayoutSettings Full =>
    new FileLayoutSettings(FilePath.NewFilePath(""), PathRecursionDepth.Bottom, true, true, null);

  public override string ToString() =>
    ExtraTopLevelOperators
      .PrintFormatToString<FSharpFunc<FileLayoutSettings, string>>(
        new PrintfFormat<FSharpFunc<FileLayoutSettings, string>, Unit, string, string, FileLayoutSettings>("%+A"))
      .Invoke(this);

  public int CompareTo(FileLayoutSettings obj)
  {
    if (obj is null)
      return 1;

    return Closures.ComparisonHelpers.CompareFileLayoutSettings(this, obj, null);
  }

  /// <summary>
  /// Casts first, so an argument of another type throws InvalidCastException, while null casts to
  /// null and compares as smaller.
  /// </summary>
  public int CompareTo(object obj) => CompareTo((FileLayoutSettings)obj);

  public int CompareTo(object obj, IComparer comp)
  {
    var other = (FileLayoutSettings)obj;

    if (other is null)
      return 1;

    return Closures.ComparisonHelpers.CompareFileLayoutSettingsWith(comp, this, other, null);
  }

  public int GetHashCode(IEqualityComparer comp)
  {
    // Fields are folded in reverse of declaration order, header first and path last; the comparer
    // is passed only to recursionDepth and path.
    int hash = 0;
    hash = CombineHash(hash, header?.GetHashCode() ?? 0);
    hash = CombineHash(hash, sorted ? 1 : 0);
    hash = CombineHash(hash, includeMetadata ? 1 : 0);
    hash = CombineHash(hash, recursionDepth.GetHashCode(comp));
    hash = CombineHash(hash, path.GetHashCode(comp));
    return hash;
  }

  public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

  public bool Equals(FileLayoutSettings obj, IEqualityComparer comp)
  {
    if (obj is null)
      return false;

    // Path and header are compared as ordinal strings, with two null headers counting as equal;
    // only recursionDepth sees the supplied comparer.
    return string.Equals(path.item, obj.path.item)
      && recursionDepth.Equals(obj.recursionDepth, comp)
      && includeMetadata == obj.includeMetadata
      && sorted == obj.sorted
      && string.Equals(header, obj.header);
  }

  public bool Equals(object obj, IEqualityComparer comp) =>
    obj is FileLayoutSettings other && Equals(other, comp);

  public bool Equals(FileLayoutSettings obj)
  {
    if (obj is null)
      return false;

    return string.Equals(path.item, obj.path.item)
      && recursionDepth.Equals(obj.recursionDepth)
      && includeMetadata == obj.includeMetadata
      && sorted == obj.sorted
      && string.Equals(header, obj.header);
  }

  public override bool Equals(object obj) => obj is FileLayoutSettings other && Equals(other);

  /// <summary>
  /// Mixes the running hash by shifting it left six and right two, then adds the value and the
  /// seed.
  /// </summary>
  private static int CombineHash(int hash, int value) => HashSeed + (value + ((hash << 6) + (hash >> 2)));
}
