/*
 * Extension methods that start an event collector over an event agent, with two forms: one gathers
 * every event into an immutable array, the other streams events through a channel. Each method
 * builds the collector's inputs (the agent, a fresh accumulator, a sink that folds one event into
 * it, a function that turns the accumulator into the result, and the agent's logger) and hands
 * them to EventCollector.StartNew.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Channels;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;

namespace Vallavan.Workspace
{
    [AutoOpen]
    public static class EventAgentExtensions
    {
        /// <summary>
        /// Delay runs its lambda each time the returned async is started, so every run gets its own
        /// new List and collectors never share state.
        /// </summary>
        public static FSharpAsync<IEventAccumulator<ImmutableArray<TEvent>>> CollectAsImmutableArray<TEvent>(this IEventAgent<TEvent> a)
        {
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            return builder.Delay(FuncConvert.FromFunc<FSharpAsync<IEventAccumulator<ImmutableArray<TEvent>>>>(() =>
            {
                // The sink adds the event to the same list and returns it as a synchronous result,
                // so no async step is needed per event.
                var sink = FuncConvert.FromFunc<TEvent, List<TEvent>, Synchronicity<List<TEvent>>>((@event, accum) =>
                {
                    accum.Add(@event);
                    return Synchronicity<List<TEvent>>.NewSync(accum);
                });

                // CreateRange copies the list, so the array stays fixed even if the list changes
                // later.
                var buildValue = FuncConvert.FromFunc<List<TEvent>, ImmutableArray<TEvent>>(xs => ImmutableArray.CreateRange(xs));

                return EventCollector<TEvent, List<TEvent>, ImmutableArray<TEvent>>.StartNew(
                    new EventCollectorOptions<TEvent, List<TEvent>, ImmutableArray<TEvent>>(
                        a,
                        new List<TEvent>(),
                        sink,
                        buildValue,
                        a.Logger));
            }));
        }

        /// <summary>
        /// Collects events into a new unbounded channel and exposes only its reader.
        /// </summary>
        public static FSharpAsync<IEventAccumulator<ChannelReader<TEvent>>> CollectAsChannelReader<TEvent>(this IEventAgent<TEvent> a)
        {
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            return builder.Delay(FuncConvert.FromFunc<FSharpAsync<IEventAccumulator<ChannelReader<TEvent>>>>(() =>
            {
                // The sink is asynchronous: it takes the ambient async cancellation token, awaits
                // the channel write with it, then returns the same channel as the accumulator.
                var sink = FuncConvert.FromFunc<TEvent, Channel<TEvent>, Synchronicity<Channel<TEvent>>>((@event, accum) =>
                    Synchronicity<Channel<TEvent>>.NewAsync(
                        builder.Delay(FuncConvert.FromFunc<FSharpAsync<Channel<TEvent>>>(() =>
                            builder.Bind(
                                FSharpAsync.CancellationToken,
                                FuncConvert.FromFunc<CancellationToken, FSharpAsync<Channel<TEvent>>>(cancellationToken =>
                                    builder.Bind(
                                        FSharpAsync.AwaitTask(accum.Writer.WriteAsync(@event, cancellationToken).AsTask()),
                                        FuncConvert.FromFunc<Unit, FSharpAsync<Channel<TEvent>>>(_ => builder.Return(accum)))))))));

                // The result is the channel's reader, not a copy of the events.
                var buildValue = FuncConvert.FromFunc<Channel<TEvent>, ChannelReader<TEvent>>(ch => ch.Reader);

                return EventCollector<TEvent, Channel<TEvent>, ChannelReader<TEvent>>.StartNew(
                    new EventCollectorOptions<TEvent, Channel<TEvent>, ChannelReader<TEvent>>(
                        a,
                        Channel.CreateUnbounded<TEvent>(),
                        sink,
                        buildValue,
                        a.Logger));
            }));
        }
    }
}
