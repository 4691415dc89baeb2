namespace Vallavan.Basis
{
  using System;

  /// The checks that file providers and accessors make against an <see cref="IAccessControlToken"/>.
  public static class AccessControlTokenExtensions
  {
    /// Whether the token allows <paramref name="control"/> on <paramref name="path"/>.
    public static bool CanAccess(this IAccessControlToken token, AccessControl control, string path) => token.Allows(control);

    /// Throws <see cref="UnauthorizedAccessException"/> unless the token allows <paramref name="control"/>.
    public static void Ensure(this IAccessControlToken token, AccessControl control, string path = null)
    {
      // The path is named only when one is given: "Write access denied for "a.txt" by token T."
      // against "Write access denied by token T."
      if (!token.CanAccess(control, path))
        throw new UnauthorizedAccessException($"{control} access denied{(path is null ? "" : $" for \"{path}\"")} by token {token.Name}.");
    }
  }
}
