/*
 * Represents a node of the in-memory file tree as a two-case union: a Directory case wrapping a
 * MemoryDirectory and a File case wrapping a MemoryFile, built through NewDirectory and NewFile.
 * Most members test the case with a type pattern and forward to the wrapped object, so parent
 * links, path invalidation, info and path values all come from the payload. Equality and hashing
 * compare the case tag first and then the payload with F# generic structural comparison. Path
 * lookup splits a FilePath into segments for a list-based Resolve, and enumeration wraps the entry
 * in an EntryEnumerable.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Reflection;
using Vallavan.Basis;

namespace Vallavan.FileSystem
{
    [System.Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [RequireQualifiedAccess]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract partial class MemoryEntry : IEquatable<MemoryEntry>, IStructuralEquatable
    {
        /// <summary>
        /// Helper classes used by file provider.
        /// </summary>
        internal MemoryEntry()
        { }

        /// <summary>
        /// Directory case, reported by Tag as 0; its payload is read by every directory-side branch
        /// below.
        /// </summary>
        [System.Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Directory : MemoryEntry
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly MemoryDirectory _dir;
            internal Directory(MemoryDirectory _dir) { this._dir = _dir; }
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public MemoryDirectory dir { get => _dir; }
        }
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static MemoryEntry NewDirectory(MemoryDirectory _dir) => new Directory(_dir);
        public bool IsDirectory => this is Directory;

        [System.Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class File : MemoryEntry
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly MemoryFile _file;
            internal File(MemoryFile _file) { this._file = _file; }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public MemoryFile file { get => _file; }
        }
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static MemoryEntry NewFile(MemoryFile _file) => new File(_file);
        public bool IsFile => this is File;

        /// <summary>
        /// File maps to 1 and any other instance to 0, so Directory is 0; the equality members
        /// compare Tag before casting obj to the same case, and the structural hash adds 64 for
        /// File (1 &lt;&lt; 6) and 0 for Directory, so the two cases hash differently even when
        /// their payload hashes match.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => this switch { File => 1, _ => 0 };

        /// <summary>
        /// Both the debugger display and ToString render the entry with F# structured %A
        /// formatting; the debugger form adds a zero flag and a precision of 8.
        /// </summary>
        internal object __DebugDisplay() =>
            ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MemoryEntry, string>, Unit, string, string, MemoryEntry>("%+0.8A")).Invoke(this);
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MemoryEntry, string>, Unit, string, string, MemoryEntry>("%+A")).Invoke(this);

        // IStructuralEquatable
        public int GetHashCode(IEqualityComparer comp) =>
           this switch
           {
               File a1 => -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, a1._file) + ((1 << 6) + (1 >> 2))),
               Directory a0 => -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, a0._dir) + ((0 << 6) + (0 >> 2))),
               _ => 0
           };

        /// <summary>
        /// Uses the F# generic equality comparer, so payloads are hashed the same way as the
        /// comparer-taking overload above.
        /// </summary>
        public sealed override int GetHashCode() =>
           GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Tags are compared before obj is cast, so a File compared with a Directory returns false
        /// instead of throwing InvalidCastException; matching payloads are then compared with the
        /// supplied comparer.
        /// </summary>
        public bool Equals(MemoryEntry obj, System.Collections.IEqualityComparer comp) =>
           this switch
           {
               File val1 => obj is not null && Tag == obj.Tag && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, val1._file, ((File)obj)._file),
               Directory val0 => obj is not null && Tag == obj.Tag && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, val0._dir, ((Directory)obj)._dir),
               _ => !(obj is null)
           };

        public bool Equals(object obj, System.Collections.IEqualityComparer comp) =>
           obj is MemoryEntry instance ? Equals(instance, comp) : false;

        // Properties

        public FSharpOption<MemoryDirectory> Parent =>
            this is File f ? f._file.Parent : ((Directory)this)._dir.Parent;

        /// <summary>
        /// Writes the parent link into whichever payload this case wraps; passing null, which is F#
        /// None, detaches it.
        /// </summary>
        public void SetParent(FSharpOption<MemoryDirectory> parent)
        {
            if (this is Directory d) d._dir.Parent = parent;
            else ((File)this)._file.Parent = parent;
        }

        /// <summary>
        /// True for every non-Directory instance, which is the File case; HasDirectory is its
        /// complement.
        /// </summary>
        public bool HasFile => this is Directory ? false : true;
        public bool HasDirectory => this is Directory;

        /// <summary>
        /// A directory gives null, which is F# None, and a file gives Some of its MemoryFile.
        /// </summary>
        public FSharpOption<MemoryFile> TryFile =>
            this switch
            {
                Directory _ => null,
                File f => FSharpOption<MemoryFile>.Some(f._file),
                _ => null
            };

        public FSharpOption<MemoryDirectory> TryDirectory =>
            this switch
            {
                Directory d => FSharpOption<MemoryDirectory>.Some(d._dir),
                _ => null
            };

        /// <summary>
        /// Throws for a directory, because TryFile is null there; for a file it returns the wrapped
        /// MemoryFile's OpenRead stream.
        /// </summary>
        public Stream TryOpenRead => (this.TryFile ?? throw new Exception("Cannot open read stream from directory")).Value.OpenRead;

        public FSharpOption<MemoryEntry> Resolve(FilePath path)
        {
            // Splits the raw path text into segments and converts the array to an F# list for the
            // list-based Resolve overload.
            return this.Resolve(ArrayModule.ToList(PathSyntax.PathSegments(path.item)));
        }

        /// <summary>
        /// Forwards invalidation to the directory or file this case wraps.
        /// </summary>
        public void InvalidatePath()
        {
            if (this is File f)
                f._file.InvalidatePath();
            else
                ((Directory)this)._dir.InvalidatePath();
        }

        public FileSystemInfo Info => this is File f ? FileSystemInfo.NewFile(f.file.Info) : FileSystemInfo.NewDirectory(((Directory)this).dir.Info);
        /// <summary>
        /// FilePath.Make returns an option whose Value is read directly, so the payload's Path must
        /// be text Make accepts; FileName reuses the same conversion and marks the result as file
        /// or directory by case.
        /// </summary>
        public FilePath FilePath => this is File f ? FilePath.Make(f.file.Path).Value : FilePath.Make(((Directory)this).dir.Path).Value;
        public FileName FileName => this is File f ? FileName.NewFile(FilePath.Make(f.file.Path).Value) : FileName.NewDirectory(FilePath.Make(((Directory)this).dir.Path).Value);

        /// <summary>
        /// Passes this entry and the requested depth; the remaining enumerator state starts as
        /// null, zero and default.
        /// </summary>
        public IEnumerable<FileName> Enumerate(PathRecursionDepth depth) =>
            new Closures.MemoryFileProviderHelpers.EntryEnumerable(this, depth, null, null, null, 0, default);

        /// <summary>
        /// Same tag-then-payload check as the comparer overload, but payloads are compared with F#
        /// equivalence-relation generic equality instead of a supplied comparer.
        /// </summary>
        public bool Equals(MemoryEntry obj) =>
            this switch
            {
                File val1 => obj is not null && Tag == obj.Tag && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(val1._file, ((File)obj)._file),
                Directory val0 => obj is not null && Tag == obj.Tag && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(val0._dir, ((Directory)obj)._dir),
                _ => !(obj is null)
            };

        public sealed override bool Equals(object obj) =>
            obj is MemoryEntry instance ? Equals(instance) : false;
    }
}
