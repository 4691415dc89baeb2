/*
 * Read-only contract for a named token, exposing its access-control set, a per-control check and
 * configurable text.
 */
namespace Vallavan.Basis
{
  using System;
  using Microsoft.FSharp.Collections;

  public interface IAccessControlToken {
    String Name { get; }

    Boolean Allows(AccessControl control);

    FSharpSet<AccessControl> Controls { get; }

    String ToString(Boolean mnemonic, Boolean @short);
  }

}
