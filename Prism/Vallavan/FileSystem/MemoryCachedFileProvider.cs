/*
 * Wraps a backing file provider held in options.Values and serves reads of accepted file names
 * from an in-memory cache. When caching is on and options.Filter accepts a name, OpenRead gets or
 * creates a cache entry keyed by that FileName and returns a read-only MemoryStream over its
 * bytes. Otherwise it reads straight from the backing provider. Listing and observing always pass
 * through, while Exists and TryGet check the cache first. While caching is on, write, create and
 * move throw, and delete goes to the backing provider and then drops one entry or the whole cache.
 * Toggling, disposal and eviction bookkeeping run under the shared gate via small closure classes.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Vallavan.Basis;
using Closures;
using Microsoft.Extensions.Caching.Memory;

namespace Vallavan.FileSystem
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1001:Types that own disposable fields should be disposable")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1036:Override methods on comparable types")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1044:Properties should not be write only")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1062:Validate arguments of public methods")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1708:Identifiers should differ by more than case")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1710:Identifiers should have correct suffix")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1716:Identifiers should not match keywords")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1508:Avoid dead conditional code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "CA1303:Do not pass literals as localized parameters")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "CA1707:Identifiers should not contain underscores")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles")]
    [Serializable]
    public sealed partial class MemoryCachedFileProvider :
        object, IFileProvider, IAsyncDisposable
    {
        /// <summary>
        /// Supplies the backing provider (Values), the name Filter, the Logger and the optional
        /// MaxSize used throughout this class.
        /// </summary>
        internal MemoryCachedFileProviderOptions options;

        /// <summary>
        /// Passed as Some(descriptor) to usage.Guard at the top of most members, and by ClearCache
        /// and CacheSize as well.
        /// </summary>
        internal string descriptor;

        /// <summary>
        /// Usage state checked by Guard before each guarded operation; its DisposeAsync is handed
        /// the DisposeCacheResources closure during disposal.
        /// </summary>
        internal Basis.Cleanup.AtomicUsageState<MemoryCachedFileProvider> usage;

        /// <summary>
        /// Lock taken through DefaultValueOperators.newLock by the IsCacheEnabled setter, by
        /// DisposeAsync and by EvictionCallback when it shrinks the counters.
        /// </summary>
        internal System.Threading.Lock gate;

        internal bool copyMemory;

        /// <summary>
        /// Running byte total of cached entries. AddCacheEntryUsage grows it, RemoveCacheEntryUsage
        /// shrinks it and ClearCache sets it to zero.
        /// </summary>
        internal long memoryUsage;

        /// <summary>
        /// Entry count kept alongside memoryUsage by the same closures, each adding or subtracting
        /// exactly one.
        /// </summary>
        internal int cacheEntryCount;

        /// <summary>
        /// Chooses between the cache path and plain pass-through in OpenRead and Delete, and makes
        /// OpenWrite, Create and Move throw while true.
        /// </summary>
        internal bool isCacheEnabled;

        /// <summary>
        /// Keyed by FileName. Values are read back through lookup as MemoryCachedFileInfo.
        /// </summary>
        internal MemoryCache cache;

        /// <summary>
        /// Returns the wrapper itself, so callers going through Provider still get caching and the
        /// write restrictions.
        /// </summary>
        public IFileProvider Provider => this;

        public IFileProvider BackingProvider => options.Values;

        /// <summary>
        /// Compact(100) asks MemoryCache to remove 100 percent of its entries. Both counters are
        /// then set to zero directly rather than being left to reach zero through decrements.
        /// </summary>
        public void ClearCache()
        {
            usage.Guard(Microsoft.FSharp.Core.FSharpOption<string>.Some(descriptor));
            cache.Compact(100);
            memoryUsage = 0;
            cacheEntryCount = 0;
            options.Logger.Debug("Cleared memory cache for {fileProvider}.", options.Values.Address);
        }

        /// <summary>
        /// Guarded, but reads memoryUsage without taking gate.
        /// </summary>
        public long CacheSize {
            get {
                usage.Guard(Microsoft.FSharp.Core.FSharpOption<string>.Some(descriptor));
                return memoryUsage;
            }
        }

        /// <summary>
        /// Unlike CacheSize, this getter skips the usage guard.
        /// </summary>
        public int CacheEntryCount => cacheEntryCount;

        /// <summary>
        /// The getter reads the field with no lock. The setter runs CacheEnabledSetter inside gate,
        /// so the compare, flag change and any ClearCache happen together.
        /// </summary>
        public bool IsCacheEnabled {
            get {
                return isCacheEnabled;
            }
            set {
                _ = DefaultValueOperators.newLock(gate, new MemoryCacheClosures.CacheEnabledSetter(this, value));
            }
        }

        public IObservable<FileProviderEvent> Observe(FilePath path, PathRecursionDepth recursion)
        {
            usage.Guard(Microsoft.FSharp.Core.FSharpOption<string>.Some(descriptor));
            return options.Values.Observe(path, recursion);
        }

        /// <summary>
        /// Factory that hands back the new instance typed as the interface.
        /// </summary>
        public static IFileProvider New(MemoryCachedFileProviderOptions options)
        {
            return new MemoryCachedFileProvider(options);
        }

        /// <summary>
        /// Takes gate, then DisposeUsageAsync asks usage to dispose, passing DisposeCacheResources
        /// to release the cache and the backing provider.
        /// </summary>
        ValueTask IAsyncDisposable.DisposeAsync()
        {
            return DefaultValueOperators.newLock(gate, new MemoryCacheClosures.DisposeUsageAsync(this));
        }

        Uri IFileProvider.Address => options.Values.Address;

        PathComparison IFileProvider.Comparison => options.Values.Comparison;

        /// <summary>
        /// Builds the description passed to FileProviderInfo with an F# printf format. A null
        /// MaxSize formats the option itself; otherwise it formats the long value. The root entry
        /// comes from TryGet on a directory name with an empty path. It becomes Some of the
        /// directory item only when that result is a Directory case, and None (null) otherwise. The
        /// child list holds exactly one element, the backing provider's Info.
        /// </summary>
        FileProviderInfo IFileProvider.Info {
            get {
                IFileProvider @this = this;
                return new FileProviderInfo(GetType(), options.MaxSize switch {
                        null => Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<string>(
                            new Microsoft.FSharp.Core.PrintfFormat<string, Microsoft.FSharp.Core.Unit, string, string, Microsoft.FSharp.Core.FSharpOption<long>>(
                                "MemoryCache[Max=%P()]", new object[] { options.MaxSize }, null)),
                        var maxSize => Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<string>(
                            new Microsoft.FSharp.Core.PrintfFormat<string, Microsoft.FSharp.Core.Unit, string, string, long>(
                                "MemoryCache[Max=%P()]", new object[] { maxSize.Value }, null))
                    }, @this.Address, @this.Comparison, @this.TryGet(FileName.NewDirectory(FilePath.NewFilePath(""))) switch {
                        Microsoft.FSharp.Core.FSharpOption<FileSystemInfo> root when root.Value is FileSystemInfo.Directory directory => Microsoft.FSharp.Core.FSharpOption<DirectoryInfo>.Some(directory.item),
                        _ => null
                    }, null, Microsoft.FSharp.Collections.FSharpList<FileProviderInfo>.Cons(options.Values.Info, Microsoft.FSharp.Collections.FSharpList<FileProviderInfo>.Empty));
            }
        }

        /// <summary>
        /// Guards, then calls the public Observe, which guards a second time before delegating.
        /// </summary>
        IObservable<FileProviderEvent> IFileProvider.Observe(FilePath path, PathRecursionDepth recursion)
        {
            usage.Guard(Microsoft.FSharp.Core.FSharpOption<string>.Some(descriptor));
            return Observe(path, recursion);
        }

        /// <summary>
        /// Listing always comes from the backing provider. Cached entries add nothing here.
        /// </summary>
        System.Collections.Generic.IEnumerable<FileName> IFileProvider.List(FilePath path, PathRecursionDepth recursion)
        {
            usage.Guard(Microsoft.FSharp.Core.FSharpOption<string>.Some(descriptor));
            return options.Values.List(path, recursion);
        }

        /// <summary>
        /// A cache hit answers true without touching the backing provider. On a miss the backing
        /// provider decides.
        /// </summary>
        bool IFileProvider.Exists(FileName fileName)
        {
            usage.Guard(Microsoft.FSharp.Core.FSharpOption<string>.Some(descriptor));
            return this.containsKey(fileName) || options.Values.Exists(fileName);
        }

        /// <summary>
        /// An F# None is null, so the typed pattern in the switch matches only a real cached entry,
        /// and its Info is returned. Anything else falls to the backing provider.
        /// </summary>
        Microsoft.FSharp.Core.FSharpOption<FileSystemInfo> IFileProvider.TryGet(FileName fileName)
        {
            usage.Guard(Microsoft.FSharp.Core.FSharpOption<string>.Some(descriptor));
            return this.lookup(fileName) switch {
                Microsoft.FSharp.Core.FSharpOption<MemoryCachedFileInfo> cached => cached.Value.Info,
                _ => options.Values.TryGet(fileName)
            };
        }

        /// <summary>
        /// Three conditions pick the source: caching on, filter accepting the name, then cache
        /// lookup or creation. Failing either of the first two goes to the backing provider.
        /// </summary>
        Stream IFileProvider.OpenRead(FileName fileName)
        {
            usage.Guard(Microsoft.FSharp.Core.FSharpOption<string>.Some(descriptor));
            if (isCacheEnabled) {
                FileNameFilter filter = options.Filter;
                // filter.item is the predicate inside FileNameFilter. Names it rejects are never
                // stored in the cache.
                if (filter.item.Invoke(fileName)) {
                    // The FileCacheFactory closure's Invoke runs only when no entry exists for
                    // this key. An existing entry is reused without rereading the backing file.
                    MemoryCachedFileInfo cached = cache.GetOrCreate<MemoryCachedFileInfo>(
                        fileName,
                        new MemoryCacheClosures.FileCacheFactory(this, fileName).Invoke);
                    // The stream is built with writable set to false over the cached array, so
                    // readers cannot change the bytes that later reads share.
                    MemoryStream result = new MemoryStream(cached.Memory, false) {
                        Position = 0
                    };
                    return result;
                }
            }
            // Logged both for a disabled cache and for a name the filter rejects, not only for an
            // absent entry.
            options.Logger.Verbose("Cache miss for {path}.", fileName.Name);
            return options.Values.OpenRead(fileName);
        }

        /// <summary>
        /// Writes would make cached bytes stale, so they are refused while caching is on and passed
        /// through when it is off.
        /// </summary>
        Stream IFileProvider.OpenWrite(FileName fileName)
        {
            usage.Guard(Microsoft.FSharp.Core.FSharpOption<string>.Some(descriptor));
            if (isCacheEnabled) {
                throw new InvalidOperationException("Create/Update/Delete operations are not supported for this file provider while caching is enabled.");
            }
            else {
                return options.Values.OpenWrite(fileName);
            }
        }

        /// <summary>
        /// Refused while caching is on, for the same staleness reason as OpenWrite.
        /// </summary>
        void IFileProvider.Create(FileName fileName)
        {
            usage.Guard(Microsoft.FSharp.Core.FSharpOption<string>.Some(descriptor));
            if (isCacheEnabled) {
                throw new InvalidOperationException("Create/Update/Delete operations are not supported for this file provider while caching is enabled.");
            }
            else {
                options.Values.Create(fileName);
            }
        }

        /// <summary>
        /// Refused while caching is on, for the same staleness reason as OpenWrite.
        /// </summary>
        void IFileProvider.Move(FileName sourceFileName, FilePath targetFilePath)
        {
            usage.Guard(Microsoft.FSharp.Core.FSharpOption<string>.Some(descriptor));
            if (isCacheEnabled) {
                throw new InvalidOperationException("Create/Update/Delete operations are not supported for this file provider while caching is enabled.");
            }
            else {
                options.Values.Move(sourceFileName, targetFilePath);
            }
        }

        /// <summary>
        /// With caching on, nothing is deleted and the cache is left as is when the backing
        /// provider reports the name missing. With caching off the delete goes straight through
        /// with no existence check.
        /// </summary>
        void IFileProvider.Delete(FileName fileName, PathRecursionDepth depth)
        {
            usage.Guard(Microsoft.FSharp.Core.FSharpOption<string>.Some(descriptor));
            if (isCacheEnabled) {
                // Only a name whose Tag is not 1 can take the single-entry path.
                if (fileName.Tag != 1) {
                    // A single-entry delete needs depth with Tag other than 1 and item 0. For
                    // example, a name with Tag 0 and depth Tag 0, item 0 removes just that key. A
                    // depth item of 2 instead falls through to ClearCache.
                    bool singleEntry = depth.Tag != 1 && depth.item == 0U;
                    if (singleEntry) {
                        if (options.Values.Exists(fileName)) {
                            options.Values.Delete(fileName, depth);
                            cache.Remove(fileName);
                        }
                        return;
                    }
                }
                // Reached for Tag 1 names or deeper depths. Since the delete may cover many cached
                // names, the whole cache is cleared rather than working out which keys are
                // affected.
                if (options.Values.Exists(fileName)) {
                    options.Values.Delete(fileName, depth);
                    ClearCache();
                }
            }
            else {
                options.Values.Delete(fileName, depth);
            }
        }

        /// <summary>
        /// Always answers None (null), so no aliased sub-provider is exposed through this wrapper.
        /// </summary>
        Microsoft.FSharp.Core.FSharpOption<IFileProvider> IFileProvider.TryAlias(FileName fileName)
        {
            usage.Guard(Microsoft.FSharp.Core.FSharpOption<string>.Some(descriptor));
            return null;
        }

        /// <summary>
        /// UnboxGeneric casts the stored object to MemoryCachedFileInfo, so a value of another type
        /// under the key would throw instead of returning None.
        /// </summary>
        internal Microsoft.FSharp.Core.FSharpOption<MemoryCachedFileInfo> lookup<TKey>(TKey key)
        {
            object cacheSet = null;
            return cache.TryGetValue(key, out cacheSet) ? Microsoft.FSharp.Core.FSharpOption<MemoryCachedFileInfo>.Some(Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<MemoryCachedFileInfo>(cacheSet)) : null;
        }

        /// <summary>
        /// True exactly when lookup yields Some.
        /// </summary>
        internal bool containsKey<TKey>(TKey key)
        {
            return this.lookup(key) != null;
        }
    }
}

namespace Vallavan.FileSystem
{
    /// <summary>
    /// Combine(a, b) on a non-composite a gives a new composite whose list begins b, a. Combining
    /// that with c mutates the same instance so its list begins c, b, a. Because an existing
    /// composite is changed in place, every holder of it sees the added provider. New composites
    /// use FileNameFilter.Accept and the address urn:composite.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling")]
    [Microsoft.FSharp.Core.AutoOpen]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static class IFileProviderExtensions3
    {
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        public static IFileProvider Combine(IFileProvider @this, IFileProvider extraFileProvider)
        {
            if (@this is CompositeFileProvider v) {
                v.providers = Microsoft.FSharp.Collections.FSharpList<IFileProvider>.Cons(extraFileProvider, v.providers);
                return @this;
            }
            CompositeFileProvider composite = new CompositeFileProvider(FileNameFilter.Accept, new Uri("urn:composite"));
            composite.providers = Microsoft.FSharp.Collections.FSharpList<IFileProvider>.Cons(@this, composite.providers);
            composite.providers = Microsoft.FSharp.Collections.FSharpList<IFileProvider>.Cons(extraFileProvider, composite.providers);
            return composite;
        }
    }
}
namespace Closures {
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using Vallavan.FileSystem;
    internal static partial class MemoryCacheClosures
    {
        [Serializable]
        internal sealed partial class CacheEnabledSetter : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
        {
            public MemoryCachedFileProvider @this;
            public bool value;
            /// <summary>
            /// Does nothing when the value already matches. Enabling only logs. Disabling logs,
            /// then runs ClearCache while the setter still holds gate. Returns null as the F# unit
            /// value.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unitVar0)
            {
                if (this.value != this.@this.isCacheEnabled) {
                    this.@this.isCacheEnabled = this.value;
                    if (this.@this.isCacheEnabled) {
                        this.@this.options.Logger.Debug(
                            "Enabled memory cache for {fileProvider}.",
                            this.@this.options.Values.Address
                        );
                        return null;
                    }
                    else {
                        this.@this.options.Logger.Debug(
                            "Disabled memory cache {fileProvider}.",
                            this.@this.options.Values.Address
                        ); this.@this.ClearCache();
                        return null;
                    }
                }
                else { return null; }
            }
        }
        /// <summary>
        /// Disposes the cache first, then the backing provider. The explicit cast throws
        /// InvalidCastException if the backing provider does not implement IAsyncDisposable.
        /// </summary>
        [Serializable]
        internal sealed class DisposeCacheResources : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Task>
        {
            public MemoryCachedFileProvider Owner;
            [DebuggerNonUserCode]
            internal DisposeCacheResources(MemoryCachedFileProvider owner)
            {
                this.Owner = owner;
            }
            public override Task Invoke(Microsoft.FSharp.Core.Unit unitVar0)
            {
                return Vallavan.Basis.Cleanup.Dispose.AdHoc(null).AddDisposable(this.Owner.cache).AddAsyncDisposable((IAsyncDisposable)this.Owner.options.Values).ExecuteAsync(null);
            }
        }
        /// <summary>
        /// Run by DisposeAsync inside gate. Forwards the cache-release closure to
        /// usage.DisposeAsync.
        /// </summary>
        [Serializable]
        internal sealed class DisposeUsageAsync : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, ValueTask>
        {
            public MemoryCachedFileProvider Owner;
            [DebuggerNonUserCode]
            internal DisposeUsageAsync(MemoryCachedFileProvider owner)
            {
                this.Owner = owner;
            }
            public override ValueTask Invoke(Microsoft.FSharp.Core.Unit unitVar0)
            {
                return this.Owner.usage.DisposeAsync(new DisposeCacheResources(this.Owner), null);
            }
        }
        /// <summary>
        /// Adds the captured length and one entry. For example, memoryUsage 1000 and length 250
        /// become 1250, with the count rising by one.
        /// </summary>
        [Serializable]
        internal sealed class AddCacheEntryUsage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
        {
            public MemoryCachedFileProvider Owner;
            public long length;
            [DebuggerNonUserCode]
            internal AddCacheEntryUsage(MemoryCachedFileProvider owner, long length)
            {
                this.Owner = owner;
                this.length = length;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unitVar0)
            {
                this.Owner.memoryUsage = this.Owner.memoryUsage + this.length;
                this.Owner.cacheEntryCount = this.Owner.cacheEntryCount + 1;
                return null;
            }
        }
        /// <summary>
        /// Exact inverse of AddCacheEntryUsage, so 1250 with length 250 returns to 1000 and the
        /// count drops by one.
        /// </summary>
        [Serializable]
        internal sealed class RemoveCacheEntryUsage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
        {
            public MemoryCachedFileProvider Owner;
            public long length;
            [DebuggerNonUserCode]
            internal RemoveCacheEntryUsage(MemoryCachedFileProvider owner, long length)
            {
                this.Owner = owner;
                this.length = length;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unitVar0)
            {
                this.Owner.memoryUsage = this.Owner.memoryUsage - this.length;
                this.Owner.cacheEntryCount = this.Owner.cacheEntryCount - 1;
                return null;
            }
        }
        /// <summary>
        /// Has the shape of MemoryCache's post-eviction delegate: key, value, reason and state. It
        /// subtracts the length captured when it was built rather than measuring the evicted value,
        /// and it ignores reason, so every eviction reason subtracts.
        /// </summary>
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Runtime.CompilerServices.SpecialName]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class EvictionCallback
        {
            public MemoryCachedFileProvider Owner;
            public long length;
            public EvictionCallback(MemoryCachedFileProvider owner, long length)
            {
                this.Owner = owner;
                this.length = length;
            }
            internal void Invoke(object key, object value, Microsoft.Extensions.Caching.Memory.EvictionReason reason, object state)
            {
                _ = Vallavan.Basis.DefaultValueOperators.newLock(this.Owner.gate, new RemoveCacheEntryUsage(this.Owner, this.length));
                // The level check skips building the log arguments when verbose logging is off.
                // The usage it logs is read after gate is released.
                if (this.Owner.options.Logger.IsEnabled(Serilog.Events.LogEventLevel.Verbose)) {
                    this.Owner.options.Logger.Verbose(
                        "Evicted cache entry ({length} bytes) in memory cached file provider ({fileProvider}) new usage is {memoryUsage} bytes.",
                        this.length,
                        this.Owner.options.Values.Address,
                        this.Owner.memoryUsage
                    );
                }
                return;
            }
        }
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Runtime.CompilerServices.SpecialName]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed partial class FileCacheFactory
        {
            /// <summary>
            /// OpenRead passes this closure's Invoke to GetOrCreate as the factory for fileName on
            /// behalf of Owner.
            /// </summary>
            public MemoryCachedFileProvider Owner;
            public FileName fileName;
            public FileCacheFactory(MemoryCachedFileProvider owner, FileName fileName)
            {
                this.Owner = owner;
                this.fileName = fileName;
            }
        }
    }
    internal static class PathRestrictionClosures
    {
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Runtime.CompilerServices.SpecialName]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class AccessiblePathFilter
        {
            public PathRestrictedFileProvider Owner;
            public AccessiblePathFilter(PathRestrictedFileProvider owner)
            {
                this.Owner = owner;
            }
            /// <summary>
            /// Events that carry a path pass only if Owner.isAccessiblePath accepts it. Events with
            /// no path (None) always pass.
            /// </summary>
            internal bool Invoke(FileProviderEvent ev)
            {
                if (ev.Path is Microsoft.FSharp.Core.FSharpOption<FilePath> v) {
                    return this.Owner.isAccessiblePath(v.Value);
                }
                else {
                    {
                        return true;
                    }
                }
            }
        }
        /// <summary>
        /// Wraps Owner.isAccessibleFileName as an F# function value so it can be used where an
        /// FSharpFunc is expected.
        /// </summary>
        [Serializable]
        internal sealed class AccessibleFileNameFilter : Microsoft.FSharp.Core.FSharpFunc<FileName, bool>
        {
            public PathRestrictedFileProvider Owner;
            [DebuggerNonUserCode]
            internal AccessibleFileNameFilter(PathRestrictedFileProvider owner)
            {
                this.Owner = owner;
            }
            public override bool Invoke(FileName fn)
            {
                return this.Owner.isAccessibleFileName(fn);
            }
        }
    }
    internal static class AccessControlClosures
    {
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Runtime.CompilerServices.SpecialName]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class ReadAccessFilter
        {
            public AccessControlFileProvider Owner;
            public ReadAccessFilter(AccessControlFileProvider owner)
            {
                this.Owner = owner;
            }
            /// <summary>
            /// Ignores the event itself. Either every event passes or none does, depending on
            /// whether the owner's access token allows Read.
            /// </summary>
            internal bool Invoke(FileProviderEvent fileEvent)
            {
                return this.Owner.accessToken.Allows(Vallavan.Basis.AccessControl.Read);
            }
        }
    }
    internal static class LoggingClosures
    {
        /// <summary>
        /// A Some alias from the inner provider is wrapped in a new LoggingFileProvider with the
        /// same canDisableLogging flag and logger, so aliased access is logged too. None stays
        /// None.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<IFileProvider> WrapAlias(LoggingFileProvider loggingProvider, FileName fileName, Microsoft.FSharp.Core.Unit unitVar0)
        {
            return loggingProvider.impl.TryAlias(fileName) switch {
                Microsoft.FSharp.Core.FSharpOption<IFileProvider> alias => Microsoft.FSharp.Core.FSharpOption<IFileProvider>.Some(
                    new LoggingFileProvider(alias.Value, loggingProvider.canDisableLogging, loggingProvider.logger)),
                _ => null
            };
        }
    }
    internal static class StaticInitializers
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int Marker;
        static StaticInitializers()
        {
            // Vallavan.FileSystem.NullFileProvider.singleton = new NullFileProvider(); (kept out: the singleton is initialised inline in Fs.NullFileProvider.cs)
            // Vallavan.FileSystem.NullFileProvider.initStage = 3;
        }
        /// <summary>
        /// A shared, stateless function whose Instance always returns the already completed Task,
        /// giving a no-op asynchronous step.
        /// </summary>
        [Serializable]
        internal sealed class CompletedTaskFunc : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Task>
        {
            internal static readonly CompletedTaskFunc Instance = new CompletedTaskFunc();
            [DebuggerNonUserCode]
            internal CompletedTaskFunc()
            {
            }
            public override Task Invoke(Microsoft.FSharp.Core.Unit unitVar0)
            {
                return Task.CompletedTask;
            }
        }
    }
}
