/*
 * Presents another provider as if it were mounted at upPath, turning outer paths into inner ones
 * by removing the mount prefix. A path at or below the mount is forwarded with its remainder. A
 * path above the mount sees the chain of folders leading down to it; these exist only in this view
 * and are made up by Exists, TryGet and List. Event streams and listings from such a path reach
 * the mounted entries only when the requested depth passes those folders. Any other path yields
 * nothing for queries and throws FileNotFoundException for operations. Every call first guards the
 * usage state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Basis.Cleanup;
using Vallavan.FileSystem;

namespace Vallavan.FileSystem
{
  /// A provider mounted at a path: its entries appear below <c>upPath</c>, and the folders down to the mount are listed too.
  [Serializable]
  public sealed class UpFileProvider : IFileProvider, IAsyncDisposable
  {
    internal IFileProvider fileProvider;
    internal FilePath upPath;
    internal string descriptor;
    internal AtomicUsageState<UpFileProvider> usage;

    /// <summary>
    /// The constructor is private; callers go through New, which returns the interface type.
    /// </summary>
    UpFileProvider(IFileProvider fileProvider, FilePath upPath)
    {
      this.fileProvider = fileProvider;
      this.upPath = upPath;
      descriptor = "[file provider :type \"Up\" :path \"" + upPath.item + "\"]";
      usage = new AtomicUsageState<UpFileProvider>();
    }

    public static IFileProvider New(IFileProvider fileProvider, FilePath path) => new UpFileProvider(fileProvider, path);

    /// <summary>
    /// The usage state is handed a function whose task awaits the mounted provider's own
    /// DisposeAsync.
    /// </summary>
    ValueTask IAsyncDisposable.DisposeAsync() => usage.DisposeAsync(new Closures.UpFileProviderHelpers.AwaitResolveFunc(this), null);

    Uri IFileProvider.Address => fileProvider.Address;

    PathComparison IFileProvider.Comparison => fileProvider.Comparison;

    FileProviderInfo IFileProvider.Info
    {
      get
      {
        IFileProvider self = this;
        // The directory info comes from this view's own TryGet on the empty path. For a non-empty
        // mount that is a made-up folder carrying the mounted root's last write time.
        return new FileProviderInfo(
          GetType(),
          "Up[" + upPath.item + "]",
          self.Address,
          self.Comparison,
          self.TryGet(FileName.NewDirectory(FilePath.Empty)) is { Value: FileSystemInfo.Directory directory } ? FSharpOption<DirectoryInfo>.Some(directory.item) : null,
          FSharpOption<FilePath>.Some(upPath),
          FSharpList<FileProviderInfo>.Cons(fileProvider.Info, FSharpList<FileProviderInfo>.Empty));
      }
    }

    IObservable<FileProviderEvent> IFileProvider.Observe(FilePath path, PathRecursionDepth depth)
    {
      usage.Guard(FSharpOption<string>.Some(descriptor));
      var mapper = new Closures.UpFileProviderHelpers.MapPathEventMapper(this);
      // A path at or below the mount observes the matching inner path at the same depth.
      if (tryInnerPath(path) is { } inner)
        return fileProvider.Observe(inner.Value, depth).Select(mapper.Invoke);
      // For a path above the mount, the inner root is observed only when the depth reaches past
      // the folders in between. With mount "a/b/c", path "a" and DownTo 3, two folders are passed,
      // so the inner root is observed at DownTo 1.
      if (mountFolders(path) is { } folders && below(depth, folders.Length) is { } rest)
        return fileProvider.Observe(FilePath.Empty, rest.Value).Select(mapper.Invoke);
      // A path neither under nor above the mount, or a depth too shallow to reach it, gives an
      // empty stream.
      return Observable.Empty<FileProviderEvent>();
    }

    IEnumerable<FileName> IFileProvider.List(FilePath path, PathRecursionDepth depth)
    {
      usage.Guard(FSharpOption<string>.Some(descriptor));
      // Nothing is checked until enumeration begins; GenerateNext does the work lazily.
      return new Closures.UpFileProviderHelpers.ListEntriesRecursive(this, path, depth, null, null, 0, default);
    }

    bool IFileProvider.Exists(FileName fileName)
    {
      usage.Guard(FSharpOption<string>.Some(descriptor));
      if (tryInnerPath(fileName.Path) is { } inner)
        return fileProvider.Exists(fileName.With(inner.Value));
      // Outside the mount, only the folders on the way down to it exist. A file name there, or any
      // path not above the mount, gives false.
      return fileName.IsDirectory && mountFolders(fileName.Path) is not null;
    }

    FSharpOption<FileSystemInfo> IFileProvider.TryGet(FileName fileName)
    {
      usage.Guard(FSharpOption<string>.Some(descriptor));
      if (tryInnerPath(fileName.Path) is { } inner)
        return Closures.UpFileProviderHelpers.TryGetResolvedInfo(this, fileName.With(inner.Value));
      // A folder above the mount is reported only when the mounted root itself is a directory, and
      // it takes that root's last write time.
      if (fileName.IsDirectory && mountFolders(fileName.Path) is not null
          && fileProvider.TryGet(FileName.NewDirectory(FilePath.Empty)) is { Value: FileSystemInfo.Directory mount })
        return FSharpOption<FileSystemInfo>.Some(FileSystemInfo.NewDirectory(new DirectoryInfo(fileName.Path, null, mount.item.lastWriteTime, null)));
      return null;
    }

    System.IO.Stream IFileProvider.OpenRead(FileName fileName)
    {
      usage.Guard(FSharpOption<string>.Some(descriptor));
      return fileProvider.OpenRead(innerName(fileName));
    }

    System.IO.Stream IFileProvider.OpenWrite(FileName fileName)
    {
      usage.Guard(FSharpOption<string>.Some(descriptor));
      return fileProvider.OpenWrite(innerName(fileName));
    }

    void IFileProvider.Create(FileName fileName)
    {
      usage.Guard(FSharpOption<string>.Some(descriptor));
      fileProvider.Create(innerName(fileName));
    }

    void IFileProvider.Move(FileName sourceFileName, FilePath targetFilePath)
    {
      usage.Guard(FSharpOption<string>.Some(descriptor));
      // The target is translated with the source's name kind, so it too must lie under the mount,
      // or the call throws before the inner move.
      fileProvider.Move(innerName(sourceFileName), innerName(sourceFileName.With(targetFilePath)).Path);
    }

    void IFileProvider.Delete(FileName fileName, PathRecursionDepth depth)
    {
      usage.Guard(FSharpOption<string>.Some(descriptor));
      fileProvider.Delete(innerName(fileName), depth);
    }

    FSharpOption<IFileProvider> IFileProvider.TryAlias(FileName fileName)
    {
      usage.Guard(FSharpOption<string>.Some(descriptor));
      // Any directory name gives an alias, even one outside the mount; file names give None.
      return fileName.IsDirectory ? FSharpOption<IFileProvider>.Some(new DownFileProvider(this, fileName.Path)) : null;
    }

    /// The outer path of an inner one.
    internal FilePath resolvePath(FilePath path) => upPath.Combine(path.item);

    /// The inner path of an outer one at or below the mount.
    internal FSharpOption<FilePath> tryInnerPath(FilePath path) => PathRelations.TryBelow(upPath, path, fileProvider.Comparison);

    /// <summary>
    /// Operations cannot act on the made-up folders above the mount, so any path not at or below it
    /// throws FileNotFoundException.
    /// </summary>
    internal FileName innerName(FileName fileName) =>
      tryInnerPath(fileName.Path) is { } inner
        ? fileName.With(inner.Value)
        : throw new System.IO.FileNotFoundException("Path outside the mount at " + upPath.item + ": " + fileName, fileName.Name);

    /// The folders below <paramref name="path"/> down to the mount (the mount last), or null when the mount is not below it.
    internal FilePath[] mountFolders(FilePath path)
    {
      // The roles are swapped, with path as the root and the mount as the path tested, so this
      // succeeds when the mount lies below path. The mount itself gives an empty rest and so null.
      if (PathRelations.TryBelow(path, upPath, fileProvider.Comparison) is not { } rest || rest.Value.IsEmpty)
        return null;
      var names = PathSyntax.PathSegments(rest.Value.item);
      // Each folder is path joined with the first i+1 segments. With path "a" and mount "a/b/c",
      // the segments "b" and "c" give "a/b" and then "a/b/c".
      return names.Select((_, i) => path.Combine(names[..(i + 1)])).ToArray();
    }

    /// The depth left for the mount's entries once <paramref name="levels"/> folders are passed, or None when it does not reach them.
    internal static FSharpOption<PathRecursionDepth> below(PathRecursionDepth depth, int levels) =>
      depth.Tag == 1 ? FSharpOption<PathRecursionDepth>.Some(depth)
      : depth.item >= levels ? FSharpOption<PathRecursionDepth>.Some(PathRecursionDepth.NewDownTo(depth.item - (uint)levels))
      : null;
  }

  /// Where one path lies relative to another.
  internal static class PathRelations
  {
    /// The part of <paramref name="path"/> below <paramref name="root"/> (empty when they are equal), or None when it is not at or below it.
    internal static FSharpOption<FilePath> TryBelow(FilePath root, FilePath path, PathComparison comparison)
    {
      // Trailing slashes are dropped for comparison only; the remainder is cut from the original
      // path. With root "a/b" and path "a/b/c/", the result is "c/".
      var top = root.item.TrimEnd('/');
      var full = path.item.TrimEnd('/');
      // An empty root contains every path, which comes back unchanged.
      if (top.Length == 0)
        return FSharpOption<FilePath>.Some(path);
      if (string.Equals(full, top, comparison.StringComparison))
        return FSharpOption<FilePath>.Some(FilePath.Empty);
      // The separator is required, so root "a/b" does not contain "a/bc".
      return full.StartsWith(top + "/", comparison.StringComparison)
        ? FSharpOption<FilePath>.Some(FilePath.New(path.item[(top.Length + 1)..]))
        : null;
    }
  }
}

namespace Closures
{
  internal static partial class UpFileProviderHelpers
  {
    partial struct AwaitResolveStateMachine
    {
      /// Awaits the dispose of the mounted provider.
      public void MoveNext()
      {
        try
        {
          // Point 0 is the first entry. The inner dispose is started, and if it has not finished,
          // the machine registers to resume at point 1 and returns.
          if (ResumptionPoint == 0)
          {
            // The cast throws InvalidCastException when the mounted provider is not
            // IAsyncDisposable; the catch below turns that into a faulted task.
            awaiter = ((IAsyncDisposable)_.fileProvider).DisposeAsync().GetAwaiter();
            if (!awaiter.IsCompleted)
            {
              ResumptionPoint = 1;
              Data.MethodBuilder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
              return;
            }
          }
          // Reached directly when the dispose finished at once, or on resuming at point 1.
          // GetResult rethrows any failure of the inner dispose.
          awaiter.GetResult();
          Data.MethodBuilder.SetResult(null);
        }
        catch (Exception e)
        {
          // The exception is kept and also set on the builder, so the returned task faults with
          // it.
          savedExn = FSharpOption<Exception>.Some(e);
          Data.MethodBuilder.SetException(e);
        }
      }

      public void SetStateMachine(IAsyncStateMachine machine) => Data.MethodBuilder.SetStateMachine(machine);
    }

    partial class AwaitResolveFunc
    {
      public override Task<Unit> Invoke(Unit unitVar)
      {
        var machine = new AwaitResolveStateMachine { _ = _ };
        machine.Data.MethodBuilder = AsyncTaskMethodBuilder<Unit>.Create();
        // Start runs MoveNext synchronously up to the first await that has not completed; the
        // builder's task is then returned.
        machine.Data.MethodBuilder.Start(ref machine);
        return machine.Data.MethodBuilder.Task;
      }
    }

    partial class ListEntriesRecursive
    {
      /// States: 0 start; 2-3 the folders down to the mount; 1 past them; 4-5 the mounted entries; 6 done.
      public override int GenerateNext(ref IEnumerable<FileName> next)
      {
        // Returns 1 with current set to yield an entry, and 0 when the sequence ends; state
        // records where to resume on the next call.
        switch (state)
        {
          case 0:
            // A path at or below the mount skips the folders and lists the inner path directly.
            if (_.tryInnerPath(path) is { } inner)
            {
              enum0 = mounted(inner.Value, depth);
              state = 4;
              goto case 4;
            }
            if (_.mountFolders(path) is not { } folders)
            {
              state = 6;
              return 0;
            }
            // How many folders are taken: all of them for the Tag 1 depth, otherwise depth+1
            // capped at the folder count. With two folders, DownTo 0 lists only the first.
            @enum = folders.Take(depth.Tag == 1 ? folders.Length : (int)Math.Min(depth.item + 1, (uint)folders.Length))
              .Select(FileName.NewDirectory).GetEnumerator();
            state = 2;
            goto case 2;
          case 2:
          // States 2 and 3 share this code; state 3 marks that an entry was just yielded.
          case 3:
            if (@enum.MoveNext())
            {
              current = @enum.Current;
              state = 3;
              return 1;
            }
            @enum.Dispose();
            @enum = null;
            state = 1;
            goto case 1;
          case 1:
            // mountFolders is computed again here to count the levels. A depth too shallow to
            // reach past them ends the sequence after the folders.
            if (UpFileProvider.below(depth, _.mountFolders(path).Length) is not { } rest)
            {
              state = 6;
              current = default;
              return 0;
            }
            // The inner root is listed with the depth that is left. Two folders and DownTo 2 list
            // both folders and then the inner root at DownTo 0.
            enum0 = mounted(FilePath.Empty, rest.Value);
            state = 4;
            goto case 4;
          case 4:
          case 5:
            if (enum0.MoveNext())
            {
              current = enum0.Current;
              state = 5;
              return 1;
            }
            // The inner enumerator is disposed and cleared as soon as it runs out.
            enum0.Dispose();
            enum0 = null;
            state = 6;
            current = default;
            return 0;
          default:
            return 0;
        }
      }

      /// <summary>
      /// Each inner name is mapped with FileNameModule.Map and a ResolvePathSelector built over the
      /// provider.
      /// </summary>
      IEnumerator<FileName> mounted(FilePath innerPath, PathRecursionDepth innerDepth) =>
        _.fileProvider.List(innerPath, innerDepth).Select(fileName => FileNameModule.Map(new ResolvePathSelector(_), fileName)).GetEnumerator();
    }
  }
}
