/*
 * Stores the path and access token an accessor is built with, and exposes the path through
 * IFileAccessor.
 */
using Vallavan.Basis;

namespace Vallavan.FileSystem;

public partial class PhysicalFileAccessor
{
  public PhysicalFileAccessor(FilePath path, IAccessControlToken accessToken)
  {
    this.path = path;
    this.accessToken = accessToken;
  }

  FilePath IFileAccessor.Path => path;
}
