/*
 * Builds feature telemetry payloads and hands each one to two audiences. Trigger wraps a kind,
 * optional workspace, optional object symbol and optional argument into a payload with a fresh
 * Ulid. It runs the payload through a serialization check, then sends it through the static
 * messenger and raises the static F# event. The check uses JSON options from
 * createSerializationCheck and is gated by a shared suspend counter.
 */
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.License;
using System.Runtime.CompilerServices;
using Vallavan.Workspace;

namespace Vallavan.Prism.Site.FeatureTelemetry;

using Cysharp.Serialization.Json;
using OpenTelemetry;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;

[Sealed]
public sealed partial class FeatureTelemetry {
	internal static Trace<FeatureTelemetry> trace;

	internal static Ulid processId;

	public static Ulid ProcessId => processId;

	internal static FSharpEvent<FeatureTelemetryPayload> @event;

	internal static FeatureTelemetryMessenger messenger;

	internal static JsonSerializerOptions serializationCheckOptions;

	internal static Private.SharedSuspendable serializationCheck;

	/// <summary>
	/// Each read builds a new options instance rather than returning a stored one.
	/// </summary>
	public static JsonSerializerOptions JsonSerializerOptions {
		get {
			return createSerializationCheck();
		}
	}

	/// <summary>
	/// The returned scope comes from the same shared object whose counter SerializationSafePayload
	/// reads, and the check runs only while that counter reads zero.
	/// </summary>
	public static IDisposable SuspendSerializationCheck() {
		return (serializationCheck).Use();
	}

	/// <summary>
	/// The serialized output is discarded, so only an exception matters. On failure the arguments
	/// become null while id, kind, workspace and object symbol are kept, so the payload still goes
	/// out without them.
	/// </summary>
	internal static FeatureTelemetryPayload SerializationSafePayload(FeatureTelemetryPayload ev) {
		FeatureTelemetryPayload n;
		try {
			if (((Volatile.Read(ref (serializationCheck).counter)) == (0)) && (!(PrismEnv.IsPotentialEndUserEnvironment))) {
				TryJsonSerialize<FeatureTelemetryPayload>(ev);
			} else {
			}
			n = ev;
		} catch (Exception) {
			n = new FeatureTelemetryPayload(ev.idValue, ev.kindValue, ev.workspaceIdValue, ev.objectSymbolValue, null);
		}
		return n;
	}

	public static void Trigger(TelemetryEventKind kind, [OptionalArgument] FSharpOption<WorkspaceId> workspace, [OptionalArgument] FSharpOption<int> @object, [OptionalArgument] FSharpOption<object> arguments) {
		Ulid ulid = Ulid.NewUlid();
		FSharpOption<Ulid> fsharpOption;
		if (workspace != null) {
			WorkspaceId workspaceId = workspace.Value;
			fsharpOption = FSharpOption<Ulid>.Some(workspaceId.Item);
		} else {
			fsharpOption = null;
		}
		FSharpValueOption<int> fsharpValueOption;
		if (@object != null) {
			fsharpValueOption = FSharpValueOption<int>.NewValueSome(@object.Value);
		} else {
			fsharpValueOption = FSharpValueOption<int>.ValueNone;
		}
		object obj;
		// An exception argument is reduced to its ToString text, and if ToString itself throws,
		// the argument becomes null instead of failing the call.
		if (arguments != null) {
			object value = arguments.Value;
			Exception ex = value as Exception;
			if (ex != null) {
				string text;
				try {
					text = ((object)
                        ex).ToString();
				} catch (Exception) {
					text = null;
				}
				obj = text;
			} else {
				obj = value;
			}
		} else {
			obj = null;
		}
		FeatureTelemetryPayload featureTelemetryPayload = new FeatureTelemetryPayload(ulid,
			kind,
			fsharpOption, fsharpValueOption,
			obj);
		// Both the messenger and the event receive the checked payload, not the raw one, and
		// messenger delivery comes first.
		FeatureTelemetryPayload featureTelemetryPayload2 = SerializationSafePayload(featureTelemetryPayload);
		messenger.Send(new FeatureTelemetryPrismMessage(featureTelemetryPayload2));
		@event.Trigger(featureTelemetryPayload2);
	}

	public static void Ping() {
		Trigger(
			TelemetryEventKind.Ping,
			null,
			null,
			FSharpOption<object>.Some((
				TelemetryPing.Instance)));
	}

	/// <summary>
	/// Indentation is turned on only outside potential end-user environments. Nulls are skipped
	/// when writing, so a payload whose arguments were dropped serializes without that entry.
	/// </summary>
	internal static JsonSerializerOptions createSerializationCheck() {
		JsonSerializerOptions jsonSerializerOptions = new JsonSerializerOptions();
		if (PrismEnv.IsPotentialEndUserEnvironment) {
		} else {
			jsonSerializerOptions.WriteIndented = true;
		}
		jsonSerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
		(jsonSerializerOptions.Converters).Add(new ExceptionJsonConverter());
		(jsonSerializerOptions.Converters).Add(new JsonStringEnumConverter());
		(jsonSerializerOptions.Converters).Add(new UlidJsonConverter());
		JsonFSharpConverterExtensions.AddToJsonSerializerOptions(JsonFSharpOptions.Default(), jsonSerializerOptions);
		return jsonSerializerOptions;
	}
}

[Sealed]
public sealed class FeatureMetricsProcessor : BaseProcessor<System.Diagnostics.Activity> {
	internal System.Collections.Frozen.FrozenDictionary<FeatureEventKind, System.Diagnostics.Metrics.UpDownCounter<int>> features;

	public override void OnEnd(System.Diagnostics.Activity activity) { }
}
