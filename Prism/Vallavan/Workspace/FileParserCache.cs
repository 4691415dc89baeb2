/*
 * Defines the values used by a path-keyed cache of asynchronously parsed results. CacheResult
 * pairs an item with a hit or miss tag, and FileParserCacheEntry records a per-entry lock, a
 * version, the file's last write time and length, and a lazily created task. FileParserCache keeps
 * entries in a concurrent dictionary keyed by path string. Its public methods only build delayed
 * F# asyncs around helper step objects that receive the cache and path, so no lookup runs until
 * the async is started. Dispose hands a clear-cache step to the usage state.
 */
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Support;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Vallavan.Workspace
{
    /// <summary>
    /// Two-case value in which Tag 0 marks a hit and Tag 1 a miss, and the item is carried in both
    /// cases.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public readonly struct CacheResult<T> : IEquatable<CacheResult<T>>, IStructuralEquatable, IComparable<CacheResult<T>>, IComparable, IStructuralComparable
    {
        CacheResult(int tag, T item)
        {
            Tag = tag;
            Item = item;
        }

        /// <summary>
        /// The constructor is private, so these factories, or default(CacheResult&lt;T&gt;) with
        /// Tag 0, are the only ways to obtain a value, and Tag stays 0 or 1.
        /// </summary>
        public static CacheResult<T> NewHit(T item) => new CacheResult<T>(0, item);
        public bool IsHit => Tag == 0;
        public static CacheResult<T> NewMiss(T item) => new CacheResult<T>(1, item);
        public bool IsMiss => Tag == 1;
        public T Item { get; }
        public int Tag { get; }

        public T Value => Item;

        internal object __DebugDisplay() => ToString();

        public override string ToString()
        {
            // Formats the item with F# "%+A" structured printing, then prefixes "Hit " or "Miss ".
            string itemText = ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<T, string>, Unit, string, string, T>("%+A")).Invoke(Item);
            return (IsHit ? "Hit " : "Miss ") + itemText;
        }

        public int CompareTo(CacheResult<T> obj) => Compare(obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object obj) => CompareTo((CacheResult<T>)obj);

        public int CompareTo(object obj, IComparer comp) => Compare((CacheResult<T>)obj, comp);

        /// <summary>
        /// Orders by tag before item, so every hit sorts before every miss; Tag - other.Tag is then
        /// -1 or 1, and items are compared only when the tags match.
        /// </summary>
        int Compare(CacheResult<T> other, IComparer comp)
        {
            if (Tag != other.Tag) return Tag - other.Tag;
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, Item, other.Item);
        }

        /// <summary>
        /// For a miss, hash is 1, so (1 &lt;&lt; 6) + (1 &gt;&gt; 2) = 64 and the result is
        /// -1640531527 + itemHash + 64; for a hit the tag adds 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = Tag;
            return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Item) + ((hash << 6) + (hash >> 2)));
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Two results are equal only when both the tag and the item match under the supplied
        /// comparer.
        /// </summary>
        public bool Equals(CacheResult<T> obj, IEqualityComparer comp) =>
            Tag == obj.Tag && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, Item, obj.Item);

        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is CacheResult<T> other && Equals(other, comp);

        /// <summary>
        /// Same test as above, but uses F#'s default generic equality for the item instead of a
        /// supplied comparer.
        /// </summary>
        public bool Equals(CacheResult<T> obj) =>
            Tag == obj.Tag && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Item, obj.Item);

        public override bool Equals(object obj) => obj is CacheResult<T> other && Equals(other);
    }

    /// <summary>
    /// Mutable record for one cached path: the lock is supplied by the caller, and the task is a
    /// Lazy so it is created at most once per stored Lazy instance.
    /// </summary>
    [Serializable]
    public sealed class FileParserCacheEntry<T> : IEquatable<FileParserCacheEntry<T>>, IStructuralEquatable
    {
        internal readonly Lock EntryLock;
        public int CachedVersion;
        public DateTime CachedFileLastWrite;
        public long CachedFileLength;
        public Lazy<Task<T>> CachedTask;

        public FileParserCacheEntry(Lock @lock, int version, DateTime fileLastWrite, long fileLength, Lazy<Task<T>> task)
        {
            EntryLock = @lock;
            CachedVersion = version;
            CachedFileLastWrite = fileLastWrite;
            CachedFileLength = fileLength;
            CachedTask = task;
        }

        /// <summary>
        /// Each property reads and writes the matching public field, so code may use either form
        /// interchangeably.
        /// </summary>
        public Lock Lock => EntryLock;

        public int Version
        {
            get => CachedVersion;
            set => CachedVersion = value;
        }

        public DateTime FileLastWrite
        {
            get => CachedFileLastWrite;
            set => CachedFileLastWrite = value;
        }

        public long FileLength
        {
            get => CachedFileLength;
            set => CachedFileLength = value;
        }

        public Lazy<Task<T>> Task
        {
            get => CachedTask;
            set => CachedTask = value;
        }

        public override string ToString() =>
            $"{{ Lock = {Lock}; Version = {Version}; FileLastWrite = {FileLastWrite}; FileLength = {FileLength}; Task = {Task} }}";

        /// <summary>
        /// Folds the five fields into one hash, starting from 0. For example, Mix(0, v) gives
        /// -1640531527 + v. Because every field except the lock can be reassigned, the hash follows
        /// whatever values are current.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

            int result = 0;
            result = Mix(result, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, CachedTask));
            // Folds the 64-bit length into 32 bits by XOR-ing its halves; for example, length
            // 0x100000005 gives 5 ^ 1 = 4.
            result = Mix(result, (int)CachedFileLength ^ (int)(CachedFileLength >> 32));
            result = Mix(result, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, CachedFileLastWrite));
            result = Mix(result, CachedVersion);
            result = Mix(result, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, EntryLock));
            return result;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Null yields false; otherwise all five fields must match, with the lock and task compared
        /// by generic equality under comp.
        /// </summary>
        public bool Equals(FileParserCacheEntry<T> obj, IEqualityComparer comp) =>
            obj != null
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, EntryLock, obj.EntryLock)
            && CachedVersion == obj.CachedVersion
            && DateTime.Equals(CachedFileLastWrite, obj.CachedFileLastWrite)
            && CachedFileLength == obj.CachedFileLength
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, CachedTask, obj.CachedTask);

        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is FileParserCacheEntry<T> other && Equals(other, comp);

        public bool Equals(FileParserCacheEntry<T> obj) =>
            obj != null
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(EntryLock, obj.EntryLock)
            && CachedVersion == obj.CachedVersion
            && DateTime.Equals(CachedFileLastWrite, obj.CachedFileLastWrite)
            && CachedFileLength == obj.CachedFileLength
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(CachedTask, obj.CachedTask);

        public override bool Equals(object obj) => obj is FileParserCacheEntry<T> other && Equals(other);
    }

    [Serializable]
    public sealed partial class FileParserCache<T> : IDisposable
    {
        internal FSharpFunc<string, FSharpAsync<T>> parser;
        internal Vallavan.Basis.Cleanup.AtomicUsageState<FileParserCache<T>> usage;
        /// <summary>
        /// One entry per path string; the concurrent dictionary allows lookups and inserts from
        /// several threads.
        /// </summary>
        internal ConcurrentDictionary<string, FileParserCacheEntry<T>> cache;

        /// <summary>
        /// Returns a delayed async that yields hit or miss together with the value; nothing runs
        /// until the async is started.
        /// </summary>
        public FSharpAsync<CacheResult<T>> GetOrAddToCacheAsync(string path)
        {
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<CacheResult<T>>(new AsyncCacheHelpers.PathAsyncSource<T>(this, path));
        }

        /// <summary>
        /// Like GetOrAddToCacheAsync, but the async yields the parsed value without the hit or miss
        /// tag.
        /// </summary>
        public FSharpAsync<T> GetOrAddAsync(string path)
        {
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<T>(new AsyncCacheHelpers.GetOrAddAsyncStep<T>(this, path));
        }

        /// <summary>
        /// Explicit interface implementation, so callers reach it through IDisposable or a using
        /// block.
        /// </summary>
        void IDisposable.Dispose()
        {
            usage.DisposeSync(new AsyncCacheHelpers.ClearCacheStep<T>(this));
        }
    }
}
