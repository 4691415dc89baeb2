/*
 * Carries feature telemetry events over an in-process messenger. A payload holds an event id, its
 * kind, an optional workspace id, an optional symbol and an untyped arguments object.
 * FeatureTelemetryPrismMessage wraps one payload. FeatureTelemetryMessenger registers recipients
 * and sends messages under a single token. Every token value equals every other, so all
 * registrations and sends made through the class share one channel. ExceptionJsonConverter writes
 * an exception as an object with just its message.
 */
namespace Vallavan.Prism.Site.FeatureTelemetry;

using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.FSharp.Core;
using Vallavan.Basis;

public sealed class FeatureTelemetryPayload {
  internal Ulid idValue;
  internal TelemetryEventKind kindValue;
  internal FSharpOption<Ulid> workspaceIdValue;
  internal FSharpValueOption<int> objectSymbolValue;
  internal object argumentsValue;

  public FeatureTelemetryPayload(
    Ulid id,
    TelemetryEventKind kind,
    FSharpOption<Ulid> workspaceId,
    FSharpValueOption<int> objectSymbol,
    object arguments)
  {
    idValue = id;
    kindValue = kind;
    workspaceIdValue = workspaceId;
    objectSymbolValue = objectSymbol;
    argumentsValue = arguments;
  }

  public Ulid Id => idValue;

  public TelemetryEventKind Kind => kindValue;

  [StringLength(8)]
  public FSharpOption<Ulid> WorkspaceId => workspaceIdValue;

  public FSharpValueOption<int> ObjectSymbol => objectSymbolValue;

  public object Arguments => argumentsValue;
}

public struct FeatureTelemetryToken
  : IEquatable<FeatureTelemetryToken>, IStructuralEquatable,
    IComparable<FeatureTelemetryToken>, IComparable, IStructuralComparable {
  /// <summary>
  /// Each read returns a new default struct, which is fine because all tokens compare and hash the
  /// same.
  /// </summary>
  public static FeatureTelemetryToken Instance => new FeatureTelemetryToken();

  public int CompareTo(FeatureTelemetryToken other) {
    return 0;
  }

  public int CompareTo(object obj) {
    // The cast makes a non-token argument throw InvalidCastException, and unboxing null into the
    // struct throws NullReferenceException.
    _ = (FeatureTelemetryToken)obj;
    return 0;
  }

  public int CompareTo(object other, IComparer comparer) {
    _ = (FeatureTelemetryToken)other;
    return 0;
  }

  public int GetHashCode(IEqualityComparer comparer) {
    return 0;
  }

  public override int GetHashCode() {
    return 0;
  }

  public bool Equals(FeatureTelemetryToken other) {
    return true;
  }

  public bool Equals(object other, IEqualityComparer comparer) {
    return other is FeatureTelemetryToken;
  }

  public override bool Equals(object obj) {
    return obj is FeatureTelemetryToken;
  }
}

public sealed class FeatureTelemetryPrismMessage : IPrismMessage {
  internal FeatureTelemetryPayload payloadValue;

  public FeatureTelemetryPrismMessage(FeatureTelemetryPayload payload) {
    payloadValue = payload;
  }

  public FeatureTelemetryPayload Payload => payloadValue;
}

public sealed class FeatureTelemetryMessenger {
  internal IMessenger messenger;
  internal static FeatureTelemetryToken token = FeatureTelemetryToken.Instance;
  /// <summary>
  /// WeakReferenceMessenger.Default holds recipients only weakly, so a recipient has to be kept
  /// alive elsewhere to keep receiving messages.
  /// </summary>
  internal static FeatureTelemetryMessenger instance = new FeatureTelemetryMessenger(WeakReferenceMessenger.Default);

  internal FeatureTelemetryMessenger(IMessenger messenger) {
    this.messenger = messenger;
  }

  public static FeatureTelemetryMessenger Default => instance;

  public void Register(IRecipient<FeatureTelemetryPrismMessage> recipient) {
    // The registration is keyed by message type and token, so only sends made with an equal token
    // reach this recipient. Messages sent on the same messenger without the token do not.
    messenger.Register<FeatureTelemetryPrismMessage, FeatureTelemetryToken>(recipient, token);
  }

  public void Send(FeatureTelemetryPrismMessage message) {
    // Delivery is synchronous to every recipient registered through Register, since they all share
    // the one token value.
    messenger.Send<FeatureTelemetryPrismMessage, FeatureTelemetryToken>(message, token);
  }
}

public sealed partial class ExceptionJsonConverter : JsonConverter<Exception> {
  public override void Write(
    Utf8JsonWriter writer,
    Exception value,
    JsonSerializerOptions options)
  {
    writer.WriteStartObject();
    // Only Message is written. Type, stack trace and inner exceptions are left out of the JSON.
    writer.WriteString("Message", value.Message);
    writer.WriteEndObject();
  }
}
