using System;
using System.Collections.Generic;

namespace Vallavan.FileSystem.Internal;

/// Compares paths by their text, with or without case.
public sealed class FilePathEqualityComparer : IEqualityComparer<FilePath>
{
  readonly StringComparer comparer;

  /// <summary>
  /// The hash uses the same comparer as equality, so "A" and "a" are equal and hash alike when
  /// compared without case.
  /// </summary>
  FilePathEqualityComparer(PathComparison comparison) =>
    comparer = comparison.IsCaseInsensitive ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;

  public static IEqualityComparer<FilePath> New(PathComparison comparison) => new FilePathEqualityComparer(comparison);

  public bool Equals(FilePath x, FilePath y) => comparer.Equals(x.item, y.item);
  public int GetHashCode(FilePath path) => comparer.GetHashCode(path.item);
}

/// Compares entry names: the same kind at paths equal by the given comparer.
public sealed class FileNameEqualityComparer(IEqualityComparer<FilePath> paths) : IEqualityComparer<FileName>
{
  public static IEqualityComparer<FileName> New(IEqualityComparer<FilePath> paths) => new FileNameEqualityComparer(paths);

  /// <summary>
  /// A file and a directory at the same path are different names.
  /// </summary>
  public bool Equals(FileName x, FileName y) => x.Tag == y.Tag && paths.Equals(x.Path, y.Path);
  public int GetHashCode(FileName name) => HashCode.Combine(name.Tag, paths.GetHashCode(name.Path));
}
