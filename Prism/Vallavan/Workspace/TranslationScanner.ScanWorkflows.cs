/*
 * Loads translation files into TranslationFileMetadata using F# async workflows and async
 * sequences, and runs each load inside a tracing span. ScanTranslationFilesWorkflow opens a
 * "LoadTranslationFiles" span. ScanTranslationFilesSpanBody tags that span, scans the translations
 * path and maps each found path through TranslationFileLoadMapper and DelayedTranslationFileLoad
 * into loadTranslationFileAsync. It then flattens the results with SingleMetadataSequence. A
 * single-file load goes through LoadTranslationFileWorkflow, which opens a "LoadTranslationFile"
 * span and passes it to LoadTranslationFileSpanBody. Every object in the chain copies the same
 * settings (module id, file provider, kinds, index file mode, accepted languages, logger) and
 * hands them down unchanged, while ScannerStatics holds the default modes and a shared pipeline
 * builder.
 */
using System;
using System.Diagnostics;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.IO;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Syntax.Xliff;
using Vallavan.Workspace;
using Support;

namespace Vallavan.Workspace
{
    public static partial class WorkspaceTranslationScanner
    {
        internal sealed partial class LoadTranslationFileSpanBody : FSharpFunc<Activity, FSharpAsync<TranslationFileMetadata>>
        {
            /// <summary>
            /// Tags the span with every load setting before any work begins, so the tags exist even
            /// if the load later fails.
            /// </summary>
            public override FSharpAsync<TranslationFileMetadata> Invoke(Activity span)
            {
                OpenTelemetryExtensions.SetTagValue(span, "module.id", moduleId);
                OpenTelemetryExtensions.SetTagValue(span, "file.name", filePath.Name);
                OpenTelemetryExtensions.SetTagValue(span, "load_kind", loadKind);
                OpenTelemetryExtensions.SetTagValue(span, "location.kind", locationKind);
                OpenTelemetryExtensions.SetTagValue(span, "index_file.mode", indexFileMode);
                OpenTelemetryExtensions.SetTagValue(span, "accepted_sources", sources);
                OpenTelemetryExtensions.SetTagValue(span, "accepted_targets", targets);
                // Delay keeps LoadTranslationFileCore's body from running until the returned async
                // is started, so building this value does no file work.
                FSharpAsync<TranslationFileMetadata> loadAsync = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<TranslationFileMetadata>(
                    new LoadTranslationFileCore(moduleId, fileProvider, filePath, loadKind, locationKind, indexFileMode, sources, targets, logger));
                // The activation object receives both the span and the delayed load, which lets
                // the running load report against the same span tagged above.
                return AsyncPrimitives.MakeAsync<TranslationFileMetadata>(
                    new LoadTranslationFileActivation(moduleId, filePath, loadKind, logger, span, loadAsync));
            }
        }

        /// <summary>
        /// Starts a single-file load inside a "LoadTranslationFile" span, built from the settings
        /// captured in the constructor.
        /// </summary>
        internal sealed class LoadTranslationFileWorkflow : FSharpFunc<Unit, FSharpAsync<TranslationFileMetadata>>
        {
            /// <summary>
            /// These fields are only set in the constructor and passed unchanged to
            /// LoadTranslationFileSpanBody, so each Invoke on one instance describes the same load.
            /// </summary>
            public Guid moduleId;
            public IFileProvider fileProvider;
            public FilePath filePath;
            public LoadKind loadKind;
            public LocationKind locationKind;
            public IndexFileMode indexFileMode;
            public AcceptedLanguages sources;
            public AcceptedLanguages targets;
            public ILogger logger;

            internal LoadTranslationFileWorkflow(Guid moduleId, IFileProvider fileProvider, FilePath filePath, LoadKind loadKind, LocationKind locationKind, IndexFileMode indexFileMode, AcceptedLanguages sources, AcceptedLanguages targets, ILogger logger)
            {
                this.moduleId = moduleId;
                this.fileProvider = fileProvider;
                this.filePath = filePath;
                this.loadKind = loadKind;
                this.locationKind = locationKind;
                this.indexFileMode = indexFileMode;
                this.sources = sources;
                this.targets = targets;
                this.logger = logger;
            }

            public override FSharpAsync<TranslationFileMetadata> Invoke(Unit unitVar)
            {
                FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
                ATrace tracer = trace;
                // tracer.Info is evaluated as an argument when Invoke runs. The async builder's
                // Using then disposes the span when the body's async completes, throws or is
                // cancelled, so the span covers the whole load.
                return builder.Using<Activity, TranslationFileMetadata>(
                    tracer.Info("LoadTranslationFile"),
                    new LoadTranslationFileSpanBody(moduleId, fileProvider, filePath, loadKind, locationKind, indexFileMode, sources, targets, logger));
            }
        }

        /// <summary>
        /// Wraps one metadata value in a one-element async sequence. AsyncSeq.collect uses it to
        /// turn the loaded results back into a flat sequence with one item per file.
        /// </summary>
        internal sealed class SingleMetadataSequence : FSharpFunc<TranslationFileMetadata, global::FSharp.Control.IAsyncEnumerable<TranslationFileMetadata>>
        {
            /// <summary>
            /// The function keeps no state, so one shared instance serves every scan.
            /// </summary>
            internal static readonly SingleMetadataSequence Instance = new SingleMetadataSequence();

            internal SingleMetadataSequence()
            {
            }

            public override global::FSharp.Control.IAsyncEnumerable<TranslationFileMetadata> Invoke(TranslationFileMetadata result)
            {
                return AsyncSeq.singleton<TranslationFileMetadata>(result);
            }
        }

        /// <summary>
        /// Body of a delayed async for one file. It writes a debug log line with the file name,
        /// load kind and location kind, then returns loadTranslationFileAsync for that path.
        /// </summary>
        internal sealed class DelayedTranslationFileLoad : FSharpFunc<Unit, FSharpAsync<TranslationFileMetadata>>
        {
            public Guid moduleId;
            public IFileProvider fileProvider;
            public LoadKind loadKind;
            public LocationKind locationKind;
            public IndexFileMode indexFileMode;
            public AcceptedLanguages sources;
            public AcceptedLanguages targets;
            public ILogger logger;
            /// <summary>
            /// The one per-file value; the other fields are copied from the
            /// TranslationFileLoadMapper that created this object.
            /// </summary>
            public FilePath translationFilePath;

            internal DelayedTranslationFileLoad(Guid moduleId, IFileProvider fileProvider, LoadKind loadKind, LocationKind locationKind, IndexFileMode indexFileMode, AcceptedLanguages sources, AcceptedLanguages targets, ILogger logger, FilePath translationFilePath)
            {
                this.moduleId = moduleId;
                this.fileProvider = fileProvider;
                this.loadKind = loadKind;
                this.locationKind = locationKind;
                this.indexFileMode = indexFileMode;
                this.sources = sources;
                this.targets = targets;
                this.logger = logger;
                this.translationFilePath = translationFilePath;
            }

            public override FSharpAsync<TranslationFileMetadata> Invoke(Unit unitVar)
            {
                // Because this runs inside Delay, the log line appears when the load for this file
                // starts, not when its path is mapped.
                logger.Debug<string, LoadKind, LocationKind>("Loading translation file {FileName} ({LoadKind}, {LocationKind})", translationFilePath.Name, loadKind, locationKind);
                return loadTranslationFileAsync(moduleId, fileProvider, translationFilePath, loadKind, locationKind, indexFileMode, sources, targets, logger);
            }
        }

        /// <summary>
        /// Function given to AsyncSeq.mapAsync that turns each scanned path into a deferred load.
        /// Each call creates a fresh DelayedTranslationFileLoad from the mapper's settings plus
        /// that path.
        /// </summary>
        internal sealed class TranslationFileLoadMapper : FSharpFunc<FilePath, FSharpAsync<TranslationFileMetadata>>
        {
            public Guid moduleId;
            public IFileProvider fileProvider;
            public LoadKind loadKind;
            public LocationKind locationKind;
            public IndexFileMode indexFileMode;
            public AcceptedLanguages sources;
            public AcceptedLanguages targets;
            public ILogger logger;

            internal TranslationFileLoadMapper(Guid moduleId, IFileProvider fileProvider, LoadKind loadKind, LocationKind locationKind, IndexFileMode indexFileMode, AcceptedLanguages sources, AcceptedLanguages targets, ILogger logger)
            {
                this.moduleId = moduleId;
                this.fileProvider = fileProvider;
                this.loadKind = loadKind;
                this.locationKind = locationKind;
                this.indexFileMode = indexFileMode;
                this.sources = sources;
                this.targets = targets;
                this.logger = logger;
            }

            public override FSharpAsync<TranslationFileMetadata> Invoke(FilePath translationFilePath)
            {
                // Wrapping in Delay means no logging or loading happens for a path until mapAsync
                // actually runs its async.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<TranslationFileMetadata>(
                    new DelayedTranslationFileLoad(moduleId, fileProvider, loadKind, locationKind, indexFileMode, sources, targets, logger, translationFilePath));
            }
        }

        /// <summary>
        /// Runs inside the "LoadTranslationFiles" span. It tags the span and returns the stream of
        /// loaded metadata for every translation file under translationsPath.
        /// </summary>
        internal sealed class ScanTranslationFilesSpanBody : FSharpFunc<Activity, global::FSharp.Control.IAsyncEnumerable<TranslationFileMetadata>>
        {
            public Guid moduleId;
            public IFileProvider fileProvider;
            public FilePath translationsPath;
            public LoadKind loadKind;
            public LocationKind locationKind;
            public IndexFileMode indexFileMode;
            public AcceptedLanguages sources;
            public AcceptedLanguages targets;
            /// <summary>
            /// Passed unchanged to scanTranslationFilesAsync, which decides what happens when it
            /// holds no value.
            /// </summary>
            public FSharpOption<PathRecursionDepth> overrideScanDepth;
            public ILogger logger;

            internal ScanTranslationFilesSpanBody(Guid moduleId, IFileProvider fileProvider, FilePath translationsPath, LoadKind loadKind, LocationKind locationKind, IndexFileMode indexFileMode, AcceptedLanguages sources, AcceptedLanguages targets, FSharpOption<PathRecursionDepth> overrideScanDepth, ILogger logger)
            {
                this.moduleId = moduleId;
                this.fileProvider = fileProvider;
                this.translationsPath = translationsPath;
                this.loadKind = loadKind;
                this.locationKind = locationKind;
                this.indexFileMode = indexFileMode;
                this.sources = sources;
                this.targets = targets;
                this.overrideScanDepth = overrideScanDepth;
                this.logger = logger;
            }

            public override global::FSharp.Control.IAsyncEnumerable<TranslationFileMetadata> Invoke(Activity span)
            {
                OpenTelemetryExtensions.SetTagValue(span, "module.id", moduleId);
                OpenTelemetryExtensions.SetTagValue(span, "path.name", translationsPath.Name);
                OpenTelemetryExtensions.SetTagValue(span, "load_kind", loadKind);
                OpenTelemetryExtensions.SetTagValue(span, "location.kind", locationKind);
                OpenTelemetryExtensions.SetTagValue(span, "index_file.mode", indexFileMode);
                OpenTelemetryExtensions.SetTagValue(span, "accepted_sources", sources);
                OpenTelemetryExtensions.SetTagValue(span, "accepted_targets", targets);
                // When defaultOptions.LoadTranslations is false, the span is still opened and
                // tagged, but no scan happens and the sequence is empty.
                if (defaultOptions.LoadTranslations)
                {
                    // scanTranslationFilesAsync yields a plain sequence of paths, which ofSeq
                    // lifts into an async sequence. mapAsync then runs one load per path, in path
                    // order, as the consumer pulls items, and collect with SingleMetadataSequence
                    // flattens the results. For example, three scanned paths give three loads run
                    // one after another and three metadata values.
                    return AsyncSeq.collect<TranslationFileMetadata, TranslationFileMetadata>(
                        SingleMetadataSequence.Instance,
                        AsyncSeq.mapAsync<FilePath, TranslationFileMetadata>(
                            new TranslationFileLoadMapper(moduleId, fileProvider, loadKind, locationKind, indexFileMode, sources, targets, logger),
                            AsyncSeq.ofSeq<FilePath>(scanTranslationFilesAsync(fileProvider, translationsPath, locationKind, overrideScanDepth))));
                }
                return AsyncSeq.empty<TranslationFileMetadata>();
            }
        }

        /// <summary>
        /// Starts a scan of the translations path inside a "LoadTranslationFiles" span, built from
        /// the settings captured in the constructor.
        /// </summary>
        internal sealed class ScanTranslationFilesWorkflow : FSharpFunc<Unit, global::FSharp.Control.IAsyncEnumerable<TranslationFileMetadata>>
        {
            public Guid moduleId;
            public IFileProvider fileProvider;
            public FilePath translationsPath;
            public LoadKind loadKind;
            public LocationKind locationKind;
            public IndexFileMode indexFileMode;
            public AcceptedLanguages sources;
            public AcceptedLanguages targets;
            /// <summary>
            /// Scan depth override forwarded through ScanTranslationFilesSpanBody to
            /// scanTranslationFilesAsync.
            /// </summary>
            public FSharpOption<PathRecursionDepth> overrideScanDepth;
            public ILogger logger;

            internal ScanTranslationFilesWorkflow(Guid moduleId, IFileProvider fileProvider, FilePath translationsPath, LoadKind loadKind, LocationKind locationKind, IndexFileMode indexFileMode, AcceptedLanguages sources, AcceptedLanguages targets, FSharpOption<PathRecursionDepth> overrideScanDepth, ILogger logger)
            {
                this.moduleId = moduleId;
                this.fileProvider = fileProvider;
                this.translationsPath = translationsPath;
                this.loadKind = loadKind;
                this.locationKind = locationKind;
                this.indexFileMode = indexFileMode;
                this.sources = sources;
                this.targets = targets;
                this.overrideScanDepth = overrideScanDepth;
                this.logger = logger;
            }

            public override global::FSharp.Control.IAsyncEnumerable<TranslationFileMetadata> Invoke(Unit unitVar)
            {
                AsyncSeq.AsyncSeqBuilder builder = AsyncSeqExtensions.asyncSeq;
                ATrace tracer = trace;
                // tracer.Info runs as soon as Invoke runs, because it is an argument. The asyncSeq
                // builder's Using disposes the span when enumeration finishes, fails or is stopped
                // early by the consumer, so the span spans the whole scan and every file load in
                // it.
                return builder.Using<Activity, TranslationFileMetadata>(
                    tracer.Info("LoadTranslationFiles"),
                    new ScanTranslationFilesSpanBody(moduleId, fileProvider, translationsPath, loadKind, locationKind, indexFileMode, sources, targets, overrideScanDepth, logger));
            }
        }
    }
}
namespace Support
{
    /// <summary>
    /// Shared static defaults for the scanner: a tracer, the default scan depth, LZ4 stream mode,
    /// index file mode, save kind, and a pipeline builder seeded with those defaults.
    /// </summary>
    internal static class ScannerStatics
    {
        /// <summary>
        /// Tracer source named "WorkspaceTranslationScanner", created once when the class is first
        /// used.
        /// </summary>
        internal static readonly ATrace Tracer = Tracers.atrace("WorkspaceTranslationScanner");

        /// Default reference depth perform recursive scanning of paths
        internal static readonly PathRecursionDepth DefaultScanDepth = PathRecursionDepth.NewDownTo(0u);

        /// <summary>
        /// Default LZ4 stream mode, the MemoryCopy case constructed with true.
        /// </summary>
        internal static readonly WorkspaceTranslationScanner.LZ4StreamMode DefaultLz4StreamMode = WorkspaceTranslationScanner.LZ4StreamMode.NewMemoryCopy(true);

        /// <summary>
        /// Default index file mode, the Use case.
        /// </summary>
        internal static readonly WorkspaceTranslationScanner.IndexFileMode DefaultIndexFileMode = WorkspaceTranslationScanner.IndexFileMode.Use;

        /// <summary>
        /// Default save kind, the Unverified case.
        /// </summary>
        internal static readonly WorkspaceTranslationScanner.SaveKind DefaultSaveKind = WorkspaceTranslationScanner.SaveKind.Unverified;

        /// <summary>
        /// Static field initializers run in the order they appear, so the defaults above must stay
        /// declared before ScanCache; if they were moved below it, the builder would read them
        /// before they are set. The RecyclableMemoryStreamManager is wrapped in Lazy, so
        /// MemoryStreamManagerFactory creates it only on first access of Value, not when this class
        /// initializes.
        /// </summary>
        internal static readonly ScanPipelineBuilder<
            WorkspaceTranslationScanner.IndexFileMode,
            WorkspaceTranslationScanner.LZ4StreamMode,
            bool,
            Lazy<RecyclableMemoryStreamManager>,
            WorkspaceTranslationScanner.SaveKind> ScanCache =
            new ScanPipelineBuilder<
                WorkspaceTranslationScanner.IndexFileMode,
                WorkspaceTranslationScanner.LZ4StreamMode,
                bool,
                Lazy<RecyclableMemoryStreamManager>,
                WorkspaceTranslationScanner.SaveKind>(
                DefaultIndexFileMode,
                DefaultLz4StreamMode,
                true,
                LazyExtensions.Create<RecyclableMemoryStreamManager>(WorkspaceTranslationScanner.MemoryStreamManagerFactory.Instance),
                DefaultSaveKind);
    }
}
