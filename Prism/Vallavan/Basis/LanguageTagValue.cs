/*
 * Wraps a language tag string so that equality and hashing ignore case, making en-US and EN-us the
 * same key.
 */
using System;

namespace Vallavan.Basis;

/// A language tag such as en-US, compared without regard to case.
[Serializable]
public readonly struct LanguageTag : IEquatable<LanguageTag>
{
  public LanguageTag(string name) => Name = name;

  public string Name { get; }

  public bool Equals(LanguageTag other) => string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);

  public override bool Equals(object obj) => obj is LanguageTag other && Equals(other);

  /// <summary>
  /// A null name hashes to 0, and Equals treats two null names as equal.
  /// </summary>
  public override int GetHashCode() => Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name);

  public override string ToString() => Name;
}
