/*
 * Builds XAML-style property paths such as "Items[2].Name". XamlPathStep is a two-case union, a
 * named property or a numeric index, told apart by _tag; XamlPath holds an immutable F# list of
 * steps, and Property and Item each return a new path with one step consed onto the front, so the
 * list is kept newest-first. Build reverses the list and writes property names joined by dots and
 * indexes in brackets. Equality, hashing and ordering for both types are structural over tag,
 * name, index and the step list.
 */
using Cysharp.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Vallavan.Basis.XamlPath.XamlPathStep;
using Unit = Microsoft.FSharp.Core.Unit;

namespace Vallavan.Basis.XamlPath
{
    /// <summary>
    /// A step is either Property (tag 0, uses _name) or Index (tag 1, uses _index); the field of
    /// the other case keeps its default.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    [RequireQualifiedAccess]
    [Struct]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public struct XamlPathStep : IEquatable<XamlPathStep>, IStructuralEquatable, IComparable<XamlPathStep>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int _index;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int _tag;

        /// <summary>
        /// Creates a new instance of an <c>XamlPathStep</c> type
        /// </summary>
        /// <param name="_name">The property name.</param>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static XamlPathStep NewProperty(string _name)
        {
            // Starting from default leaves _tag and _index at 0, and a tag of 0 is what marks the
            // value as a Property step.
            XamlPathStep returnVal = default(XamlPathStep);
            returnVal._name = _name;
            return returnVal;
        }

        /// <summary>
        /// Replicates the standard F# union type conformance property <c>IsProperty</c> of the union type <c>Vallavan.Basis.XamlPath.XamlPathStep</c>
        /// </summary>
        public bool IsProperty
        {
            get => Tag == 0;
        }

        /// <summary>
        /// Creates a new instance of an <c>XamlPathStep</c> type
        /// </summary>
        /// <param name="_index">The index.</param>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static XamlPathStep NewIndex(int _index)
        {
            XamlPathStep returnVal = default(XamlPathStep);
            returnVal._tag = 1;
            returnVal._index = _index;
            return returnVal;
        }

        /// <summary>
        /// Replicates the standard F# union type conformance property <c>IsIndex</c> of the union type <c>Vallavan.Basis.XamlPath.XamlPathStep</c>
        /// </summary>
        public bool IsIndex
        {
            get => Tag == 1;
        }

        /// <summary>
        /// Access the type case <c>Property</c> of a value of union type <c>Vallavan.Basis.XamlPath.XamlPathStep</c>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public string name
        {
            get => _name;
        }

        /// <summary>
        /// Access the type case <c>Index</c> of a value of union type <c>Vallavan.Basis.XamlPath.XamlPathStep</c>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        public int index
        {
            get => this._index;
        }

        /// <summary>
        /// Replicates the standard F# union type conformance property <c>Tag</c> of the union type <c>Vallavan.Basis.XamlPath.XamlPathStep</c>
        /// </summary>
        public int Tag
        {
            get => _tag;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal object __DebugDisplay()
        {
            return PrintFormatToString<FSharpFunc<XamlPathStep, string>>(new PrintfFormat<FSharpFunc<XamlPathStep, string>,
                    Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return PrintFormatToString<FSharpFunc<XamlPathStep, string>>(new PrintfFormat<FSharpFunc<XamlPathStep, string>,
                    Unit, string, string, XamlPathStep>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by case first, so every Property step sorts before every Index step; names then
        /// compare ordinally and indexes numerically.
        /// </summary>
        public int CompareTo(XamlPathStep obj)
        {
            int num = this._tag;
            int num2 = obj._tag;
            if (num != num2)
            {
                return num - num2;
            }
            if (Tag == 0)
            {
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                // Ordinal comparison is case-sensitive and culture-free: "Name" sorts before
                // "name" because 'N' (78) is below 'n' (110).
                return string.CompareOrdinal(this._name, obj._name);
            }
            IComparer genericComparer2 = LanguagePrimitives.GenericComparer;
            int num3 = this._index;
            int num4 = obj._index;
            // An explicit three-way test returns -1, 0 or 1 for any pair of indexes, where
            // subtracting a very negative index from a positive one could overflow.
            return ((num3 > num4) ? 1 : ((num3 < num4) ? -1 : 0));
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((XamlPathStep)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            XamlPathStep xamlPathStep = (XamlPathStep)obj;
            int num = this._tag;
            int num2 = xamlPathStep._tag;
            if (num != num2)
            {
                return num - num2;
            }
            if (Tag == 0)
            {
                return string.CompareOrdinal(this._name, xamlPathStep._name);
            }
            int num3 = this._index;
            int num4 = xamlPathStep._index;
            return ((num3 > num4) ? 1 : ((num3 < num4) ? -1 : 0));
        }

        /// <summary>
        /// Hash is a fixed seed plus the name's hash (0 for null) or the raw index, plus a case
        /// term that is 0 for Property and (1&lt;&lt;6)+(1&gt;&gt;2) = 64 for Index, so Index 5
        /// hashes to -1640531527 + 5 + 64.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            if (Tag == 0)
            {
                num = 0;
                // String.GetHashCode is case-sensitive here, matching the case-sensitive
                // string.Equals used for equality.
                return -1640531527 + ((this._name != null) ? this._name.GetHashCode() : 0) + ((num << 6) + (num >> 2));
            }
            num = 1;
            return -1640531527 + this._index + ((num << 6) + (num >> 2));
        }

        public override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Two steps are equal only if they share a tag and then the same name (ordinal,
        /// case-sensitive, null equal to null) or the same index; the comparer argument is not
        /// consulted.
        /// </summary>
        public bool Equals(XamlPathStep obj, IEqualityComparer comp)
        {
            int num = this._tag;
            int num2 = obj._tag;
            if (num != num2)
            {
                return false;
            }
            if (Tag == 0)
            {
                return string.Equals(this._name, obj._name);
            }
            return this._index == obj._index;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (obj is XamlPathStep)
            {
                return this.Equals((XamlPathStep)obj, comp);
            }
            return false;
        }

        public bool Equals(XamlPathStep obj)
        {
            int num = this._tag;
            int num2 = obj._tag;
            if (num != num2)
            {
                return false;
            }
            if (Tag == 0)
            {
                return string.Equals(this._name, obj._name);
            }
            return this._index == obj._index;
        }

        public override bool Equals(object obj)
        {
            if (obj is XamlPathStep)
            {
                return this.Equals((XamlPathStep)obj);
            }
            return false;
        }
    }

    /// <summary>
    /// A path value over an immutable step list; every builder method returns a new XamlPath and
    /// leaves this one unchanged, so one base path can be extended in several directions.
    /// </summary>
    [Serializable]
    [Struct]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public readonly struct XamlPath : IEquatable<XamlPath>, IStructuralEquatable, IComparable<XamlPath>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Most recent step first: Empty.Property(... "Items").Item(2) stores [Index 2; Property
        /// "Items"].
        /// </summary>
        internal readonly FSharpList<XamlPathStep> steps;

        /// <summary>
        /// Delegates to F# list comparison, which compares step by step from the head, that is from
        /// the most recently added step.
        /// </summary>
        public int CompareTo(XamlPath obj)
        {
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            FSharpList<XamlPathStep> other = obj.steps;
            return this.steps.CompareTo(other, genericComparer);
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((XamlPath)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            XamlPath xamlPath = (XamlPath)obj;
            FSharpList<XamlPathStep> other = xamlPath.steps;
            return this.steps.CompareTo(other, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            return -1640531527 + this.steps.GetHashCode(comp) + ((num << 6) + (num >> 2));
        }

        public override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(XamlPath obj, IEqualityComparer comp)
        {
            FSharpList<XamlPathStep> other = obj.steps;
            return this.steps.Equals(other, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (obj is XamlPath)
            {
                return this.Equals((XamlPath)obj, comp);
            }
            return false;
        }
        /// <summary>
        /// The list is stored as given, so a caller building one by hand must supply it
        /// newest-first for Build to print in order.
        /// </summary>
        public XamlPath(FSharpList<XamlPathStep> steps)
        {
            this.steps = steps;
        }

        public static XamlPath Empty
        {
            get => new XamlPath(FSharpList<XamlPathStep>.Empty);
        }

        /// <summary>
        /// nameOf is called with default(T) and its string result becomes the property name; the
        /// argument carries only the type, so the function must not depend on the instance.
        /// </summary>
        public XamlPath Property<T>(FSharpFunc<T, string> nameOf)
        {
            XamlPathStep item = XamlPathStep.NewProperty(nameOf.Invoke(
              default(T)));
            return new XamlPath(
              FSharpList<XamlPathStep>.Cons(item,
              this.steps));
        }

        /// <summary>
        /// Appends an Index step; Build renders it in brackets with no leading dot, as in
        /// "Items[2]".
        /// </summary>
        public XamlPath Item(int index)
        {
            XamlPathStep item = XamlPathStep.NewIndex(index);
            return new XamlPath(
              FSharpList<XamlPathStep>.Cons(item,
              this.steps));
        }

        /// <summary>
        /// Walks the steps oldest-first; remaining points at the current cell and tail at its
        /// successor, and the loop stops when the tail is null, that is at the empty-list
        /// terminator, so an empty path produces "".
        /// </summary>
        public string Build()
        {
            var sb = ZString.CreateUtf8StringBuilder();
            try
            {
                bool first = true;
                // Reversal is needed because steps are consed onto the front; without it Items, 2,
                // Name would print as "Name[2].Items".
                FSharpList<XamlPathStep> remaining = ListModule.Reverse<XamlPathStep>(this.steps);
                FSharpList<XamlPathStep> tail = remaining.TailOrNull;
                while (tail != null)
                {
                    XamlPathStep step = remaining.HeadOrDefault;
                    if (step.IsProperty)
                    {
                        string item = step._name;
                        // A dot goes before every property except a leading one, so a path built
                        // as Item(0) then property "A" gives "[0].A".
                        if (!first)
                        {
                            sb.Append('.');
                        }
                        sb.Append(item);
                    }
                    else
                    {
                        int item2 = step._index;
                        sb.Append('[');
                        sb.Append(item2);
                        sb.Append(']');
                    }
                    // Cleared after any step, property or index, so only the very first step can
                    // go without a separator.
                    first = false;
                    remaining = tail;
                    tail = remaining.TailOrNull;
                }
                return sb.ToString();
            }
            finally
            {
                // The ZString builder rents pooled buffers and must be disposed even when
                // appending throws; the finally block runs after ToString has already copied the
                // text out.
                sb.Dispose();
            }
        }

        public override string ToString()
        {
            return this.Build();
        }

        /// <summary>
        /// F# structural equality over the step lists, which uses each step's own equality, so two
        /// paths are equal when they hold the same steps in the same order.
        /// </summary>
        public bool Equals(XamlPath obj)
        {
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<
              FSharpList<XamlPathStep>>(this.steps, obj.steps);
        }

        public override bool Equals(object obj)
        {
            if (obj is XamlPath)
            {
                return this.Equals((XamlPath)obj);
            }
            return false;
        }
    }
}
