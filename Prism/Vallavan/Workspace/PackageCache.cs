/*
 * Runs the package-cache work as F# async computations: it builds a GUID-to-module multimap from
 * workspace packages, splits symbol objects into separate files, saves and loads commits on
 * streams, commits packages, extracts archives or streams, and finds and scans manifests. Most
 * public functions only wrap a closure object in DefaultAsyncBuilder.Delay, so no work starts
 * until the returned async is run. Progress goes either to an IProgress sink or to an F# function
 * that returns an async. The nested closure classes at the end adapt these sinks and chain the
 * async steps. The two error handlers record the exception on the tracing span and log it before
 * returning an async result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;
using FSharp.Control;

namespace Vallavan.Workspace;

[RequireQualifiedAccess]
public static partial class PackageCache
{
    internal static ATrace trace
    {
        // Reads the shared tracer from Support.GenericOperators each time the property is
        // accessed; nothing is cached here.
        get => Support.GenericOperators.Tracer;
    }

    /// <summary>
    /// Wraps the sink in a new Progress&lt;U&gt; that converts each U with map before reporting.
    /// Progress&lt;T&gt; posts each report to the SynchronizationContext captured at construction,
    /// or to the thread pool if there is none, so reports can arrive after Report has returned.
    /// </summary>
    internal static IProgress<U> mapProgress<T, U>(IProgress<T> progress, FSharpFunc<U, T> map) =>
        new Progress<U>(
            new Action<U>((x) => progress.Report(map.Invoke(x)))
        );

    /// <summary>
    /// Adapts a cache-level sink so each package-level status arrives wrapped in the
    /// PackageProcessing case.
    /// </summary>
    internal static IProgress<PackageProcessingStatus> asPackageProcessingStatus(
        IProgress<PackageCacheProcessingStatus> progress
    ) =>
        mapProgress(
            progress,
            FSharpFunc<PackageProcessingStatus, PackageCacheProcessingStatus>.FromConverter(
                x => PackageCacheProcessingStatus.NewPackageProcessing(x)
            )
        );

    ///<summary>
    /// Compute a mapping of module GUIDs to values that indicate both the file where the module
    /// is stored in the workspace, as well as the module itself.
    ///</summary>
    public static FSharpAsync<IMultiMap<Guid, Tuple<FilePath, Module>>> createPackageMapAsync(
        IFileProvider fileProvider,
        IProgress<Tuple<FilePath, ProgressIndex>> progress
    ) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
            new CreatePackageMapActivity(fileProvider, progress)
        );

    /// <summary>
    /// The unit argument is ignored and the ref is read at call time, so the name follows the
    /// current counter; for example Index 7 gives "7.prism-symbol".
    /// </summary>
    internal static string FormatProgressSymbolFileName(
        FSharpRef<ProgressIndex> progressIndex,
        Unit unitVar0
    ) =>
        $"{progressIndex.Value.Index}.prism-symbol";

    /// <summary>
    /// Accepts a name only when every character passes SharedCharPredicate and it has no ".."
    /// sequence. An empty string passes, because ForAll over no characters is true.
    /// </summary>
    internal static bool IsValidSymbolName(string name)
    {
        if (SeqModule.ForAll(CharPredicate.SharedCharPredicate, name))
        {
            // Rejects a name such as "a..b" even when each of its characters is allowed.
            return !name.Contains("..");
        }

        return false;
    }

    /// <summary>
    /// Mutates usedNames, so callers must pass one dictionary for the whole batch to keep names
    /// distinct. The key joins the type name and the name, so equal names under different types do
    /// not collide.
    /// </summary>
    internal static string MakeUniqueSymbolFileName(
        IDictionary<string, int> usedNames,
        string objectTypeName,
        string name
    )
    {
        var key = string.Concat(objectTypeName, name);
        string uniqueName;

        // Example: the first call for ("Table", "Orders") stores 1 and gives
        // "Orders.prism-symbol". A second call raises the count to 2 and gives
        // "Orders_2.prism-symbol".
        if (usedNames.ContainsKey(key))
        {
            var count = usedNames[key] + 1;
            usedNames[key] = count;
            uniqueName = $"{name}_{count}";
        }
        else
        {
            usedNames[key] = 1;
            uniqueName = name;
        }

        // A name ending in "." would produce "..prism-symbol", so the doubled dot is collapsed;
        // for example "x." becomes "x.prism-symbol".
        return string.Concat(uniqueName, ".prism-symbol").Replace("..", ".");
    }

    public static FSharpAsync<Unit> splitSymbolObjectsIntoSeparateFilesAsync(
        IFileProvider localFileProvider,
        FilePath globalScope,
        string symbolFileName,
        bool calculateProgress,
        FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress,
        ILogger logger
    ) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
            new SplitSymbolObjectsOperation(
                localFileProvider,
                globalScope,
                symbolFileName,
                calculateProgress,
                progress,
                logger
            )
        );

    /// <summary>
    /// Writing to the stream happens only when the returned async runs, so the stream must stay
    /// open until then.
    /// </summary>
    public static FSharpAsync<Unit> saveCommitToStreamAsync(
        PackageCommit commit,
        Stream stream
    ) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new SaveCommitOperation(commit, stream));

    public static FSharpAsync<PackageCommit> loadCommitFromStreamAsync(Stream stream, ILogger logger) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new LoadCommitOperation(stream));

    /// <summary>
    /// Returns an FSharpResult that carries either the loaded commit or the exception, instead of a
    /// bare commit.
    /// </summary>
    public static FSharpAsync<FSharpResult<PackageCommit, Exception>> tryLoadCommitFromStreamAsync(
        Stream stream,
        ILogger logger
    ) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new TracedLoadCommit(stream, logger));

    /// <summary>
    /// Keeps a fixed order: the exception is recorded on the span and logged first. Then the error
    /// status is built, and then it is combined with the recovery step.
    /// </summary>
    internal static FSharpAsync<bool> HandleCommitFailureAsync(
        CommitOptions options,
        Activity span,
        FileName commitFileName,
        Exception ex
    )
    {
        OpenTelemetryExtensions.recordExceptionEx(span, ex);

        ILoggerExtensions.Error(
            options.Logger,
            ex,
            "Could not commit package to package cache.",
            Array.Empty<object>()
        );

        // Invoking Progress only builds the async that reports the Error result; nothing is
        // reported until the combined computation runs.
        var computation1 = options.Progress.Invoke(
            PackageCacheProcessingStatus.NewPackageTransactionCommit(
                FSharpResult<PackageCommit, Exception>.NewError(ex)
            )
        );

        var part2 = new CommitWithRecovery(options, commitFileName, ex);

        // Both the progress computation and CommitWithRecovery go to BindCommitResult, and the
        // returned bool comes from that combined computation.
        return AsyncPrimitives.MakeAsync(new BindCommitResult(computation1, part2));
    }

    public static FSharpAsync<bool> commitPackageCacheAsync(CommitOptions options) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new CommitSpecificPackageCacheTrace(options));

    internal static void LogExtractionProgress(
        ILogger logger,
        int total,
        FSharpRef<ProgressIndex> packageExtractionProgress,
        Unit unitVar0
    )
    {
        // A zero total gives 0 instead of dividing by zero. Otherwise, for example, Index 50 of
        // 200 gives 25, which is logged as "25" through the "n0" format.
        var percent = total == 0
            ? 0d
            : (double)packageExtractionProgress.Value.Index / (double)total * 100d;

        logger.Verbose(
            "Processed {fileCount} embedded files from package archive ({percent}% complete).",
            packageExtractionProgress.Value.TotalOrZero,
            percent.ToString("n0")
        );
    }

    /// <summary>
    /// Returns a delayed computation; the archive is read only when it runs, so the ZipArchive must
    /// not be disposed before then.
    /// </summary>
    public static FSharpAsync<Unit> extractPackageArchiveAsync(
        ZipArchive packageArchive,
        IFileProvider targetFileProvider,
        FilePath targetDirectory,
        bool showMyCode,
        FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress,
        ILogger logger
    ) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
            new ExtractPackageArchiveTraced(
                packageArchive,
                targetFileProvider,
                targetDirectory,
                showMyCode,
                progress,
                logger
            )
        );

    /// <summary>
    /// Like extractPackageArchiveAsync but takes a raw stream and has no showMyCode argument; the
    /// work is deferred until the async runs.
    /// </summary>
    public static FSharpAsync<Unit> extractPackageStreamAsync(
        Stream packageStream,
        IFileProvider targetFileProvider,
        FilePath targetDirectory,
        FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress,
        ILogger logger
    ) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
            new ExtractPackageStreamFunc(
                packageStream,
                targetFileProvider,
                targetDirectory,
                progress,
                logger
            )
        );

    /// <summary>
    /// Builds the sequence object in its initial state with only the provider set; no manifest
    /// lookup happens inside this method.
    /// </summary>
    public static IEnumerable<FilePath> findPackageManifestPaths(
        IFileProvider cacheProvider,
        ILogger logger
    ) =>
        new ManifestPathSequence(cacheProvider, null, null, null, null, 0, default(FilePath));

    /// <summary>
    /// Records the exception on the span and logs only the manifest file name. It then returns the
    /// failure as an Error value in an async instead of throwing.
    /// </summary>
    internal static FSharpAsync<FSharpResult<PackageCacheScanResult, Exception>> HandleManifestLoadErrorAsync(
        FilePath manifestPath,
        ILogger logger,
        Activity span,
        Exception ex
    )
    {
        OpenTelemetryExtensions.recordExceptionEx(span, ex);

        ILoggerExtensions.Error(
            logger,
            ex,
            "Error loading or parsing package manifest from package cache: {path}",
            new object[] { manifestPath.Name }
        );

        var result = FSharpResult<PackageCacheScanResult, Exception>.NewError(ex);

        return AsyncPrimitives.MakeAsync(new ScanResultReturn(result));
    }

    public static FSharpAsync<FSharpResult<PackageCacheScanResult, Exception>> tryCreatePackageCacheResultAsync(
        IFileProvider cacheProvider,
        FilePath manifestPath,
        ILogger logger
    ) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
            new TryCreateResultFunc(cacheProvider, manifestPath, logger)
        );

    /// <summary>
    /// Yields scan results through an asyncSeq, delayed until the sequence is first iterated.
    /// </summary>
    public static global::FSharp.Control.IAsyncEnumerable<PackageCacheScanResult> scanPackageCacheAsync(
        IFileProvider cacheProvider,
        ILogger logger
    ) =>
        AsyncSeqExtensions.asyncSeq.Delay(new ScanPackageCacheSeq(cacheProvider, logger));

    /// <summary>
    /// Immutable record: all ten fields are set only in the constructor. The CompilationMapping
    /// indices 0 to 9 give the F# field order that F# code and printing rely on.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CommitOptions
    {
        internal Version prismVersion;
        internal IFileProvider targetProvider;
        internal FilePath targetDir;
        internal long fileLength;
        internal DateTimeOffset fileLastWrite;
        internal PackageSignature fileSignature;
        internal int entries;
        internal Module manifestModule;
        internal FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progressHandler;
        internal ILogger logger2;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public Version PrismVersion => prismVersion;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public IFileProvider TargetFileProvider => targetProvider;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FilePath TargetDirectory => targetDir;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public long PackageFileLength => fileLength;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public DateTimeOffset PackageFileLastWrite => fileLastWrite;

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public PackageSignature PackageFileSignature => fileSignature;

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public int EntryCount => entries;

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public Module Manifest => manifestModule;

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> Progress => progressHandler;

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public ILogger Logger => logger2;

        public CommitOptions(
            Version prismVersion,
            IFileProvider targetFileProvider,
            FilePath targetDirectory,
            long packageFileLength,
            DateTimeOffset packageFileLastWrite,
            PackageSignature packageFileSignature,
            int entryCount,
            Module manifest,
            FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress,
            ILogger logger
        )
        {
            this.prismVersion = prismVersion;
            targetProvider = targetFileProvider;
            targetDir = targetDirectory;
            fileLength = packageFileLength;
            fileLastWrite = packageFileLastWrite;
            fileSignature = packageFileSignature;
            entries = entryCount;
            manifestModule = manifest;
            progressHandler = progress;
            logger2 = logger;
        }

        /// <summary>
        /// Formats with "%+A", which prints every field with its name.
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<CommitOptions, string>, Unit, string, string, CommitOptions>("%+A")
            ).Invoke(this);
    }

    /// <summary>
    /// Shared singleton that always returns a completed unit async from Zero.
    /// </summary>
    [Serializable]
    internal sealed class EmptyAsyncUnitFunction : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        internal static readonly EmptyAsyncUnitFunction Instance = new EmptyAsyncUnitFunction();

        internal EmptyAsyncUnitFunction()
        {
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar) =>
            ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }

    /// <summary>
    /// Discards any status it receives and returns a delayed no-op, so callers that need a status
    /// handler can pass this singleton.
    /// </summary>
    [Serializable]
    internal sealed class IgnoreProcessingStatusAsync : FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>>
    {
        internal static readonly IgnoreProcessingStatusAsync Instance = new IgnoreProcessingStatusAsync();

        internal IgnoreProcessingStatusAsync()
        {
        }

        public override FSharpAsync<Unit> Invoke(PackageProcessingStatus status) =>
            ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(EmptyAsyncUnitFunction.Instance);
    }

    /// <summary>
    /// Reports one processed package. The ref counter is shared with other closures, so counts add
    /// up across every package that reports through it.
    /// </summary>
    [Serializable]
    internal sealed class ProgressCounterReporter : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public IProgress<Tuple<FilePath, ProgressIndex>> progress;
        public FSharpRef<ProgressIndex> progressCounter;
        public FilePath packagePath;

        internal ProgressCounterReporter(
            IProgress<Tuple<FilePath, ProgressIndex>> progress,
            FSharpRef<ProgressIndex> progressCounter,
            FilePath packagePath
        )
        {
            this.progress = progress;
            this.progressCounter = progressCounter;
            this.packagePath = packagePath;
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            // Increments before reporting, so the first report already carries the counter's
            // Increment and never its starting value.
            progressCounter.contents = progressCounter.Value.Increment;
            progress.Report(new Tuple<FilePath, ProgressIndex>(packagePath, progressCounter.contents));
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
    }

    /// <summary>
    /// Returns the same stored computation whatever the input, so a computation built in advance
    /// can serve as a bind continuation.
    /// </summary>
    [Serializable]
    internal sealed class ConstantAsyncComputation : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public FSharpAsync<Unit> computation2;

        internal ConstantAsyncComputation(FSharpAsync<Unit> computation2)
        {
            this.computation2 = computation2;
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar0) => computation2;
    }

    /// <summary>
    /// Runs computation1 in the given activation and then passes its unit result to part2 through
    /// AsyncPrimitives.Bind.
    /// </summary>
    [Serializable]
    internal sealed class BindAsyncActivation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public FSharpAsync<Unit> computation1;
        public FSharpFunc<Unit, FSharpAsync<Unit>> part2;

        internal BindAsyncActivation(
            FSharpAsync<Unit> computation1,
            FSharpFunc<Unit, FSharpAsync<Unit>> part2
        )
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) =>
            AsyncPrimitives.Bind(ctxt, computation1, part2);
    }

    [Serializable]
    internal sealed partial class ManifestProgressContinuation
        : FSharpFunc<
            FSharpResult<Tuple<Module, FSharpOption<PackageSignature>, string>, Exception>,
            FSharpAsync<Unit>
        >
    {
        /// <summary>
        /// These captured references are shared with other closures: the map collects entries and
        /// the counter keeps counting across packages.
        /// </summary>
        public IProgress<Tuple<FilePath, ProgressIndex>> progress;
        public IMultiMap<Guid, Tuple<FilePath, Module>> map;
        public FSharpRef<ProgressIndex> progressCounter;
        public FilePath packagePath;

        internal ManifestProgressContinuation(
            IProgress<Tuple<FilePath, ProgressIndex>> progress,
            IMultiMap<Guid, Tuple<FilePath, Module>> map,
            FSharpRef<ProgressIndex> progressCounter,
            FilePath packagePath
        )
        {
            this.progress = progress;
            this.map = map;
            this.progressCounter = progressCounter;
            this.packagePath = packagePath;
        }
    }
}
