/*
 * Wraps another IFileProvider held in impl and checks each request against accessToken before
 * passing it on unchanged. Each checked operation asks CanAccess for one AccessControl kind and
 * the relevant path. On denial it throws UnauthorizedAccessException naming that path; otherwise
 * it returns the inner result as is. Observe makes no check of its own and instead drops events
 * that fail the read filter built from this provider. Info describes this wrapper and nests the
 * inner provider's info as its only child.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Vallavan.Basis;
using System.Reactive.Linq;

namespace Vallavan.FileSystem;

[Serializable]
public sealed partial class AccessControlFileProvider :
  IFileProvider,
  IAsyncDisposable
{
  /// <summary>
  /// Provider that each permitted call is forwarded to; the wrapper keeps no file state of its own.
  /// </summary>
  internal readonly IFileProvider impl;
  /// <summary>
  /// Decides per operation and path whether a call may proceed, and is also rendered into the name
  /// that Info reports.
  /// </summary>
  internal readonly IAccessControlToken accessToken;

  /// <summary>
  /// The root lookup goes through the checked TryGet below, so if the token denies read on the
  /// empty path, reading Info throws instead of leaving the root directory empty.
  /// </summary>
  FileProviderInfo IFileProvider.Info =>
    new(
      GetType(),
      $"AccessControl[{this.accessToken.ToString(true, true)}]",
      ((IFileProvider)this).Address,
      ((IFileProvider)this).Comparison,
      ((IFileProvider)this).TryGet(
        FileName.NewDirectory(FilePath.NewFilePath("")))?.Value is
        FileSystemInfo.Directory g ?
        FSharpOption<DirectoryInfo>.Some(g.item) :
        default,
      default,
      FSharpList<FileProviderInfo>.Cons(
        ((IFileProvider)this.impl).Info,
        FSharpList<FileProviderInfo>.Empty));

  /// <summary>
  /// No access check is made when subscribing; each event the inner stream emits is kept only if
  /// ReadAccessFilter accepts it.
  /// </summary>
  IObservable<FileProviderEvent> IFileProvider.Observe(
    FilePath path,
    PathRecursionDepth recursion) =>
    impl
        .Observe(
          path,
          recursion)
        .Where(
          new Closures.AccessControlClosures.ReadAccessFilter(this).Invoke);

  IEnumerable<FileName> IFileProvider.List(
    FilePath path,
    PathRecursionDepth recursion)
  {
    // Only the listed directory's own path is checked; the names the inner provider returns are
    // not checked one by one, even when recursion reaches deeper entries.
    if (!this
        .accessToken
        .CanAccess(
          AccessControl.Read,
          path.item))
    {
      throw new UnauthorizedAccessException(
        $"Read access denied for \"{path.item}\".");
    }
    return impl.List(path, recursion);
  }

  bool IFileProvider.Exists(FileName fileName)
  {
    // Denial throws rather than returning false, so a forbidden name is not reported as missing.
    if (!this
        .accessToken
        .CanAccess(
          AccessControl.Read,
          fileName.Name))
    {
      throw new UnauthorizedAccessException(
        $"Read access denied for \"{fileName.Name}\".");
    }
    return this.impl.Exists(fileName);
  }

  FSharpOption<FileSystemInfo> IFileProvider.TryGet(FileName fileName)
  {
    if (!this
        .accessToken
        .CanAccess(
          AccessControl.Read,
          fileName.Name))
    {
      throw new UnauthorizedAccessException(
        $"Read access denied for \"{fileName.Name}\".");
    }
    return this.impl.TryGet(fileName);
  }

  Stream IFileProvider.OpenRead(FileName fileName)
  {
    if (!this
        .accessToken
        .CanAccess(
          AccessControl.Read,
          fileName.Name))
    {
      throw new UnauthorizedAccessException(
        $"Read access denied for \"{fileName.Name}\".");
    }
    return this.impl.OpenRead(fileName);
  }

  Stream IFileProvider.OpenWrite(FileName fileName)
  {
    if (!this
        .accessToken
        .CanAccess(
          AccessControl.Write,
          fileName.Name))
    {
      throw new UnauthorizedAccessException(
        $"Write access denied for \"{fileName.Name}\".");
    }
    return this.impl.OpenWrite(fileName);
  }

  void IFileProvider.Move(
    FileName sourceFileName,
    FilePath targetFilePath)
  {
    // The source name is checked for Move and the target path for Write, in that order; a denied
    // source throws before the target is looked at, and nothing is forwarded unless both pass.
    if (!this
        .accessToken
        .CanAccess(
          AccessControl.Move,
          sourceFileName.Name))
    {
      throw new UnauthorizedAccessException(
        $"Move access denied for \"{sourceFileName.Name}\".");
    }
    if (!this
        .accessToken
        .CanAccess(
          AccessControl.Write,
          targetFilePath.item))
    {
      throw new UnauthorizedAccessException(
        $"Write access denied for \"{targetFilePath.item}\".");
    }
    this.impl.Move(sourceFileName, targetFilePath);
  }

  void IFileProvider.Create(FileName fileName)
  {
    if (!this
        .accessToken
        .CanAccess(
          AccessControl.Create,
          fileName.Name))
    {
      throw new UnauthorizedAccessException(
        $"Create access denied for \"{fileName.Name}\".");
    }
    this.impl.Create(fileName);
  }

  void IFileProvider.Delete(
    FileName fileName,
    PathRecursionDepth recursion)
  {
    // Delete permission is checked only on the named entry, even when recursion reaches entries
    // below it.
    if (!this
        .accessToken
        .CanAccess(
          AccessControl.Delete,
          fileName.Name))
    {
      throw new UnauthorizedAccessException(
        $"Delete access denied for \"{fileName.Name}\".");
    }
    this.impl.Delete(fileName, recursion);
  }
}
