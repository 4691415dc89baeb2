/*
 * Describes one metric row as an Index name, a SubIndex name and an optional Count, used as the
 * row type for the metrics table builder. Rows sort by ordinal comparison of Index, then SubIndex,
 * then Count. Equality and hashing use the same three fields, so rows that are equal also hash
 * alike.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
#nullable disable
namespace Vallavan.Graph;
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class WorkspaceGraphStringMetric : 
  IEquatable<WorkspaceGraphStringMetric>,
  IStructuralEquatable,
  IComparable<WorkspaceGraphStringMetric>,
  IComparable,
  IStructuralComparable
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string IndexKey;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string SubIndexKey;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpValueOption<int> CountValue;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string Index { [DebuggerNonUserCode] get => this.IndexKey; }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public string SubIndex { [DebuggerNonUserCode] get => this.SubIndexKey; }

  /// <summary>
  /// ValueNone marks a row with no count; it is not the same as a count of zero.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public FSharpValueOption<int> Count { [DebuggerNonUserCode] get => this.CountValue; }

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (WorkspaceGraphStringMetric))]
  public WorkspaceGraphStringMetric(
    string index,
    string subIndex,
    FSharpValueOption<int> count)
  {
    this.IndexKey = index;
    this.SubIndexKey = subIndex;
    this.CountValue = count;
  }

  public override string ToString()
  {
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WorkspaceGraphStringMetric, string>>(new PrintfFormat<FSharpFunc<WorkspaceGraphStringMetric, string>, Unit, string, string, WorkspaceGraphStringMetric>("%+A")).Invoke(this);
  }

  public int CompareTo(WorkspaceGraphStringMetric obj)
  {
    if (this == null)
      return obj == null ? 0 : -1;
    if (obj == null)
      return 1;
    // Ordinal comparison orders by character code, so "Types" sorts before "types" because 'T' is
    // 84 and 't' is 116; culture rules play no part.
    int num1 = string.CompareOrdinal(this.IndexKey, obj.IndexKey);
    if (num1 != 0)
      return num1;
    int num2 = string.CompareOrdinal(this.SubIndexKey, obj.SubIndexKey);
    if (num2 != 0)
      return num2;
    // Counts are compared only when both names match; F# compares a value option by its case
    // first, so ValueNone sorts before ValueSome 0.
    return this.CountValue.CompareTo((object) obj.CountValue, LanguagePrimitives.GenericComparer);
  }

  /// <summary>
  /// Casts without a type check, so passing a non-metric object throws InvalidCastException.
  /// </summary>
  public int CompareTo(object obj) => this.CompareTo((WorkspaceGraphStringMetric) obj);

  public int CompareTo(object obj, IComparer comp)
  {
    // Same ordering as the typed CompareTo, but the counts are compared with the caller's
    // comparer.
    WorkspaceGraphStringMetric graphStringMetric = (WorkspaceGraphStringMetric) obj;
    if (this == null)
      return ((WorkspaceGraphStringMetric) obj) == null ? 0 : -1;
    if (((WorkspaceGraphStringMetric) obj) == null)
      return 1;
    int num1 = string.CompareOrdinal(this.IndexKey, graphStringMetric.IndexKey);
    if (num1 != 0)
      return num1;
    int num2 = string.CompareOrdinal(this.SubIndexKey, graphStringMetric.SubIndexKey);
    return num2 != 0 ? num2 : this.CountValue.CompareTo((object) graphStringMetric.CountValue, comp);
  }

  public int GetHashCode(IEqualityComparer comp)
  {
    if (this == null)
      return 0;
    // Mixes Count, then SubIndex, then Index into a running value starting at 0; each step adds
    // the field's hash to the previous value shifted left by 6 and right by 2, plus a fixed
    // constant. A null string adds 0. The strings use string.GetHashCode, which .NET randomizes
    // per process, so these hashes should not be stored or sent between processes.
    int hash = 0;
    int num1 = -1640531527 + (this.CountValue.GetHashCode(comp) + (hash << 6) + (hash >> 2));
    int num2 = -1640531527 + ((this.SubIndexKey != null ? this.SubIndexKey.GetHashCode() : 0) + (num1 << 6) + (num1 >> 2));
    int hash1 = -1640531527 + ((this.IndexKey != null ? this.IndexKey.GetHashCode() : 0) + (num2 << 6) + (num2 >> 2));
    return hash1;
  }

  public sealed override int GetHashCode() => this.GetHashCode((IEqualityComparer) LanguagePrimitives.GenericEqualityComparer);

  public bool Equals(WorkspaceGraphStringMetric obj, IEqualityComparer comp)
  {
    // Names are compared with ordinal string equality and the count with the given comparer,
    // matching the fields that are hashed; a null obj gives false.
    if (this != null)
      return obj != null && string.Equals(this.IndexKey, obj.IndexKey) && string.Equals(this.SubIndexKey, obj.SubIndexKey) && this.CountValue.Equals((object) obj.CountValue, comp);
    return ((object) obj == null ? 1 : 0) != 0;
  }

  public bool Equals(object obj, IEqualityComparer comp)
  {
    return obj is WorkspaceGraphStringMetric other && this.Equals(other, comp);
  }

  public bool Equals(WorkspaceGraphStringMetric obj)
  {
    // Uses F# equivalence-relation equality for the count, so ValueNone equals only ValueNone.
    if (this != null)
      return obj != null && string.Equals(this.IndexKey, obj.IndexKey) && string.Equals(this.SubIndexKey, obj.SubIndexKey) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpValueOption<int>>(this.CountValue, obj.CountValue);
    return ((object) obj == null ? 1 : 0) != 0;
  }

  public sealed override bool Equals(object obj)
  {
    return obj is WorkspaceGraphStringMetric other && this.Equals(other);
  }
}
