using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Vallavan.FileSystem;

/// A tree of files under a root, addressed by paths relative to it: every provider implements it.
public interface IFileProvider : IAsyncDisposable
{
  Uri Address { get; }
  PathComparison Comparison { get; }
  FileProviderInfo Info { get; }
  /// <summary>
  /// Event paths are in this provider's terms, and a None path means anything may have changed.
  /// </summary>
  IObservable<FileProviderEvent> Observe(FilePath path, PathRecursionDepth depth);
  IEnumerable<FileName> List(FilePath path, PathRecursionDepth depth);
  bool Exists(FileName fileName);
  /// <summary>
  /// None when there is no entry at the path.
  /// </summary>
  FSharpOption<FileSystemInfo> TryGet(FileName fileName);
  System.IO.Stream OpenRead(FileName fileName);
  System.IO.Stream OpenWrite(FileName fileName);
  void Create(FileName fileName);
  void Move(FileName sourceFileName, FilePath targetFilePath);
  void Delete(FileName fileName, PathRecursionDepth depth);
  FSharpOption<IFileProvider> TryAlias(FileName fileName);
}

/// One file to read, wherever it lives.
public interface IFileAccessor
{
  FilePath Path { get; }
  FSharpOption<FileInfo> Info { get; }
  long Length { get; }
  bool Exists { get; }
  System.IO.Stream OpenRead();
}
