/*
 * Wraps one file of a provider as an accessor: existence and reading go to that provider under the
 * stored path, always taken as a file.
 */
using System.IO;

namespace Vallavan.FileSystem;

public partial class FileProviderFileAccessor
{
  public FileProviderFileAccessor(IFileProvider provider, FilePath path)
  {
    this.provider = provider;
    this.path = path;
  }

  FilePath IFileAccessor.Path => path;

  bool IFileAccessor.Exists => provider.Exists(FileName.NewFile(path));

  Stream IFileAccessor.OpenRead() => provider.OpenRead(FileName.NewFile(path));
}
