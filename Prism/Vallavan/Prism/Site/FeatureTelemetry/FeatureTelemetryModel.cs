/*
 * Defines the telemetry model: a marker interface for messages, the event kind union of feature,
 * ping and exit, and the feature attributes' constructors, which parse version strings. It also
 * holds two JSON readers, one restoring an exception with only its message and one resolving a
 * feature kind by name. The rest is the static setup of FeatureTelemetry with its serialization
 * check, and a suspendable check that counts its holders with interlocked operations.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Basis.Cleanup;

namespace Vallavan.Prism
{
  /// A message sent over the program's messengers.
  public interface IPrismMessage { }
}

namespace Vallavan.Prism.Site.FeatureTelemetry
{
  /// What a telemetry event reports: the use of a feature, the program's ping, or its exit (F# union).
  [Serializable]
  public sealed class TelemetryEventKind : IEquatable<TelemetryEventKind>
  {
    /// <summary>
    /// Tag values of the three cases. Name and equality switch on these.
    /// </summary>
    public static class Tags { public const int Feature = 0, Ping = 1, Exit = 2; }

    internal readonly int tag;
    internal readonly FeatureEventKind item;

    TelemetryEventKind(int tag, FeatureEventKind item)
    {
      this.tag = tag;
      this.item = item;
    }

    public static TelemetryEventKind NewFeature(FeatureEventKind item) => new(Tags.Feature, item);
    /// <summary>
    /// Ping and Exit carry a default item, so every Ping equals every other Ping, and likewise for
    /// Exit.
    /// </summary>
    public static TelemetryEventKind Ping { get; } = new(Tags.Ping, default);
    public static TelemetryEventKind Exit { get; } = new(Tags.Exit, default);

    /// The event's name as the telemetry service receives it: the feature's enum name, or Ping, or Exit.
    public string Name => tag switch { Tags.Feature => item.ToString(), Tags.Ping => "Ping", _ => "Exit" };

    public bool Equals(TelemetryEventKind other) => other is not null && tag == other.tag && item == other.item;
    public override bool Equals(object obj) => obj is TelemetryEventKind other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(tag, item);
    public override string ToString() => Name;
  }

  public sealed partial class FeatureIdAttribute
  {
    /// <summary>
    /// Version.Parse throws on a malformed version string, so a bad version fails when the
    /// attribute is instantiated.
    /// </summary>
    public FeatureIdAttribute(string id, string introducedInVersion)
      : this(id, FSharpValueOption<Version>.NewValueSome(Version.Parse(introducedInVersion)), FSharpValueOption<Version>.ValueNone) { }

    public FeatureIdAttribute(string id, string introducedInVersion, string updatedInVersion)
      : this(id, FSharpValueOption<Version>.NewValueSome(Version.Parse(introducedInVersion)),
          FSharpValueOption<Version>.NewValueSome(Version.Parse(updatedInVersion))) { }
  }

  public sealed partial class FeatureGroupAttribute
  {
    public FeatureGroupAttribute(FeatureGroup[] groups) => this.groups = groups;
  }

  public static partial class FeatureEventKindMetadata
  {
    public static FeatureInfo find(FeatureEventKind kind) => featuresByKind[kind];
  }

  public sealed partial class ExceptionJsonConverter
  {
    /// <summary>
    /// The whole JSON value is read so the reader moves past it. Only the Message property is kept,
    /// and a missing Message gives an exception with a null message.
    /// </summary>
    public override Exception Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
      string message = null;
      using (var document = JsonDocument.ParseValue(ref reader))
        if (document.RootElement.TryGetProperty("Message", out var property))
          message = property.GetString();
      return new Exception(message);
    }
  }

  public sealed partial class TelemetryFeatureEventKindJsonConverter
  {
    /// <summary>
    /// A JSON null reads as none. Otherwise the string is looked up as a feature kind name.
    /// </summary>
    public override FSharpValueOption<FeatureEventKind> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
      reader.TokenType == JsonTokenType.Null
        ? FSharpValueOption<FeatureEventKind>.ValueNone
        : FeatureEventKindMetadata.tryFindFeatureKind(reader.GetString());
  }

  public sealed partial class FeatureTelemetry
  {
    /// <summary>
    /// The process id is created once here and stays the same for every telemetry source in this
    /// process.
    /// </summary>
    static FeatureTelemetry()
    {
      trace = Tracers.trace<FeatureTelemetry>();
      processId = Ulid.NewUlid();
      @event = new FSharpEvent<FeatureTelemetryPayload>();
      messenger = FeatureTelemetryMessenger.Default;
      serializationCheckOptions = createSerializationCheck();
      serializationCheck = new Private.SharedSuspendable();
    }

    /// Serialises the value as the telemetry does, so that a value it cannot write throws here.
    internal static string TryJsonSerialize<T>(T value) => JsonSerializer.Serialize(value, serializationCheckOptions);
  }

  internal static class Private
  {
    /// A check that is off while any of its users holds it suspended.
    internal sealed class SharedSuspendable
    {
      /// <summary>
      /// The number of holders currently suspending the check. The check is off while this is above
      /// zero.
      /// </summary>
      internal int counter;

      /// <summary>
      /// Increments on taking, and the returned handle decrements on dispose. Interlocked keeps the
      /// count correct when several threads take and release at once.
      /// </summary>
      internal IDisposable Use()
      {
        Interlocked.Increment(ref counter);
        return Disposable.Sync(FuncConvert.FromAction(() => { Interlocked.Decrement(ref counter); }));
      }
    }
  }
}
