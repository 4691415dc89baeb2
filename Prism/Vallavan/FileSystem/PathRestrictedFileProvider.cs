/*
 * Wraps another provider so that only paths at or below a fixed root can be seen or touched. The
 * root test is PathRelations.TryBelow under the inner provider's comparison. Exists, TryGet and
 * TryAlias answer false or None for a path outside the root. Listings and event streams pass
 * lazily through filters built over this instance. Opening, creating, moving or deleting such a
 * path throws UnauthorizedAccessException before the inner provider is called. Paths go through
 * unchanged, so the inner provider sees the same names the caller used.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.FileSystem;

/// A view of a provider that shows only the entries at or below <c>root</c> and refuses any other path; paths are the inner provider's.
[Serializable]
public sealed class PathRestrictedFileProvider : IFileProvider, IAsyncDisposable
{
  internal readonly IFileProvider impl;
  internal readonly FilePath root;

  public PathRestrictedFileProvider(IFileProvider impl, FilePath root)
  {
    this.impl = impl;
    this.root = root;
  }

  /// The inner provider is not owned: nothing to release.
  ValueTask IAsyncDisposable.DisposeAsync() => ValueTask.CompletedTask;

  Uri IFileProvider.Address => impl.Address;

  PathComparison IFileProvider.Comparison => impl.Comparison;

  /// <summary>
  /// Reports no directory info, the root as its path and the inner provider's info as its only
  /// child.
  /// </summary>
  FileProviderInfo IFileProvider.Info =>
    new(
      GetType(),
      "PathRestricted[" + root.item + "]",
      impl.Address,
      impl.Comparison,
      null,
      FSharpOption<FilePath>.Some(root),
      FSharpList<FileProviderInfo>.Cons(impl.Info, FSharpList<FileProviderInfo>.Empty));

  IObservable<FileProviderEvent> IFileProvider.Observe(FilePath path, PathRecursionDepth depth) =>
    impl.Observe(path, depth).Where(new Closures.PathRestrictionClosures.AccessiblePathFilter(this).Invoke);

  IEnumerable<FileName> IFileProvider.List(FilePath path, PathRecursionDepth depth) =>
    SeqModule.Filter(new Closures.PathRestrictionClosures.AccessibleFileNameFilter(this), impl.List(path, depth));

  bool IFileProvider.Exists(FileName fileName) => isAccessibleFileName(fileName) && impl.Exists(fileName);

  FSharpOption<FileSystemInfo> IFileProvider.TryGet(FileName fileName) => isAccessibleFileName(fileName) ? impl.TryGet(fileName) : null;

  System.IO.Stream IFileProvider.OpenRead(FileName fileName) => impl.OpenRead(ensure(fileName));

  System.IO.Stream IFileProvider.OpenWrite(FileName fileName) => impl.OpenWrite(ensure(fileName));

  void IFileProvider.Create(FileName fileName) => impl.Create(ensure(fileName));

  /// <summary>
  /// Both the source and the target name built from it must lie under the root; either failing
  /// throws before the inner move runs.
  /// </summary>
  void IFileProvider.Move(FileName sourceFileName, FilePath targetFilePath) =>
    impl.Move(ensure(sourceFileName), ensure(sourceFileName.With(targetFilePath)).Path);

  void IFileProvider.Delete(FileName fileName, PathRecursionDepth depth) => impl.Delete(ensure(fileName), depth);

  FSharpOption<IFileProvider> IFileProvider.TryAlias(FileName fileName) => isAccessibleFileName(fileName) ? impl.TryAlias(fileName) : null;

  /// <summary>
  /// An empty root admits every path. With root "docs", both "docs" and "docs/a.txt" pass while
  /// "docsx/a.txt" fails, because TryBelow needs a separator right after the root.
  /// </summary>
  internal bool isAccessiblePath(FilePath path) => PathRelations.TryBelow(root, path, impl.Comparison) is not null;

  internal bool isAccessibleFileName(FileName fileName) => isAccessiblePath(fileName.Path);

  FileName ensure(FileName fileName) =>
    isAccessibleFileName(fileName) ? fileName : throw new UnauthorizedAccessException($"Path \"{fileName.Name}\" is outside \"{root.item}\".");
}
