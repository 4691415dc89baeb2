using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.FileSystem;

/// What a provider knows of an entry (F# union File of FileInfo | Directory of DirectoryInfo).
[Serializable]
public abstract class FileSystemInfo
{
  /// <summary>
  /// File and Directory are the only cases, and casts such as the one in
  /// FileProviderFileAccessor.Info rely on that.
  /// </summary>
  public sealed class File(FileInfo item) : FileSystemInfo { public readonly FileInfo item = item; }

  public sealed class Directory(DirectoryInfo item) : FileSystemInfo { public readonly DirectoryInfo item = item; }

  public static FileSystemInfo NewFile(FileInfo item) => new File(item);
  public static FileSystemInfo NewDirectory(DirectoryInfo item) => new Directory(item);
}

/// A file: its provider path, its physical full name where it has one, length, last write and content hash where known (F# record).
[Serializable]
public sealed class FileInfo(FilePath path, FSharpOption<FilePath> fullName, long length, DateTimeOffset lastWriteTime, FSharpOption<string> contentHash)
{
  /// <summary>
  /// path is in the provider's terms. fullName is Some only where the file sits on disk, and
  /// TryGetPhysicalPath returns it.
  /// </summary>
  public readonly FilePath path = path;
  public readonly FSharpOption<FilePath> fullName = fullName;
  /// <summary>
  /// This is the value that TryLength returns. The git provider fills it from the blob size.
  /// </summary>
  public readonly long length = length;
  public readonly DateTimeOffset lastWriteTime = lastWriteTime;
  public readonly FSharpOption<string> contentHash = contentHash;
}

/// A directory: its provider path, its physical full name where it has one, last write and parent path where known (F# record).
[Serializable]
public sealed class DirectoryInfo(FilePath path, FSharpOption<FilePath> fullName, DateTimeOffset lastWriteTime, FSharpOption<FilePath> parent)
{
  public readonly FilePath path = path;
  public readonly FSharpOption<FilePath> fullName = fullName;
  public readonly DateTimeOffset lastWriteTime = lastWriteTime;
  public readonly FSharpOption<FilePath> parent = parent;
}

/// A provider described for diagnostics: type, name, address, comparison, root entry, the path it is mounted at and the providers it wraps (F# record).
[Serializable]
public sealed class FileProviderInfo(Type type, string name, Uri address, PathComparison comparison, FSharpOption<DirectoryInfo> root, FSharpOption<FilePath> path, FSharpList<FileProviderInfo> children)
{
  public Type Type => type;
  public string Name => name;
  public Uri Address => address;
  public PathComparison Comparison => comparison;
  public FSharpOption<DirectoryInfo> Root => root;
  /// <summary>
  /// The path the provider is mounted at, where it has one.
  /// </summary>
  public FSharpOption<FilePath> Path => path;
  public FSharpList<FileProviderInfo> Children => children;
}
