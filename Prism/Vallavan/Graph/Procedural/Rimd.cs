/*
 * Models one operation on a set as a readonly struct with five cases. Read and Rename carry
 * nothing, while Insert, Modify and Delete each carry a ThreeValuedLogic value, built through
 * NewInsert, NewModify and NewDelete. The case lives in an integer tag (0 Read, 1 Insert, 2
 * Modify, 3 Delete, 4 Rename), and the payload lives in item, which the payload-free cases leave
 * at its default. Equality, hashing and ordering look at the tag first and consult item only for
 * the three payload cases, delegating there to ThreeValuedLogic's own Equals, GetHashCode and
 * CompareTo.
 */
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using System;
using System.Collections;
using System.Collections.Generic;
using static Microsoft.FSharp.Core.LanguagePrimitives;

namespace Vallavan.Graph.Procedural
{
    /// <summary>
    /// Represents the logic for expressing the 
    /// Create, Read, Update, and Delete (CRUD) 
    /// operations on object(s) of a set.
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.RequireQualifiedAccessAttribute()]
    [global::System.Serializable()]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(SourceConstructFlags.SumType)]
    public readonly struct Rimd : IEquatable<Rimd>, global::System.Collections.IStructuralEquatable, IComparable<Rimd>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Payload for Insert, Modify and Delete. Only the two-argument constructor sets it, so for
        /// Read and Rename it stays default, and no comparison, equality or hash member reads it
        /// for those cases.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly ThreeValuedLogic item;
        /// <summary>
        /// Case number 0 to 4, as assigned by the static members. default(Rimd) has tag 0 and
        /// therefore equals Read.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Used by Read and Rename, whose cases carry no payload, so item is left at its default.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Rimd))]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        internal Rimd(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Used by the three payload cases; neither constructor checks that the tag lies in 0 to 4.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        internal Rimd(int _tag, ThreeValuedLogic item)
        {
            this._tag = _tag;
            this.item = item;
        }

        /// <summary>
        /// Returns the payload for any case. For Read or Rename this is the default
        /// ThreeValuedLogic, so the value is meaningful only when IsInsert, IsModify or IsDelete is
        /// true.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public ThreeValuedLogic Item
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return this.item;
            }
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

        /// <summary>
        /// Feeds the DebuggerDisplay attribute with %+0.8A structured formatting; ToString uses
        /// %+A.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Rimd, string>>(new PrintfFormat<FSharpFunc<Rimd, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Rimd, string>>(new PrintfFormat<FSharpFunc<Rimd, string>, Unit, string, string, Rimd>("%+A")).Invoke(this);
        }

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public static Rimd Read
        {
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(SourceConstructFlags.UnionCase, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                // Read and Rename each return a new payload-free value, and any two values of the
                // same one of these cases are equal.
                return new Rimd(0);
            }
        }
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public bool IsRead
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return this.Tag == 0;
            }
        }
        /// <summary>
        /// NewInsert, NewModify and NewDelete differ only in the tag they store (1, 2, 3); the
        /// payload is stored as given.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(SourceConstructFlags.UnionCase, 1)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public static Rimd NewInsert(ThreeValuedLogic item)
        {
            return new Rimd(1, item: item);
        }
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public bool IsInsert
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return this.Tag == 1;
            }
        }
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(SourceConstructFlags.UnionCase, 2)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public static Rimd NewModify(ThreeValuedLogic item)
        {
            return new Rimd(2, item: item);
        }
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public bool IsModify
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return this.Tag == 2;
            }
        }
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(SourceConstructFlags.UnionCase, 3)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public static Rimd NewDelete(ThreeValuedLogic item)
        {
            return new Rimd(3, item: item);
        }
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public bool IsDelete
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return this.Tag == 3;
            }
        }
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public static Rimd Rename
        {
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(SourceConstructFlags.UnionCase, 4)]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return new Rimd(4);
            }
        }
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public bool IsRename
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return this.Tag == 4;
            }
        }

        /// <summary>
        /// Values of different cases order by tag difference, so Read &lt; Insert &lt; Modify &lt;
        /// Delete &lt; Rename. For example, Rename.CompareTo(NewInsert(x)) gives 4 - 1 = 3. For the
        /// same case, Read and Rename compare as 0, and the payload cases defer to the payload's
        /// comparison using F#'s GenericComparer.
        /// </summary>
        public int CompareTo(Rimd obj)
        {
            int index2 = obj._tag;

            if (this._tag == index2)
            {
                // The three payload branches are identical, and the default branch is the one that
                // handles Delete.
                switch (this.Tag)
                {
                    case 0:
                        return 0;
                    case 4:
                        return 0;
                    case 1:
                        {
                            var tmp = GenericComparer;
                            ThreeValuedLogic item2 = obj.item;

                            return this.item.CompareTo(item2, tmp);
                        }

                    case 2:
                        {
                            var tmp = GenericComparer;
                            ThreeValuedLogic item2 = obj.item;

                            return this.item.CompareTo(item2, tmp);
                        }

                    default:
                        {
                            var tmp = GenericComparer;
                            ThreeValuedLogic item2 = obj.item;

                            return this.item.CompareTo(item2, tmp);
                        }

                }
            }
            else
            {
                return this._tag - index2;
            }
        }

        public int CompareTo(object obj)
        {
            // Unboxing throws when obj is null or of another type, whereas Equals(object) returns
            // false.
            return CompareTo((Rimd)obj);
        }

        /// <summary>
        /// Uses the same tag-first ordering as CompareTo(Rimd), but the payload comparison uses the
        /// supplied comparer instead of GenericComparer, so results for equal tags can vary with
        /// comp.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            Rimd other = (Rimd)obj;
            int index2 = other._tag;

            if (this._tag == index2)
            {
                switch (this.Tag)
                {
                    case 0:
                        return 0;
                    case 4:
                        return 0;
                    case 1:
                        {
                            ThreeValuedLogic item2 = other.item;

                            return this.item.CompareTo(item2, comp);
                        }

                    case 2:
                        {
                            ThreeValuedLogic item2 = other.item;

                            return this.item.CompareTo(item2, comp);
                        }

                    default:
                        {
                            ThreeValuedLogic item2 = other.item;

                            return this.item.CompareTo(item2, comp);
                        }

                }
            }
            else
            {
                return this._tag - index2;
            }
        }

        /// <summary>
        /// Read hashes to 0 and Rename to its tag, 4. The payload cases mix the tag into the
        /// payload hash as constant + (itemHash + ((tag &lt;&lt; 6) + (tag &gt;&gt; 2))). For
        /// Insert the tag term is (1 &lt;&lt; 6) + (1 &gt;&gt; 2) = 64 + 0 = 64, for Modify it is
        /// 128, and for Delete 192. As a result, the same payload gives a different hash under each
        /// of the three cases.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            switch (this.Tag)
            {
                case 0:
                    return 0;
                case 4:
                    return this._tag;
                case 1:
                    {
                        int num = 1;
                        int num2 = -1640531527;

                        return num2 + (this.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    }

                case 2:
                    {
                        int num = 2;
                        int num2 = -1640531527;

                        return num2 + (this.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    }

                // Handles Delete, tag 3.
                default:
                    {
                        int num = 3;
                        int num2 = -1640531527;

                        return num2 + (this.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    }

            }
        }

        public override int GetHashCode()
        {
            // Uses F#'s generic equality comparer for the payload hash, matching the
            // comparer-based path.
            return ((global::System.Collections.IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Tags must match first. Read and Rename are then equal outright, while the payload cases
        /// compare item with the supplied comparer. For example, NewModify(x) and NewDelete(x) are
        /// unequal despite equal payloads, because tags 2 and 3 differ.
        /// </summary>
        public bool Equals(Rimd obj, global::System.Collections.IEqualityComparer comp)
        {
            int index2 = obj._tag;

            if (this._tag == index2)
            {
                switch (this.Tag)
                {
                    case 0:
                        return true;
                    case 4:
                        return true;
                    case 1:
                        {
                            {
                                ThreeValuedLogic item2 = obj.item;

                                return this.item.Equals(item2, comp);
                            }
                        }

                    case 2:
                        {
                            {
                                ThreeValuedLogic item2 = obj.item;

                                return this.item.Equals(item2, comp);
                            }
                        }

                    default:
                        {
                            {
                                ThreeValuedLogic item2 = obj.item;

                                return this.item.Equals(item2, comp);
                            }
                        }

                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Null or a value of another type gives false.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if (obj is Rimd)
            {
                Rimd objTyped = (Rimd)obj;
                return this.Equals(objTyped, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same structure as the comparer overload, but the payload test calls
        /// ThreeValuedLogic.Equals(ThreeValuedLogic) directly. Its result therefore depends on that
        /// type's own equality rather than on a passed comparer.
        /// </summary>
        public bool Equals(Rimd obj)
        {
            int index2 = obj._tag;

            if (this._tag == index2)
            {
                switch (this.Tag)
                {
                    case 0:
                        return true;
                    case 4:
                        return true;
                    case 1:
                        {
                            {
                                ThreeValuedLogic item2 = obj.item;

                                return this.item.Equals(item2);
                            }
                        }

                    case 2:
                        {
                            {
                                ThreeValuedLogic item2 = obj.item;

                                return this.item.Equals(item2);
                            }
                        }

                    default:
                        {
                            {
                                ThreeValuedLogic item2 = obj.item;

                                return this.item.Equals(item2);
                            }
                        }

                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Unboxes and defers to Equals(Rimd); null or a value of another type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Rimd)
            {
                Rimd objTyped = (Rimd)obj;
                return this.Equals(objTyped);
            }
            else
            {
                return false;
            }
        }
    }
}
