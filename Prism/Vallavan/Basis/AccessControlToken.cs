/*
 * Serializable named token whose access controls sit in a mutable reference cell over an F# set.
 */
namespace Vallavan.Basis
{
  using System;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;

  [Serializable]
  public sealed partial class AccessControlToken : IAccessControlToken {
    internal string name;
    internal FSharpRef<FSharpSet<AccessControl>> controls;
  }
}
