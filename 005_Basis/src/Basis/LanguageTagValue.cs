using System;

namespace Vallavan.Basis;

/// A language tag such as en-US, compared without regard to case.
[Serializable]
public readonly struct LanguageTag : IEquatable<LanguageTag>
{
  public LanguageTag(string value) => Value = value;

  public string Value { get; }

  public bool Equals(LanguageTag other) => string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);

  public override bool Equals(object obj) => obj is LanguageTag other && Equals(other);

  public override int GetHashCode() => Value == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Value);

  public override string ToString() => Value;
}
