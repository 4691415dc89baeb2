/*
 * Guards an inner provider with an access token. Address, comparison and disposal pass straight
 * through. An alias is handed out only after a read check on its name, and it comes back wrapped
 * under the same token.
 */
using System;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Vallavan.Basis;

namespace Vallavan.FileSystem;

public sealed partial class AccessControlFileProvider
{
  public AccessControlFileProvider(IFileProvider impl, IAccessControlToken accessToken)
  {
    this.impl = impl;
    this.accessToken = accessToken;
  }

  Uri IFileProvider.Address => impl.Address;

  PathComparison IFileProvider.Comparison => impl.Comparison;

  ValueTask IAsyncDisposable.DisposeAsync() => impl.DisposeAsync();

  /// The inner provider's alias, under the same token.
  FSharpOption<IFileProvider> IFileProvider.TryAlias(FileName fileName)
  {
    accessToken.Ensure(AccessControl.Read, fileName.Name);
    // If the inner provider has no alias, the result is None.
    return impl.TryAlias(fileName) is { } alias
      ? FSharpOption<IFileProvider>.Some(new AccessControlFileProvider(alias.Value, accessToken))
      : null;
  }
}
