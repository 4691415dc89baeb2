/*
 * Turns package processing and package cache processing statuses into short readable messages and
 * extracts optional progress from them. Both describe functions switch on the union tag and return
 * fixed or formatted text for the cases they list. Every other tag is treated as the one remaining
 * case by casting to it. The cache functions hand their wrapped package processing case to
 * DescribeStatus and TryGetProgress. Only the symbol-file partitioning case yields a
 * ProgressIndex.
 */
using System;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;

namespace Vallavan.Workspace
{
    [AutoOpen]
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class PackageCachingStatusExtensions
    {
        [CompilationArgumentCounts(new int[] { 1, 0 })]
        public static string DescribeStatus(PackageProcessingStatus status)
        {
            // Tags 0 to 4 map to fixed stage names. Any other tag falls through to the
            // manifest-result case below.
            switch (status.Tag)
            {
                case 0:
                        return "Starting";

                case 1:
                        return "Seeking zip header";

                case 2:
                        return "Searching for manifest";

                case 3:
                        return "Extracting manifest";

                case 4:
                        return "Parsing manifest";
            }
            
            // The fall-through is cast to ParsingPackageManifestResult, so any other case reaching
            // this line throws InvalidCastException.
            PackageProcessingStatus.ParsingPackageManifestResult parsed = (PackageProcessingStatus.ParsingPackageManifestResult)status;
            FSharpResult<Module, Exception> result = parsed.item;
            // In FSharpResult, tag 1 is Error. For example, an Error whose message is "bad" gives
            // "Package manifest parse error: bad".
            if (result.Tag == 1)
            {
                return String.Concat(
                    "Package manifest parse error: ",
                    result.ErrorValue.Message);
            }
            
            // In the Ok case, the parsed module is described by ModuleExtensions.Describe.
            Module module = result.ResultValue;
            return String.Concat(
                "Package manifest parsed: ",
                ModuleExtensions.Describe(module));
        }

        [CompilationArgumentCounts(new int[] { 1, 0 })]
        public static FSharpValueOption<ProgressIndex> TryGetProgress(PackageProcessingStatus status)
        {
            // Returns ValueNone for every status.
            return FSharpValueOption<ProgressIndex>.ValueNone;
        }
        
        [CompilationArgumentCounts(new int[] { 1, 0 })]
        public static string DescribeCacheStatus(PackageCacheProcessingStatus status)
        {
            // Tag 0 is not listed here, so it falls through to the PackageProcessing cast after
            // the switch.
            switch (status.Tag)
            {
                case 1:
                        PackageCacheProcessingStatus.PackageTransactionCommit commit = (PackageCacheProcessingStatus.PackageTransactionCommit)status;
                        FSharpResult<PackageCommit, Exception> commitResult = commit.item;
                        // FSharpResult tag 0 is Ok. On Error, the exception is dropped and only a
                        // failure message is returned.
                        if (commitResult.Tag == 0)
                        {
                            return "Package cache committed";
                        }
                        else
                        {
                            return "Package cache commit failure";
                        }

                case 2:
                        PackageCacheProcessingStatus.ExtractingPackageFiles files = (PackageCacheProcessingStatus.ExtractingPackageFiles)status;
                        int fileCount = files.item;
                        // The printf format is filled from the object array in order, so a count
                        // of 3 gives "Extracting 3 package files".
                        return
                            PrintfModule.PrintFormatToStringThen<string>(
                                new PrintfFormat<string, Unit, string, string, int>(
                                    "Extracting %i%P() package files",
                                    new object[] { fileCount },
                                    null));

                case 3:
                        PackageCacheProcessingStatus.ExtractingPackageFile file = (PackageCacheProcessingStatus.ExtractingPackageFile)status;
                        return String.Concat(
                            "Extracting package file ",
                            file.item1.Name);

                case 4:
                        PackageCacheProcessingStatus.PartitioningSymbolFile partitioning = (PackageCacheProcessingStatus.PartitioningSymbolFile)status;
                        ProgressIndex progress = partitioning.item2;
                        FilePath path = partitioning._objectPath;
                        FSharpValueOption<uint> total = progress.Total;
                        // ValueOption tag 0 is ValueNone. With no known total, the message shows
                        // the raw index: file a.sym at index 7 gives "Partitioning symbol file
                        // a.sym (#7)". With a total, it shows PercentageString instead.
                        if (total.Tag == 0)
                        {
                            return
                                PrintfModule.PrintFormatToStringThen<string>(
                                    new PrintfFormat<string, Unit, string, string, Tuple<string, uint>>(
                                        "Partitioning symbol file %s%P() (#%i%P())",
                                        new object[] { path.Name, progress.Index },
                                        null));
                        }
                        else
                        {
                            return
                                PrintfModule.PrintFormatToStringThen<string>(
                                    new PrintfFormat<string, Unit, string, string, Tuple<string, string>>(
                                        "Partitioning symbol file %s%P() (%s%P())",
                                        new object[] { path.Name, progress.PercentageString },
                                        null));
                        }

                case 5:
                        return "Mounted package";
            }
            
            // Tag 0, and any tag not listed above, is cast to the wrapped package processing
            // status and described by DescribeStatus.
            PackageCacheProcessingStatus.PackageProcessing processing = (PackageCacheProcessingStatus.PackageProcessing)status;
            return DescribeStatus(processing.item);
        }

        [CompilationArgumentCounts(new int[] { 1, 0 })]
        public static FSharpValueOption<ProgressIndex> TryGetCacheProgress(PackageCacheProcessingStatus status)
        {
            // Only tag 4 carries a ProgressIndex. Tag 0 falls through to the wrapped processing
            // case.
            switch (status.Tag)
            {
                case 1:
                case 2:
                case 3:
                case 5:
                        return FSharpValueOption<ProgressIndex>.ValueNone;

                case 4:
                        PackageCacheProcessingStatus.PartitioningSymbolFile partitioning = (PackageCacheProcessingStatus.PartitioningSymbolFile)status;
                        return FSharpValueOption<ProgressIndex>.NewValueSome(partitioning.item2);
            }

            PackageCacheProcessingStatus.PackageProcessing processing = (PackageCacheProcessingStatus.PackageProcessing)status;
            // Delegates to TryGetProgress, which returns ValueNone for every status, so no
            // progress comes from this path.
            return PackageCachingStatusExtensions.TryGetProgress(processing.item);
        }
    }
}
