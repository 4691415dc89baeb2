/*
 * Defines the values that name and locate things in AL source: positions, case-insensitive
 * identifiers and namespace names, dotted names, preprocessor symbols, compiler directives and
 * compilation-unit kinds. Most of these types implement their own equality and hashing, and most
 * implement ordering, so they can serve as dictionary or sorted-set keys. Identifier and namespace
 * comparisons ignore case through OrdinalIgnoreCase, while preprocessor symbols and directives
 * compare case-sensitively. NamespaceName builds on NamespaceNameSegment and QualifiedName builds
 * on Identifier, so their equality inherits the case rules of their parts. SyntaxEquality supplies
 * field-level equality and hash helpers for tree nodes, and these keep default ImmutableArrays
 * apart from empty ones.
 */
using System;
using System.Collections.Immutable;
using System.Linq;

namespace Vallavan.Syntax;

// A place in a source file: absolute start/stop offsets, line and column.
[Serializable]
public readonly struct Position : IEquatable<Position>, IComparable<Position>, IComparable
{
    internal readonly int startIndex, stopIndex, line, column;
    public int StartIndex => startIndex;
    public int StopIndex => stopIndex;
    public int Line => line;
    public int Column => column;
    public Position(int startIndex, int stopIndex, int line, int column) { this.startIndex = startIndex; this.stopIndex = stopIndex; this.line = line; this.column = column; }
    public bool Equals(Position o) => startIndex == o.startIndex && stopIndex == o.stopIndex && line == o.line && column == o.column;
    public override bool Equals(object obj) => obj is Position p && Equals(p);
    public override int GetHashCode() => HashCode.Combine(startIndex, stopIndex, line, column);
    /// <summary>
    /// Orders by start offset, then by stop offset, and never looks at line or column. Two
    /// positions with the same offsets but a different line or column therefore compare as 0 while
    /// Equals reports them different. Example: [5..9] sorts before [5..12], which sorts before
    /// [6..7].
    /// </summary>
    public int CompareTo(Position o) { int c = startIndex.CompareTo(o.startIndex); return c != 0 ? c : stopIndex.CompareTo(o.stopIndex); }
    /// <summary>
    /// Unboxes without a type check, so a non-Position argument throws InvalidCastException and a
    /// null one throws NullReferenceException.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((Position)obj);
    public override string ToString() => $"{line}:{column} [{startIndex}..{stopIndex}]";
}

// An AL name with its position; AL names are case-insensitive, so equality and order ignore case and position.
[Serializable]
public sealed class Identifier : IEquatable<Identifier>, IComparable<Identifier>, IComparable
{
    internal readonly string name;
    internal readonly Position position;
    public string Name => name;
    public Position Position => position;
    public Identifier(string name, Position position) { this.name = name; this.position = position; }
    /// <summary>
    /// Only the name takes part, compared ordinally and ignoring case, so Customer at one place
    /// equals CUSTOMER at another. Two identifiers whose names are both null are equal.
    /// </summary>
    public bool Equals(Identifier o) => o is not null && string.Equals(name, o.name, StringComparison.OrdinalIgnoreCase);
    public override bool Equals(object obj) => obj is Identifier i && Equals(i);
    /// <summary>
    /// Hashes case-insensitively to stay consistent with Equals; a null name hashes as the empty
    /// string.
    /// </summary>
    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(name ?? "");
    /// <summary>
    /// Any identifier sorts after null; names order by case-insensitive ordinal comparison.
    /// </summary>
    public int CompareTo(Identifier o) => o is null ? 1 : StringComparer.OrdinalIgnoreCase.Compare(name, o.name);
    /// <summary>
    /// A non-Identifier argument becomes null through `as`, so it compares as less than this
    /// instance.
    /// </summary>
    public int CompareTo(object obj) => CompareTo(obj as Identifier);
    public override string ToString() => name;
}

// A dotted name (a.b.c) as written in source.
[Serializable]
public sealed class QualifiedName : IEquatable<QualifiedName>
{
    internal readonly ImmutableArray<Identifier> identifiers;
    public ImmutableArray<Identifier> Identifiers => identifiers;
    public QualifiedName(ImmutableArray<Identifier> identifiers) { this.identifiers = identifiers; }
    /// <summary>
    /// Compares element by element with Identifier.Equals, so a.B.c equals A.b.C, while names of
    /// different length or order differ.
    /// </summary>
    public bool Equals(QualifiedName o) => o is not null && identifiers.SequenceEqual(o.identifiers);
    public override bool Equals(object obj) => obj is QualifiedName q && Equals(q);
    /// <summary>
    /// Folds the case-insensitive hash of each identifier into a running value that starts at 0.
    /// Order therefore matters, and equal names hash equal.
    /// </summary>
    public override int GetHashCode() => identifiers.Aggregate(0, (h, i) => HashCode.Combine(h, i.GetHashCode()));
    /// <summary>
    /// Joins the names with dots, e.g. identifiers Sales and Header give Sales.Header.
    /// </summary>
    public override string ToString() => string.Join(".", identifiers.Select(i => i.Name));
}

// One segment of a namespace name; case-insensitive.
[Serializable]
public readonly struct NamespaceNameSegment : IEquatable<NamespaceNameSegment>, IComparable<NamespaceNameSegment>, IComparable
{
    internal readonly string name;
    public string Name => name;
    public NamespaceNameSegment(string name) { this.name = name; }
    public bool Equals(NamespaceNameSegment o) => string.Equals(name, o.name, StringComparison.OrdinalIgnoreCase);
    public override bool Equals(object obj) => obj is NamespaceNameSegment s && Equals(s);
    /// <summary>
    /// A null name, as in a default-constructed segment, hashes as empty, matching the
    /// case-insensitive Equals.
    /// </summary>
    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(name ?? "");
    public int CompareTo(NamespaceNameSegment o) => StringComparer.OrdinalIgnoreCase.Compare(name, o.name);
    /// <summary>
    /// Unboxes without a check, so a null or non-segment argument throws.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((NamespaceNameSegment)obj);
    public override string ToString() => name;
}

// A namespace name (Microsoft.Sales.Customer); default is the global namespace. Case-insensitive, ordered segment by segment.
[Serializable]
public readonly struct NamespaceName : IEquatable<NamespaceName>, IComparable<NamespaceName>, IComparable
{
    internal readonly ImmutableArray<NamespaceNameSegment> segments;
    /// <summary>
    /// Turns a default array into Empty so that callers can always enumerate. The global namespace
    /// therefore has zero segments whether it was built from a default array or an empty one.
    /// </summary>
    public ImmutableArray<NamespaceNameSegment> Segments => segments.IsDefault ? ImmutableArray<NamespaceNameSegment>.Empty : segments;
    public bool IsGlobal => segments.IsDefaultOrEmpty;
    public NamespaceName(ImmutableArray<NamespaceNameSegment> segments) { this.segments = segments; }
    /// <summary>
    /// Uses the normalized Segments, so default and empty arrays are equal, and each segment
    /// comparison ignores case.
    /// </summary>
    public bool Equals(NamespaceName o) => Segments.SequenceEqual(o.Segments);
    public override bool Equals(object obj) => obj is NamespaceName n && Equals(n);
    public override int GetHashCode() => Segments.Aggregate(0, (h, s) => HashCode.Combine(h, s.GetHashCode()));
    public int CompareTo(NamespaceName o)
    {
        var a = Segments; var b = o.Segments;
        // Compares the shared prefix segment by segment and returns the first difference;
        // Microsoft.Sales against Microsoft.Purchases is decided on the second segment.
        for (int i = 0; i < Math.Min(a.Length, b.Length); i++) { int c = a[i].CompareTo(b[i]); if (c != 0) return c; }
        // When one name is a prefix of the other, the shorter sorts first. So the global namespace
        // precedes every named one, and Microsoft.Sales precedes Microsoft.Sales.Customer.
        return a.Length.CompareTo(b.Length);
    }
    public int CompareTo(object obj) => CompareTo((NamespaceName)obj);
    /// <summary>
    /// Each segment prints its name, and the global namespace prints as the empty string.
    /// </summary>
    public override string ToString() => string.Join(".", Segments);
}

// A preprocessor symbol (#if NAME), from app.json or a manifest.
[Serializable]
public sealed class PreprocessorSymbol : IEquatable<PreprocessorSymbol>, IComparable<PreprocessorSymbol>, IComparable
{
    public static class Tags { public const int Name = 0; }
    internal readonly string item;
    public string Item => item;
    /// <summary>
    /// Only one case exists, so Tag is always Name (0).
    /// </summary>
    public int Tag => 0;
    internal PreprocessorSymbol(string item) { this.item = item; }
    public static PreprocessorSymbol NewName(string item) => new(item);
    /// <summary>
    /// Unlike identifiers, symbols match ordinally and case-sensitively, so CLEAN and clean are
    /// different symbols.
    /// </summary>
    public bool Equals(PreprocessorSymbol o) => o is not null && string.Equals(item, o.item, StringComparison.Ordinal);
    public override bool Equals(object obj) => obj is PreprocessorSymbol p && Equals(p);
    /// <summary>
    /// Uses the ordinal string hash with null treated as empty, consistent with the case-sensitive
    /// Equals.
    /// </summary>
    public override int GetHashCode() => (item ?? "").GetHashCode();
    /// <summary>
    /// Null sorts first; otherwise ordinal order applies, so uppercase letters sort before
    /// lowercase ones.
    /// </summary>
    public int CompareTo(PreprocessorSymbol o) => o is null ? 1 : string.CompareOrdinal(item, o.item);
    public int CompareTo(object obj) => CompareTo(obj as PreprocessorSymbol);
    public override string ToString() => item;
}

// A compiler directive handed to the parser with the preprocessor symbols (e.g. a #pragma line).
[Serializable]
public sealed class CompilerDirective : IEquatable<CompilerDirective>
{
    public static class Tags { public const int Pragma = 0; }
    internal readonly string item;
    public string Item => item;
    public int Tag => 0;
    internal CompilerDirective(string item) { this.item = item; }
    public static CompilerDirective NewPragma(string item) => new(item);
    /// <summary>
    /// The whole text must match exactly, case included; this type defines no ordering.
    /// </summary>
    public bool Equals(CompilerDirective o) => o is not null && item == o.item;
    public override bool Equals(object obj) => obj is CompilerDirective d && Equals(d);
    public override int GetHashCode() => (item ?? "").GetHashCode();
}

// The kind of a compilation unit: an .al file, a SymbolReference.json, or one object of it.
[Serializable]
public sealed class CompilationUnitType : IEquatable<CompilationUnitType>, IComparable<CompilationUnitType>, IComparable, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable
{
    public static class Tags { public const int Al = 0; public const int SymbolReference = 1; public const int SymbolReferenceObject = 2; }
    /// <summary>
    /// Holds 0, 1 or 2, one per entry in Tags. Because the constructor is internal, code outside
    /// this assembly gets instances only from the three static properties.
    /// </summary>
    internal readonly int _tag;
    public int Tag => _tag;
    internal CompilationUnitType(int tag) { _tag = tag; }
    public static CompilationUnitType Al { get; } = new(0);
    public static CompilationUnitType SymbolReference { get; } = new(1);
    public static CompilationUnitType SymbolReferenceObject { get; } = new(2);
    /// <summary>
    /// Equality is by tag rather than by reference, so it also holds for an instance built
    /// elsewhere in this assembly.
    /// </summary>
    public bool Equals(CompilationUnitType o) => o is not null && o._tag == _tag;
    public override bool Equals(object obj) => obj is CompilationUnitType c && Equals(c);
    public override int GetHashCode() => _tag;
    /// <summary>
    /// Orders by tag: Al, then SymbolReference, then SymbolReferenceObject; null sorts first.
    /// </summary>
    public int CompareTo(CompilationUnitType o) => o is null ? 1 : _tag.CompareTo(o._tag);
    public int CompareTo(object obj) => CompareTo(obj as CompilationUnitType);
    // F# structural members, called by the workspace's WorkspaceFileType.
    public int CompareTo(object obj, System.Collections.IComparer comp) => CompareTo(obj);
    /// <summary>
    /// Each structural member ignores the comparer passed in and defers to the plain tag-based
    /// member.
    /// </summary>
    public bool Equals(CompilationUnitType o, System.Collections.IEqualityComparer comp) => Equals(o);
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) => Equals(obj);
    public int GetHashCode(System.Collections.IEqualityComparer comp) => _tag;
    /// <summary>
    /// Any tag other than 0 or 1 prints as SymbolReferenceObject.
    /// </summary>
    public override string ToString() => _tag switch { 0 => "Al", 1 => "SymbolReference", _ => "SymbolReferenceObject" };
}

// Structural equality of tree fields (position arrays compare by content).
internal static class SyntaxEquality
{
    /// <summary>
    /// Uses the default comparer, so each type's own IEquatable implementation decides equality.
    /// </summary>
    internal static bool Eq<T>(T a, T b) => System.Collections.Generic.EqualityComparer<T>.Default.Equals(a, b);
    /// <summary>
    /// A default array equals only another default array; otherwise arrays are equal when their
    /// elements are equal in order. Default and empty therefore differ here, unlike in
    /// NamespaceName.
    /// </summary>
    internal static bool Eq<T>(ImmutableArray<T> a, ImmutableArray<T> b) => a.IsDefault || b.IsDefault ? a.IsDefault == b.IsDefault : a.SequenceEqual(b);
    /// <summary>
    /// Null hashes as 0.
    /// </summary>
    internal static int H<T>(T a) => a is null ? 0 : a.GetHashCode();
    /// <summary>
    /// Hashes only the length, with 0 for a default array, which stays consistent with Eq because
    /// content-equal arrays have equal length.
    /// </summary>
    internal static int H<T>(ImmutableArray<T> a) => a.IsDefault ? 0 : a.Length;
}
