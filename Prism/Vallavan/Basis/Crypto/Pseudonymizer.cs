using System;
using System.Security.Cryptography;
using System.Text;

namespace Vallavan.Basis.Crypto;

/// Replaces personal data with a one-way digest of it.
public static class Pseudonymizer
{
  /// The SHA-256 digest of the whole text, as lower-case hex.
  public static string transformFull(string text) =>
    Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text ?? "")));
}
