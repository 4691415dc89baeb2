/*
 * Holds the dispatch tables for page events as one immutable value: thirteen frozen dictionaries,
 * each mapping a key to an int, set once by the constructor and exposed through read-only
 * properties. The first seven tables use int keys, the next four use DeclarationNameDispatchKey,
 * and the last two use PageEvent and PageFieldEvent. Equality and hashing follow F# structural
 * rules. Each equality overload compares some fields inline and passes the rest to
 * DispatchIndexHashing, and hashing is delegated there entirely. ToString prints the record with
 * F# structured formatting.
 */
namespace Vallavan.Graph;

using System;
using System.Collections;
using System.Collections.Frozen;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using DispatchSupport;
using Microsoft.FSharp.Core;

/// Dispatch index mapping page events to method indices.
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PageDispatchIndex : IEquatable<PageDispatchIndex>, System.Collections.IStructuralEquatable
{
    /// <summary>
    /// These backing fields are hidden from the debugger, so only the matching properties appear in
    /// watch windows. They are internal, which lets the equality methods read another instance's
    /// fields directly.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<int, int> runEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<int, int> closePageEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<int, int> insertRecordEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<int, int> modifyRecordEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<int, int> deleteRecordEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<int, int> newRecordEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<int, int> afterGetRecordEntries;
    /// <summary>
    /// From here on the keys change from plain int to DeclarationNameDispatchKey, and later to
    /// PageEvent and PageFieldEvent. Every value type stays int.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<DeclarationNameDispatchKey, int> fieldLookupEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<DeclarationNameDispatchKey, int> fieldDrillDownEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<DeclarationNameDispatchKey, int> fieldValidationEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<DeclarationNameDispatchKey, int> actionEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<PageEvent, int> eventEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<PageFieldEvent, int> fieldEventEntries;

    /// <summary>
    /// The Field mapping number, from 0 to 12, gives this property's position among the record's
    /// fields. F# reflection and the %+A printing in ToString follow that order, so renumbering
    /// changes how the value is listed.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public FrozenDictionary<int, int> Run
    {
        // Marked as non-user code, so the debugger steps over this getter instead of stopping in
        // it.
        [DebuggerNonUserCode]
        get
        {
            return this.runEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FrozenDictionary<int, int> ClosePage
    {
        [DebuggerNonUserCode]
        get
        {
            return this.closePageEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FrozenDictionary<int, int> InsertRecord
    {
        [DebuggerNonUserCode]
        get
        {
            return this.insertRecordEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FrozenDictionary<int, int> ModifyRecord
    {
        [DebuggerNonUserCode]
        get
        {
            return this.modifyRecordEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FrozenDictionary<int, int> DeleteRecord
    {
        [DebuggerNonUserCode]
        get
        {
            return this.deleteRecordEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FrozenDictionary<int, int> NewRecord
    {
        [DebuggerNonUserCode]
        get
        {
            return this.newRecordEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FrozenDictionary<int, int> AfterGetRecord
    {
        [DebuggerNonUserCode]
        get
        {
            return this.afterGetRecordEntries;
        }
    }

    /// <summary>
    /// This is the first of the four tables keyed by DeclarationNameDispatchKey, at positions 7 to
    /// 10.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FrozenDictionary<DeclarationNameDispatchKey, int> FieldLookup
    {
        [DebuggerNonUserCode]
        get
        {
            return this.fieldLookupEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public FrozenDictionary<DeclarationNameDispatchKey, int> FieldDrillDown
    {
        [DebuggerNonUserCode]
        get
        {
            return this.fieldDrillDownEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public FrozenDictionary<DeclarationNameDispatchKey, int> FieldValidation
    {
        [DebuggerNonUserCode]
        get
        {
            return this.fieldValidationEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public FrozenDictionary<DeclarationNameDispatchKey, int> Action
    {
        [DebuggerNonUserCode]
        get
        {
            return this.actionEntries;
        }
    }

    /// <summary>
    /// Positions 11 and 12 hold the tables keyed by PageEvent and PageFieldEvent, the last two
    /// constructor arguments.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public FrozenDictionary<PageEvent, int> Event
    {
        [DebuggerNonUserCode]
        get
        {
            return this.eventEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public FrozenDictionary<PageFieldEvent, int> FieldEvent
    {
        [DebuggerNonUserCode]
        get
        {
            return this.fieldEventEntries;
        }
    }

    /// <summary>
    /// The dynamic dependency keeps every field and property of this type when the constructor
    /// survives trimming. Reflection-based printing and equality helpers can then still find them.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PageDispatchIndex))]
    public PageDispatchIndex(FrozenDictionary<int, int> run,
                             FrozenDictionary<int, int> closePage,
                             FrozenDictionary<int, int> insertRecord,
                             FrozenDictionary<int, int> modifyRecord,
                             FrozenDictionary<int, int> deleteRecord,
                             FrozenDictionary<int, int> newRecord,
                             FrozenDictionary<int, int> afterGetRecord,
                             FrozenDictionary<DeclarationNameDispatchKey, int> fieldLookup,
                             FrozenDictionary<DeclarationNameDispatchKey, int> fieldDrillDown,
                             FrozenDictionary<DeclarationNameDispatchKey, int> fieldValidation,
                             FrozenDictionary<DeclarationNameDispatchKey, int> action,
                             FrozenDictionary<PageEvent, int> @event,
                             FrozenDictionary<PageFieldEvent, int> fieldEvent)
    {
        // Each argument is stored as given, with no null check and no copy. A property therefore
        // returns exactly what was passed, null included. Since frozen dictionaries are read-only,
        // the contents cannot change after construction.
        this.runEntries = run;
        this.closePageEntries = closePage;
        this.insertRecordEntries = insertRecord;
        this.modifyRecordEntries = modifyRecord;
        this.deleteRecordEntries = deleteRecord;
        this.newRecordEntries = newRecord;
        this.afterGetRecordEntries = afterGetRecord;
        this.fieldLookupEntries = fieldLookup;
        this.fieldDrillDownEntries = fieldDrillDown;
        this.fieldValidationEntries = fieldValidation;
        this.actionEntries = action;
        this.eventEntries = @event;
        this.fieldEventEntries = fieldEvent;
    }

    public override string ToString()
    {
        // %+A is F#'s structured format, which walks the record's members by reflection to build
        // the text.
        var format = new PrintfFormat<FSharpFunc<PageDispatchIndex, string>, Unit, string, string, PageDispatchIndex>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PageDispatchIndex, string>>(format).Invoke(this);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // All hashing is delegated to DispatchIndexHashing, which receives the comparer and this
        // instance. The third argument is null.
        return DispatchIndexHashing.ComputePageDispatchHash(comp, this, null);
    }

    public override int GetHashCode()
    {
        // The parameterless hash uses F#'s generic equality comparer, so it matches
        // GetHashCode(comp) called with that same comparer.
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(PageDispatchIndex obj, IEqualityComparer comp)
    {
        // A null argument is never equal, so the helper is never called with a null instance.
        if (obj == null)
        {
            return false;
        }

        // The && chain short-circuits. The first of the five directly compared tables that differs
        // returns false before DispatchIndexHashing is called. The tables from NewRecord onward
        // are not compared in this expression and are left to PageDispatchIndexEquals, with the
        // same comparer.
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.runEntries, obj.runEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.closePageEntries, obj.closePageEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.insertRecordEntries, obj.insertRecordEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.modifyRecordEntries, obj.modifyRecordEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.deleteRecordEntries, obj.deleteRecordEntries)
            && DispatchIndexHashing.PageDispatchIndexEquals(this, obj, comp, null);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // Any other type, and null, yields false. A PageDispatchIndex is routed to the typed
        // overload with the same comparer.
        if (obj is PageDispatchIndex a)
        {
            return this.Equals(a, comp);
        }
        return false;
    }

    /// <summary>
    /// This is the IEquatable overload. It uses F#'s ER equality without a caller-supplied
    /// comparer, unlike the comparer-based overload above.
    /// </summary>
    public bool Equals(PageDispatchIndex obj)
    {
        if (obj == null)
        {
            return false;
        }

        // Only Run, ClosePage and InsertRecord are compared directly here, which is three fields
        // rather than the five in the comparer overload. The remaining tables are left to
        // PageDispatchIndexEqualsEr, which is reached only if these three match.
        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.runEntries, obj.runEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.closePageEntries, obj.closePageEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.insertRecordEntries, obj.insertRecordEntries)
            && DispatchIndexHashing.PageDispatchIndexEqualsEr(this, obj, null);
    }

    public override bool Equals(object obj)
    {
        if (obj is PageDispatchIndex a)
        {
            // A matching type goes to the typed IEquatable overload. Anything else, null included,
            // is unequal.
            return this.Equals(a);
        }
        return false;
    }
}
