/*
 * Defines three immutable telemetry records: a source naming the process, machine code and
 * optional license hash; a collection bundling a version, an id, a source and its events; and a
 * snapshot wrapping a set of per-kind metrics. Each type stores its values in internal fields that
 * only the constructor sets, and exposes them through getters carrying JSON property names.
 * Equality, hashing and ordering are structural and go field by field. The collection reaches into
 * TelemetrySource's comparer-taking methods for its Source field, so one comparer flows through
 * both records. FeatureMetricsSnapshot.Initialize builds its set from an EventKindMetricSequence,
 * and Empty and Full call Initialize with fixed arguments on every access.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Text.Json.Serialization;

namespace Vallavan.Prism.Site.FeatureTelemetry;

/// <summary>
/// Identifies where telemetry came from. Instances behave as values: equality, hashing and ordering
/// depend only on ProcessId, MachineCode and LicenseHash, and those fields are checked in that
/// order.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class TelemetrySource : IEquatable<TelemetrySource>, System.Collections.IStructuralEquatable, IComparable<TelemetrySource>, IComparable, System.Collections.IStructuralComparable
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal Ulid ProcessIdValue;
  [CompilationMapping(SourceConstructFlags.Field, 0)]
  [JsonPropertyName("process")]
  public Ulid ProcessId
  {
    [DebuggerNonUserCode]
    get { return ProcessIdValue; }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string MachineCodeValue;
  /// <summary>
  /// StringLength(24) is only validation metadata. The constructor stores whatever string it is
  /// given, including null or a longer value.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Field, 1)]
  [StringLength(24)]
  [JsonPropertyName("machine-code")]
  public string MachineCode
  {
    [DebuggerNonUserCode]
    get { return MachineCodeValue; }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpValueOption<string> LicenseHashValue;
  /// <summary>
  /// A struct option: ValueNone when there is no license hash and ValueSome with the hash string
  /// otherwise. Because it is a value type, the field itself is never null.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Field, 2)]
  [JsonPropertyName("license-hash")]
  public FSharpValueOption<string> LicenseHash
  {
    [DebuggerNonUserCode]
    get { return LicenseHashValue; }
  }

  /// <summary>
  /// DynamicDependency keeps every field and property of this type when the constructor survives
  /// trimming, so reflection-based JSON handling and the "%+A" printing in ToString still find
  /// them.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TelemetrySource))]
  public TelemetrySource(Ulid processId, string machineCode, FSharpValueOption<string> licenseHash)
  {
    this.ProcessIdValue = processId;
    this.MachineCodeValue = machineCode;
    this.LicenseHashValue = licenseHash;
  }

  /// <summary>
  /// F#'s "%+A" format prints the record structurally with its field names, which makes the output
  /// readable in logs and the debugger.
  /// </summary>
  public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TelemetrySource, string>>(new PrintfFormat<FSharpFunc<TelemetrySource, string>, Unit, string, string, TelemetrySource>("%+A")).Invoke(this); }
  /// <summary>
  /// Returns the first non-zero result from ProcessId, then MachineCode, then LicenseHash. A null
  /// argument returns 1, so null sorts before any instance. For example, with equal process ids and
  /// machine codes "A" and "B", the ordinal step is negative and this instance sorts first.
  /// </summary>
  public int CompareTo(TelemetrySource obj)
  {
    if (this is TelemetrySource pattern100)
    {
      if (!(obj is null))
      {
        System.Collections.IComparer comp = LanguagePrimitives.GenericComparer;
        int i;
        i = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Ulid>(LanguagePrimitives.GenericComparer, pattern100.ProcessIdValue, obj.ProcessIdValue);
        if (i < 0) { return i; }
        if (i > 0) { return i; }
        comp = LanguagePrimitives.GenericComparer;
        int h;
        // Ordinal comparison goes by UTF-16 code unit and ignores culture, so "Z" (0x5A) sorts
        // before "a" (0x61). A null MachineCode sorts before any non-null one.
        h = string.CompareOrdinal(this.MachineCodeValue, obj.MachineCodeValue);
        if (h < 0) { return h; }
        if (h > 0) { return h; }
        comp = LanguagePrimitives.GenericComparer;
        int g;
        // The option's own structural comparison settles the None/Some case first and only then
        // compares the contained hash strings using comp.
        g = this.LicenseHashValue.CompareTo((object)obj.LicenseHashValue, comp);
        if (g < 0) { return g; }
        if (g > 0) { return g; }
        return 0;
      }
      else
      {
        return 1;
      }
    }
    else
    {
      if (!(obj is null))
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }
  }

  /// <summary>
  /// The cast makes an argument of another type throw InvalidCastException. A null argument casts
  /// without error and reaches the typed overload, which returns 1.
  /// </summary>
  public int CompareTo(object obj) { return this.CompareTo((TelemetrySource)obj); }
  /// <summary>
  /// Uses the same field order as the typed CompareTo, but ProcessId and LicenseHash go through the
  /// supplied comparer; MachineCode stays ordinal whatever comp is. TelemetryCollection calls this
  /// overload when it orders its Source.
  /// </summary>
  public int CompareTo(object obj, System.Collections.IComparer comp)
  {
    TelemetrySource objTyped = (TelemetrySource)obj;
    if (this is TelemetrySource pattern101)
    {
      // A null obj casts to null and fails the type test, so the method returns 1, matching the
      // typed overload.
      if ((TelemetrySource)obj is TelemetrySource)
      {
        int i;
        i = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Ulid>(comp, pattern101.ProcessIdValue, objTyped.ProcessIdValue);
        if (i < 0) { return i; }
        if (i > 0) { return i; }
        int h;
        h = string.CompareOrdinal(this.MachineCodeValue, objTyped.MachineCodeValue);
        if (h < 0) { return h; }
        if (h > 0) { return h; }
        int g;
        g = this.LicenseHashValue.CompareTo((object)objTyped.LicenseHashValue, comp);
        if (g < 0) { return g; }
        if (g > 0) { return g; }
        return 0;
      }
      else
      {
        return 1;
      }
    }
    else
    {
      if ((TelemetrySource)obj is TelemetrySource)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }
  }

  /// <summary>
  /// Hashes the fields in reverse order (LicenseHash, MachineCode, ProcessId). Each step adds the
  /// constant, the field's hash and (i &lt;&lt; 6) + (i &gt;&gt; 2) of the running value; for
  /// example, a running value of 4 contributes 256 + 1 = 257. In C#'s default unchecked context the
  /// sums wrap on overflow. The same fields feed Equals, so instances that compare equal hash
  /// equally.
  /// </summary>
  public int GetHashCode(System.Collections.IEqualityComparer comp)
  {
    if (this is TelemetrySource)
    {
      int i = 0;
      i = -1640531527 + ((int)this.LicenseHashValue.GetHashCode(comp) + ((int)(i << 6) + (i >> 2)));
      // A null MachineCode hashes as 0. string.GetHashCode is randomized per process on .NET Core,
      // so these hashes must not be stored or compared across processes.
      i = -1640531527 + ((int)(this.MachineCodeValue is null ? 0 : this.MachineCodeValue.GetHashCode()) + ((int)(i << 6) + (i >> 2)));
      i = -1640531527 + ((int)LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Ulid>(comp, this.ProcessIdValue) + ((int)(i << 6) + (i >> 2)));
      return i;
    }
    else
    {
      return 0;
    }
  }

  /// <summary>
  /// Uses F#'s generic equality comparer, so this hash agrees with Equals(object) for dictionary
  /// and set use.
  /// </summary>
  override sealed public int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }
  /// <summary>
  /// Checks ProcessId, then MachineCode, then LicenseHash, and stops at the first mismatch.
  /// ProcessId and LicenseHash use comp, while MachineCode uses null-safe ordinal string.Equals, so
  /// two null machine codes count as equal. A null argument gives false.
  /// </summary>
  public bool Equals(TelemetrySource obj, System.Collections.IEqualityComparer comp)
  {
    if (this is TelemetrySource pattern102)
    {
      if (!(obj is null))
      {
        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Ulid>(comp, pattern102.ProcessIdValue, obj.ProcessIdValue))
        {
          if (string.Equals(this.MachineCodeValue, obj.MachineCodeValue))
          {
            return this.LicenseHashValue.Equals((object)obj.LicenseHashValue, comp);
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      if (!(obj is null))
      {
        return false;
      }
      else
      {
        return true;
      }
    }
  }

  /// <summary>
  /// Any argument that is not a TelemetrySource, including null, yields false instead of throwing
  /// as CompareTo(object) does.
  /// </summary>
  public bool Equals(object obj, System.Collections.IEqualityComparer comp)
  {
    if (obj is TelemetrySource pattern103)
    {
      return this.Equals(pattern103, comp);
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Uses F#'s ER (equivalence-relation) equality for ProcessId and LicenseHash, the semantics used
  /// for IEquatable and hashed collections. It checks fields in the same order as the comparer
  /// overload.
  /// </summary>
  public bool Equals(TelemetrySource obj)
  {
    if (this is TelemetrySource pattern104)
    {
      if (!(obj is null))
      {
        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Ulid>(pattern104.ProcessIdValue, obj.ProcessIdValue))
        {
          if (string.Equals(this.MachineCodeValue, obj.MachineCodeValue)) { return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpValueOption<string>>(this.LicenseHashValue, obj.LicenseHashValue); } else { return false; }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      if (!(obj is null)) { return false; } else { return true; }
    }
  }

  /// <summary>
  /// A type test guards the typed call, so null or a foreign type returns false.
  /// </summary>
  override sealed public bool Equals(object obj)
  {
    if (obj is TelemetrySource pattern105)
    {
      return this.Equals(pattern105);
    }
    else
    {
      return false;
    }
  }
}

/// <summary>
/// One batch of telemetry: a version string, the batch Ulid, the TelemetrySource that produced it
/// and its events. Equality, ordering and hashing cover all four fields and delegate Source to
/// TelemetrySource's own methods, so this collection's Source must be non-null for any of them.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class TelemetryCollection : IEquatable<TelemetryCollection>, System.Collections.IStructuralEquatable, IComparable<TelemetryCollection>, IComparable, System.Collections.IStructuralComparable
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string VersionValue;
  [CompilationMapping(SourceConstructFlags.Field, 0)]
  [JsonPropertyName("version")]
  public string Version
  {
    [DebuggerNonUserCode]
    get { return VersionValue; }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal Ulid IdValue;
  [CompilationMapping(SourceConstructFlags.Field, 1)]
  [JsonPropertyName("id")]
  public Ulid Id
  {
    [DebuggerNonUserCode]
    get { return IdValue; }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal TelemetrySource SourceValue;
  [CompilationMapping(SourceConstructFlags.Field, 2)]
  [JsonPropertyName("source")]
  public TelemetrySource Source
  {
    [DebuggerNonUserCode]
    get { return SourceValue; }
  }

  /// <summary>
  /// ImmutableArray is a struct, and a default (uninitialized) value is distinct from an empty
  /// array. The constructor stores either one as given.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal ImmutableArray<TelemetryEvent> EventsValue;
  [CompilationMapping(SourceConstructFlags.Field, 3)]
  [JsonPropertyName("events")]
  public ImmutableArray<TelemetryEvent> Events
  {
    [DebuggerNonUserCode]
    get { return EventsValue; }
  }

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TelemetryCollection))]
  public TelemetryCollection(string version, Ulid id, TelemetrySource source, ImmutableArray<TelemetryEvent> events)
  {
    this.VersionValue = version;
    this.IdValue = id;
    this.SourceValue = source;
    this.EventsValue = events;
  }

  public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TelemetryCollection, string>>(new PrintfFormat<FSharpFunc<TelemetryCollection, string>, Unit, string, string, TelemetryCollection>("%+A")).Invoke(this); }
  /// <summary>
  /// Returns the first non-zero result from Version, Id, Source and then Events; a null argument
  /// returns 1. For example, versions "1.2" and "1.10" first differ at index 2, where '2' (0x32) is
  /// greater than '1' (0x31), so "1.2" sorts after "1.10".
  /// </summary>
  public int CompareTo(TelemetryCollection obj)
  {
    if (this is TelemetryCollection pattern106)
    {
      if (!(obj is null))
      {
        int i;
        System.Collections.IComparer comp = LanguagePrimitives.GenericComparer;
        i = string.CompareOrdinal(this.VersionValue, obj.VersionValue);
        if (i < 0) { return i; }
        if (i > 0) { return i; }
        int h;
        h = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Ulid>(LanguagePrimitives.GenericComparer, pattern106.IdValue, obj.IdValue);
        if (h < 0) { return h; }
        if (h > 0) { return h; }
        comp = LanguagePrimitives.GenericComparer;
        int g;
        // This is an instance call on this collection's Source, so a null Source here throws
        // NullReferenceException. A null Source on the other side reaches TelemetrySource's
        // comparer overload and yields 1.
        g = this.SourceValue.CompareTo((object)obj.SourceValue, comp);
        if (g < 0) { return g; }
        if (g > 0) { return g; }
        // Events are compared last with F#'s generic comparison, so they only matter when version,
        // id and source are all equal.
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ImmutableArray<TelemetryEvent>>(LanguagePrimitives.GenericComparer, pattern106.EventsValue, obj.EventsValue);
      }
      else
      {
        return 1;
      }
    }
    else
    {
      if (!(obj is null))
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }
  }

  public int CompareTo(object obj) { return this.CompareTo((TelemetryCollection)obj); }
  /// <summary>
  /// Follows the same order as the typed CompareTo, with comp passed to Id, Source and Events;
  /// Version stays ordinal. A foreign type throws on the cast, and null returns 1.
  /// </summary>
  public int CompareTo(object obj, System.Collections.IComparer comp)
  {
    TelemetryCollection objTyped = (TelemetryCollection)obj;
    if (this is TelemetryCollection pattern107)
    {
      if ((TelemetryCollection)obj is TelemetryCollection)
      {
        int i;
        i = string.CompareOrdinal(this.VersionValue, objTyped.VersionValue);
        if (i < 0) { return i; }
        if (i > 0) { return i; }
        int h;
        h = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Ulid>(comp, pattern107.IdValue, objTyped.IdValue);
        if (h < 0) { return h; }
        if (h > 0) { return h; }
        int g;
        g = this.SourceValue.CompareTo((object)objTyped.SourceValue, comp);
        if (g < 0) { return g; }
        if (g > 0) { return g; }
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ImmutableArray<TelemetryEvent>>(comp, pattern107.EventsValue, objTyped.EventsValue);
      }
      else
      {
        return 1;
      }
    }
    else
    {
      if ((TelemetryCollection)obj is TelemetryCollection)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }
  }

  /// <summary>
  /// Mixes the fields in reverse order (Events, Source, Id, Version) with the same add-and-shift
  /// step as TelemetrySource. Source is hashed through its GetHashCode(comp), so the comparer
  /// reaches the nested record. A null Version hashes as 0.
  /// </summary>
  public int GetHashCode(System.Collections.IEqualityComparer comp)
  {
    if (this is TelemetryCollection)
    {
      int i = 0;
      i = -1640531527 + ((int)LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ImmutableArray<TelemetryEvent>>(comp, this.EventsValue) + ((int)(i << 6) + (i >> 2)));
      i = -1640531527 + ((int)this.SourceValue.GetHashCode(comp) + ((int)(i << 6) + (i >> 2)));
      i = -1640531527 + ((int)LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Ulid>(comp, this.IdValue) + ((int)(i << 6) + (i >> 2)));
      i = -1640531527 + ((int)(this.VersionValue is null ? 0 : this.VersionValue.GetHashCode()) + ((int)(i << 6) + (i >> 2)));
      return i;
    }
    else
    {
      return 0;
    }
  }

  override sealed public int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }
  /// <summary>
  /// Checks Version, then Id, then Source, then Events, and returns false at the first mismatch.
  /// Version uses null-safe ordinal string.Equals, and the other fields use comp, with Source
  /// delegating to TelemetrySource.Equals(TelemetrySource, IEqualityComparer).
  /// </summary>
  public bool Equals(TelemetryCollection obj, System.Collections.IEqualityComparer comp)
  {
    if (this is TelemetryCollection pattern108)
    {
      if (!(obj is null))
      {
        if (string.Equals(this.VersionValue, obj.VersionValue))
        {
          if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Ulid>(comp, pattern108.IdValue, obj.IdValue))
          {
            if (this.SourceValue.Equals(obj.SourceValue, comp))
            {
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ImmutableArray<TelemetryEvent>>(comp, pattern108.EventsValue, obj.EventsValue);
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      if (!(obj is null))
      {
        return false;
      }
      else
      {
        return true;
      }
    }
  }

  public bool Equals(object obj, System.Collections.IEqualityComparer comp)
  {
    if (obj is TelemetryCollection pattern109)
    {
      return this.Equals(pattern109, comp);
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Same order as the comparer overload, but Source goes through
  /// TelemetrySource.Equals(TelemetrySource), so ER equality holds all the way into the nested
  /// record.
  /// </summary>
  public bool Equals(TelemetryCollection obj)
  {
    if (this is TelemetryCollection pattern110)
    {
      if (!(obj is null))
      {
        if (string.Equals(this.VersionValue, obj.VersionValue))
        {
          if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Ulid>(pattern110.IdValue, obj.IdValue))
          {
            if (this.SourceValue.Equals(obj.SourceValue)) { return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ImmutableArray<TelemetryEvent>>(pattern110.EventsValue, obj.EventsValue); } else { return false; }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      if (!(obj is null)) { return false; } else { return true; }
    }
  }

  /// <summary>
  /// A type test guards the typed call, so null or a foreign type returns false.
  /// </summary>
  override sealed public bool Equals(object obj)
  {
    if (obj is TelemetryCollection pattern111)
    {
      return this.Equals(pattern111);
    }
    else
    {
      return false;
    }
  }
}

/// <summary>
/// Holds a feature's metrics as an F# set, so elements are kept in the set's comparison order and
/// any that compare equal collapse into one. Equality, hashing and ordering of the snapshot all
/// defer to the set.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class FeatureMetricsSnapshot : IEquatable<FeatureMetricsSnapshot>, System.Collections.IStructuralEquatable, IComparable<FeatureMetricsSnapshot>, IComparable, System.Collections.IStructuralComparable
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpSet<TelemetryEventKindMetric> MetricSet;
  [CompilationMapping(SourceConstructFlags.Field, 0)]
  [JsonPropertyName("metrics")]
  public FSharpSet<TelemetryEventKindMetric> Metrics
  {
    [DebuggerNonUserCode]
    get { return MetricSet; }
  }

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FeatureMetricsSnapshot))]
  public FeatureMetricsSnapshot(FSharpSet<TelemetryEventKindMetric> metrics) { this.MetricSet = metrics; }
  public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FeatureMetricsSnapshot, string>>(new PrintfFormat<FSharpFunc<FeatureMetricsSnapshot, string>, Unit, string, string, FeatureMetricsSnapshot>("%+A")).Invoke(this); }
  /// <summary>
  /// Delegates entirely to generic comparison of the two sets; a null argument returns 1.
  /// </summary>
  public int CompareTo(FeatureMetricsSnapshot obj)
  {
    if (this is FeatureMetricsSnapshot pattern112)
    {
      if (!(obj is null))
      {
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<TelemetryEventKindMetric>>(LanguagePrimitives.GenericComparer, pattern112.MetricSet, obj.MetricSet);
      }
      else
      {
        return 1;
      }
    }
    else
    {
      if (!(obj is null))
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }
  }

  public int CompareTo(object obj) { return this.CompareTo((FeatureMetricsSnapshot)obj); }
  /// <summary>
  /// The cast throws for a foreign type, while null fails the type test and returns 1. Otherwise
  /// the sets are compared with the supplied comparer.
  /// </summary>
  public int CompareTo(object obj, System.Collections.IComparer comp)
  {
    FeatureMetricsSnapshot objTyped = (FeatureMetricsSnapshot)obj;
    if (this is FeatureMetricsSnapshot pattern113)
    {
      if ((FeatureMetricsSnapshot)obj is FeatureMetricsSnapshot)
      {
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<TelemetryEventKindMetric>>(comp, pattern113.MetricSet, objTyped.MetricSet);
      }
      else
      {
        return 1;
      }
    }
    else
    {
      if ((FeatureMetricsSnapshot)obj is FeatureMetricsSnapshot)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }
  }

  /// <summary>
  /// Starting from i = 0, the shift term is 0, so the result is the constant plus the set's hash
  /// under comp.
  /// </summary>
  public int GetHashCode(System.Collections.IEqualityComparer comp)
  {
    if (this is FeatureMetricsSnapshot)
    {
      int i = 0;
      i = -1640531527 + ((int)LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<TelemetryEventKindMetric>>(comp, this.MetricSet) + ((int)(i << 6) + (i >> 2)));
      return i;
    }
    else
    {
      return 0;
    }
  }

  override sealed public int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }
  /// <summary>
  /// Compares the two sets with comp; a null argument gives false.
  /// </summary>
  public bool Equals(FeatureMetricsSnapshot obj, System.Collections.IEqualityComparer comp)
  {
    if (this is FeatureMetricsSnapshot pattern114)
    {
      if (!(obj is null))
      {
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<TelemetryEventKindMetric>>(comp, pattern114.MetricSet, obj.MetricSet);
      }
      else
      {
        return false;
      }
    }
    else
    {
      if (!(obj is null))
      {
        return false;
      }
      else
      {
        return true;
      }
    }
  }

  public bool Equals(object obj, System.Collections.IEqualityComparer comp)
  {
    if (obj is FeatureMetricsSnapshot pattern115)
    {
      return this.Equals(pattern115, comp);
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Creates an EventKindMetricSequence from the usage count, the first and last timestamps and
  /// versions, and the dismissed flag; the trailing null, 0 and null arguments are always passed
  /// unchanged. The set constructor enumerates that sequence to build the snapshot's metrics.
  /// </summary>
  public static FeatureMetricsSnapshot Initialize(int usages, FSharpValueOption<DateTimeOffset> firstAt, FSharpValueOption<string> firstVersion, FSharpValueOption<DateTimeOffset> lastAt, FSharpValueOption<string> lastVersion, bool dismissed) { return new FeatureMetricsSnapshot(new FSharpSet<TelemetryEventKindMetric>(new App.Serialization.SnapshotMachines.EventKindMetricSequence(usages, firstAt, firstVersion, lastAt, lastVersion, dismissed, null, 0, null))); }
  /// <summary>
  /// Builds a new snapshot on every access, with zero usages, no timestamps or versions, and not
  /// dismissed. Two results are equal by value even though they are different objects.
  /// </summary>
  public static FeatureMetricsSnapshot Empty { get { return FeatureMetricsSnapshot.Initialize(0, FSharpValueOption<DateTimeOffset>.ValueNone, FSharpValueOption<string>.ValueNone, FSharpValueOption<DateTimeOffset>.ValueNone, FSharpValueOption<string>.ValueNone, false); } }
  /// <summary>
  /// Like Empty, this builds a new instance on every access, here with one usage and dismissed set,
  /// and still with no timestamps or versions.
  /// </summary>
  public static FeatureMetricsSnapshot Full { get { return FeatureMetricsSnapshot.Initialize(1, FSharpValueOption<DateTimeOffset>.ValueNone, FSharpValueOption<string>.ValueNone, FSharpValueOption<DateTimeOffset>.ValueNone, FSharpValueOption<string>.ValueNone, true); } }
  /// <summary>
  /// Uses F#'s ER equality on the two sets; a null argument gives false.
  /// </summary>
  public bool Equals(FeatureMetricsSnapshot obj)
  {
    if (this is FeatureMetricsSnapshot pattern116)
    {
      if (!(obj is null))
      {
        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<TelemetryEventKindMetric>>(pattern116.MetricSet, obj.MetricSet);
      }
      else
      {
        return false;
      }
    }
    else
    {
      if (!(obj is null)) { return false; } else { return true; }
    }
  }

  /// <summary>
  /// A type test guards the typed call, so null or a foreign type returns false.
  /// </summary>
  override sealed public bool Equals(object obj)
  {
    if (obj is FeatureMetricsSnapshot pattern117)
    {
      return this.Equals(pattern117);
    }
    else
    {
      return false;
    }
  }
}
