/*
 * These closure classes build the async pipeline that turns a package stream into files under a
 * target directory. OpenPackageWorkflow opens the package through Package.openPackageAsync.
 * Package status updates are rewrapped as PackageCacheProcessingStatus on the way to the caller's
 * progress function. HandleOpenPackageResult either records the failure on the span and throws, or
 * scopes the opened archive with Using and runs ExtractArchiveStep, which calls
 * extractPackageArchiveAsync. That path then opens a trace activity, reports the entry count, and
 * starts a one-second logging timer that shares a progress index and a completion flag with
 * ExtractionTimerHandler.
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
namespace Vallavan.Workspace;

public static partial class PackageCache
{
    /// <summary>
    /// Runs the extraction with a periodic progress log. It creates the counters that the timer
    /// callback and ExtractionTimerHandler share, then keeps the timer alive only for the duration
    /// of the extraction.
    /// </summary>
    [Serializable]
    internal sealed class ExtractWithProgressTimer : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public ZipArchive packageArchive;

        public IFileProvider targetFileProvider;

        public FilePath targetDirectory;

        /// <summary>
        /// Passed through unchanged to ExtractionTimerHandler. ExtractArchiveStep always supplies
        /// true here.
        /// </summary>
        public bool showMyCode;

        /// <summary>
        /// Caller-supplied status sink. Each call returns an async that has to be bound to take
        /// effect.
        /// </summary>
        public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;

        public ILogger logger;

        [DebuggerNonUserCode]
        internal ExtractWithProgressTimer(ZipArchive packageArchive, IFileProvider targetFileProvider, FilePath targetDirectory, bool showMyCode, FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, ILogger logger)
        {
            this.packageArchive = packageArchive;
            this.targetFileProvider = targetFileProvider;
            this.targetDirectory = targetDirectory;
            this.showMyCode = showMyCode;
            this.progress = progress;
            this.logger = logger;
        }

        /// <summary>
        /// Everything here runs when the surrounding async reaches this step, so the entry count
        /// reflects the archive as it is at that moment.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            uint entryCount = (uint)packageArchive.Entries.Count;
            // The progress index starts at 0 out of the known entry count. For example, an archive
            // with 12 entries starts as (0, ValueSome 12). The FSharpRef wrapper lets the timer
            // callback and the handler see the same updates.
            FSharpRef<ProgressIndex> progressIndex = new FSharpRef<ProgressIndex>(new ProgressIndex(0u, FSharpValueOption<uint>.NewValueSome(entryCount)));
            // Shared flag, starting false, that ExtractionTimerHandler receives alongside the
            // progress index.
            FSharpRef<bool> extractionCompleted = new FSharpRef<bool>(false);
            // Kept as an int for the log template and the timer callback, while the progress index
            // needs the uint form.
            int total = packageArchive.Entries.Count;
            logger.Information<int>("Starting to extract package contents from package with {total} files.", total);
            // The first tick fires after 1000 ms and repeats every 1000 ms. Callbacks run on
            // thread-pool threads, concurrently with extraction, reading the shared progress
            // index.
            Timer progressTimer = new Timer(new TimerCallback(new ProgressTimerCallback(logger, progressIndex, total).Invoke), null, 1000, 1000);
            // Using disposes the timer when the handler's async finishes or fails, so no progress
            // logs are emitted after extraction ends.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Timer, Unit>(progressTimer, new ExtractionTimerHandler(packageArchive, targetFileProvider, targetDirectory, showMyCode, progress, logger, progressIndex, extractionCompleted, total));
        }
    }

    /// <summary>
    /// Async bind closure: runs computation, then passes its unit result to binder and continues
    /// with the async that binder returns.
    /// </summary>
    [Serializable]
    internal sealed class BindComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

        [DebuggerNonUserCode]
        internal BindComputation(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            // Delegates to the F# async runtime, which chains the continuation and propagates
            // exceptions and cancellation from either step.
            return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Body of the traced extraction. It receives the trace activity but does not use it directly;
    /// the activity stays open until this workflow completes.
    /// </summary>
    [Serializable]
    internal sealed class ExtractPackageFilesWorkflow : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        public ZipArchive packageArchive;

        public IFileProvider targetFileProvider;

        public FilePath targetDirectory;

        public bool showMyCode;

        public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;

        public ILogger logger;

        [DebuggerNonUserCode]
        internal ExtractPackageFilesWorkflow(ZipArchive packageArchive, IFileProvider targetFileProvider, FilePath targetDirectory, bool showMyCode, FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, ILogger logger)
        {
            this.packageArchive = packageArchive;
            this.targetFileProvider = targetFileProvider;
            this.targetDirectory = targetDirectory;
            this.showMyCode = showMyCode;
            this.progress = progress;
            this.logger = logger;
        }

        public override FSharpAsync<Unit> Invoke(Activity span)
        {
            // Builds, but does not yet run, the status report carrying the archive's entry count.
            FSharpAsync<Unit> reportExtracting = progress.Invoke(PackageCacheProcessingStatus.NewExtractingPackageFiles(packageArchive.Entries.Count));
            FSharpFunc<Unit, FSharpAsync<Unit>> extract = new ExtractWithProgressTimer(packageArchive, targetFileProvider, targetDirectory, showMyCode, progress, logger);
            // The report is bound before the extraction, so the caller sees ExtractingPackageFiles
            // before any file is written.
            return AsyncPrimitives.MakeAsync<Unit>(new BindComputation(reportExtracting, extract));
        }
    }

    /// <summary>
    /// Entry point for extracting an already-opened ZipArchive under a trace activity.
    /// </summary>
    [Serializable]
    internal sealed class ExtractPackageArchiveTraced : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public ZipArchive packageArchive;

        public IFileProvider targetFileProvider;

        public FilePath targetDirectory;

        public bool showMyCode;

        public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;

        public ILogger logger;

        [DebuggerNonUserCode]
        internal ExtractPackageArchiveTraced(ZipArchive packageArchive, IFileProvider targetFileProvider, FilePath targetDirectory, bool showMyCode, FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, ILogger logger)
        {
            this.packageArchive = packageArchive;
            this.targetFileProvider = targetFileProvider;
            this.targetDirectory = targetDirectory;
            this.showMyCode = showMyCode;
            this.progress = progress;
            this.logger = logger;
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            ATrace packageTrace = trace;
            // The activity named after the operation wraps the whole workflow. Using disposes it
            // when the workflow completes or throws.
            return builder.Using<Activity, Unit>(packageTrace.Info("extractPackageArchiveAsync"), new ExtractPackageFilesWorkflow(packageArchive, targetFileProvider, targetDirectory, showMyCode, progress, logger));
        }
    }

    /// <summary>
    /// Activation that completes immediately with unit, equivalent to an empty return in an async
    /// expression.
    /// </summary>
    [Serializable]
    internal sealed class ReturnUnitActivation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerNonUserCode]
        internal ReturnUnitActivation()
        {
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncActivation<Unit>.Success(ctxt, (Unit)null);
        }

        /// <summary>
        /// Stateless, so one shared instance serves every caller.
        /// </summary>
        internal static readonly ReturnUnitActivation ReturnUnitInstance = new ReturnUnitActivation();
    }

    /// <summary>
    /// Binder that ignores its input and yields an async completing with unit. It ends a chain
    /// whose last step is a report.
    /// </summary>
    [Serializable]
    internal sealed class ReturnUnitAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal ReturnUnitAsync()
        {
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            return AsyncPrimitives.MakeAsync<Unit>(ReturnUnitActivation.ReturnUnitInstance);
        }

        internal static readonly ReturnUnitAsync ReturnUnitAsyncInstance = new ReturnUnitAsync();
    }

    /// <summary>
    /// Same run-then-bind shape as BindComputation, used to sequence a package status report with
    /// the trailing unit return.
    /// </summary>
    [Serializable]
    internal sealed class BindUnitComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

        [DebuggerNonUserCode]
        internal BindUnitComputation(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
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
    /// Deferred body of one status report: forwards the package-level status to the cache-level
    /// progress function and then completes.
    /// </summary>
    [Serializable]
    internal sealed class ReportPackageProcessing : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;

        public PackageProcessingStatus status;

        [DebuggerNonUserCode]
        internal ReportPackageProcessing(FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, PackageProcessingStatus status)
        {
            this.progress = progress;
            this.status = status;
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            // Wraps the package status in the PackageProcessing case so a single progress function
            // can receive both package and cache events.
            FSharpAsync<Unit> report = progress.Invoke(PackageCacheProcessingStatus.NewPackageProcessing(status));
            FSharpFunc<Unit, FSharpAsync<Unit>> next = ReturnUnitAsync.ReturnUnitAsyncInstance;
            // Binding to the unit return means the caller's progress async has completed before
            // this step reports completion.
            return AsyncPrimitives.MakeAsync<Unit>(new BindUnitComputation(report, next));
        }
    }

    /// <summary>
    /// Adapter handed to Package.openPackageAsync, converting its PackageProcessingStatus callback
    /// into the caller's progress type.
    /// </summary>
    [Serializable]
    internal sealed class PackageProcessingReporter : FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>>
    {
        public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;

        [DebuggerNonUserCode]
        internal PackageProcessingReporter(FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress)
        {
            this.progress = progress;
        }

        public override FSharpAsync<Unit> Invoke(PackageProcessingStatus status)
        {
            // Delay postpones the call to progress until the returned async runs. Without it,
            // progress.Invoke would happen at the moment the reporter is called, not when the
            // report is awaited.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new ReportPackageProcessing(progress, status));
        }
    }

    /// <summary>
    /// Another immediate unit completion, used as the tail of the extraction step.
    /// </summary>
    [Serializable]
    internal sealed class NoOpUnitActivation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerNonUserCode]
        internal NoOpUnitActivation()
        {
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncActivation<Unit>.Success(ctxt, (Unit)null);
        }

        internal static readonly NoOpUnitActivation NoOpUnitActivationInstance = new NoOpUnitActivation();
    }

    /// <summary>
    /// Shared binder returning the no-op async. Binding to it makes the extraction the last real
    /// work in the step.
    /// </summary>
    [Serializable]
    internal sealed class NoOpUnitAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal NoOpUnitAsync()
        {
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            return AsyncPrimitives.MakeAsync<Unit>(NoOpUnitActivation.NoOpUnitActivationInstance);
        }

        internal static readonly NoOpUnitAsync NoOpUnitAsyncInstance = new NoOpUnitAsync();
    }

    /// <summary>
    /// Run-then-bind closure sequencing the archive extraction with the no-op tail.
    /// </summary>
    [Serializable]
    internal sealed class BindExtractionStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

        [DebuggerNonUserCode]
        internal BindExtractionStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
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
    /// Runs inside the Using scope that owns the opened PackageArchive, so the inner ZipArchive is
    /// only read while that archive is undisposed.
    /// </summary>
    [Serializable]
    internal sealed class ExtractArchiveStep : FSharpFunc<PackageArchive, FSharpAsync<Unit>>
    {
        public IFileProvider targetFileProvider;

        public FilePath targetDirectory;

        public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;

        public ILogger logger;

        public PackageArchive packageArchive;

        [DebuggerNonUserCode]
        internal ExtractArchiveStep(IFileProvider targetFileProvider, FilePath targetDirectory, FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, ILogger logger, PackageArchive packageArchive)
        {
            this.targetFileProvider = targetFileProvider;
            this.targetDirectory = targetDirectory;
            this.progress = progress;
            this.logger = logger;
            this.packageArchive = packageArchive;
        }

        /// <summary>
        /// The archive parameter and the captured field refer to the same object, because the
        /// handler passes one instance both to Using and to this constructor.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(PackageArchive archive)
        {
            // showMyCode is fixed to true on this path. The extraction goes through
            // extractPackageArchiveAsync, which leads to ExtractPackageArchiveTraced and its trace
            // activity.
            FSharpAsync<Unit> extraction = PackageCache.extractPackageArchiveAsync(packageArchive.archive, targetFileProvider, targetDirectory, true, progress, logger);
            FSharpFunc<Unit, FSharpAsync<Unit>> next = NoOpUnitAsync.NoOpUnitAsyncInstance;
            return AsyncPrimitives.MakeAsync<Unit>(new BindExtractionStep(extraction, next));
        }
    }

    /// <summary>
    /// Continuation after opening the package. On success, the archive's lifetime is bound to the
    /// extraction; on failure, the async is aborted.
    /// </summary>
    [Serializable]
    internal sealed class HandleOpenPackageResult : FSharpFunc<FSharpResult<PackageArchive, Exception>, FSharpAsync<Unit>>
    {
        public IFileProvider targetFileProvider;

        public FilePath targetDirectory;

        public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;

        public ILogger logger;

        public Activity span;

        [DebuggerNonUserCode]
        internal HandleOpenPackageResult(IFileProvider targetFileProvider, FilePath targetDirectory, FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, ILogger logger, Activity span)
        {
            this.targetFileProvider = targetFileProvider;
            this.targetDirectory = targetDirectory;
            this.progress = progress;
            this.logger = logger;
            this.span = span;
        }

        public override FSharpAsync<Unit> Invoke(FSharpResult<PackageArchive, Exception> openResult)
        {
            // An open failure is turned into an exception instead of being returned, so callers of
            // this workflow see either completion or a thrown error.
            if (openResult.IsError)
            {
                Exception error = openResult.ErrorValue;
                // Recorded on the span before throwing, so the trace holds the underlying cause
                // even though a wrapper exception propagates.
                OpenTelemetryExtensions.RecordSpanException(span, error);
                // The original exception becomes InnerException, preserving its type and stack for
                // whoever catches the wrapper.
                throw new Exception("Could not open package archive.", error);
            }
            PackageArchive archive = openResult.ResultValue;
            // Using disposes the PackageArchive after extraction finishes or fails, releasing
            // whatever it holds.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<PackageArchive, Unit>(archive, new ExtractArchiveStep(targetFileProvider, targetDirectory, progress, logger, archive));
        }
    }

    /// <summary>
    /// Bind closure whose first step yields the open result rather than unit, so the binder
    /// receives either the archive or the exception.
    /// </summary>
    [Serializable]
    internal sealed class BindOpenPackageResult : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<FSharpResult<PackageArchive, Exception>> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpResult<PackageArchive, Exception>, FSharpAsync<Unit>> binder;

        [DebuggerNonUserCode]
        internal BindOpenPackageResult(FSharpAsync<FSharpResult<PackageArchive, Exception>> computation, FSharpFunc<FSharpResult<PackageArchive, Exception>, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            // Type arguments are the overall result type (unit) followed by the intermediate
            // open-result type.
            return AsyncPrimitives.Bind<Unit, FSharpResult<PackageArchive, Exception>>(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Body run under the caller's span: opens the package from the stream, then hands the result
    /// to HandleOpenPackageResult.
    /// </summary>
    [Serializable]
    internal sealed class OpenPackageWorkflow : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        public Stream packageStream;

        public IFileProvider targetFileProvider;

        public FilePath targetDirectory;

        public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;

        public ILogger logger;

        [DebuggerNonUserCode]
        internal OpenPackageWorkflow(Stream packageStream, IFileProvider targetFileProvider, FilePath targetDirectory, FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, ILogger logger)
        {
            this.packageStream = packageStream;
            this.targetFileProvider = targetFileProvider;
            this.targetDirectory = targetDirectory;
            this.progress = progress;
            this.logger = logger;
        }

        public override FSharpAsync<Unit> Invoke(Activity span)
        {
            // Status events raised while the package is opened flow through this adapter to the
            // cache-level progress function.
            FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>> processingReporter = new PackageProcessingReporter(progress);
            // Only builds the async; the stream is not read until the bound workflow is started.
            FSharpAsync<FSharpResult<PackageArchive, Exception>> openPackage = Package.openPackageAsync(packageStream, processingReporter);
            // The span is captured so that an open failure can be recorded on it.
            FSharpFunc<FSharpResult<PackageArchive, Exception>, FSharpAsync<Unit>> handleResult = new HandleOpenPackageResult(targetFileProvider, targetDirectory, progress, logger, span);
            // Sequences open then handle. An exception from either stage propagates out of the
            // returned async.
            return AsyncPrimitives.MakeAsync<Unit>(new BindOpenPackageResult(openPackage, handleResult));
        }
    }

    [Serializable]
    internal sealed partial class ExtractPackageStreamFunc : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// State captured for extracting from a stream, matching the inputs that
        /// OpenPackageWorkflow takes; the extraction flag is not among them.
        /// </summary>
        public Stream packageStream;

        public IFileProvider targetFileProvider;

        public FilePath targetDirectory;

        public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;

        public ILogger logger;

        [DebuggerNonUserCode]
        internal ExtractPackageStreamFunc(Stream packageStream, IFileProvider targetFileProvider, FilePath targetDirectory, FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, ILogger logger)
        {
            this.packageStream = packageStream;
            this.targetFileProvider = targetFileProvider;
            this.targetDirectory = targetDirectory;
            this.progress = progress;
            this.logger = logger;
        }
    }
}
