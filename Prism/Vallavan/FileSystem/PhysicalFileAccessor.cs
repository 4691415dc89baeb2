/*
 * Reads facts and content for one file directly from the local disk, checking the access token for
 * read permission before each member.
 */
using System;
using Microsoft.FSharp.Core;
using Vallavan.Basis;

namespace Vallavan.FileSystem;

[Serializable]
public partial class PhysicalFileAccessor : IFileAccessor
{
  internal FilePath path;
  internal IAccessControlToken accessToken;

  FSharpOption<FileInfo> IFileAccessor.Info
  {
    get
    {
      accessToken.Ensure(AccessControl.Read);

      if (System.IO.File.Exists(path.item))
      {
        var info = new System.IO.FileInfo(path.item);

        // The path doubles as the full name, the local last-write time takes the machine's offset,
        // and no content hash is computed.
        return FSharpOption<FileInfo>.Some(
          new FileInfo(
            path,
            FSharpOption<FilePath>.Some(path),
            info.Length,
            new DateTimeOffset(info.LastWriteTime),
            null));
      }

      return null;
    }
  }

  long IFileAccessor.Length
  {
    get
    {
      accessToken.Ensure(AccessControl.Read);

      // Unlike Info, this makes no existence check, so a missing file throws from FileInfo.Length.
      return new System.IO.FileInfo(path.item).Length;
    }
  }

  bool IFileAccessor.Exists
  {
    get
    {
      accessToken.Ensure(AccessControl.Read);

      return System.IO.File.Exists(path.item);
    }
  }

  System.IO.Stream IFileAccessor.OpenRead()
  {
    accessToken.Ensure(AccessControl.Read);

    return System.IO.File.OpenRead(path.item);
  }
}
