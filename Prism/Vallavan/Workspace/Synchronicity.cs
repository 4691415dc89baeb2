/*
 * Two-valued marker for synchronous or asynchronous operation, with one shared instance per value.
 * Identity comes entirely from the integer tag, which drives equality, ordering and hashing.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;

namespace Vallavan.Workspace
{
    /// <summary>
    /// Represents synchronous or asynchronous operation.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public sealed class Synchronicity : IEquatable<Synchronicity>, IStructuralEquatable, IComparable<Synchronicity>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Shared instances: Synchronous has tag 0 and Asynchronous has tag 1.
        /// </summary>
        static readonly Synchronicity synchronous = new Synchronicity(0);
        static readonly Synchronicity asynchronous = new Synchronicity(1);

        readonly int tag;

        /// <summary>
        /// The constructor is internal, so code in this assembly can also create instances with
        /// other tags.
        /// </summary>
        internal Synchronicity(int tag)
        {
            this.tag = tag;
        }

        public static Synchronicity Synchronous => synchronous;
        public bool IsSynchronous => Tag == 0;
        public static Synchronicity Asynchronous => asynchronous;
        public bool IsAsynchronous => Tag == 1;
        public int Tag => tag;

        internal object __DebugDisplay() => ToString();

        /// <summary>
        /// Any tag other than 0 prints as "Asynchronous".
        /// </summary>
        public override string ToString() => IsSynchronous ? "Synchronous" : "Asynchronous";

        /// <summary>
        /// Null sorts below any instance; otherwise the tag difference puts Synchronous before
        /// Asynchronous, for example 0 - 1 = -1.
        /// </summary>
        public int CompareTo(Synchronicity obj)
        {
            if (obj == null) return 1;
            return tag - obj.tag;
        }

        /// <summary>
        /// A null argument casts to null and returns 1, while a non-Synchronicity argument throws
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((Synchronicity)obj);

        public int CompareTo(object obj, IComparer comp) => CompareTo((Synchronicity)obj);

        /// <summary>
        /// The tag itself is the hash, so Synchronous hashes to 0 and Asynchronous to 1.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => tag;

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(Synchronicity obj, IEqualityComparer comp) => obj != null && tag == obj.tag;

        public bool Equals(object obj, IEqualityComparer comp) => obj is Synchronicity other && Equals(other, comp);

        public bool Equals(Synchronicity obj) => obj != null && tag == obj.tag;

        public override bool Equals(object obj) => obj is Synchronicity other && Equals(other);
    }
}
