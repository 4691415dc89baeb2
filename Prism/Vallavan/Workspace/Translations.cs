using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.IO;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Syntax.Xliff;
using Support;

namespace Vallavan.Workspace;

// A translation file of a module: where it is, whose it is, and its XLIFF header (languages, original) or why it could not be read (F# record).
[Serializable]
public sealed class TranslationFileMetadata(FilePath filePath, Guid moduleId, FSharpResult<XliffDocument, Exception> document)
{
    public FilePath FilePath => filePath;
    public Guid ModuleId => moduleId;
    public FSharpResult<XliffDocument, Exception> Document => document;
}

// The translation scanner's settings: index files, how LZ4 files are read, whether translations are loaded at all, the memory stream pool, how indexes are saved.
[Serializable]
public sealed class ScanPipelineBuilder<TIndexFileMode, TLz4StreamMode, TLoad, TMemory, TSaveKind>(TIndexFileMode indexFileMode, TLz4StreamMode lz4StreamMode,
    TLoad loadTranslations, TMemory recyclableMemoryStreamManager, TSaveKind saveKind)
{
    public TIndexFileMode IndexFileMode => indexFileMode;
    public TLz4StreamMode LZ4StreamMode => lz4StreamMode;
    public TLoad LoadTranslations => loadTranslations;
    public TMemory RecyclableMemoryStreamManager => recyclableMemoryStreamManager;
    public TSaveKind SaveKind => saveKind;
}

// Finds and reads the XLIFF translation files of a module: .xlf files in a workspace module's Translations folder, .xlf.lz4 in a stored package's.
public static partial class WorkspaceTranslationScanner
{
    /// <summary>
    /// Every option a scan does not take as a parameter comes from ScannerStatics, so changing
    /// these changes every scan that uses the defaults.
    /// </summary>
    internal static ATrace trace => ScannerStatics.Tracer;
    internal static PathRecursionDepth DefaultScanDepth => ScannerStatics.DefaultScanDepth;
    public static ScanPipelineBuilder<IndexFileMode, LZ4StreamMode, bool, Lazy<RecyclableMemoryStreamManager>, SaveKind> defaultOptions => ScannerStatics.ScanCache;

    /// The name of a module's folder of translation files.
    public const string TranslationsFolderName = "Translations";

    // How an LZ4-compressed translation file is read: copied to memory (from a pooled stream when recycled), through a buffer, or directly (F# union).
    [Serializable]
    public abstract class LZ4StreamMode
    {
        internal LZ4StreamMode() { }
        /// <summary>
        /// Each call makes a new case. Buffer and Direct are shared single instances, so they can
        /// be compared by reference.
        /// </summary>
        public static LZ4StreamMode NewMemoryCopy(bool recycle) => new MemoryCopy(recycle);
        public static LZ4StreamMode Buffer { get; } = new _Buffer();
        public static LZ4StreamMode Direct { get; } = new _Direct();
        [Serializable] public sealed class MemoryCopy(bool recycle) : LZ4StreamMode { internal readonly bool _recycle = recycle; public bool recycle => _recycle; }
        [Serializable] public sealed class _Buffer : LZ4StreamMode { }
        [Serializable] public sealed class _Direct : LZ4StreamMode { }
    }

    // Whether a stored package's translation files are read through their index files, not at all through them, or with their index made anew.
    public enum IndexFileMode { Use, Ignore, Rebuild }

    // How an index file is saved: as read, without checking the translation file again.
    public enum SaveKind { Unverified }

    // What is read of a translation file: its header, or its header and every translation unit (a malformed unit makes the file's error).
    public enum LoadKind { Metadata, Full }

    // Where translation files are: in a workspace module (.xlf), or in a stored package (.xlf.lz4) (F# union).
    [Serializable]
    public sealed class LocationKind
    {
        /// <summary>
        /// The constructor is private, and Local and Remote are the instances the scanner compares
        /// with == and !=, which for this class is reference equality.
        /// </summary>
        readonly bool remote;
        LocationKind(bool remote) => this.remote = remote;
        public static LocationKind Local { get; } = new(false);
        public static LocationKind Remote { get; } = new(true);
        public bool IsLocal => !remote;
        public bool IsRemote => remote;
        public override string ToString() => remote ? "Remote" : "Local";
    }

    /// <summary>
    /// Makes a new RecyclableMemoryStreamManager, with its own pool, on every call.
    /// </summary>
    public sealed class MemoryStreamManagerFactory : FSharpFunc<Unit, RecyclableMemoryStreamManager>
    {
        internal static readonly MemoryStreamManagerFactory Instance = new();
        public override RecyclableMemoryStreamManager Invoke(Unit _) => new();
    }

    /// The translation file opened for reading, LZ4-decompressed when it is an .xlf.lz4.
    public static FSharpAsync<Stream> openReadTranslationStreamAsync(IFileProvider fileProvider, FilePath xlfPath) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new OpenReadTranslationStreamAsync(fileProvider, xlfPath));

    /// The paths of the translation files in the folder (and, at the given depth, below it).
    public static IEnumerable<FilePath> scanTranslationFilesAsync(IFileProvider fileProvider, FilePath translationsPath, LocationKind locationKind, FSharpOption<PathRecursionDepth> overrideScanDepth) =>
        new TranslationPathEnumerator(fileProvider, translationsPath, locationKind, overrideScanDepth, null, null, 0, default);

    /// Reads the translation file: its metadata, or why it could not be read.
    public static FSharpAsync<TranslationFileMetadata> loadTranslationFileAsync(Guid moduleId, IFileProvider fileProvider, FilePath filePath, LoadKind loadKind, LocationKind locationKind,
        IndexFileMode indexFileMode, AcceptedLanguages sources, AcceptedLanguages targets, ILogger logger) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new LoadTranslationFileWorkflow(moduleId, fileProvider, filePath, loadKind, locationKind, indexFileMode, sources, targets, logger));

    /// Reads the translation files of the module's Translations folder; a stored package's are .xlf.lz4 files.
    public static global::FSharp.Control.IAsyncEnumerable<TranslationFileMetadata> loadTranslationFilesFromModuleAgentAsync(IWorkspaceModuleAgent moduleAgent, LoadKind loadKind,
        AcceptedLanguages sources, AcceptedLanguages targets, [OptionalArgument] FSharpOption<PathRecursionDepth> overrideScanDepth, ILogger logger)
    {
        // The agent must also be an IWorkspaceFileScope, or this cast throws InvalidCastException.
        var scope = (IWorkspaceFileScope)moduleAgent;
        // A module agent with no Cache is a workspace module. Any other is a stored package, whose
        // files are .xlf.lz4 and may have index files.
        var locationKind = moduleAgent.Cache is null ? LocationKind.Local : LocationKind.Remote;
        return global::FSharp.Control.AsyncSeqExtensions.asyncSeq.Delay(new ScanTranslationFilesWorkflow(moduleAgent.Id, scope.FileProvider, scope.Path.Combine(TranslationsFolderName), loadKind,
            locationKind, defaultOptions.IndexFileMode, sources, targets, overrideScanDepth, logger));
    }

    /// The index file of a stored package's translation file: its header as JSON beside it.
    internal static FilePath IndexPathOf(FilePath filePath) => FilePath.New(filePath.Name + ".index");

    /// The metadata an index file holds, if there is a readable one.
    public static FSharpAsync<FSharpOption<TranslationFileMetadata>> tryLoadIndexAsync(Guid moduleId, IFileProvider fileProvider, FilePath indexPath, LocationKind locationKind, ILogger logger) =>
        AgentLoops.FromTask(async () =>
        {
            // A workspace module has no index files, so its result is always None, the same as for
            // a missing index.
            if (locationKind != LocationKind.Remote || !fileProvider.Exists(FileName.NewFile(indexPath)))
                return null;
            try
            {
                using var stream = fileProvider.OpenRead(FileName.NewFile(indexPath));
                // GetProperty throws KeyNotFoundException for a missing property. GetString throws
                // InvalidOperationException for a value that is not a string. Both are caught
                // below, together with malformed JSON.
                using var index = await JsonDocument.ParseAsync(stream);
                string Read(string name) => index.RootElement.GetProperty(name).GetString();
                var document = new XliffDocument(Read("original"), new LanguageTag(Read("source")), new LanguageTag(Read("target")));
                // The translation file's path is the index name without its ".index" suffix, the
                // reverse of IndexPathOf.
                return FSharpOption<TranslationFileMetadata>.Some(new TranslationFileMetadata(FilePath.New(indexPath.Name[..^".index".Length]), moduleId,
                    FSharpResult<XliffDocument, Exception>.NewOk(document)));
            }
            catch (Exception ex) when (ex is JsonException or KeyNotFoundException or InvalidOperationException)
            {
                logger.Warning(ex, "Translation index file {path} could not be read", indexPath.Name);
                return null;
            }
        });

    /// Deletes a stored package's index file.
    public static void tryDeleteIndexFile(IFileProvider fileProvider, FilePath indexPath, LocationKind locationKind)
    {
        // Nothing happens for a workspace module or when there is no index file.
        if (locationKind == LocationKind.Remote && fileProvider.Exists(FileName.NewFile(indexPath)))
            fileProvider.Delete(FileName.NewFile(indexPath), PathRecursionDepth.Bottom);
    }

    /// Writes the metadata as the translation file's index.
    internal static void saveIndex(IFileProvider fileProvider, FilePath filePath, XliffDocument document, SaveKind saveKind)
    {
        // The writer is declared after the stream, so it is disposed first. Its Dispose flushes
        // the JSON into the stream before the stream closes.
        using var stream = fileProvider.OpenWrite(FileName.NewFile(IndexPathOf(filePath)));
        using var writer = new Utf8JsonWriter(stream);
        writer.WriteStartObject();
        writer.WriteString("original", document.Original);
        writer.WriteString("source", document.SourceLanguage.Name);
        writer.WriteString("target", document.TargetLanguage.Name);
        // Gives an index such as
        // {"original":"App","source":"en-US","target":"de-DE","save":"Unverified"}. The "save"
        // entry is written but never read by tryLoadIndexAsync.
        writer.WriteString("save", saveKind.ToString());
        writer.WriteEndObject();
    }

    /// <summary>
    /// Records the error on the span and disposes the memory copy so it is not left open. Then it
    /// rethrows with the original stack trace kept. It never returns normally; the return only
    /// satisfies the signature.
    /// </summary>
    internal static FSharpAsync<Unit> HandleCopyException(Activity span, Stream memoryStream, Exception x)
    {
        OpenTelemetryExtensions.RecordException(span, x);
        memoryStream.Dispose();
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(x).Throw();
        return null;
    }

    internal sealed class ReturnCopyUnitSuccess : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        internal static readonly ReturnCopyUnitSuccess ReturnCopyUnitInstance = new();
        /// <summary>
        /// Completes an async with the unit value.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => AsyncActivation<Unit>.Success(ctxt, null);
    }

    internal sealed class ReturnXlfStreamSuccess(Stream stream) : FSharpFunc<AsyncActivation<Stream>, AsyncReturn>
    {
        /// <summary>
        /// These three each complete an async with the one stream they were made with.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Stream> ctxt) => AsyncActivation<Stream>.Success(ctxt, stream);
    }

    internal sealed class ReturnBufferedStreamSuccess(Stream stream) : FSharpFunc<AsyncActivation<Stream>, AsyncReturn>
    {
        public override AsyncReturn Invoke(AsyncActivation<Stream> ctxt) => AsyncActivation<Stream>.Success(ctxt, stream);
    }

    internal sealed class ReturnLz4StreamSuccess(Stream stream) : FSharpFunc<AsyncActivation<Stream>, AsyncReturn>
    {
        public override AsyncReturn Invoke(AsyncActivation<Stream> ctxt) => AsyncActivation<Stream>.Success(ctxt, stream);
    }

    internal sealed partial class LoadTranslationFileSpanBody
    {
        public Guid moduleId;
        public IFileProvider fileProvider;
        public FilePath filePath;
        public LoadKind loadKind;
        public LocationKind locationKind;
        public IndexFileMode indexFileMode;
        public AcceptedLanguages sources;
        public AcceptedLanguages targets;
        public ILogger logger;

        internal LoadTranslationFileSpanBody(Guid moduleId, IFileProvider fileProvider, FilePath filePath, LoadKind loadKind, LocationKind locationKind, IndexFileMode indexFileMode,
            AcceptedLanguages sources, AcceptedLanguages targets, ILogger logger) =>
            (this.moduleId, this.fileProvider, this.filePath, this.loadKind, this.locationKind, this.indexFileMode, this.sources, this.targets, this.logger) =
            (moduleId, fileProvider, filePath, loadKind, locationKind, indexFileMode, sources, targets, logger);
    }

    // Reads the header (through a stored package's index file when there is one, which is then made) and, for a full load, every unit.
    internal sealed class LoadTranslationFileCore(Guid moduleId, IFileProvider fileProvider, FilePath filePath, LoadKind loadKind, LocationKind locationKind, IndexFileMode indexFileMode,
        AcceptedLanguages sources, AcceptedLanguages targets, ILogger logger) : FSharpFunc<Unit, FSharpAsync<TranslationFileMetadata>>
    {
        static FSharpAsyncBuilder Builder => ExtraTopLevelOperators.DefaultAsyncBuilder;

        public override FSharpAsync<TranslationFileMetadata> Invoke(Unit _)
        {
            // The plain load: read the header, then for a full load check every unit too. For a
            // workspace module, or when index files are ignored, this is all that runs.
            var load = Builder.Bind(Builder.Delay(new TranslationMetadataLoadFunc(moduleId, fileProvider, filePath, sources, targets)),
                FuncConvert.FromFunc<TranslationFileMetadata, FSharpAsync<TranslationFileMetadata>>(metadata => loadKind == LoadKind.Full ? VerifyUnits(metadata) : Builder.Return(metadata)));
            if (locationKind != LocationKind.Remote || indexFileMode == IndexFileMode.Ignore)
                return load;
            var indexFileName = FileName.NewFile(IndexPathOf(filePath));
            var indexed = new FSharpRef<FSharpOption<TranslationFileMetadata>>(null);
            // Rebuild deletes the old index and leaves indexed empty, so the file is always read
            // and a new index saved. Use tries to read the index into indexed first.
            var prepare = indexFileMode == IndexFileMode.Rebuild
                ? Builder.Delay(new TranslationIndexDeleteFunc(locationKind, fileProvider, indexFileName))
                : Builder.Delay(new TranslationIndexLoadFunc(moduleId, fileProvider, locationKind, logger, indexed, indexFileName));
            // A readable index answers a metadata load without opening the translation file. A
            // full load always reads the file, even with an index, and then rewrites the index.
            return Builder.Bind(prepare, FuncConvert.FromFunc<Unit, FSharpAsync<TranslationFileMetadata>>(_ => indexed.contents is { } found && loadKind == LoadKind.Metadata
                ? Builder.Return(found.Value)
                : Builder.Bind(load, FuncConvert.FromFunc<TranslationFileMetadata, FSharpAsync<TranslationFileMetadata>>(metadata =>
                {
                    // Here the load has completed without throwing, and its Document is read as
                    // Ok.
                    saveIndex(fileProvider, filePath, metadata.Document.ResultValue, defaultOptions.SaveKind);
                    return Builder.Return(metadata);
                }))));
        }

        /// <summary>
        /// All units are read into a list before checking. Only the first malformed one is
        /// reported, e.g. "Base.de-DE.xlf(42): &lt;its message&gt;". The FormatException reaches
        /// LoadTranslationFileActivation, which turns it into the file's error.
        /// </summary>
        FSharpAsync<TranslationFileMetadata> VerifyUnits(TranslationFileMetadata metadata) =>
            Builder.Bind(global::FSharp.Control.AsyncSeq.toListAsync(global::FSharp.Control.AsyncSeqExtensions.asyncSeq.Delay(new LoadTranslationUnitsFunc(fileProvider, filePath, new TranslationSearchOptions()))),
                FuncConvert.FromFunc<FSharpList<XliffTranslationUnitParseResult>, FSharpAsync<TranslationFileMetadata>>(units =>
                    units.OfType<XliffTranslationUnitParseResult.Malformed>().FirstOrDefault() is { } malformed
                        ? throw new FormatException($"{filePath.Name}({malformed.Line}): {malformed.Message}")
                        : Builder.Return(metadata)));
    }

    // A translation file that cannot be read is reported in its metadata, and the scan goes on.
    internal sealed class LoadTranslationFileActivation(Guid moduleId, FilePath filePath, LoadKind loadKind, ILogger logger, Activity span, FSharpAsync<TranslationFileMetadata> loadAsync)
        : FSharpFunc<AsyncActivation<TranslationFileMetadata>, AsyncReturn>
    {
        /// <summary>
        /// Any exception from the load is caught here. It is unwrapped, recorded on the span and
        /// logged as a warning. The file then comes back as metadata holding that error, so one bad
        /// file never ends the scan.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<TranslationFileMetadata> ctxt) => AsyncPrimitives.TryWith(ctxt, loadAsync,
            FuncConvert.FromFunc<Exception, FSharpOption<FSharpAsync<TranslationFileMetadata>>>(error =>
            {
                var ex = ExceptionChecks.unwrap(error);
                OpenTelemetryExtensions.RecordException(span, ex);
                logger.Warning(ex, "Translation file {path} of module {module} could not be read ({loadKind})", filePath.Name, moduleId, loadKind);
                return FSharpOption<FSharpAsync<TranslationFileMetadata>>.Some(ExtraTopLevelOperators.DefaultAsyncBuilder.Return(
                    new TranslationFileMetadata(filePath, moduleId, FSharpResult<XliffDocument, Exception>.NewError(ex))));
            }));
    }
}
