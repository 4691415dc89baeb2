namespace Vallavan.Basis
{
  using System;
  using Microsoft.FSharp.Collections;

  /// <summary>
  /// The source of a token that grants its holders some operations: a grant or revoke changes what the shared token allows,
  /// and disposing the source revokes everything.
  /// </summary>
  public sealed class AccessControlTokenSource : IAccessControlTokenSource {
    /// <summary>
    /// Grant, Revoke and SetDesiredState replace the set in this token's shared cell instead of
    /// issuing a new token, so tokens already handed out follow them.
    /// </summary>
    readonly AccessControlToken token;

    public AccessControlTokenSource(string name, FSharpList<AccessControl> access) =>
      token = new AccessControlToken(name, SetModule.OfList(access));

    public IAccessControlToken Token => token;

    /// <summary>
    /// Granting an operation that is already allowed changes nothing.
    /// </summary>
    public void Grant(FSharpList<AccessControl> access) => token.controls.contents = SetModule.Union(token.controls.contents, SetModule.OfList(access));

    /// <summary>
    /// Revoking an operation that is not allowed changes nothing.
    /// </summary>
    public void Revoke(FSharpList<AccessControl> access) => token.controls.contents = SetModule.Difference(token.controls.contents, SetModule.OfList(access));

    public void SetDesiredState(FSharpList<AccessControl> access) => token.controls.contents = SetModule.OfList(access);

    /// <summary>
    /// The token stays usable after disposal but allows nothing, and disposing twice is harmless.
    /// </summary>
    public void Dispose() => SetDesiredState(FSharpList<AccessControl>.Empty);
  }

  /// A file that cannot be written because another program holds it open (a report open in Excel).
  [Serializable]
  public sealed class FileLockedException(string path, Exception inner) : Exception($"File {path} is locked.", inner) {
    /// Opens the file for writing, anew; an existing file that cannot be opened is locked.
    public static System.IO.Stream OpenWrite(string path) {
      try {
        // FileMode.Create truncates an existing file, and FileShare.None keeps others from opening
        // it while it is written.
        return new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
      }
      catch (System.IO.IOException ex) when (System.IO.File.Exists(path)) {
        // A failure is reported as locked only when the file exists; other I/O errors, such as a
        // missing folder, propagate unchanged.
        throw new FileLockedException(path, ex);
      }
    }
  }
}
