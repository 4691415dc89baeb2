/*
 * Defines a three-valued certainty (False, Maybe or True) as a struct that holds only an integer
 * tag of 0, 1 or 2. Equality, hashing and ordering all use that tag alone, so two values are equal
 * exactly when their tags match, and False < Maybe < True. ToString(CertaintyStringKind) spells
 * each value as a name, a letter or a logic symbol. The parameterless ToString and the debugger
 * display go through F# structured formatting instead.
 */
namespace Vallavan.Graph;

using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

[CompilationMapping(SourceConstructFlags.SumType)]
[Serializable]
[StructLayout(LayoutKind.Sequential, Size = 1, CharSet = CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[Struct]
[RequireQualifiedAccess]
public readonly struct Certainty : IEquatable<Certainty>, IStructuralEquatable, IComparable<Certainty>, IComparable, IStructuralComparable
{
    /// <summary>
    /// These tag numbers match the values stored in _tag and returned by Tag. ToString(kind)
    /// switches on the raw numbers, so changing one here means changing that switch too.
    /// </summary>
    public static class Tags
    {
        public const int False = 0;
        public const int Maybe = 1;
        public const int True = 2;
    }

    /// <summary>
    /// Accepts any int without checking it. A tag outside 0 to 2 still compares and hashes by its
    /// number, but ToString(kind) throws for it.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Vallavan.Graph.Certainty))]
    [DebuggerNonUserCode]
    internal Certainty(int _tag) : this()
    {
        this._tag = _tag;
    }

    [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// Each case property builds a new struct with its tag. Because equality is by tag, the result
    /// equals every other instance of the same case.
    /// </summary>
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static global::Vallavan.Graph.Certainty False => new Certainty(0);
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsFalse => this.Tag == 0;

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static global::Vallavan.Graph.Certainty Maybe => new Certainty(1);
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsMaybe => this.Tag == 1;

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static global::Vallavan.Graph.Certainty True => new Certainty(2);
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsTrue => this.Tag == 2;
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
        [DebuggerNonUserCode]
        get{
          return this._tag;
        }
    }

    [CompilerGenerated]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Vallavan.Graph.Certainty, string>>(new PrintfFormat<FSharpFunc<global::Vallavan.Graph.Certainty, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);


    [CompilerGenerated]
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Vallavan.Graph.Certainty, string>>(new PrintfFormat<FSharpFunc<global::Vallavan.Graph.Certainty, string>, Unit, string, string, global::Vallavan.Graph.Certainty>("%+A")).Invoke(this);


    /// <summary>
    /// Returns the tag difference rather than -1, 0 or 1. True against False gives 2 - 0 = 2, and
    /// Maybe against True gives 1 - 2 = -1, so callers should test only the sign.
    /// </summary>
    [CompilerGenerated]
    public int CompareTo(global::Vallavan.Graph.Certainty obj)
    {
        int result;
        int tag2 = obj._tag;
        if (this._tag == tag2)
        {
            result = 0;
        }
        else
        {
            result = this._tag - tag2;
        }

        return result;
    }


    /// <summary>
    /// Unboxes obj. An argument of another type throws InvalidCastException, and null throws
    /// NullReferenceException rather than giving a result.
    /// </summary>
    [CompilerGenerated]
    public int CompareTo(object obj) => CompareTo((global::Vallavan.Graph.Certainty)obj);


    /// <summary>
    /// The comparer is not used; after the cast this works like CompareTo(Certainty).
    /// </summary>
    [CompilerGenerated]
    public int CompareTo(object obj, IComparer comp)
    {
        global::Vallavan.Graph.Certainty certainty = (global::Vallavan.Graph.Certainty)obj;
        int result;
        int tag2 = certainty._tag;
        if (this._tag == tag2)
        {
            result = 0;
        }
        else
        {
            result = this._tag - tag2;
        }

        return result;
    }


    /// <summary>
    /// The hash is the tag itself (0, 1 or 2), which agrees with tag-based equality; comp is not
    /// used.
    /// </summary>
    [CompilerGenerated]
    public int GetHashCode(IEqualityComparer comp)
    {
        return this._tag;
    }


    [CompilerGenerated]

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);


    [CompilerGenerated]
    public bool Equals(global::Vallavan.Graph.Certainty obj, IEqualityComparer comp)
    {
        int tag2 = obj._tag;
        return this._tag == tag2;
    }


    /// <summary>
    /// Returns false, rather than throwing, when obj is null or of another type.
    /// </summary>
    [CompilerGenerated]
    public bool Equals(object obj, IEqualityComparer comp)
    {
        if (obj is global::Vallavan.Graph.Certainty)
        {
            global::Vallavan.Graph.Certainty obj2 = (global::Vallavan.Graph.Certainty)obj;
            return Equals(obj2, comp);
        }

        return false;
    }

    /// <summary>
    /// Maps each case to one of three spellings; for example, Maybe with Letter gives "?". A kind
    /// other than the three handled ones falls out of the inner switch to the throw below, and so
    /// does a tag outside 0 to 2.
    /// </summary>
    public string ToString(CertaintyStringKind kind)
    {
        switch (this.Tag)
        {
            case 0:
                switch (kind)

                {

                    case CertaintyStringKind.Name:
                        return "False";

                    case CertaintyStringKind.Letter:
                        return "F";

                    case CertaintyStringKind.LogicSymbol:
                        return "⊥";

                    default:
                        break;
                }

                break;
            case 1:
                switch (kind)
                {
                    case CertaintyStringKind.Name:
                        return "Maybe";

                    case CertaintyStringKind.Letter:
                        return "?";

                    case CertaintyStringKind.LogicSymbol:
                        return "◊";

                    default:
                        break;
                }

                break;
            case 2:
                {
                    switch (kind)
                    {
                        case CertaintyStringKind.Name:
                            return "True";

                        case CertaintyStringKind.Letter:
                            return "T";

                        case CertaintyStringKind.LogicSymbol:
                            return "⊤";

                        default:
                            break;
                    }

                    break;
                }
        }

        // Reached only when no case matched. The exception carries a source location rather than
        // the offending values.
        throw new MatchFailureException("C:\\workspace\\repos\\vallavan-prism\\PrismForAL\\src\\Graph\\Classification.fs", 38, 14);
    }


    [CompilerGenerated]
    public bool Equals(global::Vallavan.Graph.Certainty obj)
    {
        int tag2 = obj._tag;
        return this._tag == tag2;
    }


    /// <summary>
    /// Returns false for null or for any object that is not a Certainty.
    /// </summary>
    [CompilerGenerated]
    public override bool Equals(object obj)
    {
        if (obj is global::Vallavan.Graph.Certainty)
        {
            return Equals((global::Vallavan.Graph.Certainty)obj);
        }

        return false;
    }
}
