/*
 * Defines small value types for table and event timing and table manipulations. TableTriggerTiming
 * and EventPublisherTiming are two-case tagged unions, Before with tag 0 and After with tag 1, and
 * have no equality or comparison. Each exposes its cases, tag tests, debugger and ToString
 * formatting, and an All list of both cases in Before, After order. TableManipulationDispatch is a
 * readonly record of a table id, a manipulation and a three-valued flag for whether the trigger
 * runs.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using Unit = Microsoft.FSharp.Core.Unit;

namespace Vallavan.Graph
{
    /// <summary>
    /// The whole value is the tag; Before and After build a new struct from it on every access.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1, CharSet = CharSet.Auto)]
    [Struct]
    [NoComparison]
    [NoEquality]
    [RequireQualifiedAccess]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public readonly struct TableTriggerTiming
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TableTriggerTiming Before
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get => new TableTriggerTiming(0);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsBefore => Tag == 0;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TableTriggerTiming After
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get => new TableTriggerTiming(1);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAfter => Tag == 1;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TableTriggerTiming))]
        [DebuggerNonUserCode]
        internal TableTriggerTiming(int _tag)
        {
            this._tag = _tag;
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => _tag;

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Debugger display uses "%+0.8A" formatting, while ToString uses plain "%+A".
            return PrintFormatToString<FSharpFunc<TableTriggerTiming, string>>(new PrintfFormat<
                FSharpFunc<TableTriggerTiming, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return PrintFormatToString<FSharpFunc<TableTriggerTiming, string>>(new PrintfFormat<
                FSharpFunc<TableTriggerTiming, string>, Unit, string, string, TableTriggerTiming>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A new two-element list is built on each read, always with Before first and After second.
        /// </summary>
        public static FSharpList<TableTriggerTiming> All =>
            FSharpList<TableTriggerTiming>.Cons(Before, FSharpList<TableTriggerTiming>.Cons(After, FSharpList<TableTriggerTiming>.Empty));
    }

    /// <summary>
    /// Same shape as TableTriggerTiming, kept as a separate type so values of the two cannot be
    /// mixed.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1, CharSet = CharSet.Auto)]
    [Struct]
    [NoComparison]
    [NoEquality]
    [RequireQualifiedAccess]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public readonly struct EventPublisherTiming
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static EventPublisherTiming Before
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get => new EventPublisherTiming(0);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsBefore => Tag == 0;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static EventPublisherTiming After
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get => new EventPublisherTiming(1);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAfter => Tag == 1;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(EventPublisherTiming))]
        [DebuggerNonUserCode]
        internal EventPublisherTiming(int _tag)
        {
            this._tag = _tag;
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => _tag;

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return PrintFormatToString<FSharpFunc<EventPublisherTiming, string>>(new PrintfFormat<
                FSharpFunc<EventPublisherTiming, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return PrintFormatToString<FSharpFunc<EventPublisherTiming, string>>(new PrintfFormat<
                FSharpFunc<EventPublisherTiming, string>, Unit, string, string, EventPublisherTiming>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Built again on each read, Before first, then After.
        /// </summary>
        public static FSharpList<EventPublisherTiming> All =>
            FSharpList<EventPublisherTiming>.Cons(Before, FSharpList<EventPublisherTiming>.Cons(After, FSharpList<EventPublisherTiming>.Empty));
    }

    /// <summary>
    /// Readonly record for one table manipulation; it has no equality or comparison, so callers
    /// compare its fields directly.
    /// </summary>
    [Serializable]
    [Struct]
    [NoComparison]
    [NoEquality]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public readonly struct TableManipulationDispatch
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int table;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly TableManipulation manipulation;

        /// <summary>
        /// Three-valued, so runTrigger can carry a third state beside true and false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ThreeValuedLogic runTrigger;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int Table
        {
            [DebuggerNonUserCode]
            get => table;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public TableManipulation Manipulation
        {
            [DebuggerNonUserCode]
            get => manipulation;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public ThreeValuedLogic RunTrigger
        {
            [DebuggerNonUserCode]
            get => runTrigger;
        }

        /// <summary>
        /// Stores the three arguments as given without checking them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TableManipulationDispatch))]
        public TableManipulationDispatch(
            int table,
            TableManipulation manipulation,
            ThreeValuedLogic runTrigger)
        {
            this.table = table;
            this.manipulation = manipulation;
            this.runTrigger = runTrigger;
        }

        public override string ToString()
        {
            // Formats all three fields with "%+A".
            return PrintFormatToString<FSharpFunc<TableManipulationDispatch, string>>(new PrintfFormat<
                FSharpFunc<TableManipulationDispatch, string>, Unit, string, string, TableManipulationDispatch>("%+A")).Invoke(this);
        }
    }
}
