/*
 * Builds the F# async pipelines for committing a package into the cache and for copying one zip
 * entry to disk, as closure classes that each create or bind one async step. The commit path runs
 * inside a tracing span opened by CommitSpecificPackageCacheTrace. It tags that span with module
 * details, targets a .prism-commit file under the target directory and sends any exception to
 * HandleCommitFailureAsync. The extraction path opens the entry and copies it into the caller's
 * output stream. For a symbol reference when showMyCode is off, it then closes the output and
 * splits SymbolReference.json into separate files, guarded by a shared symbolFileWritten flag.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;

namespace Vallavan.Workspace
{
    public static partial class PackageCache
    {
        internal sealed partial class CommitWithRecovery : FSharpFunc<Unit, FSharpAsync<bool>>
        {
            /// <summary>
            /// Sequences a guarded commit with a continuation whose bool comes from the delayed
            /// AlwaysFalseAsyncFactory async, not from the commit itself. Every piece is delayed or
            /// wrapped, so nothing runs until the returned async is started.
            /// </summary>
            public override FSharpAsync<bool> Invoke(Unit unit)
            {
                // Delay keeps CommitBodyFactory from running while the pipeline is being
                // assembled; it runs only when the guarded commit activates it.
                FSharpAsync<Unit> commitBody = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new CommitBodyFactory(options, commitFileName));
                FSharpAsync<Unit> guardedCommit = AsyncPrimitives.MakeAsync<Unit>(new CommitActivationFactory(options, commitFileName, ex, commitBody));
                FSharpAsync<bool> returnFalse = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<bool>(AlwaysFalseAsyncFactory.Instance);
                FSharpFunc<Unit, FSharpAsync<bool>> continuation = new ConstantBoolAsync(returnFalse);
                return AsyncPrimitives.MakeAsync<bool>(new CommitAsyncWrapper(guardedCommit, continuation));
            }
        }

        /// <summary>
        /// Activation step that runs a unit-returning computation and then passes control to
        /// binder, whose async supplies the bool result. It lets a side-effecting step be ordered
        /// before a bool-producing one.
        /// </summary>
        internal sealed class BindCommitResult : FSharpFunc<AsyncActivation<bool>, AsyncReturn>
        {
            public FSharpAsync<Unit> computation;
            public FSharpFunc<Unit, FSharpAsync<bool>> binder;

            internal BindCommitResult(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<bool>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<bool> ctxt)
            {
                return AsyncPrimitives.Bind<bool, Unit>(ctxt, computation, binder);
            }
        }

        /// <summary>
        /// Handler for the commit's try-with; it keeps the span and commit file so the recovery
        /// step can use them.
        /// </summary>
        internal sealed class CommitFailureHandler : FSharpFunc<Exception, FSharpOption<FSharpAsync<bool>>>
        {
            public CommitOptions options;
            public Activity span;
            public FileName commitFileName;

            internal CommitFailureHandler(CommitOptions options, Activity span, FileName commitFileName)
            {
                this.options = options;
                this.span = span;
                this.commitFileName = commitFileName;
            }

            public override FSharpOption<FSharpAsync<bool>> Invoke(Exception exception)
            {
                // Wrapping the result in Some for every exception means no failure is rethrown.
                // The async from HandleCommitFailureAsync becomes the commit's result in place of
                // the exception.
                return FSharpOption<FSharpAsync<bool>>.Some(HandleCommitFailureAsync(options, span, commitFileName, exception));
            }
        }

        /// <summary>
        /// Activation step that runs the commit body under TryWith, so exceptions raised anywhere
        /// in the body reach CommitFailureHandler instead of the caller.
        /// </summary>
        internal sealed class CommitWithTryWith : FSharpFunc<AsyncActivation<bool>, AsyncReturn>
        {
            public CommitOptions options;
            public Activity span;
            public FileName commitFileName;
            public FSharpAsync<bool> computation;

            internal CommitWithTryWith(CommitOptions options, Activity span, FileName commitFileName, FSharpAsync<bool> computation)
            {
                this.options = options;
                this.span = span;
                this.commitFileName = commitFileName;
                this.computation = computation;
            }

            public override AsyncReturn Invoke(AsyncActivation<bool> ctxt)
            {
                return AsyncPrimitives.TryWith<bool>(ctxt, computation, new CommitFailureHandler(options, span, commitFileName));
            }
        }

        internal sealed class CommitWithSpan : FSharpFunc<Activity, FSharpAsync<bool>>
        {
            public CommitOptions options;

            internal CommitWithSpan(CommitOptions options)
            {
                this.options = options;
            }

            /// <summary>
            /// Receives the span opened by the Using in CommitSpecificPackageCacheTrace and builds
            /// the commit computation that runs while that span is alive.
            /// </summary>
            public override FSharpAsync<bool> Invoke(Activity span)
            {
                // Tags are set before the body is built or run, so a commit that later fails still
                // carries its entry count and module identity on the span.
                OpenTelemetryExtensions.SetTagValue(span, "entry_count", options.entries);
                OpenTelemetryExtensions.SetTagValue(span, "module.id", options.manifestModule.Id);
                OpenTelemetryExtensions.SetTagValue(span, "module.publisher", options.manifestModule.Publisher);
                OpenTelemetryExtensions.SetTagValue(span, "module.name", options.manifestModule.Name);
                OpenTelemetryExtensions.SetTagValue(span, "module.version", options.manifestModule.Version);
                // The marker file is always .prism-commit directly inside targetDir. The same
                // FileName instance goes to both the body and the failure handler, so both refer
                // to one path.
                FileName commitFileName = FileName.NewFile(options.targetDir.Combine(".prism-commit"));
                FSharpAsync<bool> commitBody = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<bool>(new CommitFileBody(options, commitFileName));
                // The body is delayed, so its exceptions surface inside TryWith rather than while
                // this method is still building the pipeline.
                return AsyncPrimitives.MakeAsync<bool>(new CommitWithTryWith(options, span, commitFileName, commitBody));
            }
        }

        internal sealed class CommitSpecificPackageCacheTrace : FSharpFunc<Unit, FSharpAsync<bool>>
        {
            public CommitOptions options;

            internal CommitSpecificPackageCacheTrace(CommitOptions options)
            {
                this.options = options;
            }

            public override FSharpAsync<bool> Invoke(Unit unit)
            {
                FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
                // Using ties the Activity's lifetime to the async. The span is disposed when the
                // commit completes, fails or is cancelled, after CommitWithSpan's whole
                // computation has finished.
                return builder.Using<Activity, bool>(trace.Info("commitSpecificPackageCacheAsync"), new CommitWithSpan(options));
            }
        }

        /// <summary>
        /// State for a timer tick that reports extraction progress. It reads the shared progress
        /// cell on each tick, so updates made elsewhere are seen without re-creating the callback.
        /// </summary>
        internal sealed class ProgressTimerCallback
        {
            public ILogger logger;
            public FSharpRef<ProgressIndex> packageExtractionProgress;
            public int total;

            public ProgressTimerCallback(ILogger logger, FSharpRef<ProgressIndex> packageExtractionProgress, int total)
            {
                this.logger = logger;
                this.packageExtractionProgress = packageExtractionProgress;
                this.total = total;
            }

            /// <summary>
            /// The timer state argument is ignored. Once the progress index reports completion,
            /// ticks do nothing, so a timer that fires late does not log stale progress.
            /// </summary>
            internal void Invoke(object state)
            {
                if (!packageExtractionProgress.Value.HasCompleted)
                {
                    LogExtractionProgress(logger, total, packageExtractionProgress, null);
                }
            }
        }

        /// <summary>
        /// Stateless step that finishes an activation at once with a unit result. One shared
        /// instance serves every caller.
        /// </summary>
        internal sealed class CompletedAsyncReturn : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            internal CompletedAsyncReturn()
            {
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncActivation<Unit>.Success(ctxt, null);
            }

            internal static readonly CompletedAsyncReturn Completed = new CompletedAsyncReturn();
        }

        internal sealed class ZeroAsyncFactory : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            internal ZeroAsyncFactory()
            {
            }

            /// <summary>
            /// Used as a binder that discards the preceding step's unit result and ends the chain
            /// without doing more work.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit unit)
            {
                return AsyncPrimitives.MakeAsync<Unit>(CompletedAsyncReturn.Completed);
            }

            internal static readonly ZeroAsyncFactory ZeroInstance = new ZeroAsyncFactory();
        }

        /// <summary>
        /// Runs computation, then binder. Paired with ZeroInstance, it just waits for computation
        /// to finish.
        /// </summary>
        internal sealed class BindPackageAsyncStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<Unit> computation;
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            internal BindPackageAsyncStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        /// <summary>
        /// Step that splits the extracted symbol file into separate files inside the target
        /// directory.
        /// </summary>
        internal sealed class SymbolFileExtraction : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public IFileProvider targetFileProvider;
            public FilePath targetDirectory;
            public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;
            public ILogger logger;
            public FSharpRef<bool> symbolFileWritten;

            internal SymbolFileExtraction(IFileProvider targetFileProvider, FilePath targetDirectory, FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, ILogger logger, FSharpRef<bool> symbolFileWritten)
            {
                this.targetFileProvider = targetFileProvider;
                this.targetDirectory = targetDirectory;
                this.progress = progress;
                this.logger = logger;
                this.symbolFileWritten = symbolFileWritten;
            }

            public override FSharpAsync<Unit> Invoke(Unit unit)
            {
                // The flag is set before the split starts. Any later DisposeUnwrittenStream
                // sharing this cell therefore sees it set and skips a second split, even if this
                // split fails.
                symbolFileWritten.contents = true;
                // The split works on a provider scoped to targetDirectory, and
                // SymbolReference.json is named relative to that directory.
                IFileProvider directoryProvider = IFileProviderExtensions2.ForDirectory(targetFileProvider, targetDirectory);
                FSharpAsync<Unit> split = splitSymbolObjectsIntoSeparateFilesAsync(directoryProvider, targetDirectory, "SymbolReference.json", true, progress, logger);
                // Binding to ZeroInstance turns the split into a plain unit step for the
                // surrounding chain.
                return AsyncPrimitives.MakeAsync<Unit>(new BindPackageAsyncStep(split, ZeroAsyncFactory.ZeroInstance));
            }
        }

        internal sealed class ContinueAfterDispose : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<Unit> computation;
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            internal ContinueAfterDispose(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        /// <summary>
        /// Step run after an entry's bytes are copied; it decides whether the copied file needs the
        /// symbol split.
        /// </summary>
        internal sealed class DisposeUnwrittenStream : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public IFileProvider targetFileProvider;
            public FilePath targetDirectory;
            public bool showMyCode;
            public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;
            public ILogger logger;
            public FSharpRef<bool> symbolFileWritten;
            public bool isSymbolReference;
            public Stream outstream;

            internal DisposeUnwrittenStream(IFileProvider targetFileProvider, FilePath targetDirectory, bool showMyCode, FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, ILogger logger, FSharpRef<bool> symbolFileWritten, bool isSymbolReference, Stream outstream)
            {
                this.targetFileProvider = targetFileProvider;
                this.targetDirectory = targetDirectory;
                this.showMyCode = showMyCode;
                this.progress = progress;
                this.logger = logger;
                this.symbolFileWritten = symbolFileWritten;
                this.isSymbolReference = isSymbolReference;
                this.outstream = outstream;
            }

            public override FSharpAsync<Unit> Invoke(Unit unit)
            {
                // All three must hold: the shared flag is still false, the entry is a symbol
                // reference, and showMyCode is off. Any other combination ends the step with no
                // effect.
                if (!symbolFileWritten.contents && isSymbolReference && !showMyCode)
                {
                    // The output stream is disposed before extraction starts, so every copied byte
                    // is flushed and the stream closed before the split step runs.
                    FSharpAsync<Unit> dispose = FSharpAsync.AwaitTask(outstream.DisposeAsync().AsTask());
                    FSharpFunc<Unit, FSharpAsync<Unit>> extraction = new SymbolFileExtraction(targetFileProvider, targetDirectory, progress, logger, symbolFileWritten);
                    return AsyncPrimitives.MakeAsync<Unit>(new ContinueAfterDispose(dispose, extraction));
                }
                // Zero yields a completed unit async, leaving outstream open for whatever owns it.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Orders the copy before the post-copy step, so the symbol check only runs after the copy
        /// has fully finished.
        /// </summary>
        internal sealed class BindCopyStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<Unit> computation;
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            internal BindCopyStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        internal sealed class CopyStreamToOutput : FSharpFunc<Stream, FSharpAsync<Unit>>
        {
            public IFileProvider targetFileProvider;
            public FilePath targetDirectory;
            public bool showMyCode;
            public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;
            public ILogger logger;
            public FSharpRef<bool> symbolFileWritten;
            public CancellationToken cancellationToken;
            public bool isSymbolReference;
            public Stream outstream;

            internal CopyStreamToOutput(IFileProvider targetFileProvider, FilePath targetDirectory, bool showMyCode, FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, ILogger logger, FSharpRef<bool> symbolFileWritten, CancellationToken cancellationToken, bool isSymbolReference, Stream outstream)
            {
                this.targetFileProvider = targetFileProvider;
                this.targetDirectory = targetDirectory;
                this.showMyCode = showMyCode;
                this.progress = progress;
                this.logger = logger;
                this.symbolFileWritten = symbolFileWritten;
                this.cancellationToken = cancellationToken;
                this.isSymbolReference = isSymbolReference;
                this.outstream = outstream;
            }

            /// <summary>
            /// Receives the opened entry stream from the Using in OpenZipEntryStream, so instream
            /// stays open for the copy and the follow-up step.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Stream instream)
            {
                // Copies in 4096-byte chunks and honours the cancellation token. A cancelled or
                // failed copy ends the chain before DisposeUnwrittenStream runs.
                FSharpAsync<Unit> copy = FSharpAsync.AwaitTask(instream.CopyToAsync(outstream, 4096, cancellationToken));
                FSharpFunc<Unit, FSharpAsync<Unit>> afterCopy = new DisposeUnwrittenStream(targetFileProvider, targetDirectory, showMyCode, progress, logger, symbolFileWritten, isSymbolReference, outstream);
                return AsyncPrimitives.MakeAsync<Unit>(new BindCopyStep(copy, afterCopy));
            }
        }

        /// <summary>
        /// Given the destination stream, opens the zip entry and starts the copy chain for it.
        /// </summary>
        internal sealed class OpenZipEntryStream : FSharpFunc<Stream, FSharpAsync<Unit>>
        {
            public IFileProvider targetFileProvider;
            public FilePath targetDirectory;
            public bool showMyCode;
            public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;
            public ILogger logger;
            public FSharpRef<bool> symbolFileWritten;
            public CancellationToken cancellationToken;
            public ZipArchiveEntry entry;
            public bool isSymbolReference;

            internal OpenZipEntryStream(IFileProvider targetFileProvider, FilePath targetDirectory, bool showMyCode, FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, ILogger logger, FSharpRef<bool> symbolFileWritten, CancellationToken cancellationToken, ZipArchiveEntry entry, bool isSymbolReference)
            {
                this.targetFileProvider = targetFileProvider;
                this.targetDirectory = targetDirectory;
                this.showMyCode = showMyCode;
                this.progress = progress;
                this.logger = logger;
                this.symbolFileWritten = symbolFileWritten;
                this.cancellationToken = cancellationToken;
                this.entry = entry;
                this.isSymbolReference = isSymbolReference;
            }

            public override FSharpAsync<Unit> Invoke(Stream outstream)
            {
                FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
                // Symbol reference entries are read through NulTerminatedStream; every other entry
                // is read from the raw entry stream.
                Stream instream = isSymbolReference ? new NulTerminatedStream(entry.Open()) : entry.Open();
                // Using disposes instream only after the copy and any symbol split finish, so the
                // entry stays readable for the whole chain.
                return builder.Using<Stream, Unit>(instream, new CopyStreamToOutput(targetFileProvider, targetDirectory, showMyCode, progress, logger, symbolFileWritten, cancellationToken, isSymbolReference, outstream));
            }
        }

        internal sealed partial class PackageFileWriter : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public IFileProvider targetFileProvider;
            public FilePath targetDirectory;
            public bool showMyCode;
            public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;
            public ILogger logger;
            /// <summary>
            /// Reference cell shared by the steps built from this writer. SymbolFileExtraction sets
            /// it, and DisposeUnwrittenStream reads it to decide whether the split still has to
            /// run.
            /// </summary>
            public FSharpRef<bool> symbolFileWritten;
            public CancellationToken cancellationToken;
            public ZipArchiveEntry entry;
            /// <summary>
            /// Selects the NulTerminatedStream wrapper when the entry is opened, and enables the
            /// post-copy symbol split.
            /// </summary>
            public bool isSymbolReference;
            public bool isTranslationFile;
            public FileName destinationFile;
        }
    }
}
