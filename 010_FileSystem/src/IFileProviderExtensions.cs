using Microsoft.FSharp.Core;

namespace Vallavan.FileSystem;

/// Helpers over <see cref="IFileProvider"/>.
public static partial class IFileProviderExtensions
{
  /// The length of the file at <paramref name="path"/>, or None when there is no such file.
  public static FSharpOption<long> TryLength(this IFileProvider provider, FilePath path) =>
    provider.TryGet(FileName.NewFile(path)) is { Value: FileSystemInfo.File file } ? FSharpOption<long>.Some(file.item.length) : null;
}

/// More helpers over <see cref="IFileProvider"/>.
public static partial class IFileProviderExtensions2
{
  /// The provider's folder at <paramref name="path"/> as a provider of its own.
  public static IFileProvider om(IFileProvider provider, FilePath path) => new DownFileProvider(provider, path);
}
