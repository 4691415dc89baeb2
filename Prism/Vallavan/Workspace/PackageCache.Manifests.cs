using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;

namespace Vallavan.Workspace
{
    using ScanResult = FSharpResult<PackageCacheScanResult, Exception>;

    public static partial class PackageCache
    {
#if REPEATED_IN_PACKAGE_CACHE
        public static FSharpAsync<Unit> extractPackageStreamAsync(
            Stream packageStream,
            IFileProvider targetFileProvider,
            FilePath targetDirectory,
            FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress,
            Serilog.ILogger logger)
        {
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            return builder.Delay(FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(unitVar =>
                builder.Using(trace.Info("extractPackageStreamAsync"), FuncConvert.FromFunc<Activity, FSharpAsync<Unit>>(activity =>
                {
                    // Open a zip stream for the .app resource package.
                    var zipStream = new ZipArchive(packageStream, ZipArchiveMode.Read, true);

                    return builder.Using(zipStream, FuncConvert.FromFunc<ZipArchive, FSharpAsync<Unit>>(archive =>
                    {
                        // Go through all the entries and count the uncompressed sizes.
                        long uncompressedTotal = 0L;

                        foreach (var entry in zipStream.Entries)
                            uncompressedTotal = uncompressedTotal + entry.Length;

                        // Tell the consumer that we are about to start extracting.
                        return builder.Bind(progress.Invoke(PackageCacheProcessingStatus.NewProcessing(0.0)), FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(started =>
                        {
                            // Iterate over all the entries and extract them.
                            long uncompressed = 0L;

                            return builder.For(zipStream.Entries, FuncConvert.FromFunc<ZipArchiveEntry, FSharpAsync<Unit>>(entry =>
                            {
                                if (!IsEntryNameWithinTarget(entry.FullName))
                                    throw new InvalidDataException($"Package entry '{entry.FullName}' resolves outside the target directory.");

                                var targetPath = targetDirectory.Combine(entry.FullName);
                                FSharpAsync<Unit> extract;

                                // Is the target path a directory path?
                                if (targetPath.IsDirectory)
                                {
                                    // Create the directory in the target provider.
                                    logger.Debug("Creating directory: {0}", entry.FullName);
                                    targetFileProvider.CreateDirectory(targetPath);
                                    extract = builder.Zero();
                                }
                                else
                                {
                                    // Open a resource stream for the entry.
                                    logger.Debug("Decompressing file: {0}, size: {1} -> {2}", entry.FullName, entry.CompressedLength, entry.Length);
                                    extract = targetFileProvider.WriteAsync(targetPath, entry.Open());
                                }

                                return builder.Bind(extract, FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(extracted =>
                                {
                                    uncompressed = uncompressed + entry.Length;
                                    return progress.Invoke(PackageCacheProcessingStatus.NewProcessing((double)uncompressed / (double)uncompressedTotal));
                                }));
                            }));
                        }));
                    }));
                }))));
        }
#endif

        private static bool IsEntryNameWithinTarget(string entryName)
        {
            if (entryName.StartsWith('/') || entryName.StartsWith('\\') || Path.IsPathRooted(entryName))
                return false;

            foreach (var segment in entryName.Split('/', '\\'))
            {
                if (segment == "..")
                    return false;
            }

            return true;
        }

        //
        // Operates on a manifest path, which must be a file contained within a folder that is a package directory,
        // typically the root of the package cache.
        //
        // The structure of the templates we scan for is as follows:
        //
        //    PACKAGE_DIRECTORY
        //      +-- NavxManifest.xml
        //      +-- .prism-commit
        //
        public static FSharpAsync<ScanResult> tryLoadPackageCommitAsync(IFileProvider cacheProvider, FilePath manifestPath, Serilog.ILogger logger)
        {
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            return builder.Delay(FuncConvert.FromFunc<Unit, FSharpAsync<ScanResult>>(unitVar =>
                builder.Bind(Vallavan.FileSystem.IFileProviderExtensions.ReadToEndAsync(cacheProvider, manifestPath), FuncConvert.FromFunc<string, FSharpAsync<ScanResult>>(manifestText =>
                    builder.Bind(NavxManifestXmlParser.parseAsync(manifestText), FuncConvert.FromFunc<Module, FSharpAsync<ScanResult>>(parsedModule =>
                    {
                        var moduleDef = ModuleExtensions.WithApplicationDependency(parsedModule);

                        var packageDirectoryPath = manifestPath.Parent;
                        var commitFileName = FileName.NewFile(packageDirectoryPath.Combine(".prism-commit"));

                        return builder.Using(cacheProvider.OpenRead(commitFileName), FuncConvert.FromFunc<Stream, FSharpAsync<ScanResult>>(commitStream =>
                            builder.Bind(tryLoadCommitFromStreamAsync(commitStream, logger), FuncConvert.FromFunc<FSharpResult<PackageCommit, Exception>, FSharpAsync<ScanResult>>(commitResult =>
                                builder.Return(ScanResult.NewOk(new PackageCacheScanResult(moduleDef, Modules.TryParseVersion(moduleDef.version), packageDirectoryPath, commitResult)))))));
                    }))))));
        }

        //
        // Operates on a manifest path, which must be a file contained within a folder that is a package directory,
        // typically the root of the package cache.
        //
        // The structure of the templates we scan for is as follows:
        //
        //    PACKAGE_DIRECTORY
        //      +-- NavxManifest.xml
        //      +-- .prism-commit
        //
        public static FSharpAsync<ScanResult> tryLoadFromManifestPathAsync(IFileProvider cacheProvider, FilePath manifestPath, Serilog.ILogger logger)
        {
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            return builder.Delay(FuncConvert.FromFunc<Unit, FSharpAsync<ScanResult>>(unitVar =>
                builder.Using(trace.Info("tryLoadPackageCommitAsync with manifest path", manifestPath), FuncConvert.FromFunc<Activity, FSharpAsync<ScanResult>>(span =>
                    builder.TryWith(
                        tryLoadPackageCommitAsync(cacheProvider, manifestPath, logger),
                        FuncConvert.FromFunc<Exception, FSharpAsync<ScanResult>>(x =>
                            HandleManifestLoadErrorAsync(manifestPath, logger, span, x)))))));
        }

        //
        // Operates on the root of the package cache.
        //
        public static IEnumerable<FilePath> findPackageManifestPaths(IFileProvider cacheProvider)
        {
            using (trace.Info("findPackageManifestPaths"))
            {
                // Scan the package folders below the cache root for .prism-commit files.
                var commitFilePattern = FilePathPattern.HasLastName(".prism-commit", null);

                foreach (var dir1 in Vallavan.FileSystem.IFileProviderExtensions.EnumerateDirectories2(cacheProvider, FilePath.Empty, PathRecursionDepth.NewDownTo(1u)))
                {
                    var manifestPaths = IFileProviderExtensions.EnumerateFiles2(cacheProvider, dir1, PathRecursionDepth.NewDownTo(0u), commitFilePattern);

                    foreach (var manifestPath in manifestPaths)
                        yield return manifestPath.Parent.Combine("NavxManifest.xml");
                }
            }
        }
    }
}
