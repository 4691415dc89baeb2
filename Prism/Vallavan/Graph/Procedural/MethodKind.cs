/*
 * Represents a two-valued kind, EventPublisher or EventSubscriber, as a readonly struct holding
 * only an integer tag, 0 or 1, which Tag exposes. Values come from the two static properties, and
 * the Is* properties test the tag. Every equality, hashing and ordering member works from the tag
 * alone, so any two values of the same case are interchangeable. Text output goes through F#
 * printf-style structured formatting rather than through the tag.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Vallavan.Graph.Procedural
{
    /// <summary>
    /// These attributes make the debugger show __DebugDisplay output and require F# callers to
    /// qualify the cases with the type name, as in MethodKind.EventPublisher.
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.RequireQualifiedAccessAttribute()]
    [global::System.Serializable()]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(SourceConstructFlags.SumType)]
    public readonly struct MethodKind : IEquatable<MethodKind>, global::System.Collections.IStructuralEquatable, IComparable<MethodKind>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Holds the case number: 0 for EventPublisher, 1 for EventSubscriber. default(MethodKind)
        /// leaves it at 0, so an uninitialised value equals EventPublisher.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Stores whatever int it is given without a range check; within this type only 0 and 1 are
        /// ever passed, by the two static properties.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MethodKind))]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        internal MethodKind(int _tag)
        {
            this._tag = _tag;
        }
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public int Tag
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return this._tag;
            }
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        internal object __DebugDisplay()
        {
            // Uses the %+0.8A structured format for the debugger view; ToString below uses plain
            // %+A.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MethodKind, string>>(new PrintfFormat<FSharpFunc<MethodKind, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MethodKind, string>>(new PrintfFormat<FSharpFunc<MethodKind, string>, Unit, string, string, MethodKind>("%+A")).Invoke(this);
        }

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public static MethodKind EventPublisher
        {
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(SourceConstructFlags.UnionCase, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                // Builds a new value on each call; because equality depends only on the tag,
                // values from separate calls compare equal.
                return new MethodKind(0);
            }
        }
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public bool IsEventPublisher
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return this.Tag == 0;
            }
        }
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public static MethodKind EventSubscriber
        {
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(SourceConstructFlags.UnionCase, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return new MethodKind(1);
            }
        }
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public bool IsEventSubscriber
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return this.Tag == 1;
            }
        }
        /// <summary>
        /// Orders by tag, so EventPublisher sorts before EventSubscriber. For example,
        /// EventSubscriber.CompareTo(EventPublisher) gives 1 - 0 = 1, and the reverse gives 0 - 1 =
        /// -1.
        /// </summary>
        public int CompareTo(MethodKind obj)
        {
            int index2 = obj._tag;

            if (this._tag == index2)
            {
                return 0;
            }
            else
            {
                return this._tag - index2;
            }
        }

        public int CompareTo(object obj)
        {
            // The unboxing cast throws when obj is null or not a MethodKind, whereas
            // Equals(object) returns false in those cases.
            return CompareTo((MethodKind)obj);
        }

        /// <summary>
        /// The comparer is never consulted because the tag is a plain int, so the result always
        /// matches CompareTo(MethodKind).
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            MethodKind other = (MethodKind)obj;
            int index2 = other._tag;

            if (this._tag == index2)
            {
                return 0;
            }
            else
            {
                return this._tag - index2;
            }
        }

        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            // The hash is the tag itself, 0 or 1. This keeps it consistent with Equals, which
            // compares tags only.
            return this._tag;
        }

        public override int GetHashCode()
        {
            // Routes through the structural overload with F#'s generic equality comparer, so both
            // hash paths give the same tag value.
            return ((global::System.Collections.IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(MethodKind obj, global::System.Collections.IEqualityComparer comp)
        {
            int index2 = obj._tag;

            return this._tag == index2;
        }

        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            // Boxed values of other types, and null, give false rather than an exception.
            if (obj is MethodKind)
            {
                MethodKind objTyped = (MethodKind)obj;
                return this.Equals(objTyped, comp);
            }
            else
            {
                return false;
            }
        }

        public bool Equals(MethodKind obj)
        {
            int index2 = obj._tag;

            return this._tag == index2;
        }

        public override bool Equals(object obj)
        {
            if (obj is MethodKind)
            {
                MethodKind objTyped = (MethodKind)obj;
                return this.Equals(objTyped);
            }
            else
            {
                return false;
            }
        }
    }
}
