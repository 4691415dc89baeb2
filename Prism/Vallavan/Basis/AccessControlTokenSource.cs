namespace Vallavan.Basis
{
  using System;
  using Microsoft.FSharp.Collections;

  /// <summary>
  /// Exclusive source of a shared <see cref="AccessControlToken"/>.
  /// </summary>
  public interface IAccessControlTokenSource : IDisposable {
    /// <summary>
    /// Shared token whose controls only this exclusive source is meant to change.
    /// </summary>
    IAccessControlToken Token { get; }

    void Grant(FSharpList<AccessControl> access);

    void Revoke(FSharpList<AccessControl> access);

    void SetDesiredState(FSharpList<AccessControl> access);
  }
}
