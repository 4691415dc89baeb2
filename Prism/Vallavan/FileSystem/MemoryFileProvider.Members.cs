/*
 * Builds in-memory providers and the sequences and tasks they run on. The constructor fixes the
 * root folder and its comparison, plus an address and a descriptor taken from the root's path.
 * EntryEnumerable walks a memory entry lazily as a resumable state machine, yielding each child
 * and then, for folders within the depth, that child's own entries. MirrorComputation lists a
 * provider's entries from its root, copies each file's bytes into a new folder tree and returns a
 * memory provider over it. DisposeLockComputation only closes the provider's usage state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Vallavan.Basis.Cleanup;
using Vallavan.FileSystem;

namespace Vallavan.FileSystem
{
    public sealed partial class MemoryFileProvider
    {
        public MemoryFileProvider(MemoryDirectory root, PathComparison comparison)
        {
            this.root = root;
            this.comparison = comparison;
            usage = new AtomicUsageState<MemoryFileProvider>();
            gate = new Lock();
            rootDir = MemoryEntry.NewDirectory(root);
            created = DateTimeOffset.Now;
            // Path is the full path from the topmost folder, so a root that has a parent gives
            // more than its own name here.
            resource = new Uri("memory:///" + root.Path);
            descriptor = "[file provider :type \"Memory\" :path \"" + root.Path + "\"]";
        }
    }
}

namespace Closures
{
    /// The closures of the memory file provider.
    internal static class MemoryFileProviderHelpers
    {
        /// The entries below a memory entry, each folder followed by its own down to the depth (F# seq).
        internal sealed class EntryEnumerable : GeneratedSequenceBase<FileName>
        {
            public MemoryEntry entry;
            public PathRecursionDepth depth;
            /// <summary>
            /// The enumerator over the directory's children, open from state 1 until they run out
            /// or Close runs.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<MemoryEntry> @enum;
            /// <summary>
            /// The child just yielded; state 2 checks it to decide whether to descend.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public MemoryEntry child;
            /// <summary>
            /// The enumerator over the current child's own entries, open only in state 4.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<FileName> enum0;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int pc;
            /// <summary>
            /// What LastGenerated hands out after a call returns 1.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FileName current;

            /// <summary>
            /// GetFreshEnumerator passes state 0 and no enumerators, so each walk starts from the
            /// entry itself.
            /// </summary>
            public EntryEnumerable(MemoryEntry entry, PathRecursionDepth depth, IEnumerator<MemoryEntry> @enum, MemoryEntry child, IEnumerator<FileName> enum0, int pc, FileName current)
            {
                this.entry = entry;
                this.depth = depth;
                this.@enum = @enum;
                this.child = child;
                this.enum0 = enum0;
                this.pc = pc;
                this.current = current;
            }

            /// States: 0 start; 1 next child; 2 a child given; 4 its own entries; 3 done.
            public override int GenerateNext(ref IEnumerable<FileName> next)
            {
                switch (pc)
                {
                    case 0:
                        // An entry that is not a directory has no children, so the sequence ends
                        // at once, empty.
                        if (entry is not MemoryEntry.Directory directory)
                        {
                            pc = 3;
                            return 0;
                        }
                        // Children come in the dictionary's order, not sorted by name.
                        @enum = directory._dir.entries.Values.GetEnumerator();
                        pc = 1;
                        goto case 1;
                    case 1:
                        if (!@enum.MoveNext())
                        {
                            // The enumerator is disposed and cleared before ending, so Close finds
                            // nothing left to dispose.
                            @enum.Dispose();
                            @enum = null;
                            pc = 3;
                            current = default;
                            return 0;
                        }
                        child = @enum.Current;
                        // A child is yielded before its own entries, giving folder-then-contents
                        // order.
                        current = child.FileName;
                        pc = 2;
                        // Returning 1 hands current out; returning 0 ends the sequence.
                        return 1;
                    case 2:
                        // Descends only into a folder, and only when the depth has tag 1, which
                        // skips the level check, or an item above 0. For example, with item 0 a
                        // child folder is listed but not opened.
                        if (child.IsDirectory && (depth.Tag == 1 || depth.item > 0))
                        {
                            // The child's walk recurses with depth.Up, so all of its entries come
                            // before the next sibling.
                            enum0 = child.Enumerate(depth.Up).GetEnumerator();
                            pc = 4;
                            goto case 4;
                        }
                        // Files, and folders past the depth, go straight on to the next sibling.
                        child = null;
                        pc = 1;
                        goto case 1;
                    case 4:
                        if (enum0.MoveNext())
                        {
                            current = enum0.Current;
                            return 1;
                        }
                        // Once the child's walk is exhausted, its enumerator is disposed and the
                        // walk resumes with the next sibling.
                        enum0.Dispose();
                        enum0 = null;
                        child = null;
                        pc = 1;
                        goto case 1;
                    default:
                        return 0;
                }
            }

            /// <summary>
            /// Disposes whichever enumerators are open, inner first, and parks the state at 3, so
            /// any later GenerateNext falls to default and returns 0.
            /// </summary>
            public override void Close()
            {
                enum0?.Dispose();
                @enum?.Dispose();
                enum0 = null;
                @enum = null;
                pc = 3;
                current = default;
            }

            /// <summary>
            /// Only states 1, 2 and 4 can hold an open enumerator; states 0 and 3 hold none.
            /// </summary>
            public override bool CheckClose => pc is 1 or 2 or 4;

            [DebuggerNonUserCode]
            public override FileName LastGenerated => current;

            [DebuggerNonUserCode]
            public override IEnumerator<FileName> GetFreshEnumerator() => new EntryEnumerable(entry, depth, null, null, null, 0, default);
        }

        /// Copies every file of a provider into a new memory provider.
        internal sealed class MirrorComputation : FSharpFunc<Unit, FSharpAsync<IFileProvider>>
        {
            public IFileProvider provider;

            internal MirrorComputation(IFileProvider provider) => this.provider = provider;

            /// <summary>
            /// mirror() starts running when Invoke is called, not when the returned async is run.
            /// </summary>
            public override FSharpAsync<IFileProvider> Invoke(Unit unitVar) => FSharpAsync.AwaitTask(mirror());

            async Task<IFileProvider> mirror()
            {
                // The copy takes the source's comparison, so names in the mirror match the same
                // way.
                var root = new MemoryDirectory("", DateTimeOffset.Now, provider.Comparison);
                foreach (var fileName in provider.List(FilePath.Empty, PathRecursionDepth.Bottom))
                {
                    // Every listed folder is created even when empty, so empty folders survive the
                    // copy.
                    if (fileName.IsDirectory)
                    {
                        directory(root, fileName.Path);
                        continue;
                    }
                    var bytes = new System.IO.MemoryStream();
                    // The source stream is disposed once its bytes are copied, before the metadata
                    // lookup.
                    await using (var source = provider.OpenRead(fileName))
                        await source.CopyToAsync(bytes);
                    // A file that the source does not report as a file gets the current time as
                    // its last write.
                    var lastWriteTime = provider.TryGet(fileName) is { Value: FileSystemInfo.File file } ? file.item.lastWriteTime : DateTimeOffset.Now;
                    // The file goes into its parent folder, created on demand; replace true lets a
                    // later entry of the same name overwrite an earlier one.
                    directory(root, fileName.Path.Parent).Add(new MemoryFile(fileName.Path.LastNameAsPath.item, bytes.ToArray(), lastWriteTime), true);
                }
                return new MemoryFileProvider(root, provider.Comparison);
            }

            /// <summary>
            /// Walks the path one segment at a time from the root, reusing each folder that exists
            /// and adding each one that does not. For example, for a/b with only a present, it
            /// finds a, adds b under it and returns b.
            /// </summary>
            MemoryDirectory directory(MemoryDirectory root, FilePath path)
            {
                var folder = root;
                foreach (var name in PathSyntax.PathSegments(path.item))
                {
                    // A file with this name fails the Directory match, and the new folder then
                    // replaces it because replace is true.
                    if (folder.Resolve(FileName.NewDirectory(FilePath.New(name))) is { Value: MemoryEntry.Directory found })
                    {
                        folder = found.dir;
                        continue;
                    }
                    var added = new MemoryDirectory(name, DateTimeOffset.Now, provider.Comparison);
                    folder.Add(added, true);
                    folder = added;
                }
                return folder;
            }
        }

        /// Disposes a memory provider: nothing but its usage state to close.
        internal sealed class DisposeLockComputation : FSharpFunc<Unit, ValueTask>
        {
            public MemoryFileProvider provider;

            internal DisposeLockComputation(MemoryFileProvider provider) => this.provider = provider;

            /// <summary>
            /// Disposal goes only through the usage state, with a function that returns a completed
            /// task, so there is no other work to run.
            /// </summary>
            public override ValueTask Invoke(Unit unitVar) => provider.usage.DisposeAsync(StaticInitializers.CompletedTaskFunc.Instance, null);
        }
    }
}
