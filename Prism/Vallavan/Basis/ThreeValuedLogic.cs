/*
 * Represents a three-state truth value, True, False or Undefined, as a struct holding one int tag:
 * 0, 1 or 2. The static case properties and OfBool build values, and the Is properties and
 * MayBeTrue test them. Equality, hashing and ordering all work on the tag alone. Because
 * default(ThreeValuedLogic) has tag 0, an uninitialized value reads as True.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1, CharSet = CharSet.Auto)]
    [RequireQualifiedAccess]
    [Struct]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public readonly struct ThreeValuedLogic : IEquatable<ThreeValuedLogic>, IComparable<ThreeValuedLogic>, IComparable, IStructuralComparable, IStructuralEquatable
    {
        /// <summary>
        /// The only state; every comparison, hash and equality member reads it directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static ThreeValuedLogic True
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get
            {
                return new ThreeValuedLogic(0);
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsTrue
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 0;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static ThreeValuedLogic False
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get
            {
                return new ThreeValuedLogic(1);
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFalse
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 1;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static ThreeValuedLogic Undefined
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            get
            {
                return new ThreeValuedLogic(2);
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUndefined
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 2;
            }
        }

        /// <summary>
        /// Internal, so code outside the assembly gets values from True, False, Undefined, OfBool
        /// or default and cannot pass an arbitrary tag.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ThreeValuedLogic))]
        [DebuggerNonUserCode]
        internal ThreeValuedLogic(int _tag)
        {
            this._tag = _tag;
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag;
            }
        }

        /// <summary>
        /// Debugger text produced with F#'s %A structured formatting, as referenced by the
        /// DebuggerDisplay attribute.
        /// </summary>
        [DebuggerNonUserCode]
        [SpecialName]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ThreeValuedLogic, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ThreeValuedLogic, string>, Unit, string, string, ThreeValuedLogic>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by tag difference, so True &lt; False &lt; Undefined. For example,
        /// True.CompareTo(Undefined) is 0 - 2 = -2, so callers should test only the sign.
        /// </summary>
        public int CompareTo(ThreeValuedLogic obj)
        {
            int b = obj._tag;
            if (_tag == b)
            {
                return 0;
            }

            return _tag - b;
        }

        /// <summary>
        /// Unboxing throws NullReferenceException for null and InvalidCastException for another
        /// type.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((ThreeValuedLogic) obj);
        }

        /// <summary>
        /// The comparer is not used; the tags are compared exactly as in CompareTo.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            ThreeValuedLogic that = (ThreeValuedLogic) obj;
            int b = that._tag;
            if (_tag == b)
            {
                return 0;
            }

            return _tag - b;
        }

        /// <summary>
        /// The tag itself is the hash, so the result is 0, 1 or 2, and comp is ignored.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return _tag;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// comp is ignored; equal tags mean equal values.
        /// </summary>
        public bool Equals(ThreeValuedLogic obj, IEqualityComparer comp)
        {
            int b = obj._tag;
            return _tag == b;
        }

        /// <summary>
        /// Arguments that are null or not a ThreeValuedLogic give false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (obj is ThreeValuedLogic)
            {
                ThreeValuedLogic a = (ThreeValuedLogic) obj;
                return Equals(a, comp);
            }

            return false;
        }

        /// <summary>
        /// True for True and Undefined and false only for False, so an unknown value counts as
        /// possibly true.
        /// </summary>
        public bool MayBeTrue
        {
            get
            {
                switch (Tag)
                {
                    case 0:
                    case 2:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public static ThreeValuedLogic OfBool(bool b)
        {
            if (b)
            {
                return ThreeValuedLogic.True;
            }
            return ThreeValuedLogic.False;
        }

        /// <summary>
        /// A null option, which is how F# represents None, maps to Undefined. Some true maps to
        /// True and Some false maps to False.
        /// </summary>
        public static ThreeValuedLogic OfBool(FSharpOption<bool> bOpt)
        {
            if (bOpt is not null)
            {
                if (bOpt.Value)
                {
                    return ThreeValuedLogic.True;
                }

                return ThreeValuedLogic.False;
            }

            return ThreeValuedLogic.Undefined;
        }

        /// <summary>
        /// Same tag test as the comparer overload, without a comparer.
        /// </summary>
        public bool Equals(ThreeValuedLogic obj)
        {
            int b = obj._tag;
            return _tag == b;
        }

        public override bool Equals(object obj)
        {
            if (obj is ThreeValuedLogic)
            {
                return Equals((ThreeValuedLogic) obj);
            }

            return false;
        }
    }
}
