/*
 * Defines a value-free ping marker and the JSON writer for an optional feature event kind. Every
 * non-null TelemetryPing equals every other, hashes to 0 and compares as 0, so any instance can
 * stand in for the shared one. The converter writes None as JSON null and Some as the Id that
 * FeatureEventKindMetadata.find returns for the kind.
 */
namespace Vallavan.Prism.Site.FeatureTelemetry;

using System;
using System.Collections;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Core;

public sealed class TelemetryPing
  : IEquatable<TelemetryPing>, IStructuralEquatable,
    IComparable<TelemetryPing>, IComparable, IStructuralComparable {
  public static TelemetryPing Instance { get; } = new();
  internal TelemetryPing() { }

  /// <summary>
  /// A null argument sorts before any ping and gives 1; any two pings give 0.
  /// </summary>
  public int CompareTo(TelemetryPing other) {
    return other is null ? 1 : 0;
  }

  public int CompareTo(object obj) {
    // A null argument casts to null and gives 1, while a non-ping object makes the cast throw
    // InvalidCastException.
    return CompareTo((TelemetryPing)obj);
  }

  public int CompareTo(object other, IComparer comparer) {
    return CompareTo((TelemetryPing)other);
  }

  public int GetHashCode(IEqualityComparer comparer) {
    return 0;
  }

  public override int GetHashCode() {
    return 0;
  }

  public bool Equals(TelemetryPing other) {
    return other is not null;
  }

  public bool Equals(object other, IEqualityComparer comparer) {
    return other is TelemetryPing ping && Equals(ping);
  }

  public override bool Equals(object obj) {
    return obj is TelemetryPing ping && Equals(ping);
  }
}

public sealed partial class TelemetryFeatureEventKindJsonConverter
  : JsonConverter<FSharpValueOption<FeatureEventKind>> {
  public override void Write(
    System.Text.Json.Utf8JsonWriter writer,
    FSharpValueOption<FeatureEventKind> valueToConvert,
    System.Text.Json.JsonSerializerOptions _options)
  {
    // None is written as an explicit JSON null, so the property still appears in the output.
    if (valueToConvert.IsNone) {
      writer.WriteNullValue();
      return;
    }

    var value = valueToConvert.Value;
    writer.WriteStringValue(
      FeatureEventKindMetadata.find(value).Id);
  }
}
