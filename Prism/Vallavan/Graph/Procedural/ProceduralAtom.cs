/*
 * A closed set of twelve message cases for building a procedural graph model. Each case is a
 * nested subclass with a fixed integer tag. All cases except Completed carry an int first item and
 * a case-specific payload. Completed carries only a reply channel through which a ProceduralModel
 * can be sent back to whoever is waiting for it. Callers build values through the New* factories
 * and test them with the Is* properties or by matching on the nested types. Equality and hashing
 * first separate values by tag and then compare the case's fields, and the debugger display and
 * ToString format values through FSharp.Core's printf.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Vallavan.Graph.Procedural;

/// Procedural atom (message) type.
[Serializable]
[RequireQualifiedAccess]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public abstract class ProceduralAtom : IEquatable<ProceduralAtom>, IStructuralEquatable
{
    /// <summary>
    /// These numbers must stay in step with three other places: the value each case passes to the
    /// base constructor, the literals in the Is* properties, and the hash seeds in GetHashCode. If
    /// one is changed alone, the tag checks in Equals and the Is* tests stop agreeing with the
    /// actual case.
    /// </summary>
    public static class Tags
    {
        public const int ModuleId = 0;
        public const int ObjectSymbol = 1;
        public const int Parent = 2;
        public const int Child = 3;
        public const int FlowIn = 4;
        public const int FlowOut = 5;
        public const int Position = 6;
        public const int Name = 7;
        public const int MethodKind = 8;
        public const int Rimd = 9;
        public const int Label = 10;
        public const int Completed = 11;
    }

    /// <summary>
    /// Set once by the case constructor and never changed afterwards. Both Equals overloads compare
    /// tags before casting, so values of different cases never compare equal, even when their items
    /// match.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// The constructor is internal, so only code in this assembly can add cases. The tag passed
    /// here decides what Tag and the Is* properties report.
    /// </summary>
    internal ProceduralAtom(int tag)
    {
        _tag = tag;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag => _tag;

    /// <summary>
    /// Every factory is typed to return the base class, so callers handle one message type and
    /// recover the case by matching or by Tag.
    /// </summary>
    public static ProceduralAtom NewModuleId(int item1, Guid item2) => new ModuleId(item1, item2);
    public static ProceduralAtom NewObjectSymbol(int item1, int item2) => new ObjectSymbol(item1, item2);
    public static ProceduralAtom NewParent(int item1, int item2) => new Parent(item1, item2);
    public static ProceduralAtom NewChild(int item1, int item2) => new Child(item1, item2);
    public static ProceduralAtom NewFlowIn(int item1, int item2) => new FlowIn(item1, item2);
    public static ProceduralAtom NewFlowOut(int item1, int item2) => new FlowOut(item1, item2);
    public static ProceduralAtom NewPosition(int item1, int item2) => new Position(item1, item2);
    public static ProceduralAtom NewName(int item1, string item2) => new Name(item1, item2);
    public static ProceduralAtom NewMethodKind(int item1, global::Vallavan.Graph.Procedural.MethodKind item2) => new MethodKind(item1, item2);
    public static ProceduralAtom NewRimd(int item1, global::Vallavan.Graph.Procedural.Rimd item2) => new Rimd(item1, item2);
    public static ProceduralAtom NewLabel(int item1, ProceduralNodeLabel item2) => new Label(item1, item2);
    /// <summary>
    /// The reply channel is stored as given. Answering it is left to whatever code receives this
    /// message.
    /// </summary>
    public static ProceduralAtom NewCompleted(FSharpAsyncReplyChannel<ProceduralModel> item) => new Completed(item);

    /// <summary>
    /// These tests read Tag rather than checking the runtime type. They rely on each case passing
    /// its matching constant to the base constructor.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public bool IsModuleId => Tag == 0;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public bool IsObjectSymbol => Tag == 1;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public bool IsParent => Tag == 2;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public bool IsChild => Tag == 3;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public bool IsFlowIn => Tag == 4;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public bool IsFlowOut => Tag == 5;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public bool IsPosition => Tag == 6;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public bool IsName => Tag == 7;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public bool IsMethodKind => Tag == 8;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public bool IsRimd => Tag == 9;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public bool IsLabel => Tag == 10;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public bool IsCompleted => Tag == 11;

    /// <summary>
    /// Both this method and ToString use the F# %A structured printer, with different format
    /// strings. This one is what the DebuggerDisplay attributes on the base class and on every case
    /// call.
    /// </summary>
    internal object __DebugDisplay()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ProceduralAtom, string>>(
            new PrintfFormat<FSharpFunc<ProceduralAtom, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    /// <summary>
    /// The printer finds the case name and its fields through the CompilationMapping attributes on
    /// the case properties.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ProceduralAtom, string>>(
            new PrintfFormat<FSharpFunc<ProceduralAtom, string>, Unit, string, string, ProceduralAtom>("%+A")).Invoke(this);
    }

    /// <summary>
    /// The accumulator is shifted left by 6 and right by 2, then the constant and the new value are
    /// added. For example, Combine(1, 7) = -1640531527 + 7 + (64 + 0) = -1640531456. In the default
    /// unchecked context, overflow wraps instead of throwing.
    /// </summary>
    private static int Combine(int acc, int value) => -1640531527 + (value + ((acc << 6) + (acc >> 2)));

    /// <summary>
    /// The hash is seeded with the case tag, folds item2 in first and then item1, so swapping the
    /// two items usually changes the result. Guid and reply-channel payloads are hashed through
    /// comp. MethodKind and Rimd payloads pass comp on to their own GetHashCode. The int payloads
    /// go in directly.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        switch (this)
        {
            case ModuleId x:
                return Combine(Combine(0, comp.GetHashCode(x.item2)), x.item1);
            case ObjectSymbol x:
                return Combine(Combine(1, x.item2), x.item1);
            case Parent x:
                return Combine(Combine(2, x.item2), x.item1);
            case Child x:
                return Combine(Combine(3, x.item2), x.item1);
            case FlowIn x:
                return Combine(Combine(4, x.item2), x.item1);
            case FlowOut x:
                return Combine(Combine(5, x.item2), x.item1);
            case Position x:
                return Combine(Combine(6, x.item2), x.item1);
            case Name x:
                // A null name adds 0 instead of calling GetHashCode. Name hashing uses the
                // string's own hash, not comp.
                return Combine(Combine(7, x.item2 == null ? 0 : x.item2.GetHashCode()), x.item1);
            case MethodKind x:
                return Combine(Combine(8, x.item2.GetHashCode(comp)), x.item1);
            case Rimd x:
                return Combine(Combine(9, x.item2.GetHashCode(comp)), x.item1);
            case Label x:
                // The label is folded in by its integer value.
                return Combine(Combine(10, (int)x.item2), x.item1);
            case Completed x:
                // Completed has only one field, so the tag 11 is the accumulator and the channel's
                // hash from comp is the value.
                return Combine(11, comp.GetHashCode(x.item));
            // Reached only for an instance matching none of the twelve case types. Such an
            // instance hashes to 0.
            default:
                return 0;
        }
    }

    /// <summary>
    /// Sealed so that every case hashes the same way. It uses the F# generic equality comparer,
    /// which is the comparer F# equality operators use.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Comparer-aware equality, used by structural collections and by F# generic equality. Guid and
    /// channel payloads go through comp, while MethodKind and Rimd payloads receive comp for their
    /// own comparison.
    /// </summary>
    public bool Equals(ProceduralAtom obj, IEqualityComparer comp)
    {
        // The null and tag checks come first, which makes every cast below safe. Without them, a
        // mismatched case would throw InvalidCastException instead of returning false.
        if (obj == null || _tag != obj._tag)
        {
            return false;
        }

        switch (this)
        {
            case ModuleId x:
            {
                var y = (ModuleId)obj;
                return x.item1 == y.item1 && comp.Equals(x.item2, y.item2);
            }
            case ObjectSymbol x:
            {
                var y = (ObjectSymbol)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case Parent x:
            {
                var y = (Parent)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case Child x:
            {
                var y = (Child)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case FlowIn x:
            {
                var y = (FlowIn)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case FlowOut x:
            {
                var y = (FlowOut)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case Position x:
            {
                var y = (Position)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case Name x:
            {
                var y = (Name)obj;
                // The static string.Equals compares ordinally and treats two null names as equal.
                // This matches the hash, which maps null to 0.
                return x.item1 == y.item1 && string.Equals(x.item2, y.item2);
            }
            case MethodKind x:
            {
                var y = (MethodKind)obj;
                // Equality here is delegated to the payload type itself, passing the same comparer
                // through.
                return x.item1 == y.item1 && x.item2.Equals(y.item2, comp);
            }
            case Rimd x:
            {
                var y = (Rimd)obj;
                return x.item1 == y.item1 && x.item2.Equals(y.item2, comp);
            }
            case Label x:
            {
                var y = (Label)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case Completed x:
            {
                var y = (Completed)obj;
                // Completed values are equal only when comp reports that their reply channels are
                // equal. There is no item1 to compare.
                return comp.Equals(x.item, y.item);
            }
            default:
                return false;
        }
    }

    /// <summary>
    /// Any object that is not a ProceduralAtom, including null, returns false. Otherwise the typed
    /// overload above does the work.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is ProceduralAtom other && Equals(other, comp);
    }

    /// <summary>
    /// This overload follows the same tag-then-fields pattern without a comparer. Guid uses ==,
    /// MethodKind and Rimd use their parameterless Equals, and Completed uses object.Equals.
    /// </summary>
    public bool Equals(ProceduralAtom obj)
    {
        if (obj == null || _tag != obj._tag)
        {
            return false;
        }

        switch (this)
        {
            case ModuleId x:
            {
                var y = (ModuleId)obj;
                // Guid equality compares all 128 bits by value.
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case ObjectSymbol x:
            {
                var y = (ObjectSymbol)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case Parent x:
            {
                var y = (Parent)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case Child x:
            {
                var y = (Child)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case FlowIn x:
            {
                var y = (FlowIn)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case FlowOut x:
            {
                var y = (FlowOut)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case Position x:
            {
                var y = (Position)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case Name x:
            {
                var y = (Name)obj;
                return x.item1 == y.item1 && string.Equals(x.item2, y.item2);
            }
            case MethodKind x:
            {
                var y = (MethodKind)obj;
                return x.item1 == y.item1 && x.item2.Equals(y.item2);
            }
            case Rimd x:
            {
                var y = (Rimd)obj;
                return x.item1 == y.item1 && x.item2.Equals(y.item2);
            }
            case Label x:
            {
                var y = (Label)obj;
                return x.item1 == y.item1 && x.item2 == y.item2;
            }
            case Completed x:
            {
                var y = (Completed)obj;
                // object.Equals returns true for two nulls and otherwise defers to the channel's
                // own Equals.
                return object.Equals(x.item, y.item);
            }
            default:
                return false;
        }
    }

    /// <summary>
    /// Sealed so that every case shares this entry point. It routes straight to the typed overload.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        return obj is ProceduralAtom other && Equals(other);
    }

    /// Module to block states in graph mapping.
    [Serializable]
    [DebuggerTypeProxy(typeof(ModuleIdDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class ModuleId : ProceduralAtom
    {
        /// <summary>
        /// The raw fields are hidden from the debugger. The debug view shows them through
        /// ModuleIdDebugView instead.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Guid item2;

        /// <summary>
        /// Passes tag 0, which matches Tags.ModuleId.
        /// </summary>
        internal ModuleId(int item1, Guid item2) : base(0)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        /// <summary>
        /// The attribute arguments are the case number and the field index. They let FSharp.Core
        /// reflection, and therefore the %A printer, treat this property as field 0 of case 0.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public int Item1 => item1;
        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        public Guid Item2 => item2;
    }

    /// Object symbol to state in graph mapping.
    [Serializable]
    [DebuggerTypeProxy(typeof(ObjectSymbolDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class ObjectSymbol : ProceduralAtom
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item2;

        /// <summary>
        /// Passes tag 1. Changing it would make IsObjectSymbol and Equals disagree with this type.
        /// </summary>
        internal ObjectSymbol(int item1, int item2) : base(1)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        public int Item1 => item1;
        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        public int Item2 => item2;
    }

    /// Member (subject) to container (parent) object state in graph mapping. 
    [Serializable]
    [DebuggerTypeProxy(typeof(ParentDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Parent : ProceduralAtom
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item2;

        /// <summary>
        /// Passes tag 2, matching Tags.Parent and the hash seed used for this case.
        /// </summary>
        internal Parent(int item1, int item2) : base(2)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        public int Item1 => item1;
        [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
        public int Item2 => item2;
    }

    /// Member (subject) to container (child) object state in graph mapping.
    [Serializable]
    [DebuggerTypeProxy(typeof(ChildDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Child : ProceduralAtom
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item2;

        /// <summary>
        /// Passes tag 3. Child has the same shape as Parent, so only the tag keeps a Child and a
        /// Parent with equal items apart in Equals.
        /// </summary>
        internal Child(int item1, int item2) : base(3)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
        public int Item1 => item1;
        [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
        public int Item2 => item2;
    }

    /// Member flow (control) in state.
    [Serializable]
    [DebuggerTypeProxy(typeof(FlowInDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class FlowIn : ProceduralAtom
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item2;

        /// <summary>
        /// Passes tag 4, matching Tags.FlowIn.
        /// </summary>
        internal FlowIn(int item1, int item2) : base(4)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
        public int Item1 => item1;
        [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
        public int Item2 => item2;
    }

    /// Member flow (control) out state.
    [Serializable]
    [DebuggerTypeProxy(typeof(FlowOutDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class FlowOut : ProceduralAtom
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item2;

        /// <summary>
        /// Passes tag 5. FlowOut and FlowIn have the same fields and are told apart only by this
        /// tag.
        /// </summary>
        internal FlowOut(int item1, int item2) : base(5)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
        public int Item1 => item1;
        [CompilationMapping(SourceConstructFlags.Field, 5, 1)]
        public int Item2 => item2;
    }

    /// Node position to value (primitive) state.
    [Serializable]
    [DebuggerTypeProxy(typeof(PositionDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Position : ProceduralAtom
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item2;

        /// <summary>
        /// Passes tag 6, matching Tags.Position.
        /// </summary>
        internal Position(int item1, int item2) : base(6)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
        public int Item1 => item1;
        [CompilationMapping(SourceConstructFlags.Field, 6, 1)]
        public int Item2 => item2;
    }

    /// Node name to string (primitive) state.
    [Serializable]
    [DebuggerTypeProxy(typeof(NameDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Name : ProceduralAtom
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item1;
        /// <summary>
        /// May hold null. Hashing turns null into 0 and equality treats two null names as equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string item2;

        internal Name(int item1, string item2) : base(7)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
        public int Item1 => item1;
        [CompilationMapping(SourceConstructFlags.Field, 7, 1)]
        public string Item2 => item2;
    }

    /// Member invocation (method, ctor) kind by index in graph mapping.
    [Serializable]
    [DebuggerTypeProxy(typeof(MethodKindDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class MethodKind : ProceduralAtom
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item1;
        /// <summary>
        /// Written with global:: because inside this class the nested case named MethodKind hides
        /// the namespace type with the same name.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly global::Vallavan.Graph.Procedural.MethodKind item2;

        internal MethodKind(int item1, global::Vallavan.Graph.Procedural.MethodKind item2) : base(8)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
        public int Item1 => item1;
        [CompilationMapping(SourceConstructFlags.Field, 8, 1)]
        public global::Vallavan.Graph.Procedural.MethodKind Item2 => item2;
    }

    /// <summary>
    /// Case with tag 9, pairing an int item with a value of the namespace-level Rimd type. The
    /// global:: qualifiers are needed because this nested class has the same name as that type.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(RimdDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Rimd : ProceduralAtom
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item1;
        /// <summary>
        /// The payload's own Equals and GetHashCode decide equality and hashing for this case.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly global::Vallavan.Graph.Procedural.Rimd item2;

        internal Rimd(int item1, global::Vallavan.Graph.Procedural.Rimd item2) : base(9)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
        public int Item1 => item1;
        [CompilationMapping(SourceConstructFlags.Field, 9, 1)]
        public global::Vallavan.Graph.Procedural.Rimd Item2 => item2;
    }

    /// Procedural node labeling in graph mapping.
    [Serializable]
    [DebuggerTypeProxy(typeof(LabelDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Label : ProceduralAtom
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item1;
        /// <summary>
        /// Hashing converts this value to int, and equality compares it with ==.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ProceduralNodeLabel item2;

        internal Label(int item1, ProceduralNodeLabel item2) : base(10)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 10, 0)]
        public int Item1 => item1;
        [CompilationMapping(SourceConstructFlags.Field, 10, 1)]
        public ProceduralNodeLabel Item2 => item2;
    }

    /// <summary>
    /// Case with tag 11. It carries only a reply channel typed to ProceduralModel, so whoever
    /// handles this message can send a finished model back to the waiting caller.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(CompletedDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Completed : ProceduralAtom
    {
        /// <summary>
        /// Equality and hashing for this case rest entirely on this channel object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpAsyncReplyChannel<ProceduralModel> item;

        internal Completed(FSharpAsyncReplyChannel<ProceduralModel> item) : base(11)
        {
            this.item = item;
        }

        [CompilationMapping(SourceConstructFlags.Field, 11, 0)]
        public FSharpAsyncReplyChannel<ProceduralModel> Item => item;
    }

    /// <summary>
    /// Every case has a debug view like this one, named by the case's DebuggerTypeProxy attribute.
    /// It exposes the hidden fields as Item1 and Item2 in the debugger's expanded view.
    /// </summary>
    internal class ModuleIdDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ModuleId _obj;

        /// <summary>
        /// The debugger builds the proxy around the instance being inspected. The proxy only reads
        /// from it.
        /// </summary>
        public ModuleIdDebugView(ModuleId obj)
        {
            _obj = obj;
        }

        public int Item1 => _obj.item1;
        public Guid Item2 => _obj.item2;
    }

    internal class ObjectSymbolDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ObjectSymbol _obj;

        public ObjectSymbolDebugView(ObjectSymbol obj)
        {
            _obj = obj;
        }

        public int Item1 => _obj.item1;
        public int Item2 => _obj.item2;
    }

    internal class ParentDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Parent _obj;

        public ParentDebugView(Parent obj)
        {
            _obj = obj;
        }

        public int Item1 => _obj.item1;
        public int Item2 => _obj.item2;
    }

    internal class ChildDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Child _obj;

        public ChildDebugView(Child obj)
        {
            _obj = obj;
        }

        public int Item1 => _obj.item1;
        public int Item2 => _obj.item2;
    }

    internal class FlowInDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FlowIn _obj;

        public FlowInDebugView(FlowIn obj)
        {
            _obj = obj;
        }

        public int Item1 => _obj.item1;
        public int Item2 => _obj.item2;
    }

    internal class FlowOutDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FlowOut _obj;

        public FlowOutDebugView(FlowOut obj)
        {
            _obj = obj;
        }

        public int Item1 => _obj.item1;
        public int Item2 => _obj.item2;
    }

    internal class PositionDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Position _obj;

        public PositionDebugView(Position obj)
        {
            _obj = obj;
        }

        public int Item1 => _obj.item1;
        public int Item2 => _obj.item2;
    }

    internal class NameDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Name _obj;

        public NameDebugView(Name obj)
        {
            _obj = obj;
        }

        public int Item1 => _obj.item1;
        public string Item2 => _obj.item2;
    }

    internal class MethodKindDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal MethodKind _obj;

        public MethodKindDebugView(MethodKind obj)
        {
            _obj = obj;
        }

        public int Item1 => _obj.item1;
        public global::Vallavan.Graph.Procedural.MethodKind Item2 => _obj.item2;
    }

    internal class RimdDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Rimd _obj;

        public RimdDebugView(Rimd obj)
        {
            _obj = obj;
        }

        public int Item1 => _obj.item1;
        public global::Vallavan.Graph.Procedural.Rimd Item2 => _obj.item2;
    }

    internal class LabelDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Label _obj;

        public LabelDebugView(Label obj)
        {
            _obj = obj;
        }

        public int Item1 => _obj.item1;
        public ProceduralNodeLabel Item2 => _obj.item2;
    }

    /// <summary>
    /// Completed's view shows a single Item, because this case has no int key.
    /// </summary>
    internal class CompletedDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Completed _obj;

        public CompletedDebugView(Completed obj)
        {
            _obj = obj;
        }

        /// <summary>
        /// Reads the stored channel directly, so the debugger shows the same object that equality
        /// compares.
        /// </summary>
        public FSharpAsyncReplyChannel<ProceduralModel> Item => _obj.item;
    }
}
