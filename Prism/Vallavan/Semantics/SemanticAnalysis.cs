// Vallavan.Semantics: what a name in AL code refers to, in the shapes the code graph reads them (the F#
// module SemanticAnalysis), and the resolver that finds, for each name in a procedure or trigger body, its declaration by
// AL's scoping over the workspace symbol index and the object index.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.FSharp.Core;
using Vallavan.Folding;
using Vallavan.Index;
using Vallavan.Syntax;

namespace Vallavan.Semantics;

/// The database trigger events of a table that event subscribers subscribe to ('OnAfterModifyEvent').
public enum DatabaseTriggerEvent
{
    /// <summary>
    /// Members take implicit values from 0 in the order written. Inserting one in the middle
    /// renumbers all those after it, and so changes any stored value that holds them as numbers.
    /// OnAfterValidate is also a member of PageTriggerEvent, so qualify it by its type.
    /// </summary>
    OnBeforeInsert, OnAfterInsert, OnBeforeModify, OnAfterModify, OnBeforeDelete, OnAfterDelete, OnBeforeRename, OnAfterRename,
    OnBeforeValidate, OnAfterValidate,
}

/// The trigger events of a page that event subscribers subscribe to ('OnOpenPageEvent').
public enum PageTriggerEvent
{
    /// <summary>
    /// Values count from 0 in the order written, as in DatabaseTriggerEvent.
    /// </summary>
    OnInit, OnOpenPage, OnFindRecord, OnNewRecord, OnInsertRecord, OnModifyRecord, OnDeleteRecord, OnQueryClosePage,
    OnAfterGetRecord, OnAfterGetCurrRecord, OnAfterValidate, OnValidate, OnLookup,
}

/// A name in the code of an object (its symbol), and the declaration the resolver found for it (none: nothing declares it).
[Serializable]
public sealed class SemanticReference(int symbol, Identifier identifier, FSharpOption<SemanticAnalysis.DeclarationReference> declaration)
{
    internal readonly int symbol = symbol;
    internal readonly Identifier identifier = identifier;
    internal readonly FSharpOption<SemanticAnalysis.DeclarationReference> declaration = declaration;

    public int Symbol => symbol;

    /// The name as written, with its position.
    public Identifier Identifier => identifier;

    /// The declaration of the name, as resolved over the symbol index.
    public FSharpOption<SemanticAnalysis.DeclarationReference> TryDeclarationReference(WorkspaceSymbolIndex symbols) => declaration;

    /// <summary>
    /// An F# option that is None is null, which prints as unresolved. A name Total starting at
    /// index 120 that resolves to a variable of object 7 prints as "Total@120 -&gt; ValueVariable
    /// Total in 7".
    /// </summary>
    public override string ToString() => $"{identifier.Name}@{identifier.Position.StartIndex} -> {(declaration is null ? "unresolved" : declaration.Value.ToString())}";
}

[RequireQualifiedAccess]
public static partial class SemanticAnalysis
{
    /// The triggers of a table.
    [Serializable]
    public sealed class TableTrigger
    {
        public static class Tags { public const int OnInsert = 0; public const int OnModify = 1; public const int OnDelete = 2; public const int OnRename = 3; }
        /// <summary>
        /// Indexed by tag: entry i must be the name of the constant whose value is i, or ToString
        /// prints the wrong trigger.
        /// </summary>
        static readonly string[] names = ["OnInsert", "OnModify", "OnDelete", "OnRename"];
        internal readonly int _tag;
        /// <summary>
        /// The constructor is private, so in one process each trigger has a single instance. A
        /// deserialized copy is a new object, though, so compare by Tag rather than by reference.
        /// </summary>
        TableTrigger(int tag) => _tag = tag;
        public int Tag => _tag;
        public static TableTrigger OnInsert { get; } = new(Tags.OnInsert);
        public static TableTrigger OnModify { get; } = new(Tags.OnModify);
        public static TableTrigger OnDelete { get; } = new(Tags.OnDelete);
        public static TableTrigger OnRename { get; } = new(Tags.OnRename);
        public override string ToString() => names[_tag];
    }

    /// The triggers of a table extension, before and after the table's own.
    [Serializable]
    public sealed class TableExtensionTrigger
    {
        public static class Tags
        {
            public const int OnBeforeInsert = 0; public const int OnAfterInsert = 1; public const int OnBeforeModify = 2; public const int OnAfterModify = 3;
            public const int OnBeforeDelete = 4; public const int OnAfterDelete = 5; public const int OnBeforeRename = 6; public const int OnAfterRename = 7;
        }
        /// <summary>
        /// Indexed by tag in the order of Tags: entry 5 must stay "OnAfterDelete" while
        /// OnAfterDelete is 5.
        /// </summary>
        static readonly string[] names = ["OnBeforeInsert", "OnAfterInsert", "OnBeforeModify", "OnAfterModify", "OnBeforeDelete", "OnAfterDelete", "OnBeforeRename", "OnAfterRename"];
        internal readonly int _tag;
        TableExtensionTrigger(int tag) => _tag = tag;
        public int Tag => _tag;
        public static TableExtensionTrigger OnBeforeInsert { get; } = new(Tags.OnBeforeInsert);
        public static TableExtensionTrigger OnAfterInsert { get; } = new(Tags.OnAfterInsert);
        public static TableExtensionTrigger OnBeforeModify { get; } = new(Tags.OnBeforeModify);
        public static TableExtensionTrigger OnAfterModify { get; } = new(Tags.OnAfterModify);
        public static TableExtensionTrigger OnBeforeDelete { get; } = new(Tags.OnBeforeDelete);
        public static TableExtensionTrigger OnAfterDelete { get; } = new(Tags.OnAfterDelete);
        public static TableExtensionTrigger OnBeforeRename { get; } = new(Tags.OnBeforeRename);
        public static TableExtensionTrigger OnAfterRename { get; } = new(Tags.OnAfterRename);
        public override string ToString() => names[_tag];
    }

    /// A declaration in an object, by its kind and name (whose position is the declaration's).
    [Serializable]
    public sealed class NamedDeclaration
    {
        public static class Tags
        {
            public const int ValueVariable = 0; public const int ValueParameter = 1; public const int ValueReturnVariable = 2; public const int ValueConstant = 3;
            public const int DataMethod = 4; public const int DataMethodParameter = 5; public const int DataField = 6; public const int DataFieldParameter = 7;
            public const int DataConstant = 8; public const int DataKey = 9; public const int DataKeyParameter = 10; public const int DataFieldGroup = 11;
            public const int DataTableExtension = 12; public const int DataTableExtensionParameter = 13; public const int DataTableExtensionConstant = 14;
            public const int DataTableExtensionRelation = 15; public const int LayoutProperty = 16; public const int LayoutView = 17; public const int LayoutViewParameter = 18;
            public const int LayoutViewConstant = 19; public const int LayoutControlContainer = 20; public const int LayoutPage = 21; public const int LayoutPageParameter = 22;
            public const int LayoutPageConstant = 23; public const int LayoutPageCustomization = 24; public const int LayoutControlPart = 25;
            public const int LayoutControlPartParameter = 26; public const int LayoutControlPartConstant = 27; public const int LayoutControlField = 28;
            public const int LayoutControlFieldParameter = 29; public const int LayoutControlFieldConstant = 30; public const int LayoutControlPartReference = 31;
            public const int LayoutControlPartReferenceParameter = 32; public const int LayoutControlPartReferenceConstant = 33; public const int LayoutControlPartCustomization = 34;
            public const int LayoutControlPartReferenceCustomization = 35; public const int LayoutControlPartAction = 36; public const int LayoutControlPartReferenceAction = 37;
            public const int LayoutControlFieldAction = 38; public const int LayoutControlAction = 39; public const int LayoutControlFieldCustomization = 40;
            public const int LayoutControlCustomization = 41; public const int LayoutViewCustomization = 42; public const int LayoutProcedure = 43;
            public const int LayoutProcedureParameter = 44; public const int LayoutTrigger = 45; public const int LayoutTriggerParameter = 46;
        }

        /// <summary>
        /// Kind reads names[_tag], so the Tags constants must run 0, 1, 2... with no gap or repeat.
        /// The array is their names sorted by value, and a gap would shift every name after it by
        /// one. As the constants stand, names[45] is "LayoutTrigger". GetFields returns every
        /// public field of Tags, so any other public field added there would enter this list too.
        /// </summary>
        static readonly string[] names = [.. typeof(Tags).GetFields().OrderBy(f => (int)f.GetValue(null)).Select(f => f.Name)];
        internal readonly int _tag;
        internal readonly Identifier item;
        NamedDeclaration(int tag, Identifier item) { _tag = tag; this.item = item; }
        public int Tag => _tag;
        public Identifier Item => item;
        public static NamedDeclaration NewValueVariable(Identifier item) => new(Tags.ValueVariable, item);
        public static NamedDeclaration NewValueParameter(Identifier item) => new(Tags.ValueParameter, item);
        public static NamedDeclaration NewValueReturnVariable(Identifier item) => new(Tags.ValueReturnVariable, item);
        public static NamedDeclaration NewDataMethod(Identifier item) => new(Tags.DataMethod, item);
        public static NamedDeclaration NewDataField(Identifier item) => new(Tags.DataField, item);
        public static NamedDeclaration NewDataConstant(Identifier item) => new(Tags.DataConstant, item);
        public static NamedDeclaration NewDataKey(Identifier item) => new(Tags.DataKey, item);
        public static NamedDeclaration NewDataFieldGroup(Identifier item) => new(Tags.DataFieldGroup, item);
        public static NamedDeclaration NewLayoutControlField(Identifier item) => new(Tags.LayoutControlField, item);
        public static NamedDeclaration NewLayoutControlPartAction(Identifier item) => new(Tags.LayoutControlPartAction, item);
        public static NamedDeclaration NewLayoutTrigger(Identifier item) => new(Tags.LayoutTrigger, item);

        public string Kind => names[_tag];
        public override string ToString() => $"{Kind} {item.Name}";
    }

    /// What a name refers to: a declaration in an object, an object, a built-in function (with the object of the record,
    /// page... it is called on), or a table's or page's trigger event that event subscribers subscribe to.
    [Serializable]
    public abstract class DeclarationReference
    {
        public static class Tags
        {
            public const int MemberDeclarationReference = 0; public const int ObjectDeclarationReference = 1; public const int BuiltInFunctionReference = 2;
            public const int DatabaseTriggerEventDeclarationReference = 3; public const int PageTriggerEventDeclarationReference = 4;
        }
        /// <summary>
        /// Each subclass returns its own constant from Tags, and the Is... tests compare against
        /// it, so a new subclass needs a constant of its own.
        /// </summary>
        public abstract int Tag { get; }
        public bool IsMemberDeclarationReference => Tag == Tags.MemberDeclarationReference;
        public bool IsObjectDeclarationReference => Tag == Tags.ObjectDeclarationReference;
        public bool IsBuiltInFunctionReference => Tag == Tags.BuiltInFunctionReference;
        public bool IsDatabaseTriggerEventDeclarationReference => Tag == Tags.DatabaseTriggerEventDeclarationReference;
        public bool IsPageTriggerEventDeclarationReference => Tag == Tags.PageTriggerEventDeclarationReference;

        public static DeclarationReference NewMemberDeclarationReference(int item1, NamedDeclaration item2) => new MemberDeclarationReference(item1, item2);
        public static DeclarationReference NewObjectDeclarationReference(int item) => new ObjectDeclarationReference(item);
        public static DeclarationReference NewBuiltInFunctionReference(BuiltInFunctionDefinition item, FSharpValueOption<int> receiver) => new BuiltInFunctionReference(item, receiver);
        public static DeclarationReference NewDatabaseTriggerEventDeclarationReference(DatabaseTriggerEvent item1, FSharpOption<Identifier> field, int symbol) =>
            new DatabaseTriggerEventDeclarationReference(item1, field, symbol);
        public static DeclarationReference NewPageTriggerEventDeclarationReference(PageTriggerEvent item1, FSharpOption<Identifier> field, int symbol) =>
            new PageTriggerEventDeclarationReference(item1, field, symbol);

        /// The object that declares what the name refers to (the object itself, the table or page of a trigger event, the
        /// record a built-in function is called on).
        public abstract FSharpValueOption<int> TryObjectSymbol { get; }

        /// The declaration within its object.
        public NamedDeclaration Localize => this is MemberDeclarationReference m ? m.item2
            : throw new InvalidOperationException($"{this} is not a declaration within an object");

        /// The key of the declaration within its object: the position of its name.
        public FSharpValueOption<int> TryLocalKey => this is MemberDeclarationReference m
            ? FSharpValueOption<int>.NewValueSome(m.item2.item.Position.StartIndex) : FSharpValueOption<int>.ValueNone;

        /// <summary>
        /// item1 is the symbol of the object that declares item2. TryObjectSymbol returns it and
        /// TryLocalKey the start index of item2's name, so together they key the declaration.
        /// Localize works only on this kind and throws on the others.
        /// </summary>
        [Serializable]
        public sealed class MemberDeclarationReference(int item1, NamedDeclaration item2) : DeclarationReference
        {
            internal readonly int item1 = item1;
            internal readonly NamedDeclaration item2 = item2;
            public int Item1 => item1;
            public NamedDeclaration Item2 => item2;
            public override int Tag => Tags.MemberDeclarationReference;
            public override FSharpValueOption<int> TryObjectSymbol => FSharpValueOption<int>.NewValueSome(item1);
            public override string ToString() => $"{item2} in {item1}";
        }

        [Serializable]
        public sealed class ObjectDeclarationReference(int item) : DeclarationReference
        {
            internal readonly int item = item;
            public int Item => item;
            public override int Tag => Tags.ObjectDeclarationReference;
            public override FSharpValueOption<int> TryObjectSymbol => FSharpValueOption<int>.NewValueSome(item);
            public override string ToString() => $"Object {item}";
        }

        [Serializable]
        public sealed class BuiltInFunctionReference(BuiltInFunctionDefinition item, FSharpValueOption<int> receiver) : DeclarationReference
        {
            internal readonly BuiltInFunctionDefinition item = item;
            internal readonly FSharpValueOption<int> receiver = receiver;
            public BuiltInFunctionDefinition Item => item;
            public FSharpValueOption<int> receiverSymbol => receiver;
            public override int Tag => Tags.BuiltInFunctionReference;
            /// <summary>
            /// Unlike the other kinds here, the object may be absent: ValueNone when the function
            /// was resolved with no receiver. The graph then has no object to attach it to.
            /// </summary>
            public override FSharpValueOption<int> TryObjectSymbol => receiver;
            /// <summary>
            /// " on N" is appended only when a receiver is present.
            /// </summary>
            public override string ToString() => $"BuiltIn {item.TypeId}.{item.Name}" + (receiver.IsSome ? $" on {receiver.Value}" : "");
        }

        [Serializable]
        public sealed class DatabaseTriggerEventDeclarationReference(DatabaseTriggerEvent item1, FSharpOption<Identifier> field, int symbol) : DeclarationReference
        {
            internal readonly DatabaseTriggerEvent item1 = item1;
            internal readonly FSharpOption<Identifier> _field = field;
            internal readonly int _symbol = symbol;
            public DatabaseTriggerEvent Item1 => item1;
            public FSharpOption<Identifier> @field => _field;
            public int symbol => _symbol;
            public override int Tag => Tags.DatabaseTriggerEventDeclarationReference;
            public override FSharpValueOption<int> TryObjectSymbol => FSharpValueOption<int>.NewValueSome(_symbol);
            /// <summary>
            /// A None field is null and prints nothing. Table 12's modify event prints as
            /// "OnAfterModify of 12", and its validate event for field Amount as "OnAfterValidate
            /// Amount of 12".
            /// </summary>
            public override string ToString() => $"{item1}{(_field is null ? "" : " " + _field.Value.Name)} of {_symbol}";
        }

        [Serializable]
        public sealed class PageTriggerEventDeclarationReference(PageTriggerEvent item1, FSharpOption<Identifier> field, int symbol) : DeclarationReference
        {
            internal readonly PageTriggerEvent item1 = item1;
            internal readonly FSharpOption<Identifier> _field = field;
            internal readonly int _symbol = symbol;
            public PageTriggerEvent Item1 => item1;
            public FSharpOption<Identifier> @field => _field;
            public int symbol => _symbol;
            public override int Tag => Tags.PageTriggerEventDeclarationReference;
            public override FSharpValueOption<int> TryObjectSymbol => FSharpValueOption<int>.NewValueSome(_symbol);
            /// <summary>
            /// Same format as the database events: "OnOpenPage of 30" for page 30 with no field.
            /// </summary>
            public override string ToString() => $"{item1}{(_field is null ? "" : " " + _field.Value.Name)} of {_symbol}";
        }
    }

    /// How an external object is used (nothing is recorded yet).
    [Serializable]
    public sealed class ObjectUsageMetadata;

    /// Where a graph node's code is: a position in its object's file, or an object of another module.
    [Serializable]
    public abstract class Link
    {
        /// <summary>
        /// ObjectCodeLineLink has no New factory here; WithObject makes it from a CodeLineLink.
        /// </summary>
        public static class Tags { public const int CodeLineLink = 0; public const int ObjectCodeLineLink = 1; public const int ExternalObjectLink = 2; }
        public abstract int Tag { get; }
        public static Link NewCodeLineLink(int item) => new CodeLineLink(item);
        public static Link NewExternalObjectLink(QualifiedObjectReference item1, FSharpValueOption<ObjectUsageMetadata> item2) => new ExternalObjectLink(item1, item2);

        /// The same place, in the file of an object.
        public Link WithObject(QualifiedObjectReference qoref) => this switch
        {
            CodeLineLink c => new ObjectCodeLineLink(qoref, c.item),
            ObjectCodeLineLink o => new ObjectCodeLineLink(qoref, o.item2),
            _ => this,
        };

        [Serializable]
        public sealed class CodeLineLink(int item) : Link { internal readonly int item = item; public int Item => item; public override int Tag => Tags.CodeLineLink; }

        [Serializable]
        public sealed class ObjectCodeLineLink(QualifiedObjectReference item1, int item2) : Link
        {
            internal readonly QualifiedObjectReference item1 = item1;
            internal readonly int item2 = item2;
            public QualifiedObjectReference Item1 => item1;
            public int Item2 => item2;
            public override int Tag => Tags.ObjectCodeLineLink;
        }

        [Serializable]
        public sealed class ExternalObjectLink(QualifiedObjectReference item1, FSharpValueOption<ObjectUsageMetadata> item2) : Link
        {
            internal readonly QualifiedObjectReference item1 = item1;
            internal readonly FSharpValueOption<ObjectUsageMetadata> item2 = item2;
            public QualifiedObjectReference Item1 => item1;
            public FSharpValueOption<ObjectUsageMetadata> Item2 => item2;
            public override int Tag => Tags.ExternalObjectLink;
        }
    }

    /// The names in the procedure and trigger bodies of an object (its symbol in the index), and the events its subscribers
    /// subscribe to, each with its declaration, in source order: by AL's scoping, locals, parameters and return value, then
    /// the object's globals and procedures (and, for tables, its fields and keys, for pages those of its source table), then
    /// Rec, xRec and CurrPage, built-in functions and objects by name; members after a dot are looked up in the object the
    /// value before it is of (a record's table and its extensions, a codeunit, a page...).
    public static ImmutableArray<SemanticReference> resolveNames(WorkspaceSymbolIndex symbols, int symbol, AlObject alObject) =>
        new NameResolver(symbols, symbol, alObject).Resolve();

    /// The object that a reference in the code of an object names: one that the object's module declares, else one that a
    /// module it depends on declares, else the one object of the workspace.
    public static FSharpValueOption<int> tryResolveObject(WorkspaceSymbolIndex symbols, int symbol, ObjectReference reference) =>
        NameResolver.ResolveObject(symbols, symbol, reference.Type, reference.Reference) is var found and >= 0
            ? FSharpValueOption<int>.NewValueSome(found) : FSharpValueOption<int>.ValueNone;
}
