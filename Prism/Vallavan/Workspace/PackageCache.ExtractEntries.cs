/*
 * Extracts the files of a package archive into a target directory as an F# async workflow built
 * from closure classes. ExtractionTimerHandler gets the workflow's cancellation token and passes
 * it to ArchiveEntryIterator. That iterator runs PackageEntryHandler over each archive entry in
 * turn, then MountedPackageReport, which chains ExtractionCompletion. For each entry it keeps,
 * PackageEntryHandler reports progress and then binds PackageFileWriter, which opens the
 * destination stream and hands it to OpenZipEntryStream. All stages share the same progress-index
 * and symbol-written reference cells, so an update made by one stage is seen by the later ones.
 */
using System.IO;
using System.IO.Compression;
using System.Threading;
using K4os.Compression.LZ4;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;

namespace Vallavan.Workspace
{
    public static partial class PackageCache {
        internal sealed partial class PackageFileWriter : FSharpFunc<Unit, FSharpAsync<Unit>> {
            /// <summary>
            /// Takes what OpenZipEntryStream needs plus the per-entry decisions made by
            /// PackageEntryHandler; for translation files the destination already carries the
            /// .xlf.lz4 name.
            /// </summary>
            internal PackageFileWriter(
                IFileProvider targetFileProvider,
                FilePath targetDirectory,
                bool showMyCode,
                FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress,
                ILogger logger,
                FSharpRef<bool> symbolFileWritten,
                CancellationToken cancellationToken,
                ZipArchiveEntry entry,
                bool isSymbolReference,
                bool isTranslationFile,
                FileName destinationFile) {
                this.targetFileProvider = targetFileProvider;
                this.targetDirectory = targetDirectory;
                this.showMyCode = showMyCode;
                this.progress = progress;
                this.logger = logger;
                this.symbolFileWritten = symbolFileWritten;
                this.cancellationToken = cancellationToken;
                this.entry = entry;
                this.isSymbolReference = isSymbolReference;
                this.isTranslationFile = isTranslationFile;
                this.destinationFile = destinationFile;
            }

            /// <summary>
            /// Runs when Bind moves on after the progress report, so the destination file is opened
            /// only after that report has completed.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit unit) {
                var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
                // Translation files go through an LZ4-compressing writer at the fast level,
                // matching the .xlf.lz4 name chosen upstream; every other kept file is written
                // uncompressed.
                Stream outStream = isTranslationFile
                    ? targetFileProvider.OpenWriteLz4(destinationFile, FSharpOption<LZ4Level>.Some(LZ4Level.L00_FAST))
                    : targetFileProvider.OpenWrite(destinationFile);
                // Using passes outStream to OpenZipEntryStream as its argument and disposes the
                // stream once that workflow finishes or fails, so the file handle does not outlive
                // the copy.
                return builder.Using<Stream, Unit>(outStream,
                    new OpenZipEntryStream(targetFileProvider, targetDirectory, showMyCode, progress, logger, symbolFileWritten, cancellationToken, entry, isSymbolReference));
            }
        }

        /// <summary>
        /// Advances the shared progress index by one step after an entry's work; because it is
        /// wrapped in Delay, it runs only when the async reaches it, not when the handler builds
        /// the workflow.
        /// </summary>
        internal sealed class ProgressIncrementStep : FSharpFunc<Unit, FSharpAsync<Unit>> {
            public FSharpRef<ProgressIndex> packageExtractionProgress;

            internal ProgressIncrementStep(FSharpRef<ProgressIndex> packageExtractionProgress) {
                this.packageExtractionProgress = packageExtractionProgress;
            }

            public override FSharpAsync<Unit> Invoke(Unit unit) {
                // Writes back into the shared reference cell, so the next entry's progress report
                // and the final completion see the updated index.
                packageExtractionProgress.contents = packageExtractionProgress.contents.Increment;
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Decides for one archive entry whether to extract it and builds the async for that entry;
        /// the For loop in ArchiveEntryIterator calls it for each entry in turn, after the previous
        /// entry's async has finished.
        /// </summary>
        internal sealed class PackageEntryHandler : FSharpFunc<ZipArchiveEntry, FSharpAsync<Unit>> {
            public IFileProvider targetFileProvider;
            public FilePath targetDirectory;
            public bool showMyCode;
            public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;
            public ILogger logger;
            public FSharpRef<ProgressIndex> packageExtractionProgress;
            public FSharpRef<bool> symbolFileWritten;
            public CancellationToken cancellationToken;

            internal PackageEntryHandler(
                IFileProvider targetFileProvider,
                FilePath targetDirectory,
                bool showMyCode,
                FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress,
                ILogger logger,
                FSharpRef<ProgressIndex> packageExtractionProgress,
                FSharpRef<bool> symbolFileWritten,
                CancellationToken cancellationToken) {
                this.targetFileProvider = targetFileProvider;
                this.targetDirectory = targetDirectory;
                this.showMyCode = showMyCode;
                this.progress = progress;
                this.logger = logger;
                this.packageExtractionProgress = packageExtractionProgress;
                this.symbolFileWritten = symbolFileWritten;
                this.cancellationToken = cancellationToken;
            }

            public override FSharpAsync<Unit> Invoke(ZipArchiveEntry entry) {
                // Entry names are decoded before any checks, so the traversal and name tests below
                // see the decoded form.
                var entryName = Package.decodeUrlString(entry.FullName);
                FileName destinationFile = FileName.NewFile(targetDirectory.Combine(entryName));

                // Compared against the whole decoded name, so only a SymbolReference.json at the
                // archive root matches, whereas NavxManifest.xml below matches by last name in any
                // folder.
                var isSymbolReference = string.Equals(entryName, "SymbolReference.json", System.StringComparison.OrdinalIgnoreCase);
                var isTranslationFile = destinationFile.Path.HasExtension(".xlf", PathComparison.CaseInsensitive);
                // && binds tighter than ||, so showMyCode gates only the .al sources; the symbol
                // reference, manifest and translation files are kept regardless, provided the name
                // passes the directory check. Example: with showMyCode false, src/Codeunit.al is
                // skipped while Translations/App.xlf is kept.
                var writeThisFile =
                    IsWithinTargetDirectory(entryName)
                    && (isSymbolReference
                    || destinationFile.Path.HasExtension(".al", PathComparison.CaseInsensitive) && showMyCode
                    || destinationFile.Path.HasLastName("NavxManifest.xml", PathComparison.CaseInsensitive)
                    || isTranslationFile)
                    ;

                // The .xlf test has already been made on the original name, so renaming to
                // .xlf.lz4 here changes only the name of the file written.
                if (isTranslationFile) destinationFile = FileName.NewFile(destinationFile.Path.ChangeExtension(".xlf.lz4"));

                var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
                FSharpAsync<Unit> writeFile;
                if (writeThisFile) {
                    // The status carries the destination path and the index as read when this
                    // handler runs, that is, after the increments for all earlier entries; the
                    // writer starts only after this report completes.
                    writeFile = builder.Bind<Unit, Unit>(
                        progress.Invoke(PackageCacheProcessingStatus.NewExtractingPackageFile(destinationFile.Path, packageExtractionProgress.contents)),
                        new PackageFileWriter(targetFileProvider, targetDirectory, showMyCode, progress, logger, symbolFileWritten, cancellationToken, entry, isSymbolReference, isTranslationFile, destinationFile));
                } else {
                    // Skipped entries still fall through to the increment below, so the index
                    // counts every archive entry, not only those written.
                    writeFile = builder.Zero();
                }
                return builder.Combine<Unit>(writeFile, builder.Delay<Unit>(new ProgressIncrementStep(packageExtractionProgress)));
            }

            /// <summary>
            /// Rejects names that could land outside targetDirectory: empty names, rooted paths,
            /// anything containing a colon such as a drive prefix, and any .. segment under either
            /// separator. Example: lib/../x.al splits into lib, .. and x.al and is refused, while
            /// lib/..x.al passes because ..x.al is not exactly ..
            /// </summary>
            private static bool IsWithinTargetDirectory(string entryName) {
                if (string.IsNullOrEmpty(entryName) || System.IO.Path.IsPathRooted(entryName) || entryName.Contains(':')) return false;
                foreach (var segment in entryName.Split('/', '\\')) {
                    if (segment == "..") return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Last step of the workflow: marks the shared index Completed and logs the final progress
        /// against total.
        /// </summary>
        internal sealed class ExtractionCompletion : FSharpFunc<Unit, FSharpAsync<Unit>> {
            public ILogger logger;
            public FSharpRef<ProgressIndex> packageExtractionProgress;
            public int total;

            internal ExtractionCompletion(ILogger logger, FSharpRef<ProgressIndex> packageExtractionProgress, int total) {
                this.logger = logger;
                this.packageExtractionProgress = packageExtractionProgress;
                this.total = total;
            }

            public override FSharpAsync<Unit> Invoke(Unit unit) {
                packageExtractionProgress.contents = packageExtractionProgress.contents.Completed;
                PackageCache.LogExtractionProgress(logger, total, packageExtractionProgress, null);
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Reports the mounted status only after every entry has been handled, then hands on to
        /// ExtractionCompletion, so the index is marked Completed only after that report.
        /// </summary>
        internal sealed class MountedPackageReport : FSharpFunc<Unit, FSharpAsync<Unit>> {
            public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;
            public ILogger logger;
            public FSharpRef<ProgressIndex> packageExtractionProgress;
            public int total;

            internal MountedPackageReport(
                FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress,
                ILogger logger,
                FSharpRef<ProgressIndex> packageExtractionProgress,
                int total) {
                this.progress = progress;
                this.logger = logger;
                this.packageExtractionProgress = packageExtractionProgress;
                this.total = total;
            }

            public override FSharpAsync<Unit> Invoke(Unit unit) {
                var mounted = progress.Invoke(PackageCacheProcessingStatus.MountedPackage);
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<Unit, Unit>(mounted,
                    new ExtractionCompletion(logger, packageExtractionProgress, total));
            }
        }

        /// <summary>
        /// Builds the whole extraction: the per-entry loop, then the mounted report, delayed so it
        /// runs only after the loop finishes.
        /// </summary>
        internal sealed class ArchiveEntryIterator : FSharpFunc<CancellationToken, FSharpAsync<Unit>> {
            public ZipArchive packageArchive;
            public IFileProvider targetFileProvider;
            public FilePath targetDirectory;
            public bool showMyCode;
            public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;
            public ILogger logger;
            public FSharpRef<ProgressIndex> packageExtractionProgress;
            public FSharpRef<bool> symbolFileWritten;
            public int total;

            internal ArchiveEntryIterator(
                ZipArchive packageArchive,
                IFileProvider targetFileProvider,
                FilePath targetDirectory,
                bool showMyCode,
                FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress,
                ILogger logger,
                FSharpRef<ProgressIndex> packageExtractionProgress,
                FSharpRef<bool> symbolFileWritten,
                int total) {
                this.packageArchive = packageArchive;
                this.targetFileProvider = targetFileProvider;
                this.targetDirectory = targetDirectory;
                this.showMyCode = showMyCode;
                this.progress = progress;
                this.logger = logger;
                this.packageExtractionProgress = packageExtractionProgress;
                this.symbolFileWritten = symbolFileWritten;
                this.total = total;
            }

            public override FSharpAsync<Unit> Invoke(CancellationToken cancellationToken) {
                var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
                // The token supplied by ExtractionTimerHandler is passed into each handler and on
                // to OpenZipEntryStream.
                var extractEntries = builder.For<ZipArchiveEntry>(packageArchive.Entries,
                    new PackageEntryHandler(targetFileProvider, targetDirectory, showMyCode, progress, logger, packageExtractionProgress, symbolFileWritten, cancellationToken));
                var reportMounted = builder.Delay<Unit>(new MountedPackageReport(progress, logger, packageExtractionProgress, total));
                return builder.Combine<Unit>(extractEntries, reportMounted);
            }
        }

        /// <summary>
        /// Start of this chain: binds the F# async cancellation token and passes it to
        /// ArchiveEntryIterator, so the extraction uses the token of whatever runs the workflow.
        /// </summary>
        internal sealed class ExtractionTimerHandler : FSharpFunc<Timer, FSharpAsync<Unit>> {
            public ZipArchive packageArchive;
            public IFileProvider targetFileProvider;
            public FilePath targetDirectory;
            public bool showMyCode;
            public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;
            public ILogger logger;
            public FSharpRef<ProgressIndex> packageExtractionProgress;
            public FSharpRef<bool> symbolFileWritten;
            public int total;

            internal ExtractionTimerHandler(
                ZipArchive packageArchive,
                IFileProvider targetFileProvider,
                FilePath targetDirectory,
                bool showMyCode,
                FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress,
                ILogger logger,
                FSharpRef<ProgressIndex> packageExtractionProgress,
                FSharpRef<bool> symbolFileWritten,
                int total) {
                this.packageArchive = packageArchive;
                this.targetFileProvider = targetFileProvider;
                this.targetDirectory = targetDirectory;
                this.showMyCode = showMyCode;
                this.progress = progress;
                this.logger = logger;
                this.packageExtractionProgress = packageExtractionProgress;
                this.symbolFileWritten = symbolFileWritten;
                this.total = total;
            }

            public override FSharpAsync<Unit> Invoke(Timer timer) {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<CancellationToken, Unit>(FSharpAsync.CancellationToken,
                    new ArchiveEntryIterator(packageArchive, targetFileProvider, targetDirectory, showMyCode, progress, logger, packageExtractionProgress, symbolFileWritten, total));
            }
        }
    }
}
