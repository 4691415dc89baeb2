/*
 * Stands for a provider with no content: only the root directory exists, listings are empty,
 * lookups find nothing and each read or change throws NotSupportedException. One shared instance
 * is exposed through Singleton, and since every member is an explicit interface implementation it
 * is used through IFileProvider. Each file operation first passes descriptor to usage.Guard;
 * Observe and the descriptive properties skip it. Observe returns a stream that never emits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Vallavan.Basis;
using Vallavan.Basis.Cleanup;
using Serilog;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Vallavan.FileSystem;

[Serializable]
public sealed class NullFileProvider :
  IFileProvider,
  IAsyncDisposable
{
  /// <summary>
  /// Singleton hands out one instance, so this usage state is shared by every caller that holds it.
  /// </summary>
  internal readonly AtomicUsageState<NullFileProvider> usage =
    new();
  internal readonly string descriptor =
    "[file provider :type \"Null\"]";

  /// <summary>
  /// Created once with the type; Singleton returns this same instance on every read.
  /// </summary>
  internal static readonly IFileProvider singleton =
    new NullFileProvider();
  public static IFileProvider Singleton => singleton;

  /// <summary>
  /// Disposal passes a shared static callback, since the provider holds nothing besides its usage
  /// state and descriptor.
  /// </summary>
  ValueTask IAsyncDisposable.DisposeAsync() =>
    usage.DisposeAsync(
      Closures.StaticInitializers.CompletedTaskFunc.Instance,
      default);

  /// <summary>
  /// A new Uri is built on each read, always with the same value.
  /// </summary>
  Uri IFileProvider.Address => new("dev://null");

  PathComparison IFileProvider.Comparison =>
    PathComparison.CaseInsensitive;

  /// <summary>
  /// Passes default for the root directory rather than calling TryGet, which would find nothing
  /// even though Exists reports the root.
  /// </summary>
  FileProviderInfo IFileProvider.Info =>
    new(
      GetType(),
      "Null",
      ((IFileProvider)this).Address,
      ((IFileProvider)this).Comparison,
      default,
      default,
      FSharpList<FileProviderInfo>.Empty);

  IObservable<FileProviderEvent>
    IFileProvider.Observe(FilePath _path, PathRecursionDepth _recursion)
    {
      return Observable.Never<FileProviderEvent>();
    }

  bool IFileProvider.Exists(FileName fileName)
  {
    {
      this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
      // Root directory always exists.
      if (fileName.Tag == FileName.Tags.Directory &&
          string.Equals(fileName.Path.item, ""))
      {
        return true;
      }
      // Anything else is absent: a file with the empty path, or a directory such as "a", gives
      // false.
      return false;
    }
  }

  IEnumerable<FileName>
    IFileProvider.List(FilePath _path, PathRecursionDepth _recursion)
  {
    {
      this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
      // No children
      return Enumerable.Empty<FileName>();
    }
  }

  FSharpOption<FileSystemInfo> IFileProvider.TryGet(FileName _fileName)
  {
    {
      this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
      // null is the F# None, returned even for the root directory that Exists reports as present.
      return null;
    }
  }

  System.IO.Stream IFileProvider.OpenRead(FileName _fileName)
  {
    {
      this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
      throw new NotSupportedException("OpenRead not supported.");
    }
  }

  System.IO.Stream IFileProvider.OpenWrite(FileName _fileName)
  {
    {
      this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
      throw new NotSupportedException("OpenWrite not supported.");
    }
  }

  void IFileProvider.Create(FileName _fileName)
  {
    {
      this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
      throw new NotSupportedException("Create not supported.");
    }
  }

  void IFileProvider.Move(FileName _sourceFileName, FilePath _targetFilePath)
  {
    {
      this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
      throw new NotSupportedException("Move not supported.");
    }
  }

  void IFileProvider.Delete(FileName _fileName, PathRecursionDepth _recursion)
  {
    {
      this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
      throw new NotSupportedException("Delete not supported.");
    }
  }

  FSharpOption<IFileProvider> IFileProvider.TryAlias(FileName _fileName)
  {
    {
      this.usage.Guard(FSharpOption<string>.Some(this.descriptor));
      // No name can be aliased, so every call gives None.
      return null;
    }
  }
}
