/*
 * Wraps another provider so that file contents are LZ4-compressed on the way in and decompressed
 * on the way out. Every other operation passes straight through to the base provider: lookup,
 * existence, listing, observation, create, delete, move and disposal. Metadata from TryGet
 * therefore describes the compressed bytes the base actually stores. Alias requests are forwarded,
 * and any provider returned is wrapped again so that the aliased subtree is also read and written
 * through LZ4.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using K4os.Compression.LZ4;
using K4os.Compression.LZ4.Streams;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.FileSystem;

/// <summary>
///   Wraps another file provider, transparently converting file contents between LZ4 compressed and raw streams
/// </summary>
[Serializable]
public sealed partial class LZ4FileProvider : IFileProvider
{
    internal IFileProvider baseProvider;
    /// <summary>
    /// Compression level passed to LZ4Stream.Encode for each stream returned by OpenWrite; the
    /// decoding path in OpenRead does not use it.
    /// </summary>
    internal LZ4Level level;

    /// <summary>
    ///   Create a new LZ4FileProvider, wrapping the given base IFileProvider.
    /// </summary>
    public static IFileProvider New(IFileProvider baseFileProvider) => new LZ4FileProvider(baseFileProvider);

    Uri
    IFileProvider.
        Address =>
        baseProvider.Address;

    PathComparison
    IFileProvider.
        Comparison =>
        baseProvider.Comparison;

    /// <summary>
    /// Reports the base provider's root as its own and lists the base's info as its single child,
    /// so a description of a provider chain shows what this layer wraps.
    /// </summary>
    FileProviderInfo
    IFileProvider.
        Info =>
        new(
            GetType(),
            "LZ4",
            ((IFileProvider)this).Address,
            ((IFileProvider)this).Comparison,
            baseProvider.Info.Root,
            null,
            FSharpList<FileProviderInfo>.Cons(baseProvider.Info, FSharpList<FileProviderInfo>.Empty)
        );

    FSharpOption<FileSystemInfo>
    IFileProvider.
        TryGet(FileName fn) =>
        baseProvider.TryGet(fn);

    bool
    IFileProvider.
        Exists(FileName fn) =>
        baseProvider.Exists(fn);

    IObservable<FileProviderEvent>
    IFileProvider.
        Observe(FilePath path, PathRecursionDepth depth) =>
        baseProvider.Observe(path, depth);

    IEnumerable<FileName>
    IFileProvider.
        List(FilePath path, PathRecursionDepth depth) =>
        baseProvider.List(path, depth);


    void
    IFileProvider.
        Create(FileName fn)
    {
        baseProvider.Create(fn);
    }

    void
    IFileProvider.
        Delete(FileName fn, PathRecursionDepth depth)
    {
        baseProvider.Delete(fn, depth);
    }


    /// <summary>
    /// Disposing the wrapper disposes the base provider too, so the wrapper owns the base's
    /// lifetime.
    /// </summary>
    async ValueTask
    IAsyncDisposable.
        DisposeAsync() =>
        await baseProvider.DisposeAsync();

    void
    IFileProvider.
        Move(FileName fn, FilePath path)
    {
        baseProvider.Move(fn, path);
    }



    Stream
    IFileProvider.
        OpenRead(FileName fn)
    {
        var baseStream = baseProvider.OpenRead(fn);

        // If building the decoder throws, the stream already opened by the base would be left
        // open, so it is disposed before the exception is rethrown.
        try
        {
            return LZ4Stream.Decode(baseStream);
        }
        catch
        {
            baseStream.Dispose();

            throw;
        }
    }

    Stream
    IFileProvider.
        OpenWrite(FileName fn)
    {
        var baseStream = baseProvider.OpenWrite(fn);
        // Same cleanup rule as OpenRead: a failed encoder creation disposes the base stream before
        // rethrowing.
        try { return LZ4Stream.Encode(baseStream, level); }
        catch
        {
            baseStream.Dispose();
            throw;
        }
    }

    FSharpOption<IFileProvider>
    IFileProvider.
        TryAlias(FileName fn)
    {
        var fp = baseProvider.TryAlias(fn);
        // A None from the base becomes None here; only an actual alias is wrapped.
        switch(fp) { case null: return null; }
        var aliasedProvider = fp.Value;
        return FSharpOption<IFileProvider>.Some(new LZ4FileProvider(aliasedProvider));
    }
}
