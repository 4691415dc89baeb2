/*
 * Classifies AL object kinds and builds the keys that identify objects. Extension methods on
 * ObjectType give display names, a display order and base, extension and customization tests.
 * Reference holds either a number or a case-insensitive name, and ObjectReference pairs it with a
 * kind. QualifiedObjectReference further qualifies that pair by module GUID, and
 * QualifiableObjectReference by namespace. Each key compares its own field first and then
 * delegates to the inner key, so case-insensitive names carry all the way up. The remaining
 * helpers map object kinds to variable types, test types for generic parameters and derive an
 * AlObject's number or name reference.
 */
using System;
using System.Collections.Immutable;
using Microsoft.FSharp.Core;

namespace Vallavan.Syntax;

// The kinds of AL objects; Implicit (a reference whose kind the context gives) and Record (a table as a record type) are reference-only kinds.
public enum ObjectType
{
    /// <summary>
    /// Declaration order fixes the underlying values that ObjectReference ordering uses; SortOrder
    /// gives the display order instead.
    /// </summary>
    Table, TableExtension, Page, PageExtension, Report, ReportExtension, Codeunit, XmlPort, Query, ControlAddIn,
    Enum, EnumExtension, PageCustomization, Profile, ProfileExtension, PermissionSet, PermissionSetExtension,
    /// <summary>
    /// Implicit is the one kind SortOrder does not list, so it falls to 22 and displays last.
    /// Implicit and Record count as neither base, extension nor customization.
    /// </summary>
    Entitlement, DotNet, Interface, ReportLayout, Implicit, Record,
}

// Names and base/extension/customization classification of object types.
public static class ObjectTypeExtensions
{
    /// <summary>
    /// Gives the kind name that ObjectReference.ToString prints, e.g. Table 18.
    /// </summary>
    public static string Name(this ObjectType t) => t switch { ObjectType.XmlPort => "XmlPort", ObjectType.ControlAddIn => "ControlAddIn", ObjectType.DotNet => "DotNet", _ => t.ToString() };

    // Display order: each base type is followed by its extension and customization.
    public static int SortOrder(this ObjectType t) => t switch
    {
        ObjectType.Table => 0, ObjectType.TableExtension => 1, ObjectType.Page => 2, ObjectType.PageExtension => 3, ObjectType.PageCustomization => 4,
        ObjectType.Report => 5, ObjectType.ReportExtension => 6, ObjectType.Codeunit => 7, ObjectType.XmlPort => 8, ObjectType.Query => 9,
        ObjectType.Enum => 10, ObjectType.EnumExtension => 11, ObjectType.Interface => 12, ObjectType.ControlAddIn => 13,
        ObjectType.PermissionSet => 14, ObjectType.PermissionSetExtension => 15, ObjectType.Profile => 16, ObjectType.ProfileExtension => 17,
        ObjectType.Entitlement => 18, ObjectType.ReportLayout => 19, ObjectType.DotNet => 20, ObjectType.Record => 21, _ => 22,
    };

    /// <summary>
    /// Lists six extension kinds, each paired with one of the six kinds IsExtensible accepts, such
    /// as TableExtension with Table.
    /// </summary>
    public static bool IsExtension(this ObjectType t) => t is ObjectType.TableExtension or ObjectType.PageExtension or ObjectType.ReportExtension
        or ObjectType.EnumExtension or ObjectType.ProfileExtension or ObjectType.PermissionSetExtension;
    public static bool IsCustomization(this ObjectType t) => t is ObjectType.PageCustomization;
    /// <summary>
    /// Base covers every remaining kind. Codeunit, XmlPort, Query, ControlAddIn, DotNet, Interface,
    /// Entitlement and ReportLayout all count as base although IsExtensible rejects them.
    /// </summary>
    public static bool IsBase(this ObjectType t) => !t.IsExtension() && !t.IsCustomization() && t is not (ObjectType.Implicit or ObjectType.Record);
    public static bool IsExtensible(this ObjectType t) => t is ObjectType.Table or ObjectType.Page or ObjectType.Report or ObjectType.Enum
        or ObjectType.Profile or ObjectType.PermissionSet;
}

// How source names an object: by number or by name.
[Serializable]
public class Reference : IEquatable<Reference>, IComparable<Reference>, IComparable
{
    public static class Tags { public const int Id = 0; public const int Name = 1; }
    /// <summary>
    /// Tag 0 is Id and tag 1 is Name. Each subclass passes its own tag, and CompareTo relies on
    /// equal tags meaning the same subclass when it casts.
    /// </summary>
    internal readonly int _tag;
    public int Tag => _tag;
    internal Reference(int tag) { _tag = tag; }
    public bool IsName => _tag == 1;
    public static Reference NewId(int item) => new Id(item);
    public static Reference NewName(string item) => new Name(item);
    [Serializable] public sealed class Id : Reference { internal readonly int item; public int Item => item; internal Id(int item) : base(0) { this.item = item; } }
    [Serializable] public sealed class Name : Reference { internal readonly string item; public string Item => item; internal Name(string item) : base(1) { this.item = item; } }
    /// <summary>
    /// Equality goes through CompareTo, so it inherits the case-insensitive name rule. Name
    /// Customer equals Name CUSTOMER, while Id 18 and Name 18 differ because their tags differ.
    /// </summary>
    public bool Equals(Reference o) => o is not null && CompareTo(o) == 0;
    public override bool Equals(object obj) => obj is Reference r && Equals(r);
    /// <summary>
    /// An Id hashes to its number and a Name hashes case-insensitively, consistent with Equals.
    /// </summary>
    public override int GetHashCode() => this switch { Id i => i.item, Name n => StringComparer.OrdinalIgnoreCase.GetHashCode(n.item ?? ""), _ => 0 };
    /// <summary>
    /// Every Id sorts before every Name. Ids order numerically, so 9 comes before 18, and Names
    /// order by case-insensitive ordinal comparison.
    /// </summary>
    public int CompareTo(Reference o) => o is null ? 1 : _tag != o._tag ? _tag.CompareTo(o._tag)
        : this is Id i ? i.item.CompareTo(((Id)o).item) : StringComparer.OrdinalIgnoreCase.Compare(((Name)this).item, ((Name)o).item);
    public int CompareTo(object obj) => CompareTo(obj as Reference);
    /// <summary>
    /// Prints the number or the name bare, so Id 18 and Name 18 render alike.
    /// </summary>
    public override string ToString() => this is Id i ? i.item.ToString() : ((Name)this).item;
}

// Reference helpers; callers read them under their compiled names.
public static class ReferenceExtensions
{
    // The name of a by-name reference.
    public static FSharpValueOption<string> TryGetReferenceName(Reference r) =>
        r is Reference.Name n ? FSharpValueOption<string>.NewValueSome(n.Item) : FSharpValueOption<string>.ValueNone;
}

// A reference to an object of a given kind; a dictionary and set key.
[Serializable]
public sealed class ObjectReference : IEquatable<ObjectReference>, IComparable<ObjectReference>, IComparable
{
    internal readonly ObjectType type;
    internal readonly Reference reference;
    public ObjectType Type => type;
    public Reference Reference => reference;
    public ObjectReference(ObjectType type, Reference reference) { this.type = type; this.reference = reference; }
    /// <summary>
    /// Static object.Equals handles a null reference on either side and otherwise calls
    /// Reference.Equals.
    /// </summary>
    public bool Equals(ObjectReference o) => o is not null && type == o.type && Equals(reference, o.reference);
    public override bool Equals(object obj) => obj is ObjectReference r && Equals(r);
    /// <summary>
    /// HashCode.Combine uses Reference.GetHashCode, so names that differ only in case share a hash.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(type, reference);
    /// <summary>
    /// Orders by kind in enum declaration order, not SortOrder, then by reference; a null reference
    /// sorts before any non-null one. Example: (Table, Id 18) precedes (Table, Name Customer),
    /// which precedes (Page, Id 21).
    /// </summary>
    public int CompareTo(ObjectReference o) { if (o is null) return 1; int c = type.CompareTo(o.type); return c != 0 ? c : (reference?.CompareTo(o.reference) ?? (o.reference is null ? 0 : -1)); }
    public int CompareTo(object obj) => CompareTo(obj as ObjectReference);
    /// <summary>
    /// Renders e.g. Table 18 or Codeunit Sales-Post.
    /// </summary>
    public override string ToString() => $"{type.Name()} {reference}";
}

// An object reference within one module (app).
[Serializable]
public sealed class QualifiedObjectReference : IEquatable<QualifiedObjectReference>, IComparable<QualifiedObjectReference>, IComparable
{
    internal readonly Guid moduleId;
    internal readonly ObjectReference objectReference;
    public Guid ModuleId => moduleId;
    public ObjectReference ObjectReference => objectReference;
    public QualifiedObjectReference(Guid moduleId, ObjectReference objectReference) { this.moduleId = moduleId; this.objectReference = objectReference; }
    public bool Equals(QualifiedObjectReference o) => o is not null && moduleId == o.moduleId && Equals(objectReference, o.objectReference);
    public override bool Equals(object obj) => obj is QualifiedObjectReference r && Equals(r);
    public override int GetHashCode() => HashCode.Combine(moduleId, objectReference);
    /// <summary>
    /// Groups by module GUID first, using Guid ordering, then by object reference.
    /// </summary>
    public int CompareTo(QualifiedObjectReference o) { if (o is null) return 1; int c = moduleId.CompareTo(o.moduleId); return c != 0 ? c : objectReference.CompareTo(o.objectReference); }
    public int CompareTo(object obj) => CompareTo(obj as QualifiedObjectReference);
    /// <summary>
    /// Joins the module GUID and the reference with a slash.
    /// </summary>
    public override string ToString() => $"{moduleId}/{objectReference}";
}

// An object reference that may be qualified by a namespace (global when not).
[Serializable]
public sealed class QualifiableObjectReference : IEquatable<QualifiableObjectReference>, IComparable<QualifiableObjectReference>, IComparable
{
    internal readonly NamespaceName namespaceName;
    internal readonly ObjectReference objectReference;
    public NamespaceName NamespaceName => namespaceName;
    public ObjectReference ObjectReference => objectReference;
    public QualifiableObjectReference(NamespaceName namespaceName, ObjectReference objectReference) { this.namespaceName = namespaceName; this.objectReference = objectReference; }
    /// <summary>
    /// Namespace equality ignores case and treats default and empty segment arrays alike. An
    /// unqualified reference therefore equals one built with an explicitly empty namespace.
    /// </summary>
    public bool Equals(QualifiableObjectReference o) => o is not null && namespaceName.Equals(o.namespaceName) && Equals(objectReference, o.objectReference);
    public override bool Equals(object obj) => obj is QualifiableObjectReference r && Equals(r);
    public override int GetHashCode() => HashCode.Combine(namespaceName, objectReference);
    /// <summary>
    /// Global references sort before namespaced ones, because an empty segment list is a prefix of
    /// every namespace.
    /// </summary>
    public int CompareTo(QualifiableObjectReference o) { if (o is null) return 1; int c = namespaceName.CompareTo(o.namespaceName); return c != 0 ? c : objectReference.CompareTo(o.objectReference); }
    public int CompareTo(object obj) => CompareTo(obj as QualifiableObjectReference);
    /// <summary>
    /// Global references print bare; otherwise the namespace and the reference join with a dot,
    /// e.g. Microsoft.Sales.Table 18.
    /// </summary>
    public override string ToString() => namespaceName.IsGlobal ? objectReference.ToString() : $"{namespaceName}.{objectReference}";
}

// The positions of an object: its first and last token.
public static class AlPositions
{
    /// <summary>
    /// Element 0 holds the start position and element 1 the stop position.
    /// </summary>
    public static ImmutableArray<Position> Of(Position start, Position stop) => ImmutableArray.Create(start, stop);
}

public static partial class Extensions
{
    // The positions of an object (first and last token).
    public static ImmutableArray<Position> GetPositions(AlObject o) => o.positions;

    // The type of a variable that holds an object of this kind.
    public static FSharpValueOption<TypeId> ToTypeId(ObjectType t) => t switch
    {
        ObjectType.Table or ObjectType.Record => FSharpValueOption<TypeId>.NewValueSome(TypeId.Record),
        ObjectType.Page => FSharpValueOption<TypeId>.NewValueSome(TypeId.Page),
        ObjectType.Report => FSharpValueOption<TypeId>.NewValueSome(TypeId.Report),
        ObjectType.Codeunit => FSharpValueOption<TypeId>.NewValueSome(TypeId.Codeunit),
        ObjectType.XmlPort => FSharpValueOption<TypeId>.NewValueSome(TypeId.XMLport),
        ObjectType.Query => FSharpValueOption<TypeId>.NewValueSome(TypeId.Query),
        ObjectType.Enum => FSharpValueOption<TypeId>.NewValueSome(TypeId.Enum),
        ObjectType.Interface => FSharpValueOption<TypeId>.NewValueSome(TypeId.Interface),
        ObjectType.ControlAddIn => FSharpValueOption<TypeId>.NewValueSome(TypeId.ControlAddIn),
        ObjectType.DotNet => FSharpValueOption<TypeId>.NewValueSome(TypeId.DotNet),
        _ => FSharpValueOption<TypeId>.ValueNone,
    };

    // Whether a type is, or is built from, a generic type parameter.
    public static bool IsGeneric(TypeDefinition td) => td switch
    {
        TypeDefinition.TypeGeneric => true,
        TypeDefinition.TypeList l => IsGeneric(l.Item1),
        TypeDefinition.TypeDictionary d => IsGeneric(d.Item1) || IsGeneric(d.Item2),
        TypeDefinition.TypeArray a => IsGeneric(a.Item2),
        _ => false,
    };
}

public partial class AlObject
{
    // The object's number reference (its name reference for objects without a number).
    public ObjectReference IdReference => id is int n ? new ObjectReference(objectType, Reference.NewId(n)) : NameReference;
    /// <summary>
    /// Builds a new by-name reference from the object's kind and name on each call. IdReference
    /// falls back to it when id holds no int, so an object without a number yields the same key
    /// from both properties.
    /// </summary>
    public ObjectReference NameReference => new ObjectReference(objectType, Reference.NewName(name));
}
