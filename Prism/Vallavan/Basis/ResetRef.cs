/*
 * Holds one class reference that can be cleared, and throws a descriptive
 * InvalidOperationException when Value is read while it is null. Of is the public way to create
 * one, since the constructor is internal. Value reads the reference, Reset clears it, and
 * ClearOnDispose hands the holder to a ResetRefHelpers disposer. Equality, hashing and ordering
 * are structural over the stored reference using F# generic comparison, so two holders are equal
 * when their values are, even if they are distinct holders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using App.SuspendableEvents;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis
{
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    [DebuggerDisplay("{DebuggerDisplay}")]
    [Serializable]
    public sealed class ResetRef<T> : IEquatable<ResetRef<T>>, IComparable<ResetRef<T>>, IComparable, IStructuralComparable, IStructuralEquatable where T : class
    {
        /// <summary>
        /// Pretty-printed name of T, built once per closed type and used in Value's error message.
        /// </summary>
        internal static string typeName;

        internal static int staticInitCheck;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal T storedValue;

        /// <summary>
        /// Accessor over storedValue. Value and Reset go through it, while the comparison and
        /// equality members read the field directly.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal T temp
        {
            [DebuggerNonUserCode]
            get
            {
                return storedValue;
            }

            [DebuggerNonUserCode]
            set
            {
                storedValue = value;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ResetRef<>))]
        internal ResetRef(T temp)
        {
            storedValue = temp;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ResetRef<T>, string>, Unit, string, string, ResetRef<T>>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null argument sorts below this holder (result 1); otherwise the stored values are
        /// compared with F#'s generic comparer. The this-is-null branches are not reached from an
        /// ordinary instance call.
        /// </summary>
        public int CompareTo(ResetRef<T> obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    IComparer gcomparer = LanguagePrimitives.GenericComparer;
                    T tag = storedValue;
                    T tag2 = obj.storedValue;
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(gcomparer, tag, tag2);
                }

                return 1;
            }

            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException for another type, while a null argument becomes
        /// null and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((ResetRef<T>) obj);
        }

        /// <summary>
        /// Same ordering as CompareTo(ResetRef), but it uses the caller's comparer for the stored
        /// values.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            ResetRef<T> that = (ResetRef<T>) obj;
            if (this != null)
            {
                if (that != null)
                {
                    T tag = storedValue;
                    T tag2 = that.storedValue;
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, tag, tag2);
                }

                return 1;
            }

            if (that != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// output starts at 0, so both shift terms add 0. The result is therefore the fixed
        /// constant plus the stored value's hash under comp, wrapping on overflow because of
        /// unchecked.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int output = 0;
                int arg = unchecked((int) 2654435769L);
                T tag = storedValue;
                output = unchecked(arg + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<T>(comp, tag) + ((output << 6) + (output >> 2))));
                return output;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Returns false for a null argument; otherwise the stored values are compared with comp.
        /// </summary>
        public bool Equals(ResetRef<T> obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    T tag = storedValue;
                    T tag2 = obj.storedValue;
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, tag, tag2);
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// Arguments that are null or not a ResetRef give false without calling comp.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            ResetRef<T> that = obj as ResetRef<T>;
            if (that != null)
            {
                return Equals(that, comp);
            }

            return false;
        }

        static ResetRef()
        {
            typeName = TypeNameHelper.prettyPrintType(typeof(T));
            staticInitCheck = 0;
        }

        /// <summary>
        /// Accepts null, which gives an empty holder whose Value throws.
        /// </summary>
        public static ResetRef<T> Of(T value)
        {
            return new ResetRef<T>(value);
        }

        /// <summary>
        /// Shows the value's ToString, or the text null for an empty holder, so inspecting an empty
        /// holder does not hit Value's exception.
        /// </summary>
        public string DebuggerDisplay
        {
            get
            {
                T result = storedValue;
                if (result is not null)
                {
                    return result.ToString();
                }

                return "null";
            }
        }

        /// <summary>
        /// Returns the value when it is set. When empty it throws with the message "ResetRef[",
        /// then the pretty-printed T, then "] is null".
        /// </summary>
        public T Value
        {
            get
            {
                T result = temp;
                if (result is not null)
                {
                    return result;
                }
                string obj = "ResetRef[";
                if (staticInitCheck < 0)
                {
                    LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                }

                string msg = string.Concat(obj, typeName, "] is null");
                throw new InvalidOperationException(msg);
            }
        }

        /// <summary>
        /// Sets the reference to null, after which Value throws and DebuggerDisplay shows null.
        /// </summary>
        public void Reset()
        {
            this.temp = default;
        }

        /// <summary>
        /// Each call creates a separate ResetRefHelpers disposer holding this instance.
        /// </summary>
        public IDisposable ClearOnDispose()
        {
            return new ResetRefHelpers.ResetRefDisposer<T>(this);
        }

        /// <summary>
        /// Uses F# equivalence-relation equality on the stored values; a null argument gives false.
        /// </summary>
        public bool Equals(ResetRef<T> obj)
        {
            if (this != null)
            {
                if (obj is not null)
                {
                    T tag = storedValue;
                    T tag2 = obj.storedValue;
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(tag, tag2);
                }

                return false;
            }

            return obj == null;
        }

        public sealed override bool Equals(object obj)
        {
            ResetRef<T> that = obj as ResetRef<T>;
            if (that != null)
            {
                return Equals(that);
            }

            return false;
        }
    }
}
