/*
 * Reads file facts for one path through an IFileProvider rather than from the disk. Info maps a
 * missing entry to None and rejects a directory, and Length throws with the path when the provider
 * reports no length.
 */
using System;
using Microsoft.FSharp.Core;

namespace Vallavan.FileSystem;

[Serializable]
public partial class FileProviderFileAccessor : IFileAccessor
{
  internal IFileProvider provider;
  internal FilePath path;

  FSharpOption<FileInfo> IFileAccessor.Info
  {
    get
    {
      FSharpOption<FileSystemInfo> found = provider.TryGet(FileName.NewFile(path));

      if (found is null)
        return null;

      if (found.Value is FileSystemInfo.Directory)
        throw new Exception("Unexpected discriminator");

      return FSharpOption<FileInfo>.Some(((FileSystemInfo.File)found.Value).item);
    }
  }

  long IFileAccessor.Length
  {
    get
    {
      FSharpOption<long> length = provider.TryLength(path);

      if (length is null)
        throw new Exception("Could not open file " + path.item);

      return length.Value;
    }
  }
}
