/*
 * Reads a package's symbol reference JSON file and writes its parsed structures under a partition
 * path derived from the file name, reporting progress as it goes. readPackageSymbolReference opens
 * the file, ParseSymbolReferenceStream builds a JsonDocument, ProcessDocumentWithProgress can set
 * a progress total, and ParseSymbolStructures hands each structure to PartitionStructureWriter.
 * OpenPartitionStream writes one object to its own file and then advances the progress index. That
 * index is an F# reference cell, so every step reads and replaces the same counter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.SymbolReference.Parser;

namespace Vallavan.Workspace
{
    public static partial class PackageCache
    {
        /// <summary>
        /// Writes one symbol reference object as indented JSON to objectPath, creating any missing
        /// directories, then reports one progress step for that path.
        /// </summary>
        internal static async Task OpenPartitionStream(
            IFileProvider localFileProvider,
            Func<PackageCacheProcessingStatus, Task> progress,
            JsonWriterOptions jsonWriterOptions,
            FSharpRef<ProgressIndex> progressIndex,
            SymbolReferenceObject symObj,
            FilePath objectPath)
        {
            using var partitionSegmentStream = localFileProvider.CreateWithAutoCreateDir(FileName.NewFile(objectPath));
            using var writer = new Utf8JsonWriter(partitionSegmentStream, jsonWriterOptions);

            writeSymbolReferenceObject(writer, symObj);

            // The flush comes before the progress report, so the object's bytes are written to the
            // stream before the step is counted.
            await writer.FlushAsync(default);

            await ProgressReportStep(progress, progressIndex, objectPath);
        }

        internal static async Task ParseSymbolStructures(
            IFileProvider localFileProvider,
            FilePath globalScope,
            Func<PackageCacheProcessingStatus, Task> progress,
            ILogger logger,
            FilePath symbolReferencePartitionPath,
            JsonWriterOptions jsonWriterOptions,
            FSharpRef<ProgressIndex> progressIndex,
            JsonDocument document)
        {
            // One dictionary is made per document and passed to every PartitionStructureWriter
            // call, so what one structure records stays visible to later ones.
            IDictionary<string, int> usedNames = new Dictionary<string, int>(EqualityComparer<string>.Default);

            // Each structure is awaited before the next starts, so writes and progress reports
            // follow document order.
            foreach (var symbolStructure in JsonSymbolStructureParser.Parse(document, new JsonSymbolStructureParserOptions(true)))
            {
                await PartitionStructureWriter(
                    localFileProvider,
                    globalScope,
                    progress,
                    logger,
                    symbolReferencePartitionPath,
                    jsonWriterOptions,
                    progressIndex,
                    usedNames,
                    symbolStructure);
            }
        }

        internal static async Task ProcessDocumentWithProgress(
            IFileProvider localFileProvider,
            FilePath globalScope,
            bool calculateProgress,
            Func<PackageCacheProcessingStatus, Task> progress,
            ILogger logger,
            FilePath symbolReferencePartitionPath,
            JsonDocument document)
        {
            var jsonWriterOptions = new JsonWriterOptions { Indented = true };
            // The index starts at 0 with no total, and the total stays ValueNone unless
            // calculateProgress is set.
            var progressIndex = new FSharpRef<ProgressIndex>(new ProgressIndex(0u, FSharpValueOption<uint>.ValueNone));

            if (calculateProgress)
            {
                // With progress on, the document is parsed into structures twice: here to count
                // those matching ObjectStructureMatcher, and again in ParseSymbolStructures to
                // write them. For example, if 5 structures match, the total becomes 5 while the
                // index is still 0.
                var symbolReferenceObjectStructures = JsonSymbolStructureParser.Parse(document, new JsonSymbolStructureParserOptions(true));
                var count = symbolReferenceObjectStructures.Count(ObjectStructureMatcher);
                progressIndex.Value = new ProgressIndex(progressIndex.Value.Index, FSharpValueOption<uint>.NewValueSome((uint)count));
            }

            await ParseSymbolStructures(
                localFileProvider,
                globalScope,
                progress,
                logger,
                symbolReferencePartitionPath,
                jsonWriterOptions,
                progressIndex,
                document);
        }

        internal static async Task ParseSymbolReferenceStream(
            IFileProvider localFileProvider,
            FilePath globalScope,
            bool calculateProgress,
            Func<PackageCacheProcessingStatus, Task> progress,
            ILogger logger,
            CancellationToken cancellationToken,
            FilePath symbolReferencePartitionPath,
            Stream symbolReferenceStream)
        {
            // JSON comments are skipped and trailing commas are accepted, so such input does not
            // fail to parse; the cancellation token is used only by this parse.
            var documentOptions = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            using var document = await JsonDocument.ParseAsync(symbolReferenceStream, documentOptions, cancellationToken);

            await ProcessDocumentWithProgress(
                localFileProvider,
                globalScope,
                calculateProgress,
                progress,
                logger,
                symbolReferencePartitionPath,
                document);
        }

        public static async Task readPackageSymbolReference(
            IFileProvider localFileProvider,
            FilePath globalScope,
            string symbolFileName,
            bool calculateProgress,
            Func<PackageCacheProcessingStatus, Task> progress,
            ILogger logger,
            CancellationToken cancellationToken)
        {
            // Both paths have one segment, and the partition path appends .partition to the input
            // name, so refs.json gives refs.json.partition.
            var symbolReferencePath = FilePath.New(new[] {
                symbolFileName
            });

            var symbolReferencePartitionPath = FilePath.New(new[] {
                $"{symbolFileName}.partition"
            });

            using var symbolReferenceStream = localFileProvider.OpenRead(FileName.NewFile(symbolReferencePath));

            await ParseSymbolReferenceStream(
                localFileProvider,
                globalScope,
                calculateProgress,
                progress,
                logger,
                cancellationToken,
                symbolReferencePartitionPath,
                symbolReferenceStream);
        }
    }
}
