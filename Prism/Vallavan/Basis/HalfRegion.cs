/*
 * Byte-backed serializable enum with two cases, Lower and Upper.
 */
namespace Vallavan.Basis
{
  using System;

  [Serializable]
  enum HalfRegion : byte { Lower, Upper }
}
