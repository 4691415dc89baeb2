using System;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Vallavan.Basis.Cleanup;
using Vallavan.FileSystem;

namespace Vallavan.FileSystem
{
  public partial class DownFileProvider
  {
    /// <summary>
    /// The descriptor is the text the usage guard reports for this view.
    /// </summary>
    public DownFileProvider(IFileProvider fileProvider, FilePath downPath)
    {
      this.fileProvider = fileProvider;
      this.downPath = downPath;
      // A down path of "a/b" gives [file provider :type "Down" :path "a/b"].
      descriptor = "[file provider :type \"Down\" :path \"" + downPath.item + "\"]";
      usage = new AtomicUsageState<DownFileProvider>();
    }
  }
}

namespace Closures
{
  /// Disposing a down view releases nothing: the provider it looks into is not its own.
  internal sealed class DisposeCallback : FSharpFunc<Unit, Task>
  {
    public DownFileProvider _;

    internal DisposeCallback(DownFileProvider _) => this._ = _;

    /// <summary>
    /// Completes at once. The inner provider is not disposed.
    /// </summary>
    public override Task Invoke(Unit unitVar) => Task.CompletedTask;
  }

  /// Maps the path of an event of the inner provider into the down view.
  internal sealed class ObservedEventMapper
  {
    public DownFileProvider _;

    internal ObservedEventMapper(DownFileProvider _) => this._ = _;

    /// <summary>
    /// Each event gets its path mapped back from the inner provider into this view's frame.
    /// </summary>
    internal FileProviderEvent Invoke(FileProviderEvent ev) => FileProviderEvents.mapPath(new TargetPathResolver(_), ev);
  }

  /// Maps a path of the inner provider into the down view.
  internal sealed class TargetPathResolver : FSharpFunc<FilePath, FilePath>
  {
    public DownFileProvider _;

    internal TargetPathResolver(DownFileProvider _) => this._ = _;

    /// <summary>
    /// Strips this view's down path from an inner path; see resolveOutput.
    /// </summary>
    public override FilePath Invoke(FilePath path) => _.resolveOutput(path);
  }

  /// Maps a listed name by the given path mapping.
  internal sealed class ListedFileNameMapper : FSharpFunc<FileName, FileName>
  {
    public FSharpFunc<FilePath, FilePath> resolveTarget;

    internal ListedFileNameMapper(FSharpFunc<FilePath, FilePath> resolveTarget) => this.resolveTarget = resolveTarget;

    /// <summary>
    /// The entry keeps its kind, file or directory; only its path is mapped.
    /// </summary>
    public override FileName Invoke(FileName fileName) => FileNameModule.Map(resolveTarget, fileName);
  }

  /// Maps a path of the down view into the inner provider; one subclass for each operation.
  internal abstract class DownInputMapper : FSharpFunc<FilePath, FilePath>
  {
    public DownFileProvider _;

    internal DownInputMapper(DownFileProvider _) => this._ = _;

    /// <summary>
    /// Every subclass maps the same way, by prefixing the down path, so they differ only in type.
    /// </summary>
    public override FilePath Invoke(FilePath path) => _.resolveInput(path);
  }

  /// Maps the path given to Exists into the inner provider.
  internal sealed class ExistsFileNameMapper(DownFileProvider _) : DownInputMapper(_);

  /// Maps the path given to TryGet into the inner provider.
  internal sealed class TryGetFileNameMapper(DownFileProvider _) : DownInputMapper(_);

  /// Maps the path given to OpenRead into the inner provider.
  internal sealed class OpenReadFileNameMapper(DownFileProvider _) : DownInputMapper(_);

  /// Maps the path given to OpenWrite into the inner provider.
  internal sealed class OpenWriteFileNameMapper(DownFileProvider _) : DownInputMapper(_);

  /// Maps the path given to Create into the inner provider.
  internal sealed class CreateFileNameMapper(DownFileProvider _) : DownInputMapper(_);

  /// Maps the path given to Move (its source) into the inner provider.
  internal sealed class MoveSourceFileNameMapper(DownFileProvider _) : DownInputMapper(_);

  /// Maps the path given to Delete into the inner provider.
  internal sealed class DeleteFileNameMapper(DownFileProvider _) : DownInputMapper(_);
}
