/*
 * Provides event plumbing built on F# mailbox processors. An event agent hands each triggered
 * event to its subscribers in order, and a collector subscribes to such an agent and folds its
 * events into an accumulated value. Each agent runs AgentLoops.Run, which handles one message at a
 * time, so the handler list, the accumulated value and the subscription are touched only from that
 * agent's own loop. Callers reach the agents through reply-channel messages built by the closures
 * in Support. A collector is started by posting Start and fed by the Event messages its own
 * subscription posts. It is ended by a Cycle on the source agent followed by Stop, whose reply
 * becomes its final value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;
using Vallavan.Basis;
using Vallavan.Basis.Cleanup;

namespace Vallavan.Workspace
{
    // An agent that runs a job to completion: its name, completion, progress, start and stop.
    public interface IProcessAgent<T>
    {
        string Descriptor { get; }
        Task<T> Completion { get; }
        ProgressIndex Progress { get; }
        FSharpAsync<Unit> StartAsync();
        FSharpAsync<Unit> StopAsync();
    }

    // An agent that hands each event triggered on it to its subscribers, one event after the other.
    public interface IEventAgent<T>
    {
        ILogger Logger { get; }
        /// <summary>
        /// The plain-function form is wrapped by SubscribeMessage into an async that completes as
        /// soon as the function returns, so both forms are delivered the same way.
        /// </summary>
        FSharpAsync<IDisposable> Subscribe(FSharpFunc<T, Unit> handler);
        FSharpAsync<IDisposable> Subscribe(FSharpFunc<T, FSharpAsync<Unit>> handler);
        /// Completes once every event triggered before it has been handed on.
        FSharpAsync<Unit> Cycle { get; }
    }

    // A value accumulated from events; disposing it stops the accumulation and keeps the last value.
    public interface IEventAccumulator<T> : IAsyncDisposable
    {
        FSharpAsync<T> Value { get; }
    }

    // What a message of an agent is, for its logs: its name, kind and who may send it.
    public sealed class AgentMessageDescriptor(string name, AgentMessageType type, AgentMessageAccess access)
    {
        public string Name => name;
        public AgentMessageType Type => type;
        public AgentMessageAccess Access => access;

        /// Logs the message as received, and whether the agent's state lets it be handled.
        public void LogTo(ILogger logger, string agent, bool canProcess)
        {
            // In Serilog the ":l" format renders strings without quotes. Dropped messages go to
            // Debug rather than Verbose, so they stay visible at a coarser log level than ordinary
            // receipts.
            if (canProcess)
                logger.Verbose("{agent:l} received {type:l} {message:l} ({access:l})", agent, type.Name, name, access.Name);
            else
                logger.Debug("{agent:l} dropped {type:l} {message:l} ({access:l}): not handled in its current state", agent, type.Name, name, access.Name);
        }

        public void LogErrorTo(ILogger logger, string agent, Exception error) =>
            logger.Error(error, "{agent:l} failed handling {type:l} {message:l}", agent, type.Name, name);

        /// The error a sender gets for a message that was dropped.
        public Exception DroppedError(string agent) => new InvalidOperationException($"{agent}: {name} was dropped in the agent's current state");
    }

    // The messages of an event agent (F# union).
    [Serializable]
    public abstract class EventAgentMessage<T>
    {
        /// <summary>
        /// The constants are numbered in declaration order and match each case's Tag override, so
        /// tests on Tag and type tests on the case classes agree.
        /// </summary>
        public static class Tags { public const int Trigger = 0, TriggerWithReply = 1, Subscribe = 2, Unsubscribe = 3, Cycle = 4, Stop = 5; }
        /// <summary>
        /// The internal constructor keeps the set of cases closed to the six nested classes, and
        /// HandleAsync relies on that for its default branch.
        /// </summary>
        internal EventAgentMessage() { }
        public abstract int Tag { get; }
        public static EventAgentMessage<T> NewTrigger(T item) => new Trigger(item);
        /// <summary>
        /// The reply channel is answered only after every subscriber has handled the item, so the
        /// sender can wait for full delivery.
        /// </summary>
        public static EventAgentMessage<T> NewTriggerWithReply(T item1, FSharpAsyncReplyChannel<Unit> item2) => new TriggerWithReply(item1, item2);
        public static EventAgentMessage<T> NewSubscribe(FSharpFunc<T, FSharpAsync<Unit>> item1, FSharpAsyncReplyChannel<IDisposable> item2) => new Subscribe(item1, item2);
        /// <summary>
        /// The int is the handler id handed out when the Subscribe message was handled.
        /// </summary>
        public static EventAgentMessage<T> NewUnsubscribe(int item) => new Unsubscribe(item);
        public static EventAgentMessage<T> NewCycle(FSharpAsyncReplyChannel<Unit> item) => new Cycle(item);
        public static EventAgentMessage<T> NewStop(FSharpAsyncReplyChannel<Unit> item) => new Stop(item);

        [Serializable] public sealed class Trigger(T item) : EventAgentMessage<T> { internal readonly T item = item; public override int Tag => Tags.Trigger; }
        [Serializable] public sealed class TriggerWithReply(T item1, FSharpAsyncReplyChannel<Unit> item2) : EventAgentMessage<T> { internal readonly T item1 = item1; internal readonly FSharpAsyncReplyChannel<Unit> item2 = item2; public override int Tag => Tags.TriggerWithReply; }
        [Serializable] public sealed class Subscribe(FSharpFunc<T, FSharpAsync<Unit>> item1, FSharpAsyncReplyChannel<IDisposable> item2) : EventAgentMessage<T> { internal readonly FSharpFunc<T, FSharpAsync<Unit>> item1 = item1; internal readonly FSharpAsyncReplyChannel<IDisposable> item2 = item2; public override int Tag => Tags.Subscribe; }
        [Serializable] public sealed class Unsubscribe(int item) : EventAgentMessage<T> { internal readonly int item = item; public override int Tag => Tags.Unsubscribe; }
        [Serializable] public sealed class Cycle(FSharpAsyncReplyChannel<Unit> item) : EventAgentMessage<T> { internal readonly FSharpAsyncReplyChannel<Unit> item = item; public override int Tag => Tags.Cycle; }
        [Serializable] public sealed class Stop(FSharpAsyncReplyChannel<Unit> item) : EventAgentMessage<T> { internal readonly FSharpAsyncReplyChannel<Unit> item = item; public override int Tag => Tags.Stop; }
    }

    public sealed partial class EventAgent<T>
    {
        /// <summary>
        /// Holds id–handler pairs in subscription order. The list is read and changed only inside
        /// the agent loop, so it needs no locking.
        /// </summary>
        internal readonly List<KeyValuePair<int, FSharpFunc<T, FSharpAsync<Unit>>>> handlers = [];

        /// Starts the agent. Once stopped it drops its subscribers and answers every later message at once.
        public EventAgent(EventAgentOptions options)
        {
            this.options = options;
            usage = new AtomicUsageState<EventAgent<T>>();
            // The null is the cancellation-token option, so no token is passed. The loop condition
            // always returns true, so the loop never ends on its own.
            agent = FSharpMailboxProcessor<EventAgentMessage<T>>.Start(
                FuncConvert.FromFunc<FSharpMailboxProcessor<EventAgentMessage<T>>, FSharpAsync<Unit>>(inbox =>
                    AgentLoops.Run(inbox, FuncConvert.FromFunc(() => true), FuncConvert.FromFunc<EventAgentMessage<T>, FSharpAsync<Unit>>(HandleAsync))),
                null);
        }

        /// <summary>
        /// Runs on the agent loop. The loop awaits the returned async before it receives the next
        /// message, so a slow subscriber delays every later message.
        /// </summary>
        FSharpAsync<Unit> HandleAsync(EventAgentMessage<T> msg)
        {
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            switch (msg)
            {
                case EventAgentMessage<T>.Trigger trigger:
                    // A plain Trigger is fire-and-forget: nobody is told when delivery finishes.
                    return Deliver(trigger.item);
                case EventAgentMessage<T>.TriggerWithReply trigger:
                    // F# unit is represented as null, so Reply(null) is how a Unit reply is sent.
                    return builder.Bind(Deliver(trigger.item1), FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ => { trigger.item2.Reply(null); return builder.Zero(); }));
                case EventAgentMessage<T>.Subscribe subscribe:
                    // Ids come from an ever-increasing counter, so disposing an old subscription
                    // can never remove a newer one that reuses its slot.
                    var id = System.Threading.Interlocked.Increment(ref lastHandlerId);
                    handlers.Add(new(id, subscribe.item1));
                    // Disposing posts an Unsubscribe instead of editing the list directly. Removal
                    // is therefore ordered after the messages already queued, and events triggered
                    // before disposal still reach the handler.
                    subscribe.item2.Reply(System.Reactive.Disposables.Disposable.Create(() => agent.Post(EventAgentMessage<T>.NewUnsubscribe(id))));
                    return builder.Zero();
                case EventAgentMessage<T>.Unsubscribe unsubscribe:
                    // An unknown id, or a second Unsubscribe for the same id, removes nothing.
                    handlers.RemoveAll(h => h.Key == unsubscribe.item);
                    return builder.Zero();
                case EventAgentMessage<T>.Cycle cycle:
                    // The mailbox is first-in first-out and each message is awaited before the
                    // next is received, so reaching this reply means every message posted earlier
                    // has been fully handled.
                    cycle.item.Reply(null);
                    return builder.Zero();
                default:
                    // Stop is the only case left. Clearing the handlers means later triggers reach
                    // nobody, yet the loop itself keeps receiving messages.
                    handlers.Clear();
                    ((EventAgentMessage<T>.Stop)msg).item.Reply(null);
                    return builder.Zero();
            }
        }

        // Hands the event to each subscriber in turn; a subscriber's failure is logged and the others still get it.
        FSharpAsync<Unit> Deliver(T data)
        {
            // Chains the subscribers one after another, with each bind waiting for the previous
            // handler's async.
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            var result = builder.Zero();
            // The chain is built from a copy of the list taken as the message is handled. For
            // example, with handlers 1, 2 and 3 where handler 2 throws: 1 runs, the error is
            // logged with key 2, 3 still runs, and the whole chain completes normally.
            foreach (var handler in handlers.ToArray())
                result = builder.Bind(result, FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ =>
                    builder.Bind(FSharpAsync.Catch(builder.Delay(FuncConvert.FromFunc(() => handler.Value.Invoke(data)))),
                        FuncConvert.FromFunc<FSharpChoice<Unit, Exception>, FSharpAsync<Unit>>(outcome =>
                        {
                            if (outcome is FSharpChoice<Unit, Exception>.Choice2Of2 error)
                                options.Logger.Error(error.Item, "{agent:l} subscriber {handler} failed handling an event", options.Name, handler.Key);
                            return builder.Zero();
                        }))));
            return result;
        }
    }

    // The messages of an event collector (F# union).
    [Serializable]
    public abstract class EventCollectorMessage<TEvent, TSnapshot>
    {
        public static class Tags { public const int Start = 0, Event = 1, Value = 2, Stop = 3; }
        internal EventCollectorMessage() { }
        public abstract int Tag { get; }
        public static EventCollectorMessage<TEvent, TSnapshot> NewStart(FSharpAsyncReplyChannel<Unit> item) => new Start(item);
        public static EventCollectorMessage<TEvent, TSnapshot> NewEvent(TEvent item) => new Event(item);
        public static EventCollectorMessage<TEvent, TSnapshot> NewValue(FSharpAsyncReplyChannel<TSnapshot> item) => new Value(item);
        public static EventCollectorMessage<TEvent, TSnapshot> NewStop(FSharpAsyncReplyChannel<TSnapshot> item) => new Stop(item);

        [Serializable] public sealed class Start(FSharpAsyncReplyChannel<Unit> item) : EventCollectorMessage<TEvent, TSnapshot> { internal readonly FSharpAsyncReplyChannel<Unit> item = item; public override int Tag => Tags.Start; }
        [Serializable] public sealed class Event(TEvent item) : EventCollectorMessage<TEvent, TSnapshot> { internal readonly TEvent item = item; public override int Tag => Tags.Event; }
        [Serializable] public sealed class Value(FSharpAsyncReplyChannel<TSnapshot> item) : EventCollectorMessage<TEvent, TSnapshot> { internal readonly FSharpAsyncReplyChannel<TSnapshot> item = item; public override int Tag => Tags.Value; }
        [Serializable] public sealed class Stop(FSharpAsyncReplyChannel<TSnapshot> item) : EventCollectorMessage<TEvent, TSnapshot> { internal readonly FSharpAsyncReplyChannel<TSnapshot> item = item; public override int Tag => Tags.Stop; }
    }

    public sealed partial class EventCollector<TEvent, TAcc, TSnapshot>
    {
        /// <summary>
        /// accumulated is touched only on the collector's loop.
        /// </summary>
        internal EventCollectorOptions<TEvent, TAcc, TSnapshot> options;
        internal TAcc accumulated;
        /// <summary>
        /// subscription is null until Start has been handled and again after Stop.
        /// </summary>
        internal IDisposable subscription;

        /// A collector that accumulates the agent's events from its start on.
        internal EventCollector(EventCollectorOptions<TEvent, TAcc, TSnapshot> options)
        {
            this.options = options;
            // The fold starts from options.Zero, so a Value query before any event answers
            // Snapshot(Zero).
            accumulated = options.Zero;
            usage = new AtomicUsageState<EventCollector<TEvent, TAcc, TSnapshot>>();
            agent = FSharpMailboxProcessor<EventCollectorMessage<TEvent, TSnapshot>>.Start(
                FuncConvert.FromFunc<FSharpMailboxProcessor<EventCollectorMessage<TEvent, TSnapshot>>, FSharpAsync<Unit>>(inbox =>
                    AgentLoops.Run(inbox, FuncConvert.FromFunc(() => true), FuncConvert.FromFunc<EventCollectorMessage<TEvent, TSnapshot>, FSharpAsync<Unit>>(HandleAsync))),
                null);
        }

        FSharpAsync<Unit> HandleAsync(EventCollectorMessage<TEvent, TSnapshot> msg)
        {
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            switch (msg)
            {
                case EventCollectorMessage<TEvent, TSnapshot>.Start start:
                    // The subscriber only posts an Event to this collector's own mailbox and
                    // returns. The source agent therefore never waits on accumulation, and folding
                    // happens on the collector's loop.
                    return builder.Bind(options.Agent.Subscribe(FuncConvert.FromAction<TEvent>(e => agent.Post(EventCollectorMessage<TEvent, TSnapshot>.NewEvent(e)))),
                        FuncConvert.FromFunc<IDisposable, FSharpAsync<Unit>>(s => { subscription = s; start.item.Reply(null); return builder.Zero(); }));
                case EventCollectorMessage<TEvent, TSnapshot>.Event e:
                    // Accumulator is curried: it takes the event first, then the current
                    // accumulation, and yields either a ready value or an async one.
                    var next = options.Accumulator.Invoke(e.item).Invoke(accumulated);
                    // A Sync result is stored at once. An Async result is awaited before the loop
                    // takes the next message, so events fold in arrival order. For example, with
                    // events a then b where a's step is async, b waits until a's result is stored
                    // and then folds onto it.
                    if (next is Synchronicity<TAcc>.Sync sync)
                    {
                        accumulated = sync.item;
                        return builder.Zero();
                    }
                    return builder.Bind(((Synchronicity<TAcc>.Async)next).item, FuncConvert.FromFunc<TAcc, FSharpAsync<Unit>>(acc => { accumulated = acc; return builder.Zero(); }));
                case EventCollectorMessage<TEvent, TSnapshot>.Value value:
                    // Answers from what has reached this mailbox so far. Events still queued in
                    // the source agent are not waited for.
                    value.item.Reply(options.Snapshot.Invoke(accumulated));
                    return builder.Zero();
                default:
                    // The null-conditional covers a Stop handled before any Start. Disposing the
                    // subscription posts an Unsubscribe to the source agent.
                    subscription?.Dispose();
                    subscription = null;
                    ((EventCollectorMessage<TEvent, TSnapshot>.Stop)msg).item.Reply(options.Snapshot.Invoke(accumulated));
                    return builder.Zero();
            }
        }
    }

    // The message loop every agent of the workspace runs: receive a message and handle it while the agent goes on.
    internal static class AgentLoops
    {
        internal static FSharpAsync<Unit> Run<TMsg>(FSharpMailboxProcessor<TMsg> inbox, FSharpFunc<Unit, bool> goesOn, FSharpFunc<TMsg, FSharpAsync<Unit>> handle)
        {
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            // Delay builds a fresh Receive on each iteration, and Receive(null) waits without a
            // timeout. The next receive starts only after handle completes, and an exception from
            // handle leaves the While and ends the loop.
            return builder.While(goesOn, builder.Delay(FuncConvert.FromFunc(() => builder.Bind(inbox.Receive(null), handle))));
        }

        /// The computation started lazily, each time it runs.
        internal static FSharpAsync<T> FromTask<T>(Func<Task<T>> start) =>
            ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(FuncConvert.FromFunc(() => FSharpAsync.AwaitTask(start())));

        /// <summary>
        /// Like the generic form, the task is started only when the async runs, and again on every
        /// run.
        /// </summary>
        internal static FSharpAsync<Unit> FromTask(Func<Task> start) =>
            ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(FuncConvert.FromFunc(() => FSharpAsync.AwaitTask(start())));

        /// Posts the stop and waits for its reply, or for the agent to end first: a loop that ends as its agent completes leaves a stop posted meanwhile unanswered.
        internal static FSharpAsync<Unit> StopUnlessEnded<TMsg>(FSharpMailboxProcessor<TMsg> agent, FSharpFunc<FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>>, TMsg> stop, Task ended) =>
            FromTask(() => Task.WhenAny(FSharpAsync.StartAsTask(MailboxProcessorExtensions.ConfigurablePostAndAsyncReply(agent, stop, null), null, null),
                ended.ContinueWith(_ => { }, TaskScheduler.Default)).Unwrap());
    }
}

namespace Support
{
    using Vallavan.Workspace;

    // The message builders and callbacks of EventAgent.
    internal static class EventAgentClosures
    {
        /// <summary>
        /// This is a shared singleton builder handed to PostAndAsyncReply to post a Cycle.
        /// </summary>
        internal sealed class CycleMessage<T> : FSharpFunc<FSharpAsyncReplyChannel<Unit>, EventAgentMessage<T>>
        {
            internal static readonly CycleMessage<T> Instance = new();
            public override EventAgentMessage<T> Invoke(FSharpAsyncReplyChannel<Unit> reply) => EventAgentMessage<T>.NewCycle(reply);
        }

        /// <summary>
        /// Builds the same Cycle message as CycleMessage.
        /// </summary>
        internal sealed class InterfaceCycleMessage<T> : FSharpFunc<FSharpAsyncReplyChannel<Unit>, EventAgentMessage<T>>
        {
            internal static readonly InterfaceCycleMessage<T> Instance = new();
            public override EventAgentMessage<T> Invoke(FSharpAsyncReplyChannel<Unit> reply) => EventAgentMessage<T>.NewCycle(reply);
        }

        /// <summary>
        /// Captures the event and builds a TriggerWithReply, so the reply arrives only after every
        /// subscriber has handled it.
        /// </summary>
        internal sealed class TriggerReplyMessage<T>(T data) : FSharpFunc<FSharpAsyncReplyChannel<Unit>, EventAgentMessage<T>>
        {
            public override EventAgentMessage<T> Invoke(FSharpAsyncReplyChannel<Unit> reply) => EventAgentMessage<T>.NewTriggerWithReply(data, reply);
        }

        /// <summary>
        /// Builds the same TriggerWithReply message as TriggerReplyMessage.
        /// </summary>
        internal sealed class TriggerAsyncMessage<T>(T data) : FSharpFunc<FSharpAsyncReplyChannel<Unit>, EventAgentMessage<T>>
        {
            public override EventAgentMessage<T> Invoke(FSharpAsyncReplyChannel<Unit> reply) => EventAgentMessage<T>.NewTriggerWithReply(data, reply);
        }

        /// <summary>
        /// Builds the same TriggerWithReply message; any timeout is applied by whoever posts it,
        /// not here.
        /// </summary>
        internal sealed class TriggerAsyncTimeoutMessage<T>(T data) : FSharpFunc<FSharpAsyncReplyChannel<Unit>, EventAgentMessage<T>>
        {
            public override EventAgentMessage<T> Invoke(FSharpAsyncReplyChannel<Unit> reply) => EventAgentMessage<T>.NewTriggerWithReply(data, reply);
        }

        /// <summary>
        /// The wrapped handler runs when Deliver invokes the function inside its Delay and Catch,
        /// so a throw from the plain handler is logged like an async failure.
        /// </summary>
        internal sealed class SubscribeMessage<T>(FSharpFunc<T, Unit> handler) : FSharpFunc<FSharpAsyncReplyChannel<IDisposable>, EventAgentMessage<T>>
        {
            public override EventAgentMessage<T> Invoke(FSharpAsyncReplyChannel<IDisposable> reply) =>
                EventAgentMessage<T>.NewSubscribe(FuncConvert.FromFunc<T, FSharpAsync<Unit>>(data => { handler.Invoke(data); return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero(); }), reply);
        }

        internal sealed class SubscribeAsyncMessage<T>(FSharpFunc<T, FSharpAsync<Unit>> handler) : FSharpFunc<FSharpAsyncReplyChannel<IDisposable>, EventAgentMessage<T>>
        {
            public override EventAgentMessage<T> Invoke(FSharpAsyncReplyChannel<IDisposable> reply) => EventAgentMessage<T>.NewSubscribe(handler, reply);
        }

        /// <summary>
        /// The returned task completes once Stop has been handled, which is after every message
        /// queued ahead of it and after the handlers have been cleared.
        /// </summary>
        internal sealed class StopAgent<T>(EventAgent<T> agent) : FSharpFunc<Unit, Task>
        {
            public override Task Invoke(Unit _) => FSharpAsync.StartAsTask(agent.agent.PostAndAsyncReply(FuncConvert.FromFunc<FSharpAsyncReplyChannel<Unit>, EventAgentMessage<T>>(EventAgentMessage<T>.NewStop), null), null, null);
        }

        /// <summary>
        /// Forwards only OnNext, so an exception thrown by the observer surfaces in Deliver, where
        /// it is logged.
        /// </summary>
        internal sealed class ObserverHandler<T>(IObserver<T> observer) : FSharpFunc<T, Unit>
        {
            public override Unit Invoke(T data)
            {
                observer.OnNext(data);
                // F# unit is represented as null.
                return null;
            }
        }
    }

    // The message builders and workflows of EventCollector.
    internal static class EventCollectorImpl
    {
        /// <summary>
        /// This is a shared builder for the Start message, which subscribes the collector to its
        /// source agent.
        /// </summary>
        internal sealed class StartMessageFactory<TEvent, TSnapshot> : FSharpFunc<FSharpAsyncReplyChannel<Unit>, EventCollectorMessage<TEvent, TSnapshot>>
        {
            internal static readonly StartMessageFactory<TEvent, TSnapshot> Instance = new();
            public override EventCollectorMessage<TEvent, TSnapshot> Invoke(FSharpAsyncReplyChannel<Unit> reply) => EventCollectorMessage<TEvent, TSnapshot>.NewStart(reply);
        }

        /// <summary>
        /// This is a shared builder for the Value query, which answers the current snapshot.
        /// </summary>
        internal sealed class ValueQuery<TEvent, TSnapshot> : FSharpFunc<FSharpAsyncReplyChannel<TSnapshot>, EventCollectorMessage<TEvent, TSnapshot>>
        {
            internal static readonly ValueQuery<TEvent, TSnapshot> Instance = new();
            public override EventCollectorMessage<TEvent, TSnapshot> Invoke(FSharpAsyncReplyChannel<TSnapshot> reply) => EventCollectorMessage<TEvent, TSnapshot>.NewValue(reply);
        }

        /// <summary>
        /// Each invocation creates a new collector with its own agent, so every accumulator starts
        /// again from Zero.
        /// </summary>
        internal sealed class StartNewWorkflow<TEvent, TAcc, TSnapshot>(EventCollectorOptions<TEvent, TAcc, TSnapshot> options) : FSharpFunc<Unit, FSharpAsync<IEventAccumulator<TSnapshot>>>
        {
            public override FSharpAsync<IEventAccumulator<TSnapshot>> Invoke(Unit _)
            {
                var collector = new EventCollector<TEvent, TAcc, TSnapshot>(options);
                // The collector is handed out only after StartAsync completes, so the returned
                // accumulator is already subscribed.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(collector.StartAsync(),
                    FuncConvert.FromFunc<Unit, FSharpAsync<IEventAccumulator<TSnapshot>>>(_ => ExtraTopLevelOperators.DefaultAsyncBuilder.Return<IEventAccumulator<TSnapshot>>(collector)));
            }
        }

        // Lets the events triggered so far reach the collector, then stops it and keeps its last value.
        internal sealed class DisposeWorkflow<TEvent, TAcc, TSnapshot>(EventCollector<TEvent, TAcc, TSnapshot> collector) : FSharpFunc<Unit, Task>
        {
            /// <summary>
            /// The Cycle on the source agent runs first. Events triggered before disposal have then
            /// passed through the collector's subscriber, which has posted their Event messages, so
            /// the Stop posted afterwards is handled after them. Without that Cycle, Stop could
            /// overtake events still queued in the source agent.
            /// </summary>
            public override Task Invoke(Unit _) => FSharpAsync.StartAsTask(ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(collector.options.Agent.Cycle,
                FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ => ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(
                    collector.agent.PostAndAsyncReply(FuncConvert.FromFunc<FSharpAsyncReplyChannel<TSnapshot>, EventCollectorMessage<TEvent, TSnapshot>>(EventCollectorMessage<TEvent, TSnapshot>.NewStop), null),
                    FuncConvert.FromFunc<TSnapshot, FSharpAsync<Unit>>(value => { collector.finalValue = value; return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero(); })))), null, null);
        }

        internal sealed class ValueWorkflow<TEvent, TAcc, TSnapshot>(EventCollector<TEvent, TAcc, TSnapshot> collector) : FSharpFunc<Unit, FSharpAsync<TSnapshot>>
        {
            /// <summary>
            /// Reads finalValue at the moment it is invoked instead of querying the stopped agent,
            /// so it yields whatever DisposeWorkflow last stored there.
            /// </summary>
            public override FSharpAsync<TSnapshot> Invoke(Unit _) => ExtraTopLevelOperators.DefaultAsyncBuilder.Return(collector.finalValue);
        }
    }
}
