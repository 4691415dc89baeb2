/*
 * Scans a translations directory for translation files and builds the lazy and asynchronous steps
 * that read them. TranslationPathEnumerator is a resumable sequence. It opens a trace span, lists
 * matching files once and then hands out one path per step. The function classes chain into
 * pipelines that run in a fixed order. The unit pipeline opens a span, then the stream, then
 * parses, and the metadata pipeline opens the stream, then loads the document, then wraps the
 * result. The index helpers load or delete an index file, and the loader writes its result into a
 * reference cell that the caller shares.
 */
using System;
using System.Diagnostics;
using System.IO;

using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Syntax.Xliff;

namespace Vallavan.Workspace;

public static partial class WorkspaceTranslationScanner
{
  /// <summary>
  /// Lazily yields the translation file paths found below a translations directory.
  /// </summary>
  internal sealed class TranslationPathEnumerator : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<FilePath>
  {
    public IFileProvider fileProvider;
    public FilePath translationsPath;
    public LocationKind locationKind;
    public FSharpOption<PathRecursionDepth> overrideDepth;
    /// <summary>
    /// Trace span opened on the first step and disposed when the sequence finishes or is closed; it
    /// is null before the first step and after the finishing step.
    /// </summary>
    public Activity span;
    /// <summary>
    /// Enumerator over the file list built on the first step; it is null until that list exists and
    /// after the list is used up.
    /// </summary>
    public System.Collections.Generic.IEnumerator<FilePath> @enum;
    /// <summary>
    /// Progress marker: 0 means not started, 1 means the span is open, 2 means the file list
    /// enumerator was just created, 3 means a path was handed out, and 4 means finished with
    /// everything released.
    /// </summary>
    public int stateCode;
    public FilePath current;

    public TranslationPathEnumerator(
      IFileProvider fileProvider,
      FilePath translationsPath,
      LocationKind locationKind,
      FSharpOption<PathRecursionDepth> overrideDepth,
      Activity span,
      System.Collections.Generic.IEnumerator<FilePath> @enum,
      int stateCode,
      FilePath current)
    {
      this.fileProvider = fileProvider;
      this.translationsPath = translationsPath;
      this.locationKind = locationKind;
      this.overrideDepth = overrideDepth;
      this.span = span;
      this.@enum = @enum;
      this.stateCode = stateCode;
      this.current = current;
    }

    /// <summary>
    /// Advances the scan by one path, returning 1 with current set or 0 when done; at entry the
    /// state is 0, 3 or 4, since states 1 and 2 last only within a single call.
    /// </summary>
    public override int GenerateNext(ref System.Collections.Generic.IEnumerable<FilePath> next)
    {
      bool iterate = false;

      if (stateCode == 0)
      {
        // The span is opened before the directory check, so a missing directory still produces a
        // traced, empty scan.
        span = trace.Verbose("ScanTranslationFiles");
        stateCode = 1;

        OpenTelemetryExtensions.SetTag(span, "path.name", translationsPath.Name);
        OpenTelemetryExtensions.SetTag(span, "location.kind", locationKind);

        // When the directory is absent, iterate stays false and control falls through to close the
        // span and return 0, so the sequence is empty.
        if (fileProvider.Exists(FileName.NewDirectory(translationsPath)))
        {
          // An explicit depth from the caller wins over DefaultScanDepth.
          PathRecursionDepth depth = overrideDepth != null
            ? overrideDepth.Value
            : DefaultScanDepth;

          // Remote locations are searched with the LZ4 XLIFF pattern and others with the plain
          // XLIFF pattern. The result is turned into a list at once, so the file system is queried
          // only on the first step.
          FSharpList<FilePath> recursiveXlfEntries = locationKind.IsRemote
            ? SeqModule.ToList(IFileProviderExtensions.FindFiles(fileProvider, translationsPath, depth, WorkspaceFilePatterns.LZ4XlfFilePathPattern))
            : SeqModule.ToList(IFileProviderExtensions.FindFiles(fileProvider, translationsPath, depth, WorkspaceFilePatterns.XlfFilePathPattern));

          // State 2 marks that the enumerator now holds resources that must be disposed on exit.
          @enum = ((System.Collections.Generic.IEnumerable<FilePath>)recursiveXlfEntries).GetEnumerator();
          stateCode = 2;
          iterate = true;
        }
      }
      else if (stateCode == 3)
      {
        // Resuming after a handed-out path just continues the existing enumerator.
        iterate = true;
      }

      // Each successful move yields one path and parks in state 3, so the next call resumes here.
      if (iterate && @enum.MoveNext())
      {
        current = @enum.Current;
        stateCode = 3;
        return 1;
      }

      // Once the paths are exhausted, the enumerator is released first, and the state drops back
      // to 1 so the span is released next.
      if (stateCode == 2 || stateCode == 3)
      {
        stateCode = 1;
        @enum?.Dispose();
        @enum = null;
      }

      // Closing the span last means it covers the whole enumeration; reaching state 4 makes any
      // later call return 0 at once.
      if (stateCode == 1)
      {
        stateCode = 4;
        span?.Dispose();
        span = null;
      }

      // The current value is cleared so LastGenerated does not hold the final path after
      // completion.
      current = default;
      return 0;
    }

    /// <summary>
    /// Releases whatever the current state still holds, for example when a caller stops enumerating
    /// early.
    /// </summary>
    public override void Close()
    {
      Exception error = null;

      // Each state change happens before its Dispose call. If the enumerator's Dispose throws, the
      // state is already 1, so the next pass still disposes the span and then reaches 4. Only the
      // last exception caught is rethrown after the loop.
      while (stateCode != 4)
      {
        try
        {
          // States 2 and 3 still own the enumerator. States 0 and 1 have none, because state 0 has
          // opened nothing yet.
          if (stateCode != 0 && stateCode != 1)
          {
            stateCode = 1;
            @enum?.Dispose();
          }

          if (stateCode == 1)
          {
            stateCode = 4;
            span?.Dispose();
          }

          stateCode = 4;
          current = default;
        }
        catch (Exception e)
        {
          error = e;
        }
      }

      // Cleanup is finished in full before any disposal error is reported.
      if (error != null)
      {
        throw error;
      }
    }

    /// <summary>
    /// Closing is only needed while a span or enumerator may be open; states 0 and 4 hold neither.
    /// </summary>
    public override bool CheckClose => stateCode != 0 && stateCode != 4;

    public override FilePath LastGenerated => current;

    /// <summary>
    /// Each new enumeration starts from state 0 with no span or enumerator, so it rescans the
    /// directory and opens its own span.
    /// </summary>
    public override System.Collections.Generic.IEnumerator<FilePath> GetFreshEnumerator()
    {
      return new TranslationPathEnumerator(fileProvider, translationsPath, locationKind, overrideDepth, null, null, 0, default);
    }
  }

  /// <summary>
  /// Parses the translation units of an XLIFF stream.
  /// </summary>
  internal sealed class TranslationUnitParseFunc : FSharpFunc<Stream, FSharp.Control.IAsyncEnumerable<XliffTranslationUnitParseResult>>
  {
    public TranslationSearchOptions options;

    internal TranslationUnitParseFunc(TranslationSearchOptions options)
    {
      this.options = options;
    }

    public override FSharp.Control.IAsyncEnumerable<XliffTranslationUnitParseResult> Invoke(Stream stream)
    {
      return XliffStreamingParser.parseTranslationUnitsAsync(stream, options);
    }
  }

  /// <summary>
  /// Parses the translation units of a stream and disposes the stream afterwards.
  /// </summary>
  internal sealed class UsingTranslationStreamParseFunc : FSharpFunc<Stream, FSharp.Control.IAsyncEnumerable<XliffTranslationUnitParseResult>>
  {
    public TranslationSearchOptions options;

    internal UsingTranslationStreamParseFunc(TranslationSearchOptions options)
    {
      this.options = options;
    }

    /// <summary>
    /// Wrapping the parse in Using disposes the stream when the unit sequence ends, whether it
    /// completes or is abandoned.
    /// </summary>
    public override FSharp.Control.IAsyncEnumerable<XliffTranslationUnitParseResult> Invoke(Stream stream)
    {
      return AsyncSeqExtensions.asyncSeq.Using(stream, new TranslationUnitParseFunc(options));
    }
  }

  /// <summary>
  /// Tags the span and streams the translation units of the opened translation file.
  /// </summary>
  internal sealed class TranslationStreamBindFunc : FSharpFunc<Activity, FSharp.Control.IAsyncEnumerable<XliffTranslationUnitParseResult>>
  {
    public IFileProvider fileProvider;
    public FilePath xlfPath;
    public TranslationSearchOptions options;

    internal TranslationStreamBindFunc(IFileProvider fileProvider, FilePath xlfPath, TranslationSearchOptions options)
    {
      this.fileProvider = fileProvider;
      this.xlfPath = xlfPath;
      this.options = options;
    }

    /// <summary>
    /// Runs inside the span opened by LoadTranslationUnitsFunc, so the file name tag lands on that
    /// span.
    /// </summary>
    public override FSharp.Control.IAsyncEnumerable<XliffTranslationUnitParseResult> Invoke(Activity span)
    {
      OpenTelemetryExtensions.SetTag(span, "xlf_path.name", xlfPath.Name);

      // Parsing starts only after the asynchronous open finishes, and the opened stream goes
      // straight into the disposing parser.
      return AsyncSeqExtensions.asyncSeq.Bind(
        openReadTranslationStreamAsync(fileProvider, xlfPath),
        new UsingTranslationStreamParseFunc(options));
    }
  }

  /// <summary>
  /// Loads the translation units of a translation file inside a traced span.
  /// </summary>
  internal sealed class LoadTranslationUnitsFunc : FSharpFunc<Unit, FSharp.Control.IAsyncEnumerable<XliffTranslationUnitParseResult>>
  {
    public IFileProvider fileProvider;
    public FilePath xlfPath;
    public TranslationSearchOptions options;

    internal LoadTranslationUnitsFunc(IFileProvider fileProvider, FilePath xlfPath, TranslationSearchOptions options)
    {
      this.fileProvider = fileProvider;
      this.xlfPath = xlfPath;
      this.options = options;
    }

    /// <summary>
    /// The span is created when this runs and is disposed by Using after the whole unit sequence
    /// for the file is finished.
    /// </summary>
    public override FSharp.Control.IAsyncEnumerable<XliffTranslationUnitParseResult> Invoke(Unit unitVar)
    {
      return AsyncSeqExtensions.asyncSeq.Using(
        trace.Verbose("LoadTranslationUnitsAsync"),
        new TranslationStreamBindFunc(fileProvider, xlfPath, options));
    }
  }

  /// <summary>
  /// Wraps a parsed XLIFF document into translation file metadata.
  /// </summary>
  internal sealed class TranslationMetadataBuildFunc : FSharpFunc<XliffDocument, FSharpAsync<TranslationFileMetadata>>
  {
    public Guid moduleId;
    public FilePath filePath;

    internal TranslationMetadataBuildFunc(Guid moduleId, FilePath filePath)
    {
      this.moduleId = moduleId;
      this.filePath = filePath;
    }

    /// <summary>
    /// Metadata built along this path always carries the Ok case. It gets the file path and module
    /// id captured from the start of the chain.
    /// </summary>
    public override FSharpAsync<TranslationFileMetadata> Invoke(XliffDocument doc)
    {
      var metadata = new TranslationFileMetadata(filePath, moduleId, FSharpResult<XliffDocument, Exception>.NewOk(doc));
      return ExtraTopLevelOperators.DefaultAsyncBuilder.Return(metadata);
    }
  }

  /// <summary>
  /// Reads the document metadata from a translation stream.
  /// </summary>
  internal sealed class TranslationMetadataFromStreamFunc : FSharpFunc<Stream, FSharpAsync<TranslationFileMetadata>>
  {
    public Guid moduleId;
    public FilePath filePath;
    public AcceptedLanguages sources;
    public AcceptedLanguages targets;

    internal TranslationMetadataFromStreamFunc(Guid moduleId, FilePath filePath, AcceptedLanguages sources, AcceptedLanguages targets)
    {
      this.moduleId = moduleId;
      this.filePath = filePath;
      this.sources = sources;
      this.targets = targets;
    }

    public override FSharpAsync<TranslationFileMetadata> Invoke(Stream stream)
    {
      // Originals are not filtered, but the source and target languages are restricted to the
      // given accepted sets.
      FSharpAsync<XliffDocument> document =
        XliffStreamingParser.loadDocumentMetadataFromStreamAsync(stream, AcceptedOriginals.All, sources, targets);

      return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(document, new TranslationMetadataBuildFunc(moduleId, filePath));
    }
  }

  /// <summary>
  /// Reads the document metadata from a translation stream and disposes the stream afterwards.
  /// </summary>
  internal sealed class UsingTranslationMetadataFunc : FSharpFunc<Stream, FSharpAsync<TranslationFileMetadata>>
  {
    public Guid moduleId;
    public FilePath filePath;
    public AcceptedLanguages sources;
    public AcceptedLanguages targets;

    internal UsingTranslationMetadataFunc(Guid moduleId, FilePath filePath, AcceptedLanguages sources, AcceptedLanguages targets)
    {
      this.moduleId = moduleId;
      this.filePath = filePath;
      this.sources = sources;
      this.targets = targets;
    }

    public override FSharpAsync<TranslationFileMetadata> Invoke(Stream stream)
    {
      // The stream stays open until the metadata load and the wrapping step are finished, and is
      // then disposed.
      return ExtraTopLevelOperators.DefaultAsyncBuilder.Using(
        stream,
        new TranslationMetadataFromStreamFunc(moduleId, filePath, sources, targets));
    }
  }

  /// <summary>
  /// Opens a translation file and loads its document metadata.
  /// </summary>
  internal sealed class TranslationMetadataLoadFunc : FSharpFunc<Unit, FSharpAsync<TranslationFileMetadata>>
  {
    public Guid moduleId;
    public IFileProvider fileProvider;
    public FilePath filePath;
    public AcceptedLanguages sources;
    public AcceptedLanguages targets;

    internal TranslationMetadataLoadFunc(Guid moduleId, IFileProvider fileProvider, FilePath filePath, AcceptedLanguages sources, AcceptedLanguages targets)
    {
      this.moduleId = moduleId;
      this.fileProvider = fileProvider;
      this.filePath = filePath;
      this.sources = sources;
      this.targets = targets;
    }

    public override FSharpAsync<TranslationFileMetadata> Invoke(Unit unitVar)
    {
      // Opening is asynchronous, and the disposing metadata step runs only once a stream is
      // available.
      FSharpAsync<Stream> stream = openReadTranslationStreamAsync(fileProvider, filePath);

      return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(
        stream,
        new UsingTranslationMetadataFunc(moduleId, filePath, sources, targets));
    }
  }

  /// <summary>
  /// Stores a loaded index result, when there is one.
  /// </summary>
  internal sealed class IndexResultStoreFunc : FSharpFunc<FSharpOption<TranslationFileMetadata>, FSharpAsync<Unit>>
  {
    /// <summary>
    /// Reference cell owned by the caller; writing its contents is how the loaded index reaches the
    /// code that created it.
    /// </summary>
    public FSharpRef<FSharpOption<TranslationFileMetadata>> indexed;

    internal IndexResultStoreFunc(FSharpRef<FSharpOption<TranslationFileMetadata>> indexed)
    {
      this.indexed = indexed;
    }

    public override FSharpAsync<Unit> Invoke(FSharpOption<TranslationFileMetadata> loaded)
    {
      // A None result leaves the cell untouched, so a value already in it survives a load that
      // finds nothing.
      if (loaded != null)
      {
        indexed.contents = FSharpOption<TranslationFileMetadata>.Some(loaded.Value);
      }

      return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }
  }

  /// <summary>
  /// Loads a translation index file and keeps its result.
  /// </summary>
  internal sealed class TranslationIndexLoadFunc : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    public Guid moduleId;
    public IFileProvider fileProvider;
    public LocationKind locationKind;
    public ILogger logger;
    public FSharpRef<FSharpOption<TranslationFileMetadata>> indexed;
    public FileName indexFileName;

    internal TranslationIndexLoadFunc(Guid moduleId, IFileProvider fileProvider, LocationKind locationKind, ILogger logger, FSharpRef<FSharpOption<TranslationFileMetadata>> indexed, FileName indexFileName)
    {
      this.moduleId = moduleId;
      this.fileProvider = fileProvider;
      this.locationKind = locationKind;
      this.logger = logger;
      this.indexed = indexed;
      this.indexFileName = indexFileName;
    }

    /// <summary>
    /// The index is read from the path inside indexFileName, and the result is stored only through
    /// IndexResultStoreFunc.
    /// </summary>
    public override FSharpAsync<Unit> Invoke(Unit unitVar)
    {
      FSharpAsync<FSharpOption<TranslationFileMetadata>> load =
        tryLoadIndexAsync(moduleId, fileProvider, indexFileName.Path, locationKind, logger);

      return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(load, new IndexResultStoreFunc(indexed));
    }
  }

  /// <summary>
  /// Deletes a translation index file.
  /// </summary>
  internal sealed class TranslationIndexDeleteFunc : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    public LocationKind locationKind;
    public IFileProvider fileProvider;
    public FileName indexFileName;

    internal TranslationIndexDeleteFunc(LocationKind locationKind, IFileProvider fileProvider, FileName indexFileName)
    {
      this.locationKind = locationKind;
      this.fileProvider = fileProvider;
      this.indexFileName = indexFileName;
    }

    /// <summary>
    /// The delete call runs synchronously inside Invoke, before the finished unit async is
    /// returned.
    /// </summary>
    public override FSharpAsync<Unit> Invoke(Unit unitVar)
    {
      tryDeleteIndexFile(fileProvider, indexFileName.Path, locationKind);
      return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }
  }
}
