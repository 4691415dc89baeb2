/*
 * Exposes a Git repository opened through LibGit2Sharp as a read-only IFileProvider. Each
 * operation first passes descriptor to usage.Guard, then resolves the requested path from rootRef
 * with Item and works on the GitRef the lookup ends at. List, Exists, TryGet and OpenRead answer
 * from that ref, while Create, OpenWrite, Move and Delete throw NotSupportedException once the
 * guard has run. TryAlias hands out a new provider over the same Repository, rooted at a
 * sub-directory ref, and Observe returns a stream that never emits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Vallavan.Basis;
using Vallavan.Basis.Cleanup;
using LibGit2Sharp;
using Serilog;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Vallavan.FileSystem;

[Serializable]
public sealed partial class GitFileProvider :
  IFileProvider,
  IAsyncDisposable
{
  /// <summary>
  /// TryAlias passes this same Repository instance to each provider it creates rather than opening
  /// the repository again.
  /// </summary>
  internal readonly Repository repository;
  internal readonly string resourcePath;
  internal readonly string descriptor;
  /// <summary>
  /// Checked with descriptor at the start of each operation and driven through disposal by
  /// DisposeAsync.
  /// </summary>
  internal readonly AtomicUsageState<GitFileProvider> usage;
  internal readonly GitRef rootRef;
  /// <summary>
  /// Returned as-is by Address.
  /// </summary>
  internal readonly Uri addresss;

  public static GitFileProvider New(FilePath path)
  {
    // Relative paths are rejected before LibGit2Sharp is touched, e.g. "repo" fails here while
    // "/work/repo" goes on to the validity check.
    if (!System.IO.Path.IsPathRooted(path.item))
    {
      throw new Exception(
        $"Expected git path to be rooted : \"{path.item}\".");
    }
    // Validity is tested before any Repository is created, so a directory that is not a repository
    // fails here with its path in the message.
    if (!Repository.IsValid(path.item))
    {
      throw new Exception(
        $"Expected git path to be valid repoitory: \"{path.item}\".");
    }
    var repository = new Repository(path.item);
    {
    return new GitFileProvider(
      repository,
      default); // Only root reference
    }
  }

  /// <summary>
  /// Disposal runs through usage with a callback built from this provider; the cleanup itself lives
  /// in that closure.
  /// </summary>
  ValueTask IAsyncDisposable.DisposeAsync() =>
    usage.DisposeAsync(
      new Closures.GitFileListing.DisposeCallback(this),
      default);

  Uri IFileProvider.Address => this.addresss;

  PathComparison IFileProvider.Comparison =>
    PathComparison.CaseSensitive;

  /// <summary>
  /// The root is read through TryGet, so building Info passes through the same guard as the other
  /// operations.
  /// </summary>
  FileProviderInfo IFileProvider.Info =>
    new(
      GetType(),
      $"Git[{this.resourcePath}]",
      ((IFileProvider)this).Address,
      ((IFileProvider)this).Comparison,
      ((IFileProvider)this).TryGet(
        FileName.NewDirectory(FilePath.NewFilePath("")))?.Value is
        FileSystemInfo.Directory g ?
        FSharpOption<DirectoryInfo>.Some(g.item) :
        default,
      default,
      FSharpList<FileProviderInfo>.Empty);

  IObservable<FileProviderEvent>
    IFileProvider.Observe(FilePath _path, PathRecursionDepth _recursion)
    {
      return Observable.Never<FileProviderEvent>();
    }

  IEnumerable<FileName> IFileProvider.List(
    FilePath path,
    PathRecursionDepth recursion)
  {
    {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    var g = this.rootRef.Item(path);
    {
      // Lookup outcomes map to a start location: a _Context result lists from the empty path at
      // rootRef, a Path result lists from the found file path and the last ref reached, and
      // anything else yields an empty sequence, so a path that does not resolve lists as nothing
      // rather than throwing.
      var
        location =
          g is
          GitLookupResult._Context ?
            ((FilePath _0, GitRef _1)?)
            ((FilePath.NewFilePath(""), this.rootRef)) :
          g is GitLookupResult.Path ?
            ((FilePath _0, GitRef _1)?)
            ((g.TryFilePath.Value, g.LastRef)) :
            null;
      return
        location is null ?
        Enumerable.Empty<FileName>() :
        Closures.GitFileListing.Items(
          recursion,
          this,
          Closures.GitFileListing.Location(
            location.Value._0,
            location.Value._1));
    }
    }
  }

  bool IFileProvider.Exists(FileName fileName)
  {
    {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    // A name exists only if its ref is found and the ref's kind matches the tag; asking for
    // directory "a" when "a" is a file returns false.
    return
      this.rootRef.Item(fileName.Path).TryLast?.Value is GitRef g ?
        (g.IsFile == (fileName.Tag == FileName.Tags.File)) :
        false;
    }
  }

  void IFileProvider.Create(FileName _fileName)
  {
    {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    throw new NotSupportedException("Create not supported.");
    }
  }

  FSharpOption<FileSystemInfo> IFileProvider.TryGet(FileName fileName)
  {
    {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    // Unlike Exists, the tag is not compared here; the found ref builds the info from the
    // requested name, and null is the F# None for a path that does not resolve.
    return
      this.rootRef.Item(fileName.Path).TryLast is { Value: GitRef g } ?
        FSharpOption<FileSystemInfo>.Some(g.CreateFileInfo(fileName)) :
        null;
    }
  }

  System.IO.Stream IFileProvider.OpenRead(FileName fileName)
  {
    {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    // Directory names are rejected before any lookup, so a directory tag throws even when that
    // path exists.
    if (fileName.Tag != FileName.Tags.File)
    {
      throw new Exception(
        $"Cannot open stream from directory {fileName.Name}");
    }
    return
      this.rootRef.Item(fileName.Path).TryLast is { Value: GitRef g } ?
        g.TryOpenRead() :
        throw new Exception(
          $"Could not find Git reference for file {fileName.Name}");
    }
  }

  System.IO.Stream IFileProvider.OpenWrite(FileName _fileName)
  {
    {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    throw new NotSupportedException(
      "Git file provider does not support writable streams.");
    }
  }

  void
    IFileProvider.Move(FileName _sourceFileName, FilePath _targetFilePath)
  {
    {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    throw new NotSupportedException(
      "Git file provider does not support moving files.");
    }
  }

  void IFileProvider.Delete(
    FileName _fileName,
    PathRecursionDepth _recursion)
  {
    {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    throw new NotSupportedException(
      "Cannot delete in Git repository.");
    }
  }

  FSharpOption<IFileProvider> IFileProvider.TryAlias(FileName fileName)
  {
    {
    this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
    // Only directory names can be aliased; a file name, or a directory whose path does not
    // resolve, gives None.
    if (fileName.Tag == FileName.Tags.Directory)
    {   
      return
        this.rootRef.Item(fileName.Path).TryLast is { Value: GitRef g } ?
          FSharpOption<IFileProvider>.Some(
            new GitFileProvider(
              this.repository,
              FSharpOption<GitRef>.Some(g))) :
          null;
    }
    return null;
    }
  }
}
