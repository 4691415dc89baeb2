/*
 * Maps provider operations onto the local disk under a root folder taken from the options.
 * Opening, creating, moving and deleting each run the same checks in order: the usage guard with
 * the provider's descriptor, the access token for that kind of operation, and the name filter
 * through accepts. Only then is the name resolved to a disk path and System.IO called. The listing
 * helpers enumerate one disk folder lazily, turn each entry into a name relative to the root and
 * keep only accepted ones. Event filtering and conversion are handed to helper closures built over
 * this instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Closures;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;
using Vallavan.Basis;
using Vallavan.Basis.Cleanup;

namespace Vallavan.FileSystem;

/// The settings of a <see cref="PhysicalFileProvider"/>: its root folder, logging, filter, access token, path comparison and event debounce (F# record).
[Serializable]
public sealed record PhysicalFileProviderOptions(
    FilePath Root,
    LogEventLevel LogLevel,
    ILogger Logger,
    FileNameFilter Filter,
    IAccessControlToken AccessToken,
    PathComparison Comparison,
    bool DebounceEvents,
    TimeSpan DebounceInterval);

public sealed partial class PhysicalFileProvider
{
    internal static int InstanceCount;

    public PhysicalFileProvider(PhysicalFileProviderOptions options)
    {
        this.options = options;
        usage = new AtomicUsageState<PhysicalFileProvider>();
        // A directory root longer than one character loses its final character, and the descriptor
        // uses the shortened form. A one-character root is kept as it is.
        root = options.Root.IsDirectory && options.Root.item.Length > 1 ? FilePath.NewFilePath(options.Root.item[..^1]) : options.Root;
        // This descriptor is what the usage guard receives on every operation.
        descriptor = "[file provider :type \"Physical\" :root \"" + root.item + "\"]";
        filter = options.Filter;
        accessToken = options.AccessToken;
        logger = options.Logger;
        comparison = options.Comparison;
    }

    Stream IFileProvider.OpenRead(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        accessToken.Ensure(AccessControl.Read, fileName.Name);
        // A name the filter rejects is reported as missing rather than as refused.
        if (!accepts(fileName))
            throw new FileNotFoundException("File not found " + fileName, fileName.Name);
        return System.IO.File.OpenRead(resolve(fileName.Path.item));
    }

    Stream IFileProvider.OpenWrite(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        accessToken.Ensure(AccessControl.Write, fileName.Name);
        if (!accepts(fileName))
            throw new UnauthorizedAccessException("File not accepted " + fileName);
        // File.Create fails when the parent folder does not exist, so the folders along the path
        // are made first. An existing file is truncated.
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(resolve(fileName.Path.item)));
        return System.IO.File.Create(resolve(fileName.Path.item));
    }

    void IFileProvider.Create(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        accessToken.Ensure(AccessControl.Create, fileName.Name);
        if (!accepts(fileName))
            throw new UnauthorizedAccessException("File not accepted " + fileName);
        // A directory name creates the folder and any missing parents. A file name gets an empty
        // file whose stream is closed at once so no handle stays open; a file that already exists
        // is truncated.
        if (fileName.IsDirectory)
            System.IO.Directory.CreateDirectory(resolve(fileName.Path.item));
        else
            System.IO.File.Create(resolve(fileName.Path.item)).Dispose();
    }

    void IFileProvider.Move(FileName sourceFileName, FilePath targetFilePath)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        accessToken.Ensure(AccessControl.Move, sourceFileName.Name);
        // Only the Move right is checked, and only on the source name, but the filter must accept
        // both the source and the name at the target path.
        if (!accepts(sourceFileName) || !accepts(sourceFileName.With(targetFilePath)))
            throw new UnauthorizedAccessException("File not accepted " + sourceFileName);
        // Whether the source is a directory name picks Directory.Move or File.Move; the target
        // path is used the same way for either.
        if (sourceFileName.IsDirectory)
            System.IO.Directory.Move(resolve(sourceFileName.Path.item), resolve(targetFilePath.item));
        else
            System.IO.File.Move(resolve(sourceFileName.Path.item), resolve(targetFilePath.item));
    }

    /// Deletes a file, or a directory: an empty one at depth DownTo 0, with its contents below that.
    void IFileProvider.Delete(FileName fileName, PathRecursionDepth depth)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        accessToken.Ensure(AccessControl.Delete, fileName.Name);
        // A rejected name is skipped without an error, unlike the other operations.
        if (!accepts(fileName))
            return;
        // Directory.Delete is recursive for the Tag 1 depth case or for DownTo above 0. At DownTo
        // 0, a folder with contents makes Directory.Delete throw IOException.
        if (fileName.IsDirectory)
            System.IO.Directory.Delete(resolve(fileName.Path.item), depth.Tag == 1 || depth.item > 0);
        else
            System.IO.File.Delete(resolve(fileName.Path.item));
    }

    /// <summary>
    /// A lazy chain over one folder, without descending: each disk path has the root stripped, is
    /// parsed into a file name and is then filtered. Nothing is read from disk until the result is
    /// enumerated.
    /// </summary>
    internal IEnumerable<FileName> listFiles(string current) =>
        SeqModule.Filter(new PhysicalFileProviderHelpers.AcceptsFileFilter(this),
            SeqModule.Map(PhysicalFileProviderHelpers.FileNameParser.Instance,
                SeqModule.Map(new PhysicalFileProviderHelpers.StripRootPrefix(this), System.IO.Directory.EnumerateFiles(current))));

    internal IEnumerable<FileName> listDirectory(string current) =>
        SeqModule.Filter(new PhysicalFileProviderHelpers.AcceptsDirectoryFilter(this),
            SeqModule.Map(PhysicalFileProviderHelpers.DirectoryNameParser.Instance,
                SeqModule.Map(new PhysicalFileProviderHelpers.StripRootDirectoryPrefix(this), System.IO.Directory.EnumerateDirectories(current))));

    /// <summary>
    /// Gives the full disk paths of the immediate subfolders, unlike listDirectory, which yields
    /// names relative to the root.
    /// </summary>
    internal IEnumerable<string> listSubDirectories(string current) => System.IO.Directory.EnumerateDirectories(current);

    internal bool acceptsEvent(FileSystemEvent fileSystemEvent) =>
        new PhysicalFileProviderHelpers.PhysicalEventFilter { @this = this }.Invoke(fileSystemEvent);

    internal FileProviderEvent convertOutput(FileSystemEvent fileSystemEvent) =>
        new PhysicalFileProviderHelpers.PhysicalEventMapper { @this = this }.Invoke(fileSystemEvent);
}
