/*
 * Buffers feature telemetry events in an F# mailbox agent and periodically posts them to the
 * telemetry service. Events, collect requests and the dispose request all reach HandleAsync as
 * agent messages, and the agent's loop runs while disposed is false. A collection first posts a
 * check to the service. If the service declines, the collector disables itself for good and tells
 * the context. Otherwise the collector keeps the interval the service asked for and posts the
 * buffered events as one collection. The closure classes build the collect request, the interval
 * loop, and the dispose paths: stop receiving, post Dispose, remove the error handler and dispose
 * the agent.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using App.Serialization;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.Basis.Cleanup;
using Vallavan.Basis.Crypto;
using Vallavan.Prism.Site.FeatureTelemetry;
using Vallavan.Syntax;
using Vallavan.Workspace;

namespace Vallavan.Prism.Site.FeatureTelemetry
{
  /// The telemetry service's answer to a check: whether it takes telemetry, and the collection interval it asks for.
  public sealed class TelemetryCheckResponse
  {
    public bool enabled { get; set; }
    /// <summary>
    /// Null when the service asks for no interval of its own.
    /// </summary>
    public TimeSpan? interval { get; set; }
  }

  public sealed partial class FeatureTelemetryCollector
  {
    internal readonly IFeatureTelemetryContext context;
    internal readonly ILogger logger;
    /// <summary>
    /// The events gathered since the last collection. Event messages add to it, and each collection
    /// empties it.
    /// </summary>
    internal readonly List<FeatureTelemetryPayload> pending = new();

    /// <summary>
    /// The agent's loop keeps taking messages while disposed is false and hands each to HandleAsync
    /// as a task. The agent starts at once, so messages can be posted as soon as the constructor
    /// returns.
    /// </summary>
    internal FeatureTelemetryCollector(IFeatureTelemetryContext context, ILogger logger)
    {
      this.context = context;
      this.logger = logger;
      usage = new AtomicUsageState<FeatureTelemetryCollector>();
      agent = new FSharpMailboxProcessor<FeatureTelemetryCollectorMessage>(FuncConvert.FromFunc<FSharpMailboxProcessor<FeatureTelemetryCollectorMessage>, FSharpAsync<Unit>>(inbox =>
        AgentLoops.Run(inbox, FuncConvert.FromFunc(() => !disposed), FuncConvert.FromFunc<FeatureTelemetryCollectorMessage, FSharpAsync<Unit>>(message =>
          AgentLoops.FromTask(() => HandleAsync(message))))), null);
      // The handler is held in a local so that the same delegate can be removed when the
      // subscription is disposed.
      FSharpHandler<Exception> onError = (_, ex) => logger.Error(ex, "Feature telemetry collector failed");
      agent.Error += onError;
      onErrorSubscription = Disposable.Sync(FuncConvert.FromAction(() => { agent.Error -= onError; }));
      agent.Start();
    }

    /// <summary>
    /// Event buffers the payload. Collect replies with the interval the collection returns. Dispose
    /// sets the flag the loop checks, then replies so that the poster can proceed with teardown.
    /// Any other message is ignored.
    /// </summary>
    internal async Task HandleAsync(FeatureTelemetryCollectorMessage message)
    {
      switch (message)
      {
        case FeatureTelemetryCollectorMessage.Event e:
          pending.Add(e.item);
          break;
        case FeatureTelemetryCollectorMessage.Collect c:
          c.item.Reply(await CollectPendingAsync());
          break;
        case FeatureTelemetryCollectorMessage.Dispose d:
          disposed = true;
          d.item.Reply(null);
          break;
      }
    }

    /// Posts the events gathered since the last collection when the user allows telemetry and the service takes it;
    /// answers the collection interval the service asked for.
    internal async Task<FSharpOption<TimeSpan>> CollectPendingAsync()
    {
      // The buffer is snapshotted and cleared before any await. As a result, events are dropped
      // rather than kept when telemetry is not allowed, the service is disabled, or the post
      // fails.
      var payloads = pending.ToImmutableArray();
      pending.Clear();
      // With nothing to send, or telemetry off, the last interval the service asked for is
      // returned unchanged.
      if (payloads.IsEmpty || isDisabledByServer || !context.IsTelemetryAllowed)
        return serviceRequestedCollectionInterval;
      try
      {
        // A client is created for each collection and disposed when it ends.
        using var http = VallavanSite.Current.CreateHttpClient("FeatureTelemetryCollector");
        var source = new TelemetrySource(FeatureTelemetry.ProcessId, context.LicenseMachineCode, context.LicenseHash);
        // The check's body is read without checking its status code.
        var check = await PostAsync(http, VallavanSite.Current.TelemetryCheck, source);
        var answer = JsonSerializer.Deserialize<TelemetryCheckResponse>(await check.Content.ReadAsStringAsync(), SerializerConfig.Options);
        lastServiceCollectionRequestTimestamp = FSharpOption<DateTimeOffset>.Some(DateTimeOffset.Now);
        // Declining is permanent. The flag stops later collections and ends the interval loop, the
        // interval is cleared, and none is returned.
        if (!answer.enabled)
        {
          isDisabledByServer = true;
          serviceRequestedCollectionInterval = null;
          context.ServerDisableTelemetry();
          logger.Information("The telemetry service disabled feature telemetry");
          return null;
        }
        // Replaced on every answer, so an answer without an interval clears the earlier one.
        serviceRequestedCollectionInterval = answer.interval is { } interval ? FSharpOption<TimeSpan>.Some(interval) : null;
        var collection = new TelemetryCollection(PrismEnv.ProductVersion, Ulid.NewUlid(), source, payloads.Select(ToEvent).ToImmutableArray());
        (await PostAsync(http, VallavanSite.Current.TelemetryCreate, collection)).EnsureSuccessStatusCode();
        logger.Debug("Posted {Count} feature telemetry events", payloads.Length);
      }
      catch (Exception ex)
      {
        logger.Warning(ex, "Feature telemetry could not be posted");
      }
      // After success or failure, the caller gets the interval the service last asked for.
      return serviceRequestedCollectionInterval;
    }

    /// <summary>
    /// Serialises with the same options FeatureTelemetry uses for its serialization check, and
    /// posts the result as UTF-8 JSON.
    /// </summary>
    static Task<HttpResponseMessage> PostAsync<T>(HttpClient http, Uri address, T body) =>
      http.PostAsync(address, new StringContent(JsonSerializer.Serialize(body, FeatureTelemetry.serializationCheckOptions), Encoding.UTF8, "application/json"));

    /// The event as the service receives it: the workspace under a pseudonym of its source, and the object by its number and type.
    internal TelemetryEvent ToEvent(FeatureTelemetryPayload payload)
    {
      // Without a workspace id, the event carries neither a workspace nor an object.
      var workspace = FSharpValueOption<string>.ValueNone;
      var telemetryObject = FSharpValueOption<TelemetryObject>.ValueNone;
      if (payload.WorkspaceId != null)
      {
        var workspaceId = new WorkspaceId(payload.WorkspaceId.Value);
        var sourceRef = context.TryFindSourceRef(workspaceId);
        // The workspace's source reference text is used when the context finds one; otherwise the
        // workspace id is used.
        var name = sourceRef.IsSome ? sourceRef.Value.ToString() : workspaceId.Item.ToString();
        // Only the first 8 characters of the pseudonym are sent, never the name itself.
        workspace = FSharpValueOption<string>.NewValueSome(Pseudonymizer.transformFull(name).Substring(0, 8));
        if (payload.ObjectSymbol.IsSome)
          telemetryObject = TryFindObject(workspaceId, payload.ObjectSymbol.Value);
      }
      return new TelemetryEvent(payload.Id, payload.Kind.Name, workspace, telemetryObject, payload.Arguments);
    }

    /// The object by its number (none when it has only a name) and its type, as the workspace's symbol index holds it.
    internal FSharpValueOption<TelemetryObject> TryFindObject(WorkspaceId workspaceId, int symbol)
    {
      // When the context holds no index for the workspace, the event goes without an object.
      var symbols = context.TryFindSymbols(workspaceId);
      if (symbols.IsNone)
        return FSharpValueOption<TelemetryObject>.ValueNone;
      var descriptor = symbols.Value.Object(symbol);
      // The number is null when the object is referenced by something other than an Id.
      var number = descriptor.idReference.Reference is Reference.Id id ? id.Item.ToString() : null;
      return FSharpValueOption<TelemetryObject>.NewValueSome(new TelemetryObject(number, descriptor.ObjectType));
    }

    /// <summary>
    /// Unregisters this collector from the feature telemetry messenger, so no further messages are
    /// delivered to it.
    /// </summary>
    internal void StopReceiving() =>
      FeatureTelemetryMessenger.Default.messenger.Unregister<FeatureTelemetryPrismMessage, FeatureTelemetryToken>(this, FeatureTelemetryMessenger.token);
  }
}

namespace App.Serialization
{
  internal static class CollectorClosures
  {
    /// <summary>
    /// Turns a reply channel into a Collect message. One shared instance serves every request.
    /// </summary>
    internal sealed class CollectMessageFactoryB : FSharpFunc<FSharpAsyncReplyChannel<FSharpOption<TimeSpan>>, FeatureTelemetryCollectorMessage>
    {
      internal static readonly CollectMessageFactoryB Instance = new();
      public override FeatureTelemetryCollectorMessage Invoke(FSharpAsyncReplyChannel<FSharpOption<TimeSpan>> reply) =>
        FeatureTelemetryCollectorMessage.NewCollect(reply);
    }

    /// One collection, answered within the timeout.
    internal sealed class CollectRequest(FeatureTelemetryCollector collector, TimeSpan timeout) : FSharpFunc<Unit, FSharpAsync<FSharpOption<TimeSpan>>>
    {
      public override FSharpAsync<FSharpOption<TimeSpan>> Invoke(Unit _)
      {
        collector.usage.Guard(null);
        // The timeout is passed in whole milliseconds. PostAndAsyncReply raises a TimeoutException
        // if the agent does not reply in time.
        return collector.agent.PostAndAsyncReply(CollectMessageFactoryB.Instance, FSharpOption<int>.Some((int)timeout.TotalMilliseconds));
      }
    }

    /// A collection after each interval (the service's, once it asked for one) until the collector is disposed or the service disables telemetry.
    internal sealed class IntervalLoop(FeatureTelemetryCollector collector, TimeSpan interval, TimeSpan timeout) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
      /// <summary>
      /// Passes the async's cancellation token into the loop, so cancelling the async ends the
      /// pending delay.
      /// </summary>
      public override FSharpAsync<Unit> Invoke(Unit _) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(FSharpAsync.CancellationToken,
          FuncConvert.FromFunc<CancellationToken, FSharpAsync<Unit>>(token => AgentLoops.FromTask(() => LoopAsync(token))));

      async Task LoopAsync(CancellationToken token)
      {
        // The loop ends once the collector is no longer in use or the service has disabled
        // telemetry.
        while (collector.usage.IsUsing && !collector.isDisabledByServer)
        {
          // The interval the service asked for wins over the configured one. For example, a
          // requested 10 minutes with a default of 1 hour waits 10 minutes. Cancellation makes the
          // delay throw, which ends the loop.
          await Task.Delay(collector.serviceRequestedCollectionInterval?.Value ?? interval, token);
          // Checked again after the delay, because the collector may have been disposed while
          // waiting.
          if (collector.usage.IsUsing)
            await FSharpAsync.StartAsTask(collector.CollectAsync(timeout), null, token);
        }
      }
    }

    /// Posts the Exit event with what is still gathered, then disposes the collector.
    internal sealed class GuardedDisposeCollector(FeatureTelemetryCollector collector, TimeSpan timeout) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
      /// <summary>
      /// Exit is triggered before the final collection is requested. Any exception from either
      /// step, including a timeout, is swallowed, so the dispose that follows still runs.
      /// </summary>
      public override FSharpAsync<Unit> Invoke(Unit _) => AgentLoops.FromTask(async () =>
      {
        collector.usage.Guard(null);
        try
        {
          FeatureTelemetry.Trigger(TelemetryEventKind.Exit, null, null, null);
          await FSharpAsync.StartAsTask(collector.agent.PostAndAsyncReply(CollectMessageFactoryB.Instance,
            FSharpOption<int>.Some((int)timeout.TotalMilliseconds)), null, null);
        }
        catch (Exception)
        {
        }
        await ((IAsyncDisposable)collector).DisposeAsync();
      });
    }

    /// <summary>
    /// Blocking teardown. Receiving stops first, then Dispose is posted and the call waits for the
    /// agent's reply. Only after that are the error handler removed and the agent disposed.
    /// </summary>
    internal sealed class DisposeCollectorInner(FeatureTelemetryCollector collector) : FSharpFunc<Unit, Unit>
    {
      public override Unit Invoke(Unit _)
      {
        collector.StopReceiving();
        collector.agent.PostAndReply(FuncConvert.FromFunc<FSharpAsyncReplyChannel<Unit>, FeatureTelemetryCollectorMessage>(
          FeatureTelemetryCollectorMessage.NewDispose), null);
        collector.onErrorSubscription.Dispose();
        ((IDisposable)collector.agent).Dispose();
        return null;
      }
    }

    /// <summary>
    /// The same teardown as DisposeCollectorInner, but it awaits the agent's reply instead of
    /// blocking.
    /// </summary>
    internal sealed class CollectorRunTask(FeatureTelemetryCollector collector) : FSharpFunc<Unit, Task>
    {
      public override Task Invoke(Unit _) => RunAsync();

      async Task RunAsync()
      {
        collector.StopReceiving();
        await FSharpAsync.StartAsTask(collector.agent.PostAndAsyncReply(FuncConvert.FromFunc<FSharpAsyncReplyChannel<Unit>, FeatureTelemetryCollectorMessage>(
          FeatureTelemetryCollectorMessage.NewDispose), null), null, null);
        collector.onErrorSubscription.Dispose();
        ((IDisposable)collector.agent).Dispose();
      }
    }
  }
}
