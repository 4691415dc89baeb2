/*
 * Opens package streams and reads the XML manifest inside them, returning outcomes as F# Result
 * values and reporting each stage to a caller-supplied progress callback.
 * extractPackageManifestFromAccessorAsync looks up a signature on one stream and then extracts
 * from a second stream through extractPackageManifestFromStreamAsync. That method opens the
 * archive with openPackageAsync and parses the manifest with parsePackageManifestFromArchiveAsync.
 * openPackageRecAsync locates the zip data in the stream; when a ready-to-run manifest is present
 * it opens the embedded package one level deeper and keeps the outer archive in a context object.
 * Every pipeline is wrapped in Delay, so no work happens until the returned async is started.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text.Json;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.FileSystem;

namespace Vallavan.Workspace
{
    [RequireQualifiedAccess]
    public static partial class Package
    {
        public const long PackageZipHeaderOffset = 40L;

        public const long PackageZipheaderSearchOffset = 140L;

        /// <summary>
        /// Every public pipeline here opens a span from this tracer with Info and binds it through
        /// Using, so the span is disposed when that pipeline finishes.
        /// </summary>
        internal static Basis.ATrace trace => global::Support.PackageTracing.Tracer;

        /// <summary>
        /// Passed to tryFindZipSubstream in openPackageRecAsync as the optional search offset.
        /// </summary>
        public static FSharpOption<long> packageZipheaderSearchOffsetOption => global::Support.PackageTracing.ZipHeaderSearchOffset;

        /// <summary>
        /// Shared F# async builder; the nested Delay, Bind, Using and Return calls throughout this
        /// class stand in for an F# async { } block.
        /// </summary>
        private static FSharpAsyncBuilder asyncBuilder => ExtraTopLevelOperators.DefaultAsyncBuilder;

        /// <summary>
        /// Wraps a C# lambda as an FSharpFunc so it can be passed to the builder's Bind, Using,
        /// Delay and TryWith.
        /// </summary>
        private static FSharpFunc<T, TResult> func<T, TResult>(Func<T, TResult> f) =>
            FSharpFunc<T, TResult>.FromConverter(new Converter<T, TResult>(f));

        /// <summary>
        /// Builds Publisher-Name-Version and appends _1, _2, and so on while the provider reports
        /// that name as existing. For example, if P-N-1.0 and P-N-1.0_1 both exist, the loop stops
        /// at P-N-1.0_2 and returns its path.
        /// </summary>
        public static FilePath generateShortUniqueModuleFilePath(Module moduleDef, IFileProvider fileProvider)
        {
            int counter = 0;
            FileName fileName = FileName.FromDirectoryName($"{moduleDef.Publisher}-{moduleDef.Name}-{moduleDef.Version}");
            while (fileProvider.Exists(fileName))
            {
                counter = counter + 1;
                fileName = FileName.FromDirectoryName($"{moduleDef.Publisher}-{moduleDef.Name}-{moduleDef.Version}_{counter}");
            }
            return fileName.Path;
        }

        /// <summary>
        /// Checks no provider; the name is told apart by appending the module Id, and the result is
        /// a one-segment path.
        /// </summary>
        public static FilePath generateUniqueModuleFilePath(Module moduleDef)
        {
            string fileName = $"{moduleDef.Publisher}-{moduleDef.Name}-{moduleDef.Version}-{moduleDef.Id}";
            return FilePath.New(new string[] { fileName });
        }

        /// <summary>
        /// Unescapes again and again until a pass changes nothing, so names encoded more than once
        /// are fully decoded. For example, "a%2520b" becomes "a%20b" and then "a b", and the third
        /// pass returns "a b" unchanged.
        /// </summary>
        public static string decodeUrlString(string url)
        {
            string current = url;
            bool changing = true;
            while (changing)
            {
                string decoded = Uri.UnescapeDataString(current);
                // Ordinal comparison, so the loop stops only when the unescaped string is
                // character-for-character identical to its input.
                if (string.Equals(current, decoded, StringComparison.Ordinal))
                {
                    changing = false;
                }
                else
                {
                    current = decoded;
                }
            }
            return current;
        }

        public static FSharpAsync<FSharpOption<ReadyToRunArchiveEntry>> tryFindReadyToRunArchiveEntryAsync(PackageArchive archive) =>
            asyncBuilder.Delay(func((Unit unitVar) =>
                asyncBuilder.Bind(FSharpAsync.CancellationToken, func((CancellationToken cancellationToken) =>
                {
                    // ZipArchiveEntry.Name holds only the last path segment, so a manifest with
                    // this name in any folder matches, with letter case ignored; the first match
                    // wins.
                    var comparer = StringComparer.InvariantCultureIgnoreCase;
                    FSharpOption<ZipArchiveEntry> manifestArchiveOption = SeqModule.TryFind(func((ZipArchiveEntry e) => comparer.Equals(e.Name, "readytorunappmanifest.json")), archive.archive.Entries);
                    // F# None is represented as null, so this is the case where no ready-to-run
                    // manifest exists and the archive is not treated as a wrapper.
                    if (manifestArchiveOption == null)
                    {
                        return asyncBuilder.Return<FSharpOption<ReadyToRunArchiveEntry>>(null);
                    }
                    var manifestArchive = manifestArchiveOption.Value;
                    // Using spans the whole continuation, so the manifest stream stays open until
                    // the JSON has been deserialized and is then disposed.
                    return asyncBuilder.Using(manifestArchive.Open(), func((Stream manifestStream) =>
                    {
                        // Deserializes with the cancellation token of the running async, so
                        // cancelling the workflow also stops the read.
                        FSharpAsync<ReadyToRunManifest> computation = FSharpAsync.AwaitTask(JsonSerializer.DeserializeAsync<ReadyToRunManifest>(manifestStream, cancellationToken: cancellationToken).AsTask());

                        return asyncBuilder.Bind(computation, func((ReadyToRunManifest manifest) =>
                        {
                            // Looks up the application entry named by the manifest in the same
                            // archive that holds the manifest.
                            var archiveEntry = manifestArchive.Archive.GetEntry(manifest.AppFileName);
                            var readyToRun = new ReadyToRunArchiveEntry(manifest, archiveEntry);
                            FSharpOption<ReadyToRunArchiveEntry> value = FSharpOption<ReadyToRunArchiveEntry>.Some(readyToRun);

                            return asyncBuilder.Return(value);
                        }));
                    }));
                }))));

        /// <summary>
        /// level 0 is the outer package; the recursive call passes 1. Any level other than 0 skips
        /// the ready-to-run check, so nesting stops after one embedded package.
        /// </summary>
        internal static FSharpAsync<FSharpResult<PackageArchive, Exception>> openPackageRecAsync(Stream packageStream, FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>> progress, int level) =>
            asyncBuilder.Delay(func((Unit unitVar) =>
                asyncBuilder.Using(trace.Info("openPackageAsync"), func((Activity span) =>
                    asyncBuilder.Bind(progress.Invoke(PackageProcessingStatus.SeekingZipHeader), func((Unit unitVar0) =>
                    {
                        // None here means no zip header was found in the stream.
                        FSharpOption<Stream> packageZipStreamOption = Basis.ZipCompression.tryFindZipSubstream(packageStream, packageZipheaderSearchOffsetOption);
                        if (packageZipStreamOption == null)
                        {
                            // Checks the same stream for this marker so that a runtime package
                            // gets its own exception type instead of the generic header-not-found
                            // error.
                            if (findMarker(packageStream, true, "NAVX.NEA"))
                            {
                                return asyncBuilder.Return(FSharpResult<PackageArchive, Exception>.NewError(new RuntimePackageFormatNotSupportedException("Runtime package format not supported.")));
                            }
                            return asyncBuilder.Return(FSharpResult<PackageArchive, Exception>.NewError(new PackageFileZipHeaderNotFoundException("Could not find package file zip header.")));
                        }
                        var packageZipStream = packageZipStreamOption.Value;
                        // leaveOpen is false, so disposing this archive also disposes the
                        // substream it reads from.
                        var za = new ZipArchive(packageZipStream, ZipArchiveMode.Read, leaveOpen: false);
                        var packageArchive = new PackageArchive(za, null);

                        switch (level)
                        {
                            case 0:
                                FSharpAsync<FSharpOption<ReadyToRunArchiveEntry>> readyToRunComputation = tryFindReadyToRunArchiveEntryAsync(packageArchive);

                                return asyncBuilder.Bind(readyToRunComputation, func((FSharpOption<ReadyToRunArchiveEntry> readyToRunOption) =>
                                {
                                    // No ready-to-run manifest: the outer archive is itself the
                                    // package and is returned with no context.
                                    if (readyToRunOption == null)
                                    {
                                        return asyncBuilder.Return(FSharpResult<PackageArchive, Exception>.NewOk(packageArchive));
                                    }
                                    var readyToRun = readyToRunOption.Value;
                                    // The embedded entry stream is disposed when this Using
                                    // continuation completes.
                                    return asyncBuilder.Using(readyToRun.archiveEntry.Open(), func((Stream embeddedStream) =>
                                    {
                                        // The embedded package is copied into memory so the
                                        // recursive call gets a stream it can set back to the
                                        // start.
                                        var embeddedInMemoryStream = new MemoryStream();
                                        FSharpAsync<Unit> copyComputation = FSharpAsync.AwaitTask(embeddedStream.CopyToAsync(embeddedInMemoryStream));

                                        return asyncBuilder.Bind(copyComputation, func((Unit unitVar1) =>
                                        {
                                            // CopyToAsync leaves the memory stream at its end;
                                            // resetting to 0 makes the recursive header search
                                            // start at the beginning of the embedded package.
                                            embeddedInMemoryStream.Position = 0;
                                            FSharpAsync<FSharpResult<PackageArchive, Exception>> computation = openPackageRecAsync(embeddedInMemoryStream, progress, 1);

                                            return asyncBuilder.Bind(computation, func((FSharpResult<PackageArchive, Exception> embeddedArchive) =>
                                            {
                                                if (embeddedArchive.IsOk)
                                                {
                                                    var embeddedModuleArchive = embeddedArchive.ResultValue;
                                                    // The outer archive and the ready-to-run manifest
                                                    // travel with the inner archive, so callers get the
                                                    // embedded package's entries while keeping access to
                                                    // the wrapper.
                                                    var rta = new ReadyToRunArchiveContext(za, embeddedStream, readyToRun.manifest);
                                                    var value = new PackageArchive(embeddedModuleArchive.archive, FSharpOption<ReadyToRunArchiveContext>.Some(rta));
                                                    return asyncBuilder.Return(FSharpResult<PackageArchive, Exception>.NewOk(value));
                                                }
                                                // An error from the embedded package is returned as
                                                // is; the outer archive is not used as a fallback.
                                                var ex = embeddedArchive.ErrorValue;
                                                return asyncBuilder.Return(FSharpResult<PackageArchive, Exception>.NewError(ex));
                                            }));
                                        }));
                                    }));
                                }));
                            // Used for the embedded level: the archive is returned without looking
                            // for a ready-to-run manifest, which ends the recursion.
                            default:
                                return asyncBuilder.Return(FSharpResult<PackageArchive, Exception>.NewOk(packageArchive));
                        }
                    }))))));

        /// <summary>
        /// Reports the failure through progress as a manifest-parse result first, then returns the
        /// same exception as the Error.
        /// </summary>
        internal static FSharpAsync<FSharpResult<Tuple<Module, string>, Exception>> ReportManifestParseError(FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>> progress, Exception ex) =>
            asyncBuilder.Bind(progress.Invoke(PackageProcessingStatus.NewParsingPackageManifestResult(FSharpResult<Module, Exception>.NewError(ex))), func((Unit unitVar) =>
                asyncBuilder.Return(FSharpResult<Tuple<Module, string>, Exception>.NewError(ex))));

        public static FSharpAsync<FSharpResult<Tuple<Module, string>, Exception>> parsePackageManifestFromArchiveAsync(ZipArchive archive, FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>> progress) =>
            asyncBuilder.Delay(func((Unit unitVar) =>
                asyncBuilder.Using(trace.Info("parsePackageManifestFromArchiveAsync"), func((Activity span) =>
                    asyncBuilder.Bind(FSharpAsync.CancellationToken, func((CancellationToken cancellationToken) =>
                        asyncBuilder.Bind(progress.Invoke(PackageProcessingStatus.SearchingForPackageManifestFile), func((Unit unitVar0) =>
                        {
                            // Entry names are URL-decoded before the case-insensitive comparison,
                            // so a percent-encoded manifest name still matches.
                            FSharpOption<ZipArchiveEntry> matchValue = SeqModule.TryFind(func((ZipArchiveEntry e) => string.Equals(decodeUrlString(e.Name), "NavxManifest.xml", StringComparison.OrdinalIgnoreCase)), archive.Entries);

                            // This branch returns an Error without calling
                            // ReportManifestParseError, so no parse-result status reaches progress
                            // for a missing manifest.
                            if (matchValue == null)
                            {
                                return asyncBuilder.Return(FSharpResult<Tuple<Module, string>, Exception>.NewError(new Exception("Package manifest file not found in zip archive.")));
                            }

                            ZipArchiveEntry entry = matchValue.Value;

                            // The entry stream and reader are disposed when the nested
                            // continuation finishes, after the parse result is known.
                            return asyncBuilder.Bind(progress.Invoke(PackageProcessingStatus.ExtracingPackageManifestFile), func((Unit unitVar1) =>
                                asyncBuilder.Using(entry.Open(), func((Stream stream) =>
                                    asyncBuilder.Using(new StreamReader(stream), func((StreamReader streamReader) =>
                                        asyncBuilder.Bind(FSharpAsync.AwaitTask(streamReader.ReadToEndAsync(cancellationToken)), func((string text) =>
                                        {
                                            // Only the parsing stage is inside TryWith; a failure
                                            // while opening or reading the entry is not turned
                                            // into an Error here.
                                            FSharpAsync<FSharpResult<Tuple<Module, string>, Exception>> computation = asyncBuilder.Delay(func((Unit unitVar2) =>
                                                asyncBuilder.Bind(progress.Invoke(PackageProcessingStatus.ParsingPackageManifest), func((Unit unitVar3) =>
                                                    asyncBuilder.Bind(NavxManifestXmlParser.parseAsync(text), func((Module moduleDef) =>
                                                    {
                                                        // The module is normalized with
                                                        // WithApplicationDependency, and only that
                                                        // normalized module is reported to progress and
                                                        // returned. The XML text is returned as it was read.
                                                        Module normalizedModuleDef = ModuleExtensions.WithApplicationDependency(moduleDef);

                                                        return asyncBuilder.Bind(progress.Invoke(PackageProcessingStatus.NewParsingPackageManifestResult(FSharpResult<Module, Exception>.NewOk(normalizedModuleDef))), func((Unit unitVar4) =>
                                                            asyncBuilder.Return(FSharpResult<Tuple<Module, string>, Exception>.NewOk(new Tuple<Module, string>(normalizedModuleDef, text)))));
                                                    }))))));

                                            // Any exception thrown while parsing or reporting is
                                            // routed through ReportManifestParseError, so the
                                            // caller receives an Error result instead of an
                                            // exception.
                                            return asyncBuilder.TryWith(computation, func((Exception ex) => ReportManifestParseError(progress, ex)));
                                        }))))))));
                        }))))))));

        /// <summary>
        /// Opens the archive and then parses its manifest. An open failure is returned as an Error
        /// before any manifest search starts.
        /// </summary>
        public static FSharpAsync<FSharpResult<Tuple<Module, string>, Exception>> extractPackageManifestFromStreamAsync(Stream packageStream, FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>> progress)
        {
            return asyncBuilder.Delay(func((Unit unitVar) =>
                asyncBuilder.Using(trace.Info("extractPackageManifestFromStreamAsync"), func((Activity span) =>
                    asyncBuilder.Bind(openPackageAsync(packageStream, progress), func((FSharpResult<PackageArchive, Exception> archiveResult) =>
                    {
                        if (archiveResult.IsError)
                        {
                            Exception ex = archiveResult.ErrorValue;

                            return asyncBuilder.Return(FSharpResult<Tuple<Module, string>, Exception>.NewError(ex));
                        }

                        // For a ready-to-run package this is the embedded package's archive, so
                        // its manifest is the one that gets parsed.
                        var archive = archiveResult.ResultValue;
                        FSharpAsync<FSharpResult<Tuple<Module, string>, Exception>> computation = parsePackageManifestFromArchiveAsync(archive.archive, progress);

                        return asyncBuilder.Bind(computation, func((FSharpResult<Tuple<Module, string>, Exception> result) => asyncBuilder.Return(result)));
                    }))))));
        }

        /// <summary>
        /// Opens the accessor twice: the signature lookup uses its own stream, and extraction gets
        /// a fresh stream whose position that lookup has not moved. Both streams stay open until
        /// extraction completes.
        /// </summary>
        public static FSharpAsync<FSharpResult<Tuple<Module, FSharpOption<PackageSignature>, string>, Exception>> extractPackageManifestFromAccessorAsync(IFileAccessor packageAccessor, FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>> progress)
        {
            return asyncBuilder.Delay(func((Unit unitVar) =>
                asyncBuilder.Using(trace.Info("extractPackageManifestFromAccessorAsync"), func((Activity span) =>
                    asyncBuilder.Using(packageAccessor.OpenRead(), func((Stream stream1) =>
                    {
                        FSharpOption<PackageSignature> signature = findSignature(stream1, false);

                        // The signature found on the first stream is only placed in the Ok tuple.
                        return asyncBuilder.Using(packageAccessor.OpenRead(), func((Stream stream2) =>
                            asyncBuilder.Bind(extractPackageManifestFromStreamAsync(stream2, progress), func((FSharpResult<Tuple<Module, string>, Exception> extracted) =>
                            {
                                FSharpResult<Tuple<Module, FSharpOption<PackageSignature>, string>, Exception> result;
                                if (extracted.IsOk)
                                {
                                    string text = extracted.ResultValue.Item2;
                                    Module module = extracted.ResultValue.Item1;
                                    result = FSharpResult<Tuple<Module, FSharpOption<PackageSignature>, string>, Exception>.NewOk(new Tuple<Module, FSharpOption<PackageSignature>, string>(module, signature, text));
                                }
                                else
                                {
                                    // On error the signature found earlier is not returned.
                                    result = FSharpResult<Tuple<Module, FSharpOption<PackageSignature>, string>, Exception>.NewError(extracted.ErrorValue);
                                }
                                return asyncBuilder.Return(result);
                            }))));
                    }))))));
        }

        /// <summary>
        /// Parses the manifest straight from an already opened zip archive, with no header search
        /// or ready-to-run unwrapping.
        /// </summary>
        public static FSharpAsync<FSharpResult<Module, Exception>> extractPackageManifestFromPackageZipArchiveAsync(ZipArchive packageZipArchive, FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>> progress)
        {
            return asyncBuilder.Delay(func((Unit unitVar) =>
                asyncBuilder.Using(trace.Info("extractPackageManifestFromPackageZipArchiveAsync"), func((Activity span) =>
                {
                    return asyncBuilder.Bind(parsePackageManifestFromArchiveAsync(packageZipArchive, progress), func((FSharpResult<Tuple<Module, string>, Exception> manifestResult) =>
                        {
                            // Keeps only the module and drops the raw XML text; an Error is
                            // carried over unchanged.
                            var result = manifestResult.IsOk ? FSharpResult<Module, Exception>.NewOk(manifestResult.ResultValue.Item1) : FSharpResult<Module, Exception>.NewError(manifestResult.ErrorValue);
                            return asyncBuilder.Return(result);
                        }));
                }))));
        }
    }
}
