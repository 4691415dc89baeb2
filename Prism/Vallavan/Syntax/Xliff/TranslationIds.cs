// Part of Vallavan.Syntax.Xliff: XLIFF notes and translation ids ("Table 2328808854 - Field 1296262074 - Property 2879900210").
using System;
using System.Text;
using Microsoft.Extensions.ObjectPool;
using Microsoft.FSharp.Core;

namespace Vallavan.Syntax.Xliff;

// A trans-unit note: From = from, Priority = priority, Annotates = annotates, Text = the text; ordered by XliffNoteComparer.
[Serializable]
public sealed class XliffNote : IComparable<XliffNote>, IComparable
{
    internal readonly FSharpValueOption<string> From, Annotates, Text;
    internal readonly FSharpValueOption<int> Priority;
    public XliffNote(FSharpValueOption<string> from, FSharpValueOption<int> priority, FSharpValueOption<string> annotates, FSharpValueOption<string> text) { From = from; Priority = priority; Annotates = annotates; Text = text; }
    /// <summary>
    /// A null other note sorts first, so any note compares greater than null. Otherwise the order
    /// is whatever XliffNoteComparer.CompareNotes gives.
    /// </summary>
    public int CompareTo(XliffNote o) => o is null ? 1 : BuiltInTables.XliffNoteComparer.CompareNotes(this, o, null);
    /// <summary>
    /// An object that is not an XliffNote is treated as null, so the result is 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo(obj as XliffNote);
}

// The kind of a translation id node, as XLIFF ids write it: the object kinds, then the kinds of their parts.
public enum TranslationNodeKind
{
    Table, TableExtension, Page, PageExtension, Report, ReportExtension, Codeunit, XmlPort, Query, Enum, EnumExtension, PageCustomization,
    PermissionSet, PermissionSetExtension, Profile,
    EnumType, EnumExtensionType, Field, Property, Control, Action, Method, NamedType, EnumValue, ReportDataItem, ReportColumn, ReportLabel,
    RequestPage, QueryColumn, QueryDataItem, XmlPortNode, View, Change,
}

// One node of a translation id: its kind and name (Kind = kind, Name = the name hash).
[Serializable]
public sealed class TranslationNodeId
{
    internal readonly TranslationNodeKind Kind;
    internal readonly string Name;
    public TranslationNodeId(TranslationNodeKind kind, string name) { Kind = kind; Name = name; }

    // The node of a by-name object reference: its kind and the hash of its name.
    public static FSharpValueOption<TranslationNodeId> TryFromNameRef(ObjectReference nameRef)
    {
        // ValueNone when the object type has no translation node kind, or when the reference is
        // not by name.
        var kind = TranslationObjectType.tryObjectTypeToTranslationNodeKind(nameRef.Type);
        return kind.IsSome && nameRef.Reference is Reference.Name n
            ? FSharpValueOption<TranslationNodeId>.NewValueSome(new TranslationNodeId(kind.Value, TranslationNodeHash.ofSpan(n.Item)))
            : FSharpValueOption<TranslationNodeId>.ValueNone;
    }
}

// A node of a translation id as a slice of the id text (Kind = kind, Name = name).
public readonly ref struct TranslationNodeIdRef
{
    internal readonly TranslationNodeKind Kind;
    internal readonly ReadOnlySpan<char> Name;
    public TranslationNodeIdRef(TranslationNodeKind kind, ReadOnlySpan<char> name) { Kind = kind; Name = name; }
}

// Walks the " - "-separated nodes of a translation id; start is -1 before the first node.
public ref struct TranslationIdEnumerator
{
    const string Separator = " - ";
    readonly ReadOnlySpan<char> input;
    int start, length;
    /// <summary>
    /// Pass start -1 to begin; the first MoveNext then yields the node at offset 0.
    /// </summary>
    public TranslationIdEnumerator(ReadOnlySpan<char> input, int start, int length) { this.input = input; this.start = start; this.length = length; }
    public ReadOnlySpan<char> CurrentSpan => input.Slice(start, length);
    public bool MoveNext()
    {
        // After a node, skip its length plus the three separator characters. For "Table 1 - Field
        // 2", the first node is (0, 7) and the next starts at 0 + 7 + 3 = 10.
        int next = start < 0 ? 0 : start + length + Separator.Length;
        // Stop once the last node reached the end of the input. An empty input still yields one
        // empty node, and a trailing " - " yields a last empty node.
        if (next > input.Length || (start >= 0 && start + length == input.Length)) return false;
        // The index is relative to next, so it is the node's length. With no further separator,
        // the node runs to the end.
        int sep = input[next..].IndexOf(Separator.AsSpan());
        (start, length) = (next, sep < 0 ? input.Length - next : sep);
        return true;
    }
}

// Writes a translation id node by node; pooled (TranslationIdBuilderExtensions.CreateIdBuilderPool).
public sealed class TranslationIdBuilder
{
    readonly StringBuilder text = new();
    /// <summary>
    /// The kind is written by its enum name, so renaming a TranslationNodeKind member changes every
    /// id produced. " - " goes only between nodes, never before the first.
    /// </summary>
    public TranslationIdBuilder Append(TranslationNodeId node) { if (text.Length > 0) text.Append(" - "); text.Append(node.Kind).Append(' ').Append(node.Name); return this; }
    public void Clear() => text.Clear();
    public override string ToString() => text.ToString();
}

// Pool policy of TranslationIdBuilder: a returned builder is cleared.
public sealed class TranslationIdBuilderPoolPolicy : IPooledObjectPolicy<TranslationIdBuilder>
{
    public TranslationIdBuilder Create() => new();
    /// <summary>
    /// Cleared on return so the next rented builder starts empty; true keeps it in the pool.
    /// </summary>
    public bool Return(TranslationIdBuilder obj) { obj.Clear(); return true; }
}
