/*
 * Exposes a directory on the local disk as a provider rooted at a fixed path, mapping
 * provider-relative names to physical paths under that root. Operations that take a name follow
 * the same order: the usage guard, an access-token read check, the name filter, and then System.IO
 * calls on the resolved path. Every resolution goes through validateResolvedPath, which throws if
 * the combined path falls outside the root. Aliasing a directory builds a new provider with the
 * same options rooted at that subdirectory. Observation wraps a file system watcher on the
 * resolved path.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Serilog;

namespace Vallavan.FileSystem;

using Vallavan.Basis.Cleanup;

using Vallavan.Basis;
using Vallavan.Basis.Collections;
using Vallavan.FileSystem.Internal;
using DateTimeOffset = System.DateTimeOffset;
using Trace = Vallavan.Basis.Trace<PhysicalFileProvider>;

/// <summary>
///   Represents an <see cref="IFileProvider"/> that delegates to the <see cref="System.IO"/> API.
/// </summary>
[Serializable]
public sealed partial class PhysicalFileProvider : IFileProvider
{
    /// <summary>
    /// Kept whole so TryAlias can copy it for a sub-provider and Observe can read the debounce
    /// settings.
    /// </summary>
    internal PhysicalFileProviderOptions options;
    internal static Trace trace;
    internal AtomicUsageState<PhysicalFileProvider> usage;
    internal string descriptor;
    internal FilePath root;
    internal FileNameFilter filter;
    /// <summary>
    /// Asked for read access by Exists, List and TryGet before any filtering or disk access.
    /// </summary>
    internal IAccessControlToken accessToken;
    internal ILogger logger;
    internal PathComparison comparison;

    /// <summary>
    ///   Creates a new <see cref="PhysicalFileProvider"/> with the given <paramref name="options"/>.
    /// </summary>
    public static IFileProvider New(PhysicalFileProviderOptions options) => new PhysicalFileProvider(options);

    /// <summary>
    ///   Gets the provider's root.
    /// </summary>
    public FilePath Root => root;

    /// <summary>
    ///   Converts the given provider path to a physical file system path.
    /// </summary>
    public FilePath ToPhysical(FilePath path) => ResolveRootedPath(path);

    async ValueTask
    IAsyncDisposable.
        DisposeAsync() =>
        await usage.DisposeAsync(FSharpFunc<Unit, Task<Unit>>.FromConverter(_ => Task.FromResult<Unit>(null)), null);

    Uri
    IFileProvider.
        Address =>
        new("file:///"+root.item);

    PathComparison
    IFileProvider.
        Comparison =>
        comparison;

    /// <summary>
    /// Root is filled by looking up the empty directory name through TryGet, so it is null when the
    /// root directory is missing or rejected by the filter.
    /// </summary>
    FileProviderInfo
    IFileProvider.
        Info =>
        new(
            GetType(),
            "Physical["+root.item+"]",
            ((IFileProvider)this).Address,
            ((IFileProvider)this).Comparison,
            ((IFileProvider)this).TryGet(FileName.NewDirectory(FilePath.NewFilePath("")))
                is { Value: FileSystemInfo.Directory directory }
                ? FSharpOption<DirectoryInfo>.Some(directory.item)
                : null,
            null,
            FSharpList<FileProviderInfo>.Empty
        );

    IObservable<FileProviderEvent>
    IFileProvider.
        Observe(FilePath path, PathRecursionDepth recursion)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        // A directory that does not exist, or that the filter rejects, produces an empty sequence
        // that completes at once instead of starting a watcher.
        if (((IFileProvider)this).Exists(FileName.NewDirectory(path)))
        {
            // Events come from the physical path after root validation, debounced as the options
            // say, and are converted to provider events by convertOutput.
            return
                FileSystemObservable
                    .Create(ResolveRootedPath(path), recursion, options.DebounceEvents, options.DebounceInterval)
                    .TakeWhile(new Func<FileSystemEvent, bool>(this.acceptsEvent))
                    .Select(new Func<FileSystemEvent, FileProviderEvent>(this.convertOutput));
        }
        else
        {
            return Observable.Empty<FileProviderEvent>();
        }
    }

    bool
    IFileProvider.
        Exists(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        // The access check runs before the filter, so it applies even to names the filter would
        // reject.
        accessToken.Ensure(AccessControl.Read, fileName.Name);

        if (this.accepts(fileName))
        {
            // A directory name is checked with Directory.Exists and a file name with File.Exists,
            // so a directory name that points at a regular file returns false.
            if (fileName.IsDirectory)
            {
                return System.IO.Directory.Exists(this.resolve(fileName._directoryPath.item));
            }

            return System.IO.File.Exists(this.resolve(fileName._filePath.item));
        }
        else
        {
            return false;
        }
    }

    IEnumerable<FileName>
    IFileProvider.
        List(FilePath path, PathRecursionDepth depth)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        accessToken.Ensure(AccessControl.Read, path.item);

        // The path is resolved and validated eagerly as an argument, so a path escaping the root
        // throws here rather than on first enumeration.
        return new Closures.PhysicalFileProviderHelpers.PhysicalFileNameEnumerable(this, depth, this, this.resolve(path.item), default, null, null, null, 0, default);

        IEnumerable<FileName>
        list(string current)
        {
            if(this.accepts(FileName.NewDirectory(this.resolveOutput(FilePath.NewFilePath(current)))))
            {
                yield return FileName.NewDirectory(FilePath.NewFilePath(current));

                foreach (var fn in this.listDirectory(current))

                    yield return fn;

                foreach (var fn in this.listFiles(current))

                    if(this.accepts(fn))

                        yield return fn;

                if (depth.Tag == 1 || depth.item > 0)
                {
                    foreach (var f in this.listSubDirectories(current))

                        foreach (var x in list(f))

                            yield return x;
                }
            }
        }
    }

    FSharpOption<FileSystemInfo>
    IFileProvider.
        TryGet(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        accessToken.Ensure(AccessControl.Read, fileName.Name);

        if (this.accepts(fileName))
        {
            if (fileName.IsFile)
            {
                var filePath = fileName._filePath;

                var fileInfo = new System.IO.FileInfo(this.resolve(filePath.item));

                if(fileInfo.Exists)
                {
                    // Records the provider-relative path, the physical full path, the size in
                    // bytes and the last write time.
                    var f =
                        new FileInfo(
                            filePath,
                            FSharpOption<FilePath>.Some(FilePath.New(new[] { fileInfo.FullName })),
                            fileInfo.Length,
                            new DateTimeOffset(fileInfo.LastWriteTime),
                            null
                        );

                    return FSharpOption<FileSystemInfo>.Some(FileSystemInfo.NewFile(f));
                }

                // A missing file yields None rather than an exception; the directory branch below
                // does the same.
                return null;
            }
            else
            {
                var directoryPath = fileName._directoryPath;

                var directoryInfo = new System.IO.DirectoryInfo(this.resolve(directoryPath.item));

                if(directoryInfo.Exists)
                {
                    var d =
                        new DirectoryInfo(
                            directoryPath,
                            FSharpOption<FilePath>.Some(FilePath.New(new[] { directoryInfo.FullName })),
                            new DateTimeOffset(directoryInfo.LastWriteTime),
                            null
                        );

                    return FSharpOption<FileSystemInfo>.Some(FileSystemInfo.NewDirectory(d));
                }

                return null;
            }
        }
        else
        {
            return null;
        }
    }


    FSharpOption<IFileProvider>
    IFileProvider.
        TryAlias(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        if (this.accepts(fileName))
        {
            // Only directory names can be aliased; a file name yields None.
            switch (fileName.IsFile)
            {
                case true:
                    return null;
            }

            var path = fileName._directoryPath;

            FSharpOption<IFileProvider> aliasedProvider;

            try
            {
                // Every option is copied except the root, which becomes the validated physical
                // subdirectory, so the new provider sees only that subtree.
                var aliasedOptions =
                    new PhysicalFileProviderOptions(
                        this.ResolveRootedPath(path),
                        options.LogLevel,
                        options.Logger,
                        options.Filter,
                        options.AccessToken,
                        options.Comparison,
                        options.DebounceEvents,
                        options.DebounceInterval
                    );

                aliasedProvider = FSharpOption<IFileProvider>.Some(new PhysicalFileProvider(aliasedOptions));
            }
            catch (Exception e0)
            {
                // A failure while constructing the sub-provider is logged as a warning and
                // reported as None instead of propagating.
                logger.
                    Warning(e0, "TryAlias failure for root {root} with alias {alias}.", root.item, fileName.Name);
                aliasedProvider = null;
            }

            return aliasedProvider;
        }
        else
        {
            return null;
        }
    }

    internal void
    validateResolvedPath(string path)
    {
        // Prefix matching follows the provider's own case sensitivity.
        var comparisonType =
            comparison.IsCaseInsensitive
                ? StringComparison.OrdinalIgnoreCase
                : StringComparison.Ordinal;

        static bool isSeparator(char c) =>
            c == System.IO.Path.DirectorySeparatorChar || c == System.IO.Path.AltDirectorySeparatorChar;

        // A matching prefix alone is not enough. With root "/srv/data", "/srv/database" shares the
        // prefix but the next character is 'b', not a separator, so it is rejected, while
        // "/srv/data/x" and "/srv/data" itself pass. If the root text already ends in a separator,
        // any path starting with it passes.
        if (path.StartsWith(root.item, comparisonType) &&
            (path.Length == root.item.Length ||
             isSeparator(path[root.item.Length]) ||
             (root.item.Length > 0 && isSeparator(root.item[root.item.Length - 1]))))
        { }
        else
        {
            // Logged before throwing, so the escaping path is recorded even if a caller swallows
            // the exception.
            logger.
                Error("Resolved path outside scope of physical file provider:\n{path}", path);
            throw
                new Exception(
                    "Critical error: resolved physical path outside scope of file provider\n  ProviderRoot=" + root.item +
                    "\n   ResolvedPath=" + path
                );
        }
    }

    internal string
    check(string path)
    {
        // Returns its input unchanged after validation, so callers can validate inline inside an
        // expression.
        this.validateResolvedPath(path);

        return path;
    }

    internal string
    resolve(string path)
    {
        // Joins the relative string to the root and validates the result; resolve, and through it
        // check, is used by Exists, TryGet and List before touching the disk.
        return this.check(root.Combine(new[] { path }).item);
    }

    internal FilePath
    ResolveRootedPath(FilePath path)
    {
        ref var root = ref this.root;

        // GetValue throws when TryCombine yields None, so an uncombinable path fails before
        // validation runs.
        var resolvedPath = OptionModule.GetValue(root.TryCombine(path));

        this.validateResolvedPath(resolvedPath.item);
        return resolvedPath;
    }

    internal FilePath
    resolveOutput(FilePath path)
    {
        // Strips the root and one separator character. With root "/srv/data" and path
        // "/srv/data/logs/a.txt", the substring starts at index 10 and gives "logs/a.txt". A path
        // no longer than the root makes Substring throw.
        return FilePath.New(new[] { path.item.Substring(root.item.Length + 1) });
    }

    internal bool
    accepts(FileName fileName)
    {
        // Names this predicate rejects are treated as absent: Exists returns false, and TryGet and
        // TryAlias return None.
        return filter.item.Invoke(fileName);
    }
}
