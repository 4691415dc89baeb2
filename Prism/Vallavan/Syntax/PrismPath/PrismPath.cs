using System;

namespace Vallavan.Syntax.PrismPath;

// A Prism path: the URI that names a place in the code (the glossary's "Prism path"). Two paths are equal when their
// canonical URIs are.
[Serializable]
public sealed class PrismPath : IEquatable<PrismPath>
{
    internal readonly Uri uri;
    public PrismPath(Uri uri) { this.uri = uri; }
    /// <summary>
    /// AbsoluteUri throws for a relative Uri, so relative paths fall back to their text. Absolute
    /// paths use the escaped form, so "a b" and "a%20b" give the same key.
    /// </summary>
    public string CanonicalUriString => uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.ToString();
    /// <summary>
    /// Ordinal comparison: paths that differ only in letter case are unequal.
    /// </summary>
    public bool Equals(PrismPath o) => o is not null && string.Equals(CanonicalUriString, o.CanonicalUriString, StringComparison.Ordinal);
    public override bool Equals(object obj) => obj is PrismPath p && Equals(p);
    public override int GetHashCode() => StringComparer.Ordinal.GetHashCode(CanonicalUriString);
}

public static class PrismPathModule
{
    // Reads a Prism path from its URI text; throws (UriFormatException) when the text is not a URI of the kind asked for.
    public static PrismPath ParseUriString(string uriString, bool isAbsoluteUri) =>
        new(new Uri(uriString, isAbsoluteUri ? UriKind.Absolute : UriKind.Relative));
}
