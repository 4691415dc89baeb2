using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.FileSystem;
using Vallavan.Syntax;

namespace Vallavan.Workspace;

// A file as seen at one moment: its path, last write time and, when it has one, its path on disk (F# record); a changed file gets another stamp.
[Serializable]
public sealed class FileStamp : IEquatable<FileStamp>, IStructuralEquatable
{
    internal readonly FilePath filePath;
    internal readonly DateTimeOffset timestamp;
    /// <summary>
    /// Null when there is no local path. Equality and hashing treat that as a value.
    /// </summary>
    internal readonly FSharpOption<FilePath> localPath;
    public FileStamp(FilePath filePath, DateTimeOffset timestamp, FSharpOption<FilePath> localPath) => (this.filePath, this.timestamp, this.localPath) = (filePath, timestamp, localPath);
    public FilePath Path => filePath;
    public DateTimeOffset Timestamp => timestamp;
    public FSharpOption<FilePath> LocalPath => localPath;
    /// <summary>
    /// Builds a new FileName from the path on every call.
    /// </summary>
    public FileName FileName => FileName.NewFile(filePath);

    /// <summary>
    /// All three fields must match. The static object.Equals treats two absent local paths as
    /// equal.
    /// </summary>
    public bool Equals(FileStamp obj) => obj is not null && filePath.Equals(obj.filePath) && timestamp == obj.timestamp && Equals(localPath, obj.localPath);
    /// <summary>
    /// The supplied comparer is ignored, so structural and plain equality always agree.
    /// </summary>
    public bool Equals(FileStamp obj, IEqualityComparer comp) => Equals(obj);
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as FileStamp);
    public override bool Equals(object obj) => Equals(obj as FileStamp);
    public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    /// <summary>
    /// HashCode.Combine is seeded per process, so these hashes must not be stored or compared
    /// across runs.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(filePath, timestamp, localPath);
    /// <summary>
    /// The "O" round-trip format keeps the full timestamp and offset, for example
    /// "2024-01-01T10:00:00.0000000+00:00".
    /// </summary>
    public override string ToString() => $"{filePath} @ {timestamp:O}";
}

// The text of a source file, read when asked.
[Serializable]
public sealed class SourceFileContent(Func<string> read)
{
    /// <summary>
    /// Runs read on every call and caches nothing. Its exceptions reach the caller.
    /// </summary>
    public string ReadText() => read();
    /// <summary>
    /// Runs read on the thread pool. Its exceptions surface when the async is awaited.
    /// </summary>
    public FSharpAsync<string> ReadTextAsync() => FSharpAsync.AwaitTask(System.Threading.Tasks.Task.Run(read));
}

// A source file handed to a parser: its stamp, the module it belongs to and its content (F# record).
[Serializable]
public sealed class SourceFileInfo(FileStamp id, Guid moduleId, SourceFileContent content)
{
    public FileStamp Id => id;
    public Guid ModuleId => moduleId;
    public SourceFileContent Content => content;
}

// A parsed compilation unit file (.al, SymbolReference.json or .prism-symbol) of a module: its stamp, module id, kind and parse result (F# record).
[Serializable]
public sealed class CompilationUnitFile(FileStamp fileStamp, Guid id, CompilationUnitType compilationUnitType, FSharpResult<CompilationUnitInfo, Exception> compilationUnitResult)
{
    internal readonly FileStamp fileStamp = fileStamp;
    /// <summary>
    /// Holds the module id, exposed as ModuleId.
    /// </summary>
    internal readonly Guid id = id;
    internal readonly CompilationUnitType compilationUnitType = compilationUnitType;
    internal readonly FSharpResult<CompilationUnitInfo, Exception> compilationUnitResult = compilationUnitResult;
    public FileStamp Filestamp => fileStamp;
    public Guid ModuleId => id;
    public CompilationUnitType Type => compilationUnitType;
}

// What parsing a compilation unit found: its source, top-level objects, usings, namespaces, pragmas, errors and warnings (F# record).
[Serializable]
public sealed class CompilationUnitInfo(SourceFileInfo source, FSharpList<AlObjectInfo> objects, FSharpList<NamespaceName> usings, FSharpList<NamespaceName> namespaces,
    FSharpList<CompilerDirective> pragmas, FSharpList<Exception> errors, FSharpList<Exception> warnings)
{
    internal readonly SourceFileInfo source = source;
    internal readonly FSharpList<AlObjectInfo> objects = objects;
    internal readonly FSharpList<NamespaceName> usings = usings, namespaces = namespaces;
    internal readonly FSharpList<CompilerDirective> pragmas = pragmas;
    internal readonly FSharpList<Exception> errors = errors, warnings = warnings;
}

// A top-level AL object of a compilation unit: its id and name references, file, extent and, when kept, the object itself (F# record).
[Serializable]
public sealed class AlObjectInfo(ObjectReference idReference, ObjectReference nameReference, FileStamp fileStamp, Position startPosition, Position stopPosition, FSharpOption<AlObject> contextObject)
{
    internal readonly ObjectReference idReference = idReference, nameReference = nameReference;
    internal readonly FileStamp fileStamp = fileStamp;
    /// <summary>
    /// From ToAlObjectInfo these are the object's first and last positions. With none, both are
    /// Position(0, 0, 0, 0).
    /// </summary>
    internal readonly Position startPosition = startPosition, stopPosition = stopPosition;
    /// <summary>
    /// Set by ToAlObjectInfo and dropped by MapAlObjectInfo. GetAlObjects skips infos that lack it.
    /// </summary>
    internal readonly FSharpOption<AlObject> contextObject = contextObject;
}

// WorkspaceFile functions that WorkspaceFileExtensions.g.cs calls but does not hold.
public static partial class WorkspaceFileExtensions
{
    /// The AL object infos of a parsed compilation unit file; none for a module file or a failed parse.
    public static FSharpList<AlObjectInfo> GetAlObjectInfos(WorkspaceFile file) =>
        TryGetCompilationUnitInfo(file) is { } info ? info.Value.objects : FSharpList<AlObjectInfo>.Empty;

    /// The info without the object it was made from, so the tree can be released.
    public static AlObjectInfo MapAlObjectInfo(AlObjectInfo info) =>
        new(info.idReference, info.nameReference, info.fileStamp, info.startPosition, info.stopPosition, null);
}

// The file patterns the workspace searches for.
public static class WorkspaceFilePatterns
{
    public static FilePathPattern CompilationUnitFilePathPattern { get; } = FilePathPattern.HasExtension(".al");
    public static FilePathPattern XlfFilePathPattern { get; } = FilePathPattern.HasExtension(".xlf");
    public static FilePathPattern LZ4XlfFilePathPattern { get; } = FilePathPattern.HasExtension(".xlf.lz4");
    public static FilePathPattern PackageFilePathPattern { get; } = FilePathPattern.HasExtension(".app");
    /// <summary>
    /// app.json is matched case-insensitively here. TryGetWorkspaceFileType uses the caller's
    /// comparison instead.
    /// </summary>
    public static FilePathPattern ModuleFilePathPattern { get; } = FilePathPattern.HasLastName("app.json", FSharpOption<PathComparison>.Some(PathComparison.CaseInsensitive));
    public static FilePathPattern GetModulePattern(ModuleFormats formats) => ModuleFilePathPattern;
}
