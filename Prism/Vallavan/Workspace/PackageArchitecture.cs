/*
 * Defines an immutable-looking record that describes an embedded application (id, name, publisher,
 * version, file name) and two tag-based enumerations that classify agent messages by access and by
 * kind, all built on FSharp.Core so they get structural equality, hashing, ordering and
 * printf-style text. The record hands ordering to ManifestComparers but does its own
 * field-by-field equality and hashing. The two enumerations reduce every comparison, hash and
 * equality check to a small integer tag held in shared static instances. Callers read data only
 * through get-only properties, which makes the types usable as dictionary keys and sort keys.
 */
namespace Vallavan.Workspace
{
  using System;
  using System.Collections;
  using System.Diagnostics;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using Microsoft.FSharp.Core;
  using Support;

  /// <summary>
  /// Record of five values. Equality and hashing compare every field, and equal manifests always
  /// produce the same hash.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class ReadyToRunManifest : IEquatable<ReadyToRunManifest>, IStructuralEquatable, IComparable<ReadyToRunManifest>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// The fields are internal and not readonly; the public Embedded* properties only read them.
    /// </summary>
    internal Guid AppGuid;
    internal string AppName;
    internal string AppPublisher;
    internal string AppVersion;
    internal string AppFileName;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public Guid EmbeddedAppId => AppGuid;
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string EmbeddedAppName => AppName;
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string EmbeddedAppPublisher => AppPublisher;
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string EmbeddedAppVersion => AppVersion;
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string EmbeddedAppFileName => AppFileName;

    /// <summary>
    /// Stores the arguments unchanged with no null checks. HashOf and string.Equals both accept
    /// null strings later.
    /// </summary>
    public ReadyToRunManifest(Guid embeddedAppId, string embeddedAppName, string embeddedAppPublisher, string embeddedAppVersion, string embeddedAppFileName)
    {
      AppGuid = embeddedAppId;
      AppName = embeddedAppName;
      AppPublisher = embeddedAppPublisher;
      AppVersion = embeddedAppVersion;
      AppFileName = embeddedAppFileName;
    }

    public override string ToString()
    {
      // "%+A" prints the record in F# syntax with each field name and value.
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ReadyToRunManifest, string>, Unit, string, string>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null argument sorts before any manifest. Otherwise ManifestComparers decides the order.
    /// </summary>
    public int CompareTo(ReadyToRunManifest obj)
    {
      if (obj == null)
        return 1;
      return ManifestComparers.CompareManifests(this, obj, null);
    }

    /// <summary>
    /// A non-manifest argument makes the cast throw InvalidCastException. A null argument casts to
    /// null and returns 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return CompareTo((ReadyToRunManifest)obj);
    }

    /// <summary>
    /// The structural comparer is passed on to ManifestComparers unchanged.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      var other = (ReadyToRunManifest)obj;
      if (other == null)
        return 1;
      return ManifestComparers.CompareManifestsWith(comp, this, other, null);
    }

    /// <summary>
    /// Mixes one field hash into the running hash. Example: with hash 0 and value 5, the result is
    /// -1640531527 + (5 + 0) = -1640531522, and that result is shifted into the next call.
    /// </summary>
    private static int CombineHash(int hash, int value)
    {
      return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }

    /// <summary>
    /// A null string contributes 0, so two manifests whose names are both null mix in identical
    /// values.
    /// </summary>
    private static int HashOf(string value)
    {
      return value == null ? 0 : value.GetHashCode();
    }

    /// <summary>
    /// Folds the fields in reverse declaration order, ending with the Guid. The comparer only
    /// affects the Guid's hash; strings always use their own GetHashCode. That matches Equals(obj,
    /// comp), which also uses the comparer only for the Guid.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      hash = CombineHash(hash, HashOf(AppFileName));
      hash = CombineHash(hash, HashOf(AppVersion));
      hash = CombineHash(hash, HashOf(AppPublisher));
      hash = CombineHash(hash, HashOf(AppName));
      hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, AppGuid));
      return hash;
    }

    /// <summary>
    /// Uses the generic equality comparer so that this agrees with Equals(object).
    /// </summary>
    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks the Guid first so mismatched ids fail before any string compare. string.Equals is
    /// ordinal and case-sensitive, and two null strings count as equal.
    /// </summary>
    public bool Equals(ReadyToRunManifest obj, IEqualityComparer comp)
    {
      if (obj == null)
        return false;
      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, AppGuid, obj.AppGuid)
        && string.Equals(AppName, obj.AppName)
        && string.Equals(AppPublisher, obj.AppPublisher)
        && string.Equals(AppVersion, obj.AppVersion)
        && string.Equals(AppFileName, obj.AppFileName);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      var other = obj as ReadyToRunManifest;
      if (other != null)
        return Equals(other, comp);
      return false;
    }

    /// <summary>
    /// Uses ER equality for the Guid; the strings follow the same ordinal rule as the comparer
    /// overload.
    /// </summary>
    public bool Equals(ReadyToRunManifest obj)
    {
      if (obj == null)
        return false;
      return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(AppGuid, obj.AppGuid)
        && string.Equals(AppName, obj.AppName)
        && string.Equals(AppPublisher, obj.AppPublisher)
        && string.Equals(AppVersion, obj.AppVersion)
        && string.Equals(AppFileName, obj.AppFileName);
    }

    /// <summary>
    /// Any object that is not a manifest, including null, is unequal.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      var other = obj as ReadyToRunManifest;
      if (other != null)
        return Equals(other);
      return false;
    }
  }

  /// <summary>
  /// Two-case union: Internal has tag 0 and External has tag 1. All of its behaviour depends on the
  /// tag alone.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [RequireQualifiedAccess]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public sealed class AgentMessageAccess : IEquatable<AgentMessageAccess>, IStructuralEquatable, IComparable<AgentMessageAccess>, IComparable, IStructuralComparable
  {
    internal readonly int _tag;
    /// <summary>
    /// Shared case instances, returned by the static Internal and External properties.
    /// </summary>
    internal static readonly AgentMessageAccess _unique_Internal = new AgentMessageAccess(0);
    internal static readonly AgentMessageAccess _unique_External = new AgentMessageAccess(1);

    internal AgentMessageAccess(int tag)
    {
      _tag = tag;
    }

    public static AgentMessageAccess Internal { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => _unique_Internal; }
    public bool IsInternal => Tag == 0;
    public static AgentMessageAccess External { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get => _unique_External; }
    public bool IsExternal => Tag == 1;
    public int Tag => _tag;

    [SpecialName]
    internal object __DebugDisplay()
    {
      // The DebuggerDisplay attribute calls this. "%+0.8A" limits how deeply the value is printed
      // in the debugger.
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AgentMessageAccess, string>, Unit, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AgentMessageAccess, string>, Unit, string, string>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by tag difference, so Internal (0) sorts before External (1).
    /// External.CompareTo(Internal) returns 1 - 0 = 1, and a null argument returns 1.
    /// </summary>
    public int CompareTo(AgentMessageAccess obj)
    {
      if (obj == null)
        return 1;
      if (_tag == obj._tag)
        return 0;
      return _tag - obj._tag;
    }

    public int CompareTo(object obj)
    {
      return CompareTo((AgentMessageAccess)obj);
    }

    /// <summary>
    /// The comparer is ignored because tags are plain integers. A wrong-typed argument throws
    /// InvalidCastException on the cast.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      var other = (AgentMessageAccess)obj;
      if (other == null)
        return 1;
      if (_tag == other._tag)
        return 0;
      return _tag - other._tag;
    }

    /// <summary>
    /// The tag is the hash, so Internal hashes to 0 and External to 1, whatever the comparer.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      return _tag;
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(AgentMessageAccess obj, IEqualityComparer comp)
    {
      // Equality is by tag rather than by reference, so a separately constructed instance with the
      // same tag still compares equal.
      return obj != null && _tag == obj._tag;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      var other = obj as AgentMessageAccess;
      if (other != null)
        return Equals(other, comp);
      return false;
    }

    /// <summary>
    /// Any tag other than 1 reports "Internal".
    /// </summary>
    public string Name
    {
      get
      {
        if (Tag == 1)
          return "External";
        return "Internal";
      }
    }

    public bool Equals(AgentMessageAccess obj)
    {
      return obj != null && _tag == obj._tag;
    }

    public sealed override bool Equals(object obj)
    {
      var other = obj as AgentMessageAccess;
      if (other != null)
        return Equals(other);
      return false;
    }
  }

  /// <summary>
  /// Three-case union: Command is tag 0, Query is tag 1 and Event is tag 2. It follows the same
  /// tag-only pattern as AgentMessageAccess.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [RequireQualifiedAccess]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public sealed class AgentMessageType : IEquatable<AgentMessageType>, IStructuralEquatable, IComparable<AgentMessageType>, IComparable, IStructuralComparable
  {
    internal readonly int _tag;
    /// <summary>
    /// Shared case instances, handed out by the static Command, Query and Event properties.
    /// </summary>
    internal static readonly AgentMessageType _unique_Command = new AgentMessageType(0);
    internal static readonly AgentMessageType _unique_Query = new AgentMessageType(1);
    internal static readonly AgentMessageType _unique_Event = new AgentMessageType(2);

    internal AgentMessageType(int tag)
    {
      _tag = tag;
    }

    public static AgentMessageType Command { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => _unique_Command; }
    public bool IsCommand => Tag == 0;
    public static AgentMessageType Query { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get => _unique_Query; }
    public bool IsQuery => Tag == 1;
    public static AgentMessageType Event { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get => _unique_Event; }
    public bool IsEvent => Tag == 2;
    public int Tag => _tag;

    [SpecialName]
    internal object __DebugDisplay()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AgentMessageType, string>, Unit, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AgentMessageType, string>, Unit, string, string>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders Command &lt; Query &lt; Event by tag difference. For example,
    /// Event.CompareTo(Command) returns 2 - 0 = 2; only the sign is meaningful.
    /// </summary>
    public int CompareTo(AgentMessageType obj)
    {
      if (obj == null)
        return 1;
      if (_tag == obj._tag)
        return 0;
      return _tag - obj._tag;
    }

    public int CompareTo(object obj)
    {
      return CompareTo((AgentMessageType)obj);
    }

    /// <summary>
    /// The comparer goes unused, and a null argument sorts it after nothing, returning 1.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      var other = (AgentMessageType)obj;
      if (other == null)
        return 1;
      if (_tag == other._tag)
        return 0;
      return _tag - other._tag;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      // Hash equals the tag, 0 to 2, so the three cases never collide.
      return _tag;
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(AgentMessageType obj, IEqualityComparer comp)
    {
      return obj != null && _tag == obj._tag;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      var other = obj as AgentMessageType;
      if (other != null)
        return Equals(other, comp);
      return false;
    }

    /// <summary>
    /// The default branch covers tag 0, so any unlisted tag is also reported as "Command".
    /// </summary>
    public string Name
    {
      get
      {
        switch (Tag)
        {
          case 1:
            return "Query";
          case 2:
            return "Event";
          default:
            return "Command";
        }
      }
    }

    public bool Equals(AgentMessageType obj)
    {
      return obj != null && _tag == obj._tag;
    }

    /// <summary>
    /// Non-AgentMessageType objects and null are unequal; otherwise the tags decide.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      var other = obj as AgentMessageType;
      if (other != null)
        return Equals(other);
      return false;
    }
  }
}
