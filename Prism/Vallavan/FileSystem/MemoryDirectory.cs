using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.FileSystem
{
    /// A folder of a memory file provider: named entries, a parent once added to one.
    [Serializable]
    public sealed class MemoryDirectory
    {
        internal readonly string name;
        internal readonly DateTimeOffset lastWriteTime;
        internal readonly Dictionary<string, MemoryEntry> entries;
        string path;

        public MemoryDirectory(string name, DateTimeOffset lastWriteTime, PathComparison comparison)
        {
            this.name = name;
            this.lastWriteTime = lastWriteTime;
            // Name lookup follows the provider's comparison; with case-insensitive paths "Readme"
            // and "README" are one entry.
            entries = new Dictionary<string, MemoryEntry>(comparison.IsCaseInsensitive ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
        }

        /// <summary>
        /// Set by add; Path is cached, so changing Parent elsewhere needs InvalidatePath
        /// afterwards.
        /// </summary>
        public FSharpOption<MemoryDirectory> Parent { get; set; }

        /// The path from the topmost folder, cached until <see cref="InvalidatePath"/>.
        public string Path => path ??= Parent is null ? name : FilePath.New(Parent.Value.Path, name).item;

        /// <summary>
        /// Clears this and every descendant, since each cached path embeds its ancestors' paths.
        /// </summary>
        public void InvalidatePath()
        {
            path = null;
            foreach (var entry in entries.Values)
                entry.InvalidatePath();
        }

        public DirectoryInfo Info =>
            new(FilePath.New(Path), null, lastWriteTime, Parent is null ? null : FSharpOption<FilePath>.Some(FilePath.New(Parent.Value.Path)));

        /// <summary>
        /// An empty path resolves to this directory itself; a file with segments left, or a missing
        /// name, gives None.
        /// </summary>
        public FSharpOption<MemoryEntry> Resolve(FileName fileName) => MemoryEntry.NewDirectory(this).Resolve(fileName.Path);

        /// Adds a file; an entry of the same name is replaced when <paramref name="replace"/>, else refused.
        public void Add(MemoryFile file, bool replace) => add(file.name, MemoryEntry.NewFile(file), replace);

        /// Adds a folder; an entry of the same name is replaced when <paramref name="replace"/>, else refused.
        public void Add(MemoryDirectory directory, bool replace) => add(directory.name, MemoryEntry.NewDirectory(directory), replace);

        void add(string entryName, MemoryEntry entry, bool replace)
        {
            // The check comes before any change, so a refused add leaves the folder untouched.
            if (!replace && entries.ContainsKey(entryName))
                throw new InvalidOperationException($"Entry \"{entryName}\" already exists in \"{Path}\".");
            entries[entryName] = entry;
            // The parent is set before the path is cleared, so the next Path read builds on the
            // new parent.
            entry.SetParent(FSharpOption<MemoryDirectory>.Some(this));
            entry.InvalidatePath();
        }
    }

    /// A file of a memory file provider: its bytes and last write time.
    [Serializable]
    public sealed class MemoryFile
    {
        internal readonly string name;
        internal readonly byte[] bytes;
        internal readonly DateTimeOffset lastWriteTime;
        string path;

        public MemoryFile(string name, byte[] bytes, DateTimeOffset lastWriteTime)
        {
            this.name = name;
            // The array is kept, not copied; changes to it show in Info and in every later stream.
            this.bytes = bytes;
            this.lastWriteTime = lastWriteTime;
        }

        public FSharpOption<MemoryDirectory> Parent { get; set; }

        /// <summary>
        /// Cached until InvalidatePath; a file without a parent uses its bare name.
        /// </summary>
        public string Path => path ??= Parent is null ? name : FilePath.New(Parent.Value.Path, name).item;

        public void InvalidatePath() => path = null;

        public FileInfo Info => new(FilePath.New(Path), null, bytes.LongLength, lastWriteTime, null);

        /// <summary>
        /// Each read gets a new non-writable stream over the same bytes.
        /// </summary>
        public Stream OpenRead => new MemoryStream(bytes, false);
    }

    public abstract partial class MemoryEntry
    {
        /// The entry at the given path segments below this one.
        public FSharpOption<MemoryEntry> Resolve(FSharpList<string> segments) =>
            segments.IsEmpty ? FSharpOption<MemoryEntry>.Some(this)
            : this is Directory directory && directory._dir.entries.TryGetValue(segments.Head, out var entry) ? entry.Resolve(segments.Tail)
            : null;
    }
}
