using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;

namespace Vallavan.FileSystem;

/// A path as normalised text: '/' separators, no empty or '.' segments, '..' folded away where it can be; a rooted path keeps its leading '/', a directory path written with a trailing '/' keeps it (F# struct union `FilePath of string`).
[Serializable]
public readonly struct FilePath : IEquatable<FilePath>, IStructuralEquatable, IComparable<FilePath>, IComparable, IStructuralComparable
{
  public readonly string item;

  FilePath(string item) => this.item = item;

  public static FilePath NewFilePath(string item) => new(item);

  public static FilePath Empty => new("");

  /// <summary>
  /// Null and empty parts are dropped before joining, and the joined text is normalised. For
  /// example, New("a/./b", "", "../c") gives "a/c".
  /// </summary>
  public static FilePath New(params string[] parts) => new(normalise(string.Join('/', parts.Where(p => !string.IsNullOrEmpty(p)))));

  /// <summary>
  /// Returns None for null or for text holding a character that System.IO reports as invalid in a
  /// path. Any other text is normalised like New.
  /// </summary>
  public static FSharpOption<FilePath> Make(string path) =>
    path is null || path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0 ? null : FSharpOption<FilePath>.Some(New(path));

  public static FilePath FromOption(FSharpOption<FilePath> path) => path is null ? Empty : path.Value;

  public FilePath Combine(params string[] parts) => New([item, .. parts]);

  /// The path below this one, or None when <paramref name="path"/> is rooted or climbs out of this one.
  public FSharpOption<FilePath> TryCombine(FilePath path)
  {
    // Normalising keeps any '..' it cannot fold as a leading segment, so a climb out of this path
    // shows up as a leading "..". For example, "a/../../b" becomes "../b" and gives None.
    var relative = normalise(path.item);
    return System.IO.Path.IsPathRooted(relative) || relative == ".." || relative.StartsWith("../")
      ? null
      : FSharpOption<FilePath>.Some(Combine(relative));
  }

  /// The path as text, as its callers log and open it.
  public string Name => item;

  /// The last segment.
  public FilePath LastNameAsPath => new(LastName);

  /// <summary>
  /// A trailing '/' is ignored, so "a/b/" gives "b". Text with no '/' is returned whole, and empty
  /// text gives "".
  /// </summary>
  public string LastName => item.TrimEnd('/')[(item.TrimEnd('/').LastIndexOf('/') + 1)..];

  public FilePath Parent
  {
    get
    {
      var path = item.TrimEnd('/');
      var i = path.LastIndexOf('/');
      // Examples: "a/b/" gives "a", "/a" gives "/", and "a" gives "" (Empty).
      return new(i > 0 ? path[..i] : i == 0 ? "/" : "");
    }
  }

  public bool IsEmpty => item.Length == 0;

  /// Whether the path is written as a directory's, with a trailing '/' (as a zip entry's).
  public bool IsDirectory => item.EndsWith('/');

  /// <summary>
  /// The leading '/' is stripped first so that a rooted path does not produce four slashes after
  /// "file:".
  /// </summary>
  public Uri FileUri => new("file:///" + item.TrimStart('/'));

  public FilePath ChangeExtension(string extension) => new(System.IO.Path.ChangeExtension(item, extension));

  /// Whether the last segment ends with <paramref name="extension"/> (".xlf", ".xlf.lz4" or "json").
  public bool HasExtension(ReadOnlySpan<char> extension, PathComparison comparison)
  {
    var name = LastName.AsSpan();
    // An extension starting with '.' is matched as a plain suffix. Without the dot, the character
    // before it must be '.': "json" matches "a.json" but not "ajson" or "json".
    return name.EndsWith(extension, comparison.StringComparison)
      && (extension.StartsWith(".") || name.Length > extension.Length && name[name.Length - extension.Length - 1] == '.');
  }

  public bool HasLastName(ReadOnlySpan<char> name, PathComparison comparison) => LastName.AsSpan().Equals(name, comparison.StringComparison);

  static string normalise(string path)
  {
    var segments = new List<string>();
    // Both '/' and '\' separate segments. A ".." removes the previous segment unless there is none
    // or it is itself "..", so unfoldable ".." segments stay at the front.
    foreach (var segment in path.Split('/', '\\'))
      if (segment == ".." && segments.Count > 0 && segments[^1] != "..") segments.RemoveAt(segments.Count - 1);
      else if (segment is not ("" or ".")) segments.Add(segment);
    var rooted = path.StartsWith('/') || path.StartsWith('\\');
    // The trailing '/' is kept only when segments remain, so "/" stays "/" and "./" becomes "".
    var directory = segments.Count > 0 && (path.EndsWith('/') || path.EndsWith('\\'));
    return (rooted ? "/" : "") + string.Join('/', segments) + (directory ? "/" : "");
  }

  /// <summary>
  /// Equality, hashing and ordering are ordinal and case-sensitive whatever a provider's
  /// PathComparison. Use FilePathEqualityComparer for the other case. A default FilePath has a null
  /// item, and hashes to 0.
  /// </summary>
  public bool Equals(FilePath other) => string.Equals(item, other.item);
  public override bool Equals(object obj) => obj is FilePath other && Equals(other);
  public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
  public override int GetHashCode() => item?.GetHashCode() ?? 0;
  public int GetHashCode(IEqualityComparer comp) => GetHashCode();
  public int CompareTo(FilePath other) => string.CompareOrdinal(item, other.item);
  /// <summary>
  /// Throws when obj is not a FilePath, null included.
  /// </summary>
  public int CompareTo(object obj) => CompareTo((FilePath)obj);
  public int CompareTo(object obj, IComparer comp) => CompareTo((FilePath)obj);
  public override string ToString() => item;
}

/// A test on a path's last segment, applied by <see cref="FileName.Matches"/>.
[Serializable]
public sealed class FilePathPattern(Func<FilePath, bool> test)
{
  /// <summary>
  /// Extensions always compare without case.
  /// </summary>
  public static FilePathPattern HasExtension(string extension) => new(p => p.HasExtension(extension, PathComparison.CaseInsensitive));

  /// <summary>
  /// None means the name compares without case.
  /// </summary>
  public static FilePathPattern HasLastName(string name, FSharpOption<PathComparison> comparison) =>
    new(p => p.HasLastName(name, comparison is null ? PathComparison.CaseInsensitive : comparison.Value));

  internal bool IsMatch(FilePath path) => test(path);
}

/// Whether paths compare with or without case (F# union CaseSensitive | CaseInsensitive).
[Serializable]
public sealed class PathComparison
{
  PathComparison(bool isCaseInsensitive) => IsCaseInsensitive = isCaseInsensitive;

  public static PathComparison CaseSensitive { get; } = new(false);
  public static PathComparison CaseInsensitive { get; } = new(true);

  public bool IsCaseInsensitive { get; }

  internal StringComparison StringComparison => IsCaseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
}

/// Splits path text into its segments.
public static class PathSyntax
{
  /// <summary>
  /// Empty segments are dropped, so "/a//b/" gives ["a", "b"].
  /// </summary>
  public static string[] PathSegments(string path) => path.Split('/', '\\', StringSplitOptions.RemoveEmptyEntries);
}
