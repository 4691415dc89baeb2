/*
 * Defines a value type for the nine kinds of procedural graph node: Module, AlObject, Procedure,
 * Trigger, Declaration, BuiltInFunction, Rimd, UserAction and Dispatch. Each kind is stored as one
 * integer tag from 0 to 8. Static properties create each kind, and the Is* properties test for
 * one. Equality, hashing and ordering all use that tag and nothing else. The type carries
 * FSharp.Core's SumType mapping, so F# code sees it as a union whose cases have no fields. The
 * struct holds no other state, so two values with the same tag are interchangeable.
 * default(ProceduralNodeKind) has tag 0 and therefore reads as Module.
 */
#pragma warning disable 1182

namespace Vallavan.Graph.Procedural
{
  using global::System;
  using global::System.Collections;
  using global::System.Diagnostics;
  using global::System.Diagnostics.CodeAnalysis;
  using global::System.Runtime.CompilerServices;
  using global::System.Runtime.InteropServices;
  using global::Microsoft.FSharp.Core;

  [Serializable]
  [StructLayout(LayoutKind.Sequential, Size=1)]
  [Struct]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public readonly struct ProceduralNodeKind: IEquatable<ProceduralNodeKind>, IStructuralEquatable, IComparable<ProceduralNodeKind>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// These constants repeat the literal values that the case properties pass to the constructor
    /// and that the Is* getters compare against. Nothing links the two, so a change to one must be
    /// copied by hand to the other.
    /// </summary>
    public static class Tags
    {
      public const int Module = 0;
      public const int AlObject = 1;
      public const int Procedure = 2;
      public const int Trigger = 3;
      public const int Declaration = 4;
      public const int BuiltInFunction = 5;
      public const int Rimd = 6;
      public const int UserAction = 7;
      public const int Dispatch = 8;
    }

    /// <summary>
    /// This field is the whole value. Because it is readonly, a value's kind can never change after
    /// construction.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static ProceduralNodeKind Module
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      get
      {
        // Every read creates a fresh struct. That is cheap, since the struct is one int, and the
        // result equals any other Module because equality looks only at the tag.
        return new ProceduralNodeKind(0);
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsModule
    {
      [DebuggerNonUserCode]
      get
      {
        return (this._tag) == (0);
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static ProceduralNodeKind AlObject
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      get
      {
        return new ProceduralNodeKind(1);
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsAlObject
    {
      [DebuggerNonUserCode]
      get
      {
        return (this._tag) == (1);
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static ProceduralNodeKind Procedure
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode]
      get
      {
        return new ProceduralNodeKind(2);
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsProcedure
    {
      [DebuggerNonUserCode]
      get
      {
        return (this._tag) == (2);
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static ProceduralNodeKind Trigger
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      [DebuggerNonUserCode]
      get
      {
        return new ProceduralNodeKind(3);
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsTrigger
    {
      [DebuggerNonUserCode]
      get
      {
        return (this._tag) == (3);
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static ProceduralNodeKind Declaration
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
      [DebuggerNonUserCode]
      get
      {
        return new ProceduralNodeKind(4);
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsDeclaration
    {
      [DebuggerNonUserCode]
      get
      {
        return (this._tag) == (4);
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static ProceduralNodeKind BuiltInFunction
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
      [DebuggerNonUserCode]
      get
      {
        return new ProceduralNodeKind(5);
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsBuiltInFunction
    {
      [DebuggerNonUserCode]
      get
      {
        return (this._tag) == (5);
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static ProceduralNodeKind Rimd
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
      [DebuggerNonUserCode]
      get
      {
        return new ProceduralNodeKind(6);
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsRimd
    {
      [DebuggerNonUserCode]
      get
      {
        return (this._tag) == (6);
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static ProceduralNodeKind UserAction
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
      [DebuggerNonUserCode]
      get
      {
        return new ProceduralNodeKind(7);
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsUserAction
    {
      [DebuggerNonUserCode]
      get
      {
        return (this._tag) == (7);
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static ProceduralNodeKind Dispatch
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
      [DebuggerNonUserCode]
      get
      {
        return new ProceduralNodeKind(8);
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsDispatch
    {
      [DebuggerNonUserCode]
      get
      {
        return (this._tag) == (8);
      }
    }

    /// <summary>
    /// The constructor accepts any int without a range check. A tag outside 0 to 8 produces a value
    /// for which every Is* property is false.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Vallavan.Graph.Procedural.ProceduralNodeKind))]
    [DebuggerNonUserCode]
    internal ProceduralNodeKind(int _tag)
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
        return this._tag;
      }
    }

    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      // The DebuggerDisplay attribute on the type calls this method. It formats the value with
      // FSharp.Core's "%+0.8A" printf pattern, and the nq specifier strips the quotes in the
      // debugger.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Vallavan.Graph.Procedural.ProceduralNodeKind, string>>(new PrintfFormat<FSharpFunc<global::Vallavan.Graph.Procedural.ProceduralNodeKind, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
      // The value is formatted with FSharp.Core's structured "%+A" printing, the same pattern
      // family the debugger display uses.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Vallavan.Graph.Procedural.ProceduralNodeKind, string>>(new PrintfFormat<FSharpFunc<global::Vallavan.Graph.Procedural.ProceduralNodeKind, string>, Unit, string, string, global::Vallavan.Graph.Procedural.ProceduralNodeKind>("%+A")).Invoke(this);
    }

    public int CompareTo(global::Vallavan.Graph.Procedural.ProceduralNodeKind obj)
    {
      // Values are ordered by tag, which follows declaration order from Module (0) to Dispatch
      // (8).
      int otherTag = obj._tag;
      if (this._tag == otherTag) {
        return 0;
      }
      // For valid tags the difference stays between -8 and 8, so it cannot overflow. For example,
      // Procedure (2) compared with Dispatch (8) returns -6.
      return this._tag - otherTag;
    }

    public int CompareTo(object obj)
    {
      // The unboxing cast throws InvalidCastException for an object of another type and
      // NullReferenceException for null. The Equals(object) overloads return false in those cases
      // instead.
      return this.CompareTo((global::Vallavan.Graph.Procedural.ProceduralNodeKind)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      // The comparer argument is not used. The ordering is the same tag subtraction as the typed
      // CompareTo.
      global::Vallavan.Graph.Procedural.ProceduralNodeKind other = (global::Vallavan.Graph.Procedural.ProceduralNodeKind)obj;
      int otherTag = other._tag;
      if (this._tag == otherTag) {
        return 0;
      }
      return this._tag - otherTag;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      // The hash is the tag itself, so hashes range from 0 to 8 and equal values always hash
      // equal. The comparer is not consulted.
      return this._tag;
    }

    public override int GetHashCode()
    {
      // This passes FSharp.Core's generic equality comparer, which the overload above ignores.
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(global::Vallavan.Graph.Procedural.ProceduralNodeKind obj, IEqualityComparer comp)
    {
      int otherTag = obj._tag;
      // Only the tags are compared, so the comparer parameter has no effect on the result.
      return this._tag == otherTag;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      // Null or a boxed value of another type yields false rather than an exception.
      if (obj is global::Vallavan.Graph.Procedural.ProceduralNodeKind) {
        global::Vallavan.Graph.Procedural.ProceduralNodeKind other = (global::Vallavan.Graph.Procedural.ProceduralNodeKind)obj;
        return this.Equals(other, comp);
      }
      return false;
    }

    public bool Equals(global::Vallavan.Graph.Procedural.ProceduralNodeKind obj)
    {
      int otherTag = obj._tag;
      return this._tag == otherTag;
    }

    public override bool Equals(object obj)
    {
      if (obj is global::Vallavan.Graph.Procedural.ProceduralNodeKind) {
        return this.Equals((global::Vallavan.Graph.Procedural.ProceduralNodeKind)obj);
      }
      return false;
    }
  }
}
