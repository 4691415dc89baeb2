/*
 * Exposes a subdirectory of another IFileProvider as a provider of its own. Every incoming path is
 * joined onto downPath before the call goes to the inner fileProvider, and paths returned by
 * TryGet are cut back to be relative again. Most members consult the usage state with descriptor
 * before delegating; Address and Observe do not. Per-member path rewriting goes through small
 * closure objects in Closures, and TryAlias builds a further DownFileProvider over this one.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis.Cleanup;

namespace Vallavan.FileSystem;

[Serializable]
public partial class DownFileProvider : IFileProvider, IAsyncDisposable
{
  /// <summary>
  /// Inner provider that does the real work; every path sent to it has already been joined onto
  /// downPath.
  /// </summary>
  internal IFileProvider fileProvider;
  internal FilePath downPath;
  internal string descriptor;
  internal AtomicUsageState<DownFileProvider> usage;

  /// <summary>
  /// Disposal goes through the shared usage state, which is given a callback bound to this instance
  /// and no logger.
  /// </summary>
  ValueTask IAsyncDisposable.DisposeAsync() =>
    usage.DisposeAsync(new Closures.DisposeCallback(this), FSharpOption<ILogger>.None);

  /// <summary>
  /// Built by standard Uri relative resolution, so whether downPath adds a segment or replaces the
  /// last one depends on whether the inner address ends in a slash.
  /// </summary>
  Uri IFileProvider.Address => new Uri(fileProvider.Address, downPath.item);

  PathComparison IFileProvider.Comparison
  {
    get
    {
      usage.Guard(FSharpOption<string>.Some(descriptor));
      return fileProvider.Comparison;
    }
  }

  FileProviderInfo IFileProvider.Info
  {
    get
    {
      IFileProvider self = this;
      Type type = GetType();
      string name = "Down[" + downPath.item + "]";
      Uri address = self.Address;
      PathComparison comparison = self.Comparison;

      // Null stands for None here, and it stays None unless the root lookup yields a directory.
      FSharpOption<DirectoryInfo> root = null;
      FSharpOption<FileSystemInfo> found = self.TryGet(FileName.NewDirectory(FilePath.NewFilePath("")));

      if (found is not null && found.Value is FileSystemInfo.Directory directory)
        root = FSharpOption<DirectoryInfo>.Some(directory.item);

      // The inner provider's info is nested as the only child, so a chain of down providers
      // reports its whole stack.
      return new FileProviderInfo(
        type,
        name,
        address,
        comparison,
        root,
        FSharpOption<FilePath>.Some(downPath),
        FSharpList<FileProviderInfo>.Cons(fileProvider.Info, FSharpList<FileProviderInfo>.Empty));
    }
  }

  IObservable<FileProviderEvent> IFileProvider.Observe(FilePath path, PathRecursionDepth depth) =>
    Observable.Select(
      fileProvider.Observe(resolveInput(path), depth),
      new Func<FileProviderEvent, FileProviderEvent>(new Closures.ObservedEventMapper(this).Invoke));

  IEnumerable<FileName> IFileProvider.List(FilePath path, PathRecursionDepth depth)
  {
    usage.Guard(FSharpOption<string>.Some(descriptor));

    FSharpFunc<FilePath, FilePath> resolveTarget = new Closures.TargetPathResolver(this);

    return SeqModule.Map<FileName, FileName>(
      new Closures.ListedFileNameMapper(resolveTarget),
      fileProvider.List(resolveInput(path), depth));
  }

  bool IFileProvider.Exists(FileName fileName)
  {
    usage.Guard(FSharpOption<string>.Some(descriptor));
    return fileProvider.Exists(FileNameModule.Map(new Closures.ExistsFileNameMapper(this), fileName));
  }

  FSharpOption<FileSystemInfo> IFileProvider.TryGet(FileName fileName)
  {
    usage.Guard(FSharpOption<string>.Some(descriptor));

    FSharpOption<FileSystemInfo> found =
      fileProvider.TryGet(FileNameModule.Map(new Closures.TryGetFileNameMapper(this), fileName));

    if (found is null)
      return null;

    if (found.Value is FileSystemInfo.Directory directoryInfo)
    {
      // Only the path is rewritten, while fullName, timestamps and parent keep the inner
      // provider's values; for example, downPath a/b and inner path a/b/c.txt come back as c.txt.
      DirectoryInfo directory = directoryInfo.item;

      return FSharpOption<FileSystemInfo>.Some(
        FileSystemInfo.NewDirectory(
          new DirectoryInfo(resolveOutput(directory.path), directory.fullName, directory.lastWriteTime, directory.parent)));
    }

    FileInfo file = ((FileSystemInfo.File)found.Value).item;

    return FSharpOption<FileSystemInfo>.Some(
      FileSystemInfo.NewFile(
        new FileInfo(resolveOutput(file.path), file.fullName, file.length, file.lastWriteTime, file.contentHash)));
  }

  System.IO.Stream IFileProvider.OpenRead(FileName fileName)
  {
    usage.Guard(FSharpOption<string>.Some(descriptor));
    return fileProvider.OpenRead(FileNameModule.Map(new Closures.OpenReadFileNameMapper(this), fileName));
  }

  System.IO.Stream IFileProvider.OpenWrite(FileName fileName)
  {
    usage.Guard(FSharpOption<string>.Some(descriptor));
    return fileProvider.OpenWrite(FileNameModule.Map(new Closures.OpenWriteFileNameMapper(this), fileName));
  }

  void IFileProvider.Create(FileName fileName)
  {
    usage.Guard(FSharpOption<string>.Some(descriptor));
    fileProvider.Create(FileNameModule.Map(new Closures.CreateFileNameMapper(this), fileName));
  }

  void IFileProvider.Move(FileName sourceFileName, FilePath targetFilePath)
  {
    usage.Guard(FSharpOption<string>.Some(descriptor));

    FileName source = FileNameModule.Map(new Closures.MoveSourceFileNameMapper(this), sourceFileName);
    // The target is a plain path rather than a FileName, so it is joined directly instead of
    // through a closure mapper.
    FilePath target = resolveInput(targetFilePath);

    fileProvider.Move(source, target);
  }

  void IFileProvider.Delete(FileName fileName, PathRecursionDepth recursion)
  {
    usage.Guard(FSharpOption<string>.Some(descriptor));

    FileName resolved = FileNameModule.Map(new Closures.DeleteFileNameMapper(this), fileName);

    fileProvider.Delete(resolved, recursion);
  }

  FSharpOption<IFileProvider> IFileProvider.TryAlias(FileName fileName)
  {
    usage.Guard(FSharpOption<string>.Some(descriptor));

    // Only a directory can be aliased; a file gives None.
    if (!fileName.IsDirectory)
      return null;

    return FSharpOption<IFileProvider>.Some(new DownFileProvider(this, fileName.directoryPath));
  }

  /// <summary>
  /// OptionModule.GetValue throws when TryCombine gives None, so a path that cannot be joined onto
  /// downPath fails the whole call.
  /// </summary>
  internal FilePath resolveInput(FilePath path) => OptionModule.GetValue(downPath.TryCombine(path));

  /// <summary>
  /// Cuts by length only, so it relies on the path starting with downPath; the slash left at the
  /// front after the cut is trimmed away.
  /// </summary>
  internal FilePath resolveOutput(FilePath path) =>
    FilePath.New(new[] { path.item.Substring(downPath.item.Length).TrimStart('/') });
}
