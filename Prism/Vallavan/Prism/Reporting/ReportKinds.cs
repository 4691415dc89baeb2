/*
 * ReportKind is a hand-written F# union of nine nullary cases. Each case is a singleton with a tag
 * from 0 to 8. The tag indexes the names table, gives equality and hash, and is cast directly to
 * the licence Feature enum. ReportOutputKind is a closed set of three instances that differ only
 * by file extension.
 */
using System;
using Microsoft.FSharp.Core;
using Vallavan.License;

namespace Vallavan.Prism.Reporting;

/// The reports the program writes (F# union of nullary cases), each enabled by its licence feature.
[Serializable]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class ReportKind : IEquatable<ReportKind>
{
    /// <summary>
    /// Entries are in tag order, since Name indexes this array by tag. Reordering cases or names
    /// changes which title a report shows.
    /// </summary>
    static readonly string[] names = ["Solution Metrics", "Object Dependencies", "Categorized Object Usages", "Unreferenced Objects", "OnPrem Usages",
        "Declaration Usages", "Name Resolution", "Unresolved Names", "Parse Errors"];
    readonly int tag;
    ReportKind(int tag) => this.tag = tag;

    /// <summary>
    /// The tag also converts straight to Feature, so a case's position decides which licence
    /// feature enables it.
    /// </summary>
    public int Tag => tag;
    public static ReportKind SolutionMetrics { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get; } = new(0);
    public static ReportKind ObjectDependencies { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get; } = new(1);
    public static ReportKind CategorizedObjectUsages { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get; } = new(2);
    public static ReportKind UnreferencedObjects { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] get; } = new(3);
    public static ReportKind OnPremUsages { [CompilationMapping(SourceConstructFlags.UnionCase, 4)] get; } = new(4);
    public static ReportKind DeclarationUsages { [CompilationMapping(SourceConstructFlags.UnionCase, 5)] get; } = new(5);
    public static ReportKind NameResolution { [CompilationMapping(SourceConstructFlags.UnionCase, 6)] get; } = new(6);
    public static ReportKind UnresolvedNames { [CompilationMapping(SourceConstructFlags.UnionCase, 7)] get; } = new(7);
    public static ReportKind ParseErrors { [CompilationMapping(SourceConstructFlags.UnionCase, 8)] get; } = new(8);

    /// The report's title.
    public string Name => names[tag];

    /// The licence feature that enables the report.
    public Feature Feature => (Feature)tag;

    /// <summary>
    /// Equality rests on the tag alone, and null is never equal.
    /// </summary>
    public bool Equals(ReportKind other) => other is not null && other.tag == tag;
    public override bool Equals(object obj) => Equals(obj as ReportKind);
    public override int GetHashCode() => tag;
    /// <summary>
    /// The title without spaces: for example "Solution Metrics" becomes "SolutionMetrics".
    /// </summary>
    public override string ToString() => Name.Replace(" ", "");
}

/// The kind of file a report is written to, by its extension.
public sealed class ReportOutputKind
{
    /// <summary>
    /// The constructor is private, so only the three static instances exist. Without an Equals
    /// override, they compare by reference.
    /// </summary>
    ReportOutputKind(string extension) => Extension = extension;
    public string Extension { get; }
    public static ReportOutputKind Xlsx { get; } = new(".xlsx");
    public static ReportOutputKind Csv { get; } = new(".csv");
    public static ReportOutputKind Txt { get; } = new(".txt");
}
