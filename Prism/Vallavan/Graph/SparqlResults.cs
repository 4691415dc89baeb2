/*
 * SPARQL result formats are a closed set of four instances, each pairing a tag with a media type.
 * Equality and ordering go by the tag, while text form and parsing go by the media type.
 * `SparqlVariableBinding` holds the name of a result variable.
 */
using System;
using Microsoft.FSharp.Core;

namespace Vallavan.Graph;

/// A format of SPARQL query results, by its media type.
[Serializable]
public sealed class SparqlResultsFormat : IEquatable<SparqlResultsFormat>, IComparable<SparqlResultsFormat>, IComparable
{
    internal readonly int _tag;
    internal readonly string mimeType;

    SparqlResultsFormat(int tag, string mimeType)
    {
        this._tag = tag;
        this.mimeType = mimeType;
    }

    public static readonly SparqlResultsFormat Json = new(0, "application/sparql-results+json");
    public static readonly SparqlResultsFormat Xml = new(1, "application/sparql-results+xml");
    public static readonly SparqlResultsFormat Csv = new(2, "text/csv");
    public static readonly SparqlResultsFormat Tsv = new(3, "text/tab-separated-values");

    /// <summary>
    /// This field has to come after the four formats, because static fields are initialised in
    /// textual order.
    /// </summary>
    static readonly SparqlResultsFormat[] all = [Json, Xml, Csv, Tsv];

    public int Tag => this._tag;

    public string MimeType => this.mimeType;

    /// <summary>
    /// Matching ignores case but is otherwise exact. For example, "TEXT/CSV" gives `Csv`, while
    /// "text/csv; charset=utf-8" gives F#'s None, which is null.
    /// </summary>
    public static FSharpOption<SparqlResultsFormat> TryParse(string mimeType) =>
        Array.Find(all, f => string.Equals(f.mimeType, mimeType, StringComparison.OrdinalIgnoreCase)) is { } format
            ? FSharpOption<SparqlResultsFormat>.Some(format)
            : null;

    public bool Equals(SparqlResultsFormat other) => other is not null && other._tag == this._tag;
    public override bool Equals(object obj) => obj is SparqlResultsFormat other && this.Equals(other);
    public override int GetHashCode() => this._tag;
    public int CompareTo(SparqlResultsFormat other) => this._tag.CompareTo(other._tag);
    public int CompareTo(object obj) => this.CompareTo((SparqlResultsFormat)obj);
    public override string ToString() => this.mimeType;
}

/// A variable of a SPARQL result row, by name.
[Serializable]
public sealed class SparqlVariableBinding
{
    internal readonly string name;

    public SparqlVariableBinding(string name) => this.name = name;
}
