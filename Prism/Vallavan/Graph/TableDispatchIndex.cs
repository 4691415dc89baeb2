/*
 * Holds the dispatch tables for table events as one immutable value: seven frozen dictionaries
 * mapping keys to ints, set once by the constructor and exposed through read-only properties.
 * Three tables use int keys, and the others use TableManipulationDispatch, TableFieldDispatch,
 * TableEvent and TableFieldEvent. Both equality overloads compare all seven tables inline in field
 * order and stop at the first difference. Hashing alone is delegated to DispatchIndexHashing.
 * ToString uses F# structured formatting.
 */
namespace Vallavan.Graph;

using System;
using System.Collections;
using System.Collections.Frozen;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using DispatchSupport;
using Microsoft.FSharp.Core;

/// Dispatch index mapping table events to method indices.
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class TableDispatchIndex : IEquatable<TableDispatchIndex>, System.Collections.IStructuralEquatable
{
    /// <summary>
    /// These backing fields are hidden from the debugger so that only the properties show. They are
    /// internal, so the equality methods can read the other instance's fields directly.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<int, int> initEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<int, int> readEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<int, int> renameEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<TableManipulationDispatch, int> manipulationEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<TableFieldDispatch, int> fieldValidationEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<TableEvent, int> eventEntries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FrozenDictionary<TableFieldEvent, int> fieldEventEntries;

    /// <summary>
    /// Field positions 0 to 6 fix the record's field order, which F# reflection and the %+A output
    /// in ToString follow.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public FrozenDictionary<int, int> Init
    {
        // The debugger steps over this getter because it is marked as non-user code.
        [DebuggerNonUserCode]
        get
        {
            return this.initEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FrozenDictionary<int, int> Read
    {
        [DebuggerNonUserCode]
        get
        {
            return this.readEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FrozenDictionary<int, int> Rename
    {
        [DebuggerNonUserCode]
        get
        {
            return this.renameEntries;
        }
    }

    /// <summary>
    /// The key types change here from int to TableManipulationDispatch, then to TableFieldDispatch,
    /// TableEvent and TableFieldEvent at positions 4 to 6.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FrozenDictionary<TableManipulationDispatch, int> Manipulation
    {
        [DebuggerNonUserCode]
        get
        {
            return this.manipulationEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FrozenDictionary<TableFieldDispatch, int> FieldValidation
    {
        [DebuggerNonUserCode]
        get
        {
            return this.fieldValidationEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FrozenDictionary<TableEvent, int> Event
    {
        [DebuggerNonUserCode]
        get
        {
            return this.eventEntries;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FrozenDictionary<TableFieldEvent, int> FieldEvent
    {
        [DebuggerNonUserCode]
        get
        {
            return this.fieldEventEntries;
        }
    }

    /// <summary>
    /// Keeps all fields and properties of this type through trimming whenever the constructor is
    /// kept, so reflection-based printing still finds them.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TableDispatchIndex))]
    public TableDispatchIndex(FrozenDictionary<int, int> init,
                              FrozenDictionary<int, int> read,
                              FrozenDictionary<int, int> rename,
                              FrozenDictionary<TableManipulationDispatch, int> manipulation,
                              FrozenDictionary<TableFieldDispatch, int> fieldValidation,
                              FrozenDictionary<TableEvent, int> @event,
                              FrozenDictionary<TableFieldEvent, int> fieldEvent)
    {
        // Arguments are stored unchecked and uncopied, so null is accepted and returned as is by
        // the matching property.
        this.initEntries = init;
        this.readEntries = read;
        this.renameEntries = rename;
        this.manipulationEntries = manipulation;
        this.fieldValidationEntries = fieldValidation;
        this.eventEntries = @event;
        this.fieldEventEntries = fieldEvent;
    }

    public override string ToString()
    {
        // The %+A format builds the text by reflecting over the record's members in their mapped
        // field order.
        var format = new PrintfFormat<FSharpFunc<TableDispatchIndex, string>, Unit, string, string, TableDispatchIndex>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TableDispatchIndex, string>>(format).Invoke(this);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // The hash comes entirely from DispatchIndexHashing, given the comparer, this instance and
        // a null third argument.
        return DispatchIndexHashing.ComputeTableDispatchHash(comp, this, null);
    }

    public override int GetHashCode()
    {
        // Uses F#'s generic equality comparer, so the result equals GetHashCode(comp) with that
        // comparer.
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(TableDispatchIndex obj, IEqualityComparer comp)
    {
        // A null argument is never equal.
        if (obj == null)
        {
            return false;
        }

        // All seven tables are compared here with the supplied comparer, in field order. The first
        // mismatch ends the chain with false. For example, if Init and Read match but Rename
        // differs, the last four comparisons never run.
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.initEntries, obj.initEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.readEntries, obj.readEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.renameEntries, obj.renameEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.manipulationEntries, obj.manipulationEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.fieldValidationEntries, obj.fieldValidationEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.eventEntries, obj.eventEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.fieldEventEntries, obj.fieldEventEntries);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // A type test sends a TableDispatchIndex to the typed overload. Any other object, or null,
        // returns false.
        if (obj is TableDispatchIndex a)
        {
            return this.Equals(a, comp);
        }
        return false;
    }

    public bool Equals(TableDispatchIndex obj)
    {
        if (obj == null)
        {
            return false;
        }

        // This IEquatable overload applies F#'s ER equality to the same seven tables in the same
        // short-circuit order, without a caller-supplied comparer.
        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.initEntries, obj.initEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.readEntries, obj.readEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.renameEntries, obj.renameEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.manipulationEntries, obj.manipulationEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.fieldValidationEntries, obj.fieldValidationEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.eventEntries, obj.eventEntries)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.fieldEventEntries, obj.fieldEventEntries);
    }

    public override bool Equals(object obj)
    {
        if (obj is TableDispatchIndex a)
        {
            // Only a TableDispatchIndex can be equal. Null and other types fall through to false.
            return this.Equals(a);
        }
        return false;
    }
}
