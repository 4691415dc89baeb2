/*
 * Holds immutable lookup tables that map integer symbols to integer entries, grouped by object
 * kind, under a root record that bundles an object lookup with one sub-index each for tables,
 * pages, reports, XML ports, queries and codeunits. The records compare and hash by walking their
 * fields and passing the same comparer down to each sub-index. Empty builds a root in which every
 * dictionary is empty. TryGetOpenPage asks a WorkspaceSymbolIndex for the symbol's object type to
 * pick which sub-index to probe. SyntaxNode pairs a node id with its kind and orders, hashes and
 * compares on both.
 */
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Index;
using Vallavan.Syntax;
using static Microsoft.FSharp.Core.LanguagePrimitives;

namespace Vallavan.Graph;

/// <summary>
/// Immutable record holding the single codeunit map; equality, hashing and printing all rest on
/// that one field.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class CodeunitDispatchIndex : IEquatable<CodeunitDispatchIndex>, IStructuralEquatable
{
    /// <summary>
    /// Backing field for Run, assigned only in the constructor, so the map seen by equality and
    /// hashing stays fixed for the object's lifetime.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<int, int> runIndex;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public FrozenDictionary<int, int> Run
    {
        [DebuggerNonUserCode]
        get
        {
            return runIndex;
        }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CodeunitDispatchIndex))]
    public CodeunitDispatchIndex(FrozenDictionary<int, int> run)
    {
        runIndex = run;
    }

    public override string ToString()
    {
        // The %+A format prints the record with its field names through F# structured formatting;
        // a new format object is built on every call.
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CodeunitDispatchIndex, string>, Unit, string, string>("%+A")).Invoke(this);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            // num starts at 0, so the shift terms add nothing and the result is the constant plus
            // the map's hash under the given comparer.
            num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, runIndex) + ((num << 6) + (num >> 2)));
            return num;
        }

        return 0;
    }

    public override sealed int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(CodeunitDispatchIndex obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Passes the caller's comparer through, so structural comparisons from F#
                // collections use the same rules as GetHashCode(comp).
                return HashCompare.GenericEqualityWithComparerIntrinsic(comp, runIndex, obj.runIndex);
            }

            return false;
        }

        return (obj == null) ? true : false;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        if (obj is CodeunitDispatchIndex)
        {
            CodeunitDispatchIndex obj2 = (CodeunitDispatchIndex)obj;
            return Equals(obj2, comp);
        }

        return false;
    }

    public bool Equals(CodeunitDispatchIndex obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // The ER variant is the one the parameterless Equals uses; it differs from the
                // comparer form only in the comparer it picks, not in which field is compared.
                return HashCompare.GenericEqualityERIntrinsic(runIndex, obj.runIndex);
            }

            return false;
        }

        return (obj == null) ? true : false;
    }

    public override sealed bool Equals(object obj)
    {
        if (obj is CodeunitDispatchIndex obj2)
        {
            return Equals(obj2);
        }

        return false;
    }
}

/// <summary>
/// Root record for dispatch lookups: one object-wide map plus one typed sub-index per object kind,
/// all set once through the constructor.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class DispatchIndex : IEquatable<DispatchIndex>, IStructuralEquatable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<int, int> objectLookup;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal TableDispatchIndex tableIndex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal PageDispatchIndex pageIndex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ReportDispatchIndex reportIndex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal XmlPortDispatchIndex xmlPortIndex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal QueryDispatchIndex queryIndex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal CodeunitDispatchIndex codeunitIndex;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public FrozenDictionary<int, int> ObjectIndex
    {
        [DebuggerNonUserCode]
        get
        {
            return objectLookup;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public TableDispatchIndex Table
    {
        [DebuggerNonUserCode]
        get
        {
            return tableIndex;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public PageDispatchIndex Page
    {
        [DebuggerNonUserCode]
        get
        {
            return pageIndex;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public ReportDispatchIndex Report
    {
        [DebuggerNonUserCode]
        get
        {
            return reportIndex;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public XmlPortDispatchIndex XmlPort
    {
        [DebuggerNonUserCode]
        get
        {
            return xmlPortIndex;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public QueryDispatchIndex Query
    {
        [DebuggerNonUserCode]
        get
        {
            return queryIndex;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public CodeunitDispatchIndex Codeunit
    {
        [DebuggerNonUserCode]
        get
        {
            return codeunitIndex;
        }
    }

    /// <summary>
    /// No null checks are made; equality and hashing later call methods on every sub-index, so each
    /// must be non-null or those calls throw NullReferenceException.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DispatchIndex))]
    public DispatchIndex(
        FrozenDictionary<int, int> objectIndex,
        TableDispatchIndex table,
        PageDispatchIndex page,
        ReportDispatchIndex report,
        XmlPortDispatchIndex xmlPort,
        QueryDispatchIndex query,
        CodeunitDispatchIndex codeunit)
    {
        objectLookup = objectIndex;
        tableIndex = table;
        pageIndex = page;
        reportIndex = report;
        xmlPortIndex = xmlPort;
        queryIndex = query;
        codeunitIndex = codeunit;
    }

    /// <summary>Represents a dispatch index in a human-readable form.</summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<DispatchIndex, string>, Unit, string, string>("%+A")).Invoke(this);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            // Fields are mixed in reverse declaration order, from codeunit to the object lookup.
            // Each step shifts the running value left by 6 and right by 2 before adding the next
            // field hash and the constant, so the same hashes in a different field order give a
            // different result.
            num = -1640531527 + (codeunitIndex.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (queryIndex.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (xmlPortIndex.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (reportIndex.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (pageIndex.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (tableIndex.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, objectLookup) + ((num << 6) + (num >> 2)));
            return num;
        }

        return 0;
    }

    public override sealed int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(DispatchIndex obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // The checks short-circuit in declaration order: the first field that differs ends
                // the comparison, and later sub-indexes are not visited.
                return HashCompare.GenericEqualityWithComparerIntrinsic(comp, objectLookup, obj.objectLookup)
                    && tableIndex.Equals(obj.tableIndex, comp)
                    && pageIndex.Equals(obj.pageIndex, comp)
                    && reportIndex.Equals(obj.reportIndex, comp)
                    && xmlPortIndex.Equals(obj.xmlPortIndex, comp)
                    && queryIndex.Equals(obj.queryIndex, comp)
                    && codeunitIndex.Equals(obj.codeunitIndex, comp);
            }

            return false;
        }

        return (obj == null) ? true : false;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        if (obj is DispatchIndex obj2)
        {
            return Equals(obj2, comp);
        }

        return false;
    }

    /// <summary>
    /// Returns the shared static empty instance for the key and value types, so no new dictionary
    /// is allocated.
    /// </summary>
    internal static FrozenDictionary<K, V> EmptyLookup<K, V>()
    {
        return FrozenDictionary<K, V>.Empty;
    }

    /// <summary>Represents the empty dispatch index.</summary>
    public static DispatchIndex Empty
    {
        // Each access builds a new root and new sub-index records, but all of them point at the
        // same shared empty dictionaries. The argument counts must match each sub-index
        // constructor: 7 maps for tables, 13 for pages, 4 for reports, 5 for XML ports, 4 for
        // queries and 1 for codeunits, plus the object lookup.
        get
        {
            return new DispatchIndex(
                EmptyLookup<int, int>(),
                new TableDispatchIndex(
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<TableManipulationDispatch, int>(),
                    EmptyLookup<TableFieldDispatch, int>(),
                    EmptyLookup<TableEvent, int>(),
                    EmptyLookup<TableFieldEvent, int>()),
                new PageDispatchIndex(
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<DeclarationNameDispatchKey, int>(),
                    EmptyLookup<DeclarationNameDispatchKey, int>(),
                    EmptyLookup<DeclarationNameDispatchKey, int>(),
                    EmptyLookup<DeclarationNameDispatchKey, int>(),
                    EmptyLookup<PageEvent, int>(),
                    EmptyLookup<PageFieldEvent, int>()),
                new ReportDispatchIndex(
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<DeclarationNameDispatchKey, int>()),
                new XmlPortDispatchIndex(
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<DeclarationIdDispatchKey, int>()),
                new QueryDispatchIndex(
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>(),
                    EmptyLookup<int, int>()),
                new CodeunitDispatchIndex(EmptyLookup<int, int>()));
        }
    }

    /// <summary>
    /// Looks up the page entry recorded for the given page, report or XML port object symbol.
    /// </summary>
    public FSharpValueOption<int> TryGetOpenPage(int symbol, WorkspaceSymbolIndex symbols)
    {
        int found;
        bool hasValue;

        // The object type is read from the symbol index, not from this index, so the symbol must
        // resolve in symbols before any lookup takes place.
        switch (symbols.Object(symbol).ObjectType)
        {
            case ObjectType.Page:
                // Pages are probed in the page run map through the internal field, while reports
                // and XML ports use their request-page lookups.
                hasValue = pageIndex.runEntries.TryGetValue(symbol, out found);
                break;
            case ObjectType.Report:
                hasValue = reportIndex.RequestPageLookup.TryGetValue(symbol, out found);
                break;
            case ObjectType.XmlPort:
                hasValue = xmlPortIndex.RequestPageLookup.TryGetValue(symbol, out found);
                break;
            default:
                // Any object type other than page, report or XML port throws, so callers must
                // filter symbols first; a missing key is not an error and gives ValueNone instead.
                throw new Exception($"Unexpected object type: {symbols.Object(symbol).ObjectType}");
        }

        // A value option avoids allocation; for example, page symbol 12 mapped to 40 yields
        // ValueSome 40, and an unmapped page symbol yields ValueNone.
        return hasValue ? FSharpValueOption<int>.NewValueSome(found) : FSharpValueOption<int>.ValueNone;
    }

    public bool Equals(DispatchIndex obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Same field order and short-circuiting as the comparer overload, but each
                // sub-index's own IEquatable Equals is used in place of a passed comparer.
                return HashCompare.GenericEqualityERIntrinsic(objectLookup, obj.objectLookup)
                    && tableIndex.Equals(obj.tableIndex)
                    && pageIndex.Equals(obj.pageIndex)
                    && reportIndex.Equals(obj.reportIndex)
                    && xmlPortIndex.Equals(obj.xmlPortIndex)
                    && queryIndex.Equals(obj.queryIndex)
                    && codeunitIndex.Equals(obj.codeunitIndex);
            }

            return false;
        }

        return (obj == null) ? true : false;
    }

    public override sealed bool Equals(object obj)
    {
        if (obj is DispatchIndex obj2)
        {
            return Equals(obj2);
        }

        return false;
    }
}

/// <summary>
/// Value type identifying a syntax node by id and kind; two nodes are equal only when both match.
/// </summary>
[Serializable]
[DebuggerDisplay("{Id}: {Kind}")]
public readonly struct SyntaxNode : IEquatable<SyntaxNode>, IStructuralEquatable, IComparable<SyntaxNode>, IComparable, IStructuralComparable
{
    internal readonly int nodeId;
    internal readonly SyntaxKind nodeKind;

    public int Id
    {
        [DebuggerNonUserCode]
        get
        {
            return nodeId;
        }
    }

    public SyntaxKind Kind
    {
        [DebuggerNonUserCode]
        get
        {
            return nodeKind;
        }
    }

    /// <summary>
    /// Orders by id first and uses kind only to break ties. For example, (3, kind 9) sorts before
    /// (4, kind 1), and (4, kind 1) sorts before (4, kind 2).
    /// </summary>
    public int CompareTo(SyntaxNode obj)
    {
        int compare = nodeId.CompareTo(obj.nodeId);

        if (compare != 0)
        {
            return compare;
        }

        return ((int)nodeKind).CompareTo((int)obj.nodeKind);
    }

    public int CompareTo(object obj)
    {
        // The cast throws InvalidCastException when obj is not a SyntaxNode and
        // NullReferenceException when obj is null, so callers must pass a boxed SyntaxNode.
        return CompareTo((SyntaxNode)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        // The comparer argument is ignored; ordering is always by id and then kind.
        return CompareTo((SyntaxNode)obj);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        int num = 0;
        // Kind is mixed first and id second, with arithmetic wrapping in the default unchecked
        // context. For kind 2 and id 5: the first step gives -1640531525; shifting left by 6 gives
        // -1914802496 and shifting right by 2 gives -410132882; their sum wraps to 1970031918;
        // adding 5 and the constant gives 329500396.
        num = -1640531527 + ((int)nodeKind + ((num << 6) + (num >> 2)));
        num = -1640531527 + (nodeId + ((num << 6) + (num >> 2)));
        return num;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(SyntaxNode obj, IEqualityComparer comp)
    {
        // The comparer argument is ignored because both fields are compared directly as integer
        // and enum values.
        if (nodeId == obj.nodeId)
        {
            return nodeKind == obj.nodeKind;
        }

        return false;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        if (obj is SyntaxNode compare)
        {
            return Equals(compare, comp);
        }

        return false;
    }

    public SyntaxNode(int id, SyntaxKind kind)
    {
        nodeId = id;
        nodeKind = kind;
    }

    /// <summary>Represents syntax nodes in a human-readable form.</summary>
    public override string ToString()
    {
        // Unlike the records above, this builds its text directly, without F# formatting.
        return $"Id = {nodeId}; Kind = {nodeKind}";
    }

    public bool Equals(SyntaxNode obj)
    {
        if (nodeId == obj.nodeId)
        {
            return nodeKind == obj.nodeKind;
        }

        return false;
    }

    public override bool Equals(object obj)
    {
        if (obj is SyntaxNode compare)
        {
            return Equals(compare);
        }

        return false;
    }
}
