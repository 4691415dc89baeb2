/*
 * Gathers telemetry payloads into a mailbox agent that handles one message at a time. New
 * registers the collector with the messenger, and each payload it receives is posted to the agent
 * as an Event message. CollectAsync, CollectPeriodicAsync and Shutdown drive collections by asking
 * the agent for a reply. Both dispose paths go through the shared usage state.
 */
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.License;
using System.Runtime.CompilerServices;
using Vallavan.Basis.Cleanup;
using CommunityToolkit.Mvvm.Messaging;
using Serilog;
using System;
using Vallavan.Workspace;
using App.Serialization;

namespace Vallavan.Prism.Site.FeatureTelemetry;

[Sealed]
public sealed partial class FeatureTelemetryCollector : IAsyncDisposable, IDisposable, IRecipient<FeatureTelemetryPrismMessage> {
	/// <summary>
	/// Shared by Shutdown's Guard call and both dispose paths.
	/// </summary>
	internal AtomicUsageState<FeatureTelemetryCollector> usage;

	internal bool disposed;

	internal FSharpOption<TimeSpan> serviceRequestedCollectionInterval;

	internal FSharpOption<DateTimeOffset> lastServiceCollectionRequestTimestamp;

	internal bool isDisabledByServer;

	internal FSharpMailboxProcessor<FeatureTelemetryCollectorMessage> agent;

	internal IDisposable onErrorSubscription;

	/// <summary>
	/// Registration must follow construction, or payloads sent through
	/// FeatureTelemetryMessenger.Default never reach this collector's agent.
	/// </summary>
	public static FeatureTelemetryCollector New(IFeatureTelemetryContext context, ILogger logger) {
		FeatureTelemetryCollector featureTelemetryCollector = new FeatureTelemetryCollector(context, logger);
		FeatureTelemetryMessenger.Default.Register(featureTelemetryCollector);
		return featureTelemetryCollector;
	}

	public bool IsDisabledByServer { get {
        return isDisabledByServer; } }

	public FSharpOption<DateTimeOffset> LastServiceCollectionRequestTimestamp { get {
        return lastServiceCollectionRequestTimestamp; } }

	public FSharpOption<TimeSpan> ServiceRequestedCollectionInterval { get {
        return serviceRequestedCollectionInterval; } }

	/// <summary>
	/// Nothing runs until the returned async is started, because Delay defers the closure's work to
	/// each run.
	/// </summary>
	public FSharpAsync<FSharpOption<TimeSpan>> CollectAsync(TimeSpan timeout) {
		return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FSharpOption<TimeSpan>>(
			new CollectorClosures.CollectRequest(this, timeout));
	}

	public FSharpAsync<Unit> CollectPeriodicAsync(TimeSpan interval, TimeSpan timeout) {
		return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(
			new CollectorClosures.IntervalLoop(this, interval, timeout));
	}

	/// <summary>
	/// Triggers an Exit event, then blocks for the agent's collect reply for at most the timeout in
	/// whole milliseconds: for example, 2.5 s becomes 2500. The reply and any exception, including
	/// a timeout, are ignored.
	/// </summary>
	public void Shutdown(TimeSpan timeout) {
		usage.Guard(null);
		try {
			FeatureTelemetry.Trigger(TelemetryEventKind.Exit, null, null, null);
			FSharpOption<TimeSpan> reply = agent.PostAndReply(CollectorClosures.CollectMessageFactoryB.Instance, FSharpOption<int>.Some((int)timeout.TotalMilliseconds));
		} catch (Exception) {
		}
	}

	public FSharpAsync<Unit> ShutdownAsync(TimeSpan timeout) {
		return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(
			new CollectorClosures.GuardedDisposeCollector(this, timeout));
	}

	/// <summary>
	/// Post does not wait, so the sender is not held up by collection, and the agent takes events
	/// in posting order.
	/// </summary>
	void IRecipient<FeatureTelemetryPrismMessage>.Receive(FeatureTelemetryPrismMessage message) {
		agent.Post(FeatureTelemetryCollectorMessage.NewEvent(message.Payload));
	}

	/// <summary>
	/// Both dispose paths hand their work to the usage state rather than disposing directly.
	/// </summary>
	void IDisposable.Dispose() {
		usage.DisposeSync(
			new CollectorClosures.DisposeCollectorInner(this));
	}

	ValueTask IAsyncDisposable.DisposeAsync() {
		return usage.DisposeAsync(
			new CollectorClosures.CollectorRunTask(this),
			null);
	}
}
