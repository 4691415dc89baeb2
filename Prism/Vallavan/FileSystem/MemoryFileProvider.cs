/*
 * Serves a read-only IFileProvider over an in-memory tree of MemoryDirectory and MemoryFile
 * objects, and builds such trees as mirrors of other providers. The listing, lookup, read, write
 * and alias members first pass descriptor to usage.Guard; lookups mostly go through resolve, which
 * maps the empty path to rootDir and otherwise calls MemoryEntry.Resolve. Reads return streams
 * from MemoryFile, while write, create, move and delete always throw NotSupportedException, and
 * Observe never emits. TryAlias builds new providers over subdirectories that share the same
 * MemoryDirectory objects, and DisposeAsync runs its work under the gate lock.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Reflection;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Vallavan.Basis;
using Vallavan.Basis.Cleanup;

namespace Vallavan.FileSystem;

/// <summary>
/// In-memory file provider that mirrors another provider's structure.
/// </summary>
public sealed partial class MemoryFileProvider : IFileProvider, IAsyncDisposable
{
    internal MemoryDirectory root;
    internal PathComparison comparison;
    /// <summary>
    /// Guard state checked, with descriptor as its label, at the start of each listing, lookup,
    /// read, write and alias member.
    /// </summary>
    internal AtomicUsageState<MemoryFileProvider> usage;
    internal Lock gate;
    internal MemoryEntry rootDir;
    /// <summary>
    /// Creation time given to the empty directory that TryAlias builds for an unresolved path.
    /// </summary>
    internal DateTimeOffset created;
    internal Uri resource;
    internal string descriptor;

    /// <summary>
    /// Creates an in-memory file provider containing a copy of all available files from another provider.
    /// </summary>
    /// <param name="provider">Source file provider to mirror.</param>
    /// <returns>The in-memory provider with a mirror snapshot of all available files of the source provider.</returns>
    public static FSharpAsync<IFileProvider> MirrorAsync(IFileProvider provider) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<IFileProvider>(new Closures.MemoryFileProviderHelpers.MirrorComputation(provider));

    /// <summary>
    /// Given a provider, returns a mirror with contents from the given subpath.
    /// </summary>
    /// <param name="provider">Source file provider to mirror.</param>
    /// <param name="subpath">Subdirectory to mirror.</param>
    public static FSharpAsync<IFileProvider> MirrorAsync(IFileProvider provider, FilePath subpath)
    {
        // An empty subpath mirrors the whole provider; otherwise DownProvider narrows the source
        // first, so the mirror's root is that subdirectory.
        if (subpath.item == "")
        {
            return MirrorAsync(provider);
        }

        return MirrorAsync(IFileProviderExtensions2.DownProvider(provider, subpath));
    }

    public static IFileProvider New(MemoryDirectory root, PathComparison comparison) =>
        new MemoryFileProvider(root, comparison);

    /// <summary>
    /// Runs the dispose computation through newLock on gate.
    /// </summary>
    ValueTask IAsyncDisposable.DisposeAsync() =>
        DefaultValueOperators.newLock<ValueTask>(gate, new Closures.MemoryFileProviderHelpers.DisposeLockComputation(this));

    Uri IFileProvider.Address => resource;

    PathComparison IFileProvider.Comparison => comparison;

    /// <summary>
    /// Returns an observable that never emits, whatever the path or depth.
    /// </summary>
    IObservable<FileProviderEvent> IFileProvider.Observe(FilePath _path, PathRecursionDepth _recursion) => Observable.Never<FileProviderEvent>();

    /// <summary>
    /// The root is looked up with an empty directory name, and its DirectoryInfo is included only
    /// when that lookup yields a directory.
    /// </summary>
    FileProviderInfo IFileProvider.Info => new FileProviderInfo(GetType(), "Memory", ((IFileProvider)this).Address, ((IFileProvider)this).Comparison, ((IFileProvider)this).TryGet(FileName.NewDirectory(FilePath.NewFilePath(""))) switch
    {
        { Value: FileSystemInfo.Directory dirInfo } => FSharpOption<DirectoryInfo>.Some(dirInfo.item),
        _ => null
    }, null, FSharpList<FileProviderInfo>.Empty);

    // IFileProvider interface implementation

    IEnumerable<FileName> IFileProvider.List(FilePath path, PathRecursionDepth recursion)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        // An unresolved path lists nothing instead of throwing: resolve returns null (F# None), so
        // ?. skips Enumerate and the empty collection is used.
        return resolve(path)?.Value.Enumerate(recursion) ?? [];
    }

    bool IFileProvider.Exists(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        // Ignores whether fileName names a file or a directory; any entry at the path counts,
        // unlike TryGet.
        return resolve(fileName.Path) is not null;
    }

    FSharpOption<FileSystemInfo> IFileProvider.TryGet(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        // The entry's kind must match the request: asking for file "a" when "a" is a directory
        // gives None, and asking for directory "a" when it is a file does the same.
        return resolve(fileName.Path) is { } path && path.Value.HasFile == fileName.IsFile ?
            FSharpOption<FileSystemInfo>.Some(path.Value.Info)
            : FSharpOption<FileSystemInfo>.None;
    }

    Stream IFileProvider.OpenRead(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        // Directory names fail before any lookup; a file name that does not resolve under root
        // throws with its Name.
        return fileName.IsFile
            ? (root.Resolve(fileName) ?? throw new Exception($"Could not resolve file {fileName.Name}")).Value.TryOpenRead
            : throw new Exception($"Cannot open read strom from directory {fileName.Name}");
    }

    Stream IFileProvider.OpenWrite(FileName _fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        throw new NotSupportedException("Write not supported.");
    }

    void IFileProvider.Create(FileName _fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        throw new NotSupportedException("Create not supported.");
    }

    void IFileProvider.Move(FileName _fileName, FilePath _path)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        throw new NotSupportedException("Move not supported.");
    }

    void IFileProvider.Delete(FileName _fileName, PathRecursionDepth _recursion)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        throw new NotSupportedException("Delete not supported.");
    }

    FSharpOption<IFileProvider> IFileProvider.TryAlias(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        // A missing path yields a provider over a fresh empty directory named with the empty
        // string; a directory yields a provider sharing that MemoryDirectory and this comparison;
        // a file yields null, which is F# None.
        return rootDir.Resolve(fileName.Path) switch
        {
            null => FSharpOption<IFileProvider>.Some(new MemoryFileProvider(new MemoryDirectory("", created, comparison), comparison)),
            { Value: MemoryEntry.Directory a } => FSharpOption<IFileProvider>.Some(new MemoryFileProvider(a.dir, comparison)),
            _ => null
        };
    }

    /// <summary>
    /// The empty path maps straight to rootDir without splitting it into segments; any other path
    /// is resolved from rootDir.
    /// </summary>
    internal FSharpOption<MemoryEntry> resolve(FilePath path) =>
        path.item == "" ? FSharpOption<MemoryEntry>.Some(rootDir) : rootDir.Resolve(path);
}
