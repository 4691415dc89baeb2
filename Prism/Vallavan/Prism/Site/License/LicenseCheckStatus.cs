/*
 * Models the result of a license check as one of three cases, Ok, Suspicious or Blacklisted, each
 * holding an optional string. The abstract base supplies factory methods, Is tests and a Tag found
 * by type test: Ok is 0, Suspicious is 1 and Blacklisted is 2. CaseItem reads the payload from
 * whichever case an instance is, and Text turns that payload into a string or null. Equality,
 * hashing and ordering all check Tag first and then the payload, so two values match only when
 * both the case and the text match. The internal constructor keeps subclasses inside this
 * assembly.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace Vallavan.Prism.Site.License
{
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class LicenseCheckStatus : IEquatable<LicenseCheckStatus>, IStructuralEquatable, IComparable<LicenseCheckStatus>, IComparable, IStructuralComparable
    {
        internal LicenseCheckStatus()
        {
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static LicenseCheckStatus NewOk(FSharpValueOption<string> item)
        {
            return new Ok(item);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOk
        {
            get { return this is Ok; }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static LicenseCheckStatus NewSuspicious(FSharpValueOption<string> item)
        {
            return new Suspicious(item);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSuspicious
        {
            get { return this is Suspicious; }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static LicenseCheckStatus NewBlacklisted(FSharpValueOption<string> item)
        {
            return new Blacklisted(item);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsBlacklisted
        {
            get { return this is Blacklisted; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            get
            {
                if (this is Blacklisted)
                {
                    return 2;
                }
                if (this is Suspicious)
                {
                    return 1;
                }
                // Anything that is neither Blacklisted nor Suspicious falls through to 0, so Ok
                // gets its tag by elimination.
                return 0;
            }
        }

        private FSharpValueOption<string> CaseItem
        {
            get
            {
                if (this is Suspicious suspicious)
                {
                    return suspicious.item;
                }
                if (this is Blacklisted blacklisted)
                {
                    return blacklisted.item;
                }
                // The cast treats the remaining case as Ok, so any other subtype reaching this
                // line throws InvalidCastException.
                return ((Ok)this).item;
            }
        }

        internal object __DebugDisplay()
        {
            // Renders the value with F# structured printing so the debugger shows the case name
            // and its payload rather than the type name.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LicenseCheckStatus, string>>(
                new PrintfFormat<FSharpFunc<LicenseCheckStatus, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LicenseCheckStatus, string>>(
                new PrintfFormat<FSharpFunc<LicenseCheckStatus, string>, Unit, string, string, LicenseCheckStatus>("%+A")).Invoke(this);
        }

        public int CompareTo(LicenseCheckStatus obj)
        {
            if (obj == null)
            {
                // A null argument sorts below every instance.
                return 1;
            }
            int thisTag = Tag;
            int objTag = obj.Tag;
            if (thisTag != objTag)
            {
                // Different cases are ordered by tag alone, whatever their text. For example, Ok
                // compared with Blacklisted gives 0 - 2 = -2.
                return thisTag - objTag;
            }
            // Within one case the payloads are compared with F# generic comparison. ValueNone
            // sorts before any ValueSome, and two texts compare ordinally as strings.
            return CaseItem.CompareTo((object)obj.CaseItem, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            // A non-null object of another type makes this cast throw InvalidCastException, while
            // null passes through and yields 1.
            return CompareTo((LicenseCheckStatus)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The comparer passed in as comp is used for the payload comparison, so callers can
            // control how the texts are ordered.
            LicenseCheckStatus other = (LicenseCheckStatus)obj;
            if (other == null)
            {
                return 1;
            }
            int thisTag = Tag;
            int otherTag = other.Tag;
            if (thisTag != otherTag)
            {
                return thisTag - otherTag;
            }
            return CaseItem.CompareTo((object)other.CaseItem, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int n = Tag;
            // The tag is folded in as (n << 6) + (n >> 2) and added to the payload hash and a
            // fixed constant. For example, Suspicious (n = 1) adds 64 and Blacklisted (n = 2) adds
            // 128. Unchecked lets the sum wrap instead of throwing.
            return unchecked(-1640531527 + (CaseItem.GetHashCode(comp) + ((n << 6) + (n >> 2))));
        }

        public sealed override int GetHashCode()
        {
            // Uses the same generic comparer that drives Equals(object), so equal values produce
            // equal hashes.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(LicenseCheckStatus obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            if (Tag != obj.Tag)
            {
                return false;
            }
            return CaseItem.Equals((object)obj.CaseItem, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The as cast yields null for unrelated types, so those compare unequal instead of
            // throwing.
            LicenseCheckStatus other = obj as LicenseCheckStatus;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public string Text
        {
            get
            {
                // ValueNone returns null, and so does ValueSome holding null, so Text cannot tell
                // those two apart.
                FSharpValueOption<string> item = CaseItem;
                if (item.IsSome)
                {
                    return item.Value;
                }
                return null;
            }
        }

        public bool Equals(LicenseCheckStatus obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (Tag != obj.Tag)
            {
                return false;
            }
            // Compares the optional strings with F# structural equality. ValueNone equals only
            // ValueNone, and texts must match character for character.
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpValueOption<string>>(CaseItem, obj.CaseItem);
        }

        public sealed override bool Equals(object obj)
        {
            LicenseCheckStatus other = obj as LicenseCheckStatus;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        // Case: Ok
        [Serializable]
        [DebuggerTypeProxy(typeof(OkDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Ok : LicenseCheckStatus
        {
            /// <summary>
            /// Set once by the constructor and read by CaseItem and the debug view. Being readonly,
            /// the value that equality and hashing depend on cannot change after construction.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpValueOption<string> item;

            internal Ok(FSharpValueOption<string> item)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public FSharpValueOption<string> Item
            {
                get { return item; }
            }
        }

        // Case: Suspicious
        [Serializable]
        [DebuggerTypeProxy(typeof(SuspiciousDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Suspicious : LicenseCheckStatus
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpValueOption<string> item;

            internal Suspicious(FSharpValueOption<string> item)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public FSharpValueOption<string> Item
            {
                get { return item; }
            }
        }

        // Case: Blacklisted
        [Serializable]
        [DebuggerTypeProxy(typeof(BlacklistedDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Blacklisted : LicenseCheckStatus
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpValueOption<string> item;

            internal Blacklisted(FSharpValueOption<string> item)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            public FSharpValueOption<string> Item
            {
                get { return item; }
            }
        }

        /// <summary>
        /// Hands the debugger a view that exposes Item, because the stored field is marked never
        /// browsable and would otherwise stay hidden.
        /// </summary>
        internal class OkDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Ok _obj;

            public OkDebugView(Ok obj)
            {
                _obj = obj;
            }

            public FSharpValueOption<string> Item
            {
                get { return _obj.item; }
            }
        }

        /// <summary>
        /// Gives the debugger the same Item view for the Suspicious case.
        /// </summary>
        internal class SuspiciousDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Suspicious _obj;

            public SuspiciousDebugView(Suspicious obj)
            {
                _obj = obj;
            }

            public FSharpValueOption<string> Item
            {
                get { return _obj.item; }
            }
        }

        /// <summary>
        /// Gives the debugger the same Item view for the Blacklisted case.
        /// </summary>
        internal class BlacklistedDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Blacklisted _obj;

            public BlacklistedDebugView(Blacklisted obj)
            {
                _obj = obj;
            }

            public FSharpValueOption<string> Item
            {
                get { return _obj.item; }
            }
        }
    }
}
