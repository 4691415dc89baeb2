using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LibGit2Sharp;
using Microsoft.FSharp.Core;
using Vallavan.Basis.Cleanup;
using Vallavan.FileSystem;

namespace Vallavan.FileSystem
{
  public sealed partial class GitFileProvider
  {
    /// A view of the commit at HEAD, or of the folder <paramref name="root"/> of it.
    internal GitFileProvider(Repository repository, FSharpOption<GitRef> root)
    {
      this.repository = repository;
      // A bare repository has no working directory, so its repository path is used instead.
      resourcePath = repository.Info.WorkingDirectory ?? repository.Info.Path;
      descriptor = $"[file provider :type \"Git\" :path \"{resourcePath}\"]";
      usage = new AtomicUsageState<GitFileProvider>();
      // With no root given, the view is the whole tree of the commit at HEAD.
      rootRef = root is null ? new GitRef(repository.Head.Tip, repository.Head.Tip.Tree) : root.Value;
      addresss = new Uri(resourcePath);
    }
  }

  /// A tree or a blob of a commit.
  [Serializable]
  public sealed class GitRef
  {
    internal readonly Commit commit;
    internal readonly GitObject target;

    public GitRef(Commit commit, GitObject target)
    {
      this.commit = commit;
      this.target = target;
    }

    public bool IsFile => target is Blob;

    /// Where <paramref name="path"/> leads below this ref.
    public GitLookupResult Item(FilePath path)
    {
      // An empty path means this ref itself.
      if (path.IsEmpty)
        return new GitLookupResult._Context(this);
      // The tree indexer takes a '/'-separated relative path. The trailing '/' is trimmed so that
      // a directory path such as "src/" finds "src". A blob has no entries, so any path below it
      // gives Missing.
      var entry = target is Tree tree ? tree[path.item.TrimEnd('/')] : null;
      return entry is null ? GitLookupResult.Missing : new GitLookupResult.Path(path, new GitRef(commit, entry.Target));
    }

    /// What a provider tells of this ref at <paramref name="fileName"/>: a blob's size and id, the commit's time.
    public FileSystemInfo CreateFileInfo(FileName fileName) =>
      target is Blob blob
        ? FileSystemInfo.NewFile(new Vallavan.FileSystem.FileInfo(fileName.Path, null, blob.Size, commit.Committer.When, FSharpOption<string>.Some(blob.Sha)))
        : FileSystemInfo.NewDirectory(new Vallavan.FileSystem.DirectoryInfo(fileName.Path, null, commit.Committer.When, null));

    public Stream TryOpenRead() =>
      target is Blob blob ? blob.GetContentStream() : throw new InvalidOperationException("Cannot open a stream on a git tree.");
  }

  /// Where a path leads from a git ref (F# union Context (the ref itself) | Path of FilePath * GitRef | Missing).
  [Serializable]
  public abstract class GitLookupResult
  {
    public sealed class _Context(GitRef item) : GitLookupResult
    {
      public readonly GitRef item = item;
    }

    public sealed class Path(FilePath item1, GitRef item2) : GitLookupResult
    {
      public readonly FilePath item1 = item1;
      public readonly GitRef item2 = item2;
    }

    public sealed class _Missing : GitLookupResult;

    public static GitLookupResult Missing { get; } = new _Missing();

    public FSharpOption<FilePath> TryFilePath => this is Path path ? FSharpOption<FilePath>.Some(path.item1) : null;

    /// <summary>
    /// null for Missing.
    /// </summary>
    public GitRef LastRef => this switch { Path path => path.item2, _Context context => context.item, _ => null };

    public FSharpOption<GitRef> TryLast => LastRef is { } last ? FSharpOption<GitRef>.Some(last) : null;
  }
}

namespace Closures
{
  /// The listing and disposal of a <see cref="GitFileProvider"/>.
  internal static class GitFileListing
  {
    /// Releases the repository.
    internal sealed class DisposeCallback : FSharpFunc<Unit, Task>
    {
      public GitFileProvider _;

      internal DisposeCallback(GitFileProvider _) => this._ = _;

      public override Task Invoke(Unit unitVar)
      {
        // Disposal releases only the repository.
        _.repository.Dispose();
        return Task.CompletedTask;
      }
    }

    internal static (FilePath path, GitRef gitRef) Location(FilePath path, GitRef gitRef) => (path, gitRef);

    /// The entries of the tree at the location, each folder followed by its own down to the depth.
    internal static IEnumerable<FileName> Items(PathRecursionDepth depth, GitFileProvider provider, (FilePath path, GitRef gitRef) location)
    {
      if (location.gitRef.target is not Tree tree)
        yield break;
      foreach (var entry in tree)
      {
        // Usage is checked at every entry, because this lazy listing may run long after List
        // returned.
        provider.usage.Guard(FSharpOption<string>.Some(provider.descriptor));
        var path = location.path.Combine(entry.Name);
        // Every entry that is not a tree counts as a file, including submodule links.
        if (entry.TargetType != TreeEntryTargetType.Tree)
        {
          yield return FileName.NewFile(path);
          continue;
        }
        yield return FileName.NewDirectory(path);
        // A folder is yielded before its contents, and each level down recurses with depth.Up.
        if (depth.Tag == 1 || depth.item > 0)
          foreach (var fileName in Items(depth.Up, provider, Location(path, new GitRef(location.gitRef.commit, entry.Target))))
            yield return fileName;
      }
    }
  }
}
