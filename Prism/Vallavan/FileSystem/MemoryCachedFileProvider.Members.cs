using System;
using System.IO;
using System.Threading;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.Basis.Cleanup;

namespace Vallavan.FileSystem
{
    /// The settings of a <see cref="MemoryCachedFileProvider"/>: the backing provider (<c>Values</c>), logger, cache size limit in bytes and which files are cached (F# record).
    [Serializable]
    public sealed record MemoryCachedFileProviderOptions(IFileProvider Values, ILogger Logger, FSharpOption<long> MaxSize, FileNameFilter Filter);

    /// A cached file: what the backing provider said of it, and its bytes.
    [Serializable]
    public sealed record MemoryCachedFileInfo(FSharpOption<FileSystemInfo> Info, byte[] Memory);

    public sealed partial class MemoryCachedFileProvider
    {
        internal MemoryCachedFileProvider(MemoryCachedFileProviderOptions options)
        {
            this.options = options;
            descriptor = "[file provider :type \"MemoryCached\"]";
            usage = new AtomicUsageState<MemoryCachedFileProvider>();
            gate = new Lock();
            isCacheEnabled = true;
            // With no MaxSize there is no size limit. When there is a limit, MemoryCache rejects
            // entries without a Size, which the factory always sets.
            cache = new MemoryCache(new MemoryCacheOptions { SizeLimit = options.MaxSize is null ? null : options.MaxSize.Value });
        }
    }
}

namespace Closures
{
    using Vallavan.Basis;
    using Vallavan.FileSystem;

    internal static partial class MemoryCacheClosures
    {
        partial class CacheEnabledSetter
        {
            internal CacheEnabledSetter(MemoryCachedFileProvider @this, bool value)
            {
                this.@this = @this;
                this.value = value;
            }
        }

        partial class FileCacheFactory
        {
            /// Reads the file from the backing provider into a new cache entry, sized by its length.
            internal MemoryCachedFileInfo Invoke(ICacheEntry entry)
            {
                // The info is taken before the content, and both come from the backing provider.
                var info = Owner.options.Values.TryGet(fileName);
                var memory = new MemoryStream();
                // The whole file is read into memory before caching, and the source stream is
                // disposed afterwards.
                using (var source = Owner.options.Values.OpenRead(fileName))
                    source.CopyTo(memory);
                var bytes = memory.ToArray();
                // Size is the content's byte count, the same unit as MaxSize.
                entry.Size = bytes.LongLength;
                entry.RegisterPostEvictionCallback(new EvictionCallback(Owner, bytes.LongLength).Invoke);
                // The usage update under the gate and the eviction callback use the same length,
                // so adding and removing usage count the same bytes.
                _ = DefaultValueOperators.newLock(Owner.gate, new AddCacheEntryUsage(Owner, bytes.LongLength));
                Owner.options.Logger.Verbose("Cached {path} ({length} bytes).", fileName.Name, bytes.LongLength);
                return new MemoryCachedFileInfo(info, bytes);
            }
        }
    }
}
