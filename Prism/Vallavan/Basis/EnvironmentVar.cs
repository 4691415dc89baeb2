/*
 * Models a closed set of four environment-variable cases, each a single shared instance told apart
 * only by an integer tag from 0 to 3. The static fields create the instances, the public
 * properties hand them out, and the Is… properties and Default switch on Tag. Equality, hashing
 * and ordering all reduce to comparing tags, so two instances with the same tag behave alike even
 * if they are different objects.
 */
namespace Vallavan.Basis
{
  using System;
  using System.Collections;
  using System.Diagnostics;
  using Microsoft.FSharp.Core;

  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType), RequireQualifiedAccess]
  [Serializable]
  public sealed class EnvironmentVar : IEquatable<EnvironmentVar>, IStructuralEquatable, IComparable<EnvironmentVar>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly EnvironmentVar _unique_PRISM_AL_CONTINUOUS_INTEGRATION = new EnvironmentVar(0);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly EnvironmentVar _unique_PRISM_AL_SEND_TELEMETRY = new EnvironmentVar(1);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly EnvironmentVar _unique_PRISM_AL_OPEN_TELEMETRY_CONSENT = new EnvironmentVar(2);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly EnvironmentVar _unique_PRISM_AL_DELETE_TEMP_GRAPH_FILES = new EnvironmentVar(3);

    [DebuggerNonUserCode]
    internal EnvironmentVar(int _tag)
    {
      this._tag = _tag;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public static EnvironmentVar PRISM_AL_CONTINUOUS_INTEGRATION
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      get => _unique_PRISM_AL_CONTINUOUS_INTEGRATION;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsPRISM_AL_CONTINUOUS_INTEGRATION => Tag == 0;

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public static EnvironmentVar PRISM_AL_SEND_TELEMETRY
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      get => _unique_PRISM_AL_SEND_TELEMETRY;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsPRISM_AL_SEND_TELEMETRY => Tag == 1;

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public static EnvironmentVar PRISM_AL_OPEN_TELEMETRY_CONSENT
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      get => _unique_PRISM_AL_OPEN_TELEMETRY_CONSENT;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsPRISM_AL_OPEN_TELEMETRY_CONSENT => Tag == 2;

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public static EnvironmentVar PRISM_AL_DELETE_TEMP_GRAPH_FILES
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      get => _unique_PRISM_AL_DELETE_TEMP_GRAPH_FILES;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsPRISM_AL_DELETE_TEMP_GRAPH_FILES => Tag == 3;

    public bool Default
    {
      get
      {
        // PRISM_AL_CONTINUOUS_INTEGRATION (tag 0) is the one shown case that falls to the default
        // branch and yields false, while tags 1 to 3 yield true; a tag with no branch here would
        // also get false.
        switch (Tag)
        {
          case 1:
          case 2:
          case 3:
            return true;
          default:
            return false;
        }
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public int Tag => _tag;

    [System.Runtime.CompilerServices.SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<EnvironmentVar, string>>(new PrintfFormat<FSharpFunc<EnvironmentVar, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<EnvironmentVar, string>>(new PrintfFormat<FSharpFunc<EnvironmentVar, string>, Unit, string, string, EnvironmentVar>("%+A")).Invoke(this);
    }

    public int CompareTo(EnvironmentVar? obj)
    {
      // A null argument sorts below every instance, so any non-null value compares as greater and
      // 1 is returned.
      if (obj == null)
      {
        return 1;
      }
      int tag2 = obj._tag;
      if (_tag == tag2)
      {
        return 0;
      }
      // Orders by tag difference, so only the sign is meaningful: PRISM_AL_SEND_TELEMETRY (1)
      // against PRISM_AL_DELETE_TEMP_GRAPH_FILES (3) gives 1 - 3 = -2, following declaration
      // order.
      return _tag - tag2;
    }

    public int CompareTo(object obj)
    {
      // The cast throws InvalidCastException when obj is some other type; a null obj passes the
      // cast and returns 1 from the typed overload.
      return CompareTo((EnvironmentVar)obj);
    }

    public int CompareTo(object? obj, IComparer comp)
    {
      EnvironmentVar environmentVar = (EnvironmentVar)obj;
      if (environmentVar == null)
      {
        return 1;
      }
      int tag2 = environmentVar._tag;
      if (_tag == tag2)
      {
        return 0;
      }
      return _tag - tag2;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      // The tag itself is the hash, 0 to 3, which agrees with tag-only equality; the comparer
      // argument is not consulted.
      return _tag;
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(EnvironmentVar obj, IEqualityComparer comp)
    {
      if (obj != null)
      {
        int tag2 = obj._tag;
        return _tag == tag2;
      }
      return false;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (obj is EnvironmentVar value)
      {
        return this.Equals(value, comp);
      }
      return false;
    }

    public bool Equals(EnvironmentVar obj)
    {
      if (obj != null)
      {
        int tag2 = obj._tag;
        return _tag == tag2;
      }
      return false;
    }

    public sealed override bool Equals(object obj)
    {
      if (obj is EnvironmentVar value)
      {
        return this.Equals(value);
      }
      return false;
    }
  }
}
