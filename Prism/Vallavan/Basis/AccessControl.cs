namespace Vallavan.Basis
{
  using System;
  using System.Linq;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;

  /// An operation that an <see cref="IAccessControlToken"/> may allow.
  [Serializable]
  public enum AccessControl
  {
    Read = 0,
    Write = 1,
    Create = 2,
    Move = 3,
    Delete = 4,
  }

  public sealed partial class AccessControlToken
  {
    public AccessControlToken(string name, FSharpSet<AccessControl> controls)
    {
      this.name = name;
      // The set sits in a shared reference cell, so the owning source can replace it and every
      // holder of this token sees the change at once.
      this.controls = new FSharpRef<FSharpSet<AccessControl>>(controls);
    }

    public string Name => name;

    public FSharpSet<AccessControl> Controls => controls.contents;

    public bool Allows(AccessControl control) => controls.contents.Contains(control);

    /// The allowed operations by name, or as one letter each when <paramref name="mnemonic"/>; without the token's name when <paramref name="short"/>.
    public string ToString(bool mnemonic, bool @short)
    {
      // One letter per operation, in the set's sorted enum order: {Delete, Read} gives "RD". The
      // five initials are all different, so no two letters clash.
      var allowed = mnemonic
        ? string.Concat(controls.contents.Select(c => c.ToString()[0]))
        : string.Join(", ", controls.contents);
      // For example "Editor: Read, Write", or just "Read, Write" when short.
      return @short ? allowed : $"{name}: {allowed}";
    }

    public override string ToString() => ToString(false, false);
  }
}
