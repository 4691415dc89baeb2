using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Vallavan.FileSystem;

/// Helpers over <see cref="IFileProvider"/> (the package cache uses the file finders and writers).
public static partial class IFileProviderExtensions
{
  /// The length of the file at <paramref name="path"/>, or None when there is no such file.
  public static FSharpOption<long> TryLength(this IFileProvider provider, FilePath path) =>
    provider.TryGet(FileName.NewFile(path)) is { Value: FileSystemInfo.File file } ? FSharpOption<long>.Some(file.item.length) : null;

  /// The entry's physical path, where the provider keeps it on disk.
  public static FSharpOption<FileName> TryGetPhysicalPath(IFileProvider provider, FileName fileName) => provider.TryGet(fileName)?.Value switch
  {
    FileSystemInfo.File { item.fullName: { } fullName } => FSharpOption<FileName>.Some(FileName.NewFile(fullName.Value)),
    FileSystemInfo.Directory { item.fullName: { } fullName } => FSharpOption<FileName>.Some(FileName.NewDirectory(fullName.Value)),
    _ => null
  };

  /// The stamp of the file: its path, last write and, when it has one, its path on disk.
  public static Vallavan.Workspace.FileStamp GetFile(IFileProvider provider, FilePath path) =>
    provider.TryGet(FileName.NewFile(path)) is { Value: FileSystemInfo.File file }
      ? new(path, file.item.lastWriteTime, file.item.fullName)
      : new(path, DateTimeOffset.MinValue, null);

  /// Logs the provider's tree, one entry a line, under the title.
  public static void LogTree(IFileProvider provider, Serilog.ILogger logger, Serilog.Events.LogEventLevel level, FSharpOption<string> title)
  {
    // Returns early because the full tree is listed to the bottom, which is not worth doing when
    // the level is off.
    if (!logger.IsEnabled(level)) return;
    // A None title logs as "". Each entry goes on its own indented line.
    logger.Write(level, "{title:l} {provider:l}:{entries}", title?.Value ?? "", provider.Info.Name,
      string.Concat(provider.List(FilePath.Empty, PathRecursionDepth.Bottom).Select(entry => "\n  " + entry.Format)));
  }

  /// Deletes the directory at <paramref name="relativePath"/> under <paramref name="path"/> ("." is the directory itself) with all it holds, if it is there.
  public static void CleanDirectory(this IFileProvider provider, FilePath path, string relativePath)
  {
    // "." names the directory itself. Any other text is combined with the path and normalised.
    var directory = FileName.NewDirectory(relativePath == "." ? path : path.Combine(relativePath));
    // A missing directory is not an error. If it exists, it is deleted to full depth.
    if (provider.Exists(directory))
      provider.Delete(directory, PathRecursionDepth.Bottom);
  }

  /// The paths of the files under <paramref name="path"/>, down to <paramref name="depth"/>, that match the pattern.
  public static IEnumerable<FilePath> FindFiles(IFileProvider provider, FilePath path, PathRecursionDepth depth, FilePathPattern pattern) =>
    provider.List(path, depth).Where(n => n.IsFile && n.Matches(pattern)).Select(n => n.Path);

  /// The paths of the files under <paramref name="path"/>, down to <paramref name="depth"/>, that match the pattern.
  public static IEnumerable<FilePath> EnumerateFiles2(IFileProvider provider, FilePath path, PathRecursionDepth depth, FilePathPattern pattern) => FindFiles(provider, path, depth, pattern);

  /// The paths of the folders under <paramref name="path"/>, down to <paramref name="depth"/>.
  public static IEnumerable<FilePath> EnumerateDirectories2(IFileProvider provider, FilePath path, PathRecursionDepth depth) =>
    provider.List(path, depth).Where(n => n.IsDirectory).Select(n => n.Path);

  /// The text of the file at <paramref name="path"/>.
  public static FSharpAsync<string> ReadToEndAsync(IFileProvider provider, FilePath path) =>
    FSharpAsync.AwaitTask(Task.Run(async () => { using var reader = new System.IO.StreamReader(provider.OpenRead(FileName.NewFile(path))); return await reader.ReadToEndAsync(); }));

  /// The file opened for writing, its folder created first when missing.
  public static System.IO.Stream OpenWriteCreatingFolder(IFileProvider provider, FileName fileName)
  {
    var parent = fileName.Path.Parent;
    // An empty parent means the file is at the top, with nothing to create. Only the immediate
    // parent is checked, and whether Create makes missing ancestors is up to the provider.
    if (!parent.IsEmpty && !provider.Exists(FileName.NewDirectory(parent))) provider.Create(FileName.NewDirectory(parent));
    // The folder is created before opening, so OpenWrite does not meet a missing parent.
    return provider.OpenWrite(fileName);
  }

  /// The file opened for writing LZ4-compressed (at the given level), its folder created first when missing.
  public static System.IO.Stream OpenWriteLz4(this IFileProvider provider, FileName fileName, FSharpOption<K4os.Compression.LZ4.LZ4Level> level) =>
    K4os.Compression.LZ4.Streams.LZ4Stream.Encode(OpenWriteCreatingFolder(provider, fileName), level is null ? K4os.Compression.LZ4.LZ4Level.L00_FAST : level.Value);
}

/// More helpers over <see cref="IFileProvider"/>.
public static partial class IFileProviderExtensions2
{
  /// The LZ4-compressed file opened for reading, decompressed.
  public static System.IO.Stream OpenReadLz4(IFileProvider provider, FileName fileName) =>
    K4os.Compression.LZ4.Streams.LZ4Stream.Decode(provider.OpenRead(fileName));

  /// The provider's folder at <paramref name="path"/> as a provider of its own.
  public static IFileProvider DownProvider(IFileProvider provider, FilePath path) => new DownFileProvider(provider, path);

  /// The provider's folder at <paramref name="path"/> as a provider of its own.
  public static IFileProvider ForDirectory(IFileProvider provider, FilePath path) => DownProvider(provider, path);

  /// The provider's files seen as the content of the folder <paramref name="path"/>.
  public static IFileProvider SubdirectoryAsync(IFileProvider provider, FilePath path) => UpFileProvider.New(provider, path);
}

/// A read stream that ends at the first NUL byte of the stream it wraps (a symbol file padded with NULs).
public sealed class NulTerminatedStream(System.IO.Stream inner) : System.IO.Stream
{
  bool ended;
  public override bool CanRead => true;
  public override bool CanSeek => false;
  public override bool CanWrite => false;
  public override long Length => throw new NotSupportedException();
  public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
  /// <summary>
  /// A no-op, since nothing is ever written.
  /// </summary>
  public override void Flush() { }
  public override int Read(byte[] buffer, int offset, int count)
  {
    // Once a NUL has been seen, every later read returns 0 even if the inner stream has more.
    if (ended) return 0;
    var read = inner.Read(buffer, offset, count);
    // Only the bytes just read are searched. For example, with offset 10, 8 bytes read and a NUL
    // at index 13, the result is 3. A read of 0 finds nothing and returns 0.
    var nul = Array.IndexOf(buffer, (byte)0, offset, read);
    if (nul >= 0) { ended = true; return nul - offset; }
    return read;
  }
  public override long Seek(long offset, System.IO.SeekOrigin origin) => throw new NotSupportedException();
  public override void SetLength(long value) => throw new NotSupportedException();
  public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
  /// <summary>
  /// Disposing this stream disposes the wrapped one.
  /// </summary>
  protected override void Dispose(bool disposing) { if (disposing) inner.Dispose(); base.Dispose(disposing); }
}
