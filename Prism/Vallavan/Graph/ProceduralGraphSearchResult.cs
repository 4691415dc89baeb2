/*
 * Represents the result of one graph search step as one of two cases. Explored carries a source
 * node, a target node and a depth, and Unexplored carries a node and a count. Callers build values
 * with NewExplored or NewUnexplored, then branch on IsExplored, IsUnexplored or Tag, or cast to a
 * nested case to read its fields. Equality, hashing and ordering first reduce each value to its
 * case tag (Explored 0, Unexplored 1) and look at fields only when the tags match. All fields are
 * readonly, so a value never changes after construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace Vallavan.Graph {
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class ProceduralGraphSearchResult : IEquatable<ProceduralGraphSearchResult>, IStructuralEquatable,
                                                        IComparable<ProceduralGraphSearchResult>, IComparable,
                                                        IStructuralComparable {
        /// <summary>
        /// The internal constructor keeps code outside this assembly from adding more cases, so the
        /// tag switches below can treat every value that is not Unexplored as Explored.
        /// </summary>
        internal ProceduralGraphSearchResult() {
        }

        /// <summary>
        /// These integer tags match the Tag property, and the same numbers decide the order in
        /// CompareTo.
        /// </summary>
        public static class Tags {
            public const int Explored = 0;
            public const int Unexplored = 1;
        }

        /// <summary>
        /// Factory for the Explored case; the arguments are stored as given with no range checks,
        /// so negative nodes or depths are accepted.
        /// </summary>
        public static ProceduralGraphSearchResult NewExplored(int _sourceNode, int _targetNode, int _depth) {
            return new Explored(_sourceNode, _targetNode, _depth);
        }

        public bool IsExplored => this is Explored;
        /// <summary>
        /// Factory for the Unexplored case; node and count are stored unchanged.
        /// </summary>
        public static ProceduralGraphSearchResult NewUnexplored(int _node, int _count) {
            return new Unexplored(_node, _count);
        }

        public bool IsUnexplored => this is Unexplored;
        /// <summary>
        /// Any value that is not Unexplored maps to 0, so Tag relies on Explored being the only
        /// other case.
        /// </summary>
        public int Tag => this switch {
            Unexplored => 1,
            _ => 0,
        };

        /// <summary>
        /// Builds the debugger text with the F# structured printf format "%+0.8A"; the
        /// DebuggerDisplay attributes on the base and on both cases call it.
        /// </summary>
        internal object __DebugDisplay() {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<ProceduralGraphSearchResult, string>, Unit, string, string, string>("%+0.8A"))
                    .Invoke(this);
        }

        /// <summary>
        /// Renders the value with F# "%+A" formatting, which prints the case name followed by its
        /// fields.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<ProceduralGraphSearchResult, string>, Unit, string, string,
                    ProceduralGraphSearchResult>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by tag first, so every Explored sorts before every Unexplored (0 - 1 gives -1),
        /// and values of the same case go to CompareSameCase. A null argument sorts below any
        /// value, so x.CompareTo(null) returns 1.
        /// </summary>
        public int CompareTo(ProceduralGraphSearchResult obj) {
            if (this != null) {
                if (obj != null) {
                    var num = this switch {
                        Unexplored => 1,
                        _ => 0,
                    };
                    var num2 = obj switch {
                        Unexplored => 1,
                        _ => 0,
                    };
                    if (num == num2) {
                        return DispatchSupport.ProceduralGraphSearchResultComparison.CompareSameCase(this, obj, null);
                    }

                    return num - num2;
                }

                return 1;
            }

            if (obj != null) {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// A non-null obj of another type makes the cast throw InvalidCastException; a null obj
        /// passes through to the typed overload and returns 1.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((ProceduralGraphSearchResult)obj);
        }

        /// <summary>
        /// Uses the same tag-first order as CompareTo, but same-case values go to
        /// CompareSameCaseFields; comp is not passed on, and null is given in its place.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            var other = (ProceduralGraphSearchResult)obj;
            if (this != null) {
                if (other != null) {
                    var obj2 = this switch {
                        Unexplored => 1,
                        _ => 0,
                    };
                    var num2 = other switch {
                        Unexplored => 1,
                        _ => 0,
                    };
                    if (obj2 == num2) {
                        return DispatchSupport.ProceduralGraphSearchResultComparison.CompareSameCaseFields(this, other, null);
                    }

                    return obj2 - num2;
                }

                return 1;
            }

            if (other != null) {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Each step mixes one field as num = -1640531527 + (field + (num &lt;&lt; 6) + (num
        /// &gt;&gt; 2)), seeded with the case tag so the two cases start from different values.
        /// Fields are folded in reverse declaration order. Example: an Explored with depth 5 starts
        /// from num 0, so the first step gives -1640531527 + 5 = -1640531522. comp is never
        /// consulted because every field is a plain int.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this != null) {
                var num = 0;
                if (this is Explored explored) {
                    num = 0;
                    num = -1640531527 + (explored._depth + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (explored._targetNode + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (explored._sourceNode + ((num << 6) + (num >> 2)));
                    return num;
                }

                if (this is Unexplored unexplored) {
                    num = 1;
                    num = -1640531527 + (unexplored._count + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (unexplored._node + ((num << 6) + (num >> 2)));
                    return num;
                }

                // Reached only when the value is neither case; it signals that no pattern matched.
                throw new MatchFailureException("GraphIndex.fs", 15, 6);
            }

            return 0;
        }

        /// <summary>
        /// Sealed so both cases share this hash, which agrees with Equals because both read the
        /// same fields.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Returns true only when the tags match and every field matches: sourceNode, targetNode
        /// and depth for Explored, or node and count for Unexplored. A null argument gives false,
        /// and comp is unused.
        /// </summary>
        public bool Equals(ProceduralGraphSearchResult obj, IEqualityComparer comp) {
            if (this != null) {
                if (obj != null) {
                    var num = this switch {
                        Unexplored => 1,
                        _ => 0,
                    };
                    var num2 = obj switch {
                        Unexplored => 1,
                        _ => 0,
                    };
                    if (num == num2) {
                        if (this is Explored explored) {
                            var other = (Explored)obj;
                            if (explored._sourceNode == other._sourceNode) {
                                if (explored._targetNode == other._targetNode) {
                                    return explored._depth == other._depth;
                                }

                                return false;
                            }

                            return false;
                        }

                        // The tags matched and this is not Explored, so with the two cases shown
                        // both values are Unexplored.
                        var unexplored = (Unexplored)this;
                        var unexplored2 = (Unexplored)obj;
                        if (unexplored._node == unexplored2._node) {
                            return unexplored._count == unexplored2._count;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return !(obj != null);
        }

        /// <summary>
        /// Returns false when obj is null or not a ProceduralGraphSearchResult, and otherwise
        /// defers to the typed comparer overload.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            return this switch {
                var a when obj is ProceduralGraphSearchResult other => a.Equals(other, comp),
                _ => false,
            };
        }

        /// <summary>
        /// Runs the same field-by-field test as the comparer overload; IEquatable and the sealed
        /// Equals(object) both use it.
        /// </summary>
        public bool Equals(ProceduralGraphSearchResult obj) {
            if (this != null) {
                if (obj != null) {
                    var num = this switch {
                        Unexplored => 1,
                        _ => 0,
                    };
                    var num2 = obj switch {
                        Unexplored => 1,
                        _ => 0,
                    };
                    if (num == num2) {
                        if (this is Explored explored) {
                            var other = (Explored)obj;
                            if (explored._sourceNode == other._sourceNode) {
                                if (explored._targetNode == other._targetNode) {
                                    return explored._depth == other._depth;
                                }

                                return false;
                            }

                            return false;
                        }

                        var unexplored = (Unexplored)this;
                        var unexplored2 = (Unexplored)obj;
                        if (unexplored._node == unexplored2._node) {
                            return unexplored._count == unexplored2._count;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return !(obj != null);
        }

        /// <summary>
        /// Sealed so neither case can make equality disagree with the shared hash; a null or
        /// foreign obj gives false.
        /// </summary>
        public sealed override bool Equals(object obj) {
            return this switch {
                var a when obj is ProceduralGraphSearchResult other => a.Equals(other),
                _ => false,
            };
        }

        /// <summary>
        /// Case 0, holding three ints that are read through sourceNode, targetNode and depth.
        /// </summary>
        [Serializable]
        [DebuggerTypeProxy(typeof(ExploredDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Explored : ProceduralGraphSearchResult {
            /// <summary>
            /// The backing fields are hidden from the debugger, and ExploredDebugView shows them
            /// through public properties instead.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _sourceNode;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _targetNode;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _depth;

            internal Explored(int _sourceNode, int _targetNode, int _depth) {
                this._sourceNode = _sourceNode;
                this._targetNode = _targetNode;
                this._depth = _depth;
            }

            /// <summary>
            /// CompilationMapping tags each property with case index 0 and field position 0 to 2,
            /// the order that F# reflection and printing follow.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public int sourceNode => _sourceNode;
            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            public int targetNode => _targetNode;
            [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
            public int depth => _depth;
        }

        /// <summary>
        /// Case 1, holding a node and a count; every value whose tag is 1 is of this type.
        /// </summary>
        [Serializable]
        [DebuggerTypeProxy(typeof(UnexploredDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Unexplored : ProceduralGraphSearchResult {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _node;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _count;

            internal Unexplored(int _node, int _count) {
                this._node = _node;
                this._count = _count;
            }

            /// <summary>
            /// Case index 1, with field positions 0 and 1.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public int node => _node;
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            public int count => _count;
        }

        /// <summary>
        /// Debugger proxy that lists the three Explored fields as plain properties, since the
        /// fields themselves are marked never browsable.
        /// </summary>
        internal class ExploredDebugView {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Explored _obj;

            public ExploredDebugView(Explored obj) {
                _obj = obj;
            }

            public int sourceNode => _obj._sourceNode;
            public int targetNode => _obj._targetNode;
            public int depth => _obj._depth;
        }

        /// <summary>
        /// Debugger proxy for Unexplored that exposes node and count the same way.
        /// </summary>
        internal class UnexploredDebugView {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Unexplored _obj;

            public UnexploredDebugView(Unexplored obj) {
                _obj = obj;
            }

            public int node => _obj._node;
            public int count => _obj._count;
        }
    }
}
