using System;
using Microsoft.FSharp.Core;

namespace Vallavan.FileSystem;

/// An entry of a provider: a file or a directory, by path (F# struct union File of FilePath | Directory of FilePath).
[Serializable]
public readonly struct FileName : IEquatable<FileName>
{
  public static class Tags
  {
    public const int File = 0;
    public const int Directory = 1;
  }

  /// <summary>
  /// Only the field matching the tag is set; the other keeps its default.
  /// </summary>
  internal readonly int _tag;
  internal readonly FilePath _filePath;
  internal readonly FilePath _directoryPath;

  FileName(int tag, FilePath path)
  {
    _tag = tag;
    if (tag == Tags.File) _filePath = path; else _directoryPath = path;
  }

  public static FileName NewFile(FilePath path) => new(Tags.File, path);
  public static FileName NewDirectory(FilePath path) => new(Tags.Directory, path);

  /// <summary>
  /// None when FilePath.Make rejects the text.
  /// </summary>
  public static FSharpOption<FileName> TryFile(string path) => FilePath.Make(path) is { } p ? FSharpOption<FileName>.Some(NewFile(p.Value)) : null;
  public static FSharpOption<FileName> TryDirectory(string path) => FilePath.Make(path) is { } p ? FSharpOption<FileName>.Some(NewDirectory(p.Value)) : null;
  public static FileName FromDirectoryName(string name) => NewDirectory(FilePath.New(name));

  public int Tag => _tag;
  public bool IsFile => _tag == Tags.File;
  public bool IsDirectory => _tag == Tags.Directory;
  public FilePath directoryPath => _directoryPath;

  /// <summary>
  /// Reads whichever field the tag selected.
  /// </summary>
  public FilePath Path => IsFile ? _filePath : _directoryPath;

  /// The path's text.
  public string Name => Path.item;

  /// The path's text, a directory's with a trailing '/', for logs.
  public string Format => IsFile ? Path.item : Path.item + "/";

  /// The same kind of entry at another path.
  public FileName With(FilePath path) => new(_tag, path);

  public bool Matches(FilePathPattern pattern) => pattern.IsMatch(Path);

  /// <summary>
  /// The kind takes part in equality, so file "a" and directory "a" differ.
  /// </summary>
  public bool Equals(FileName other) => _tag == other._tag && Path.Equals(other.Path);
  public override bool Equals(object obj) => obj is FileName other && Equals(other);
  public override int GetHashCode() => HashCode.Combine(_tag, Path);
  public override string ToString() => Format;
}

/// Functions over <see cref="FileName"/>.
public static class FileNameModule
{
  /// <summary>
  /// The mapping changes only the path, never the kind.
  /// </summary>
  public static FileName Map(FSharpFunc<FilePath, FilePath> mapping, FileName fileName) => fileName.With(mapping.Invoke(fileName.Path));
}

/// Which entries a provider shows (F# single-case union over a predicate).
[Serializable]
public sealed class FileNameFilter(FSharpFunc<FileName, bool> item)
{
  public readonly FSharpFunc<FileName, bool> item = item;

  /// <summary>
  /// A filter that shows every entry.
  /// </summary>
  public static FileNameFilter Accept { get; } = new(FuncConvert.FromFunc<FileName, bool>(_ => true));
}

/// How deep to list, watch or delete: DownTo n levels below a folder (0: its own entries), or to the Bottom (F# struct union).
[Serializable]
public readonly struct PathRecursionDepth : IEquatable<PathRecursionDepth>, System.Collections.IStructuralEquatable
{
  internal readonly int _tag;
  public readonly uint item;

  PathRecursionDepth(int tag, uint item) { _tag = tag; this.item = item; }

  /// <summary>
  /// Up steps DownTo 3 to DownTo 2 and leaves DownTo 0 unchanged.
  /// </summary>
  public static PathRecursionDepth NewDownTo(uint item) => new(0, item);
  /// <summary>
  /// Bottom always carries item 0 and is never changed by Up.
  /// </summary>
  public static PathRecursionDepth Bottom => new(1, 0);

  public int Tag => _tag;

  /// The depth one level further down.
  public PathRecursionDepth Up => _tag == 1 || item == 0 ? this : NewDownTo(item - 1);

  public bool Equals(PathRecursionDepth other) => _tag == other._tag && item == other.item;
  public override bool Equals(object obj) => obj is PathRecursionDepth other && Equals(other);
  /// <summary>
  /// The comparer is ignored, as it is in the hash below.
  /// </summary>
  public bool Equals(object obj, System.Collections.IEqualityComparer comp) => Equals(obj);
  public override int GetHashCode() => HashCode.Combine(_tag, item);
  public int GetHashCode(System.Collections.IEqualityComparer comp) => GetHashCode();
  public override string ToString() => _tag == 1 ? "Bottom" : $"DownTo {item}";
}
