using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.Basis.Cleanup;
using Support;

namespace Vallavan.Workspace;

/// <summary>
/// Result of an accumulation of events.
/// </summary>
/// <typeparam name="T">The type of the value resulting from accumulation.</typeparam>
[CompilationMapping(SourceConstructFlags.SumType)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[Serializable]
public abstract class Synchronicity<T>
{
    /// <summary>
    /// The internal constructor lets only the nested Sync and Async classes derive from this type,
    /// so every instance is one of those two cases. DynamicDependency keeps the fields, nested
    /// types and properties of the open generic type from being removed by trimming.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Synchronicity<>))]
    [DebuggerNonUserCode]
    internal Synchronicity()
    {
    }

    /// <summary>
    /// Result of an accumulator that is computed synchronously.
    /// </summary>
    /// <param name="item">The result of the accumulator.</param>
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    [DebuggerNonUserCode]
    public static Synchronicity<T> NewSync(T item) => new Sync(item);

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsSync
    {
        // This is true exactly when the instance is a Sync. It is the opposite of IsAsync, since
        // no third case can exist.
        [DebuggerNonUserCode]
        get => this is Sync;
    }

    /// <summary>
    /// Result of an accumulator that is computed asynchronously.
    /// </summary>
    /// <param name="item">A task that results in the accumulator value when executed.</param>
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    [DebuggerNonUserCode]
    public static Synchronicity<T> NewAsync(FSharpAsync<T> item) => new Async(item);

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsAsync
    {
        [DebuggerNonUserCode]
        get => this is Async;
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
        // This gives 0 for Sync and 1 for Async, the same indices as the UnionCase attributes on
        // NewSync and NewAsync. Any instance that is not an Async reports 0.
        [DebuggerNonUserCode]
        get => this is Async ? 1 : 0;
    }

    /// <summary>
    /// This case carries an accumulator value that was already computed, so a consumer can use Item
    /// at once without awaiting anything.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(Synchronicity<>.SyncDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Sync : Synchronicity<T>
    {
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Synchronicity<>))]
        internal Sync(T item)
        {
            // The value is stored once in a readonly field, so a Sync cannot change after
            // construction.
            this.item = item;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public T Item
        {
            [DebuggerNonUserCode]
            get => this.item;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly T item;
    }

    /// <summary>
    /// This case carries a computation that produces the accumulator value when it is run. An
    /// FSharpAsync is cold, so storing it here does not start it, and each caller that runs it
    /// starts a new execution.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(Synchronicity<>.AsyncDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Async : Synchronicity<T>
    {
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Synchronicity<>))]
        internal Async(FSharpAsync<T> item)
        {
            // Only the computation is stored. Any work or side effects in it happen later, each
            // time it is run.
            this.item = item;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public FSharpAsync<T> Item
        {
            [DebuggerNonUserCode]
            get => this.item;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpAsync<T> item;
    }

    /// <summary>
    /// The DebuggerDisplay attributes call this method, and their nq specifier shows the string
    /// without quotes. The %+0.8A format prints the case name and its field in structured form.
    /// </summary>
    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Synchronicity<T>, string>>(new PrintfFormat<FSharpFunc<Synchronicity<T>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

    /// <summary>
    /// This prints the whole value with the %+A structured format, including the case name and
    /// Item.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Synchronicity<T>, string>>(new PrintfFormat<FSharpFunc<Synchronicity<T>, string>, Unit, string, string, Synchronicity<T>>("%+A")).Invoke(this);

    /// <summary>
    /// The debugger uses this view for Sync instances, so a watch window shows only Item and not
    /// the hidden backing field.
    /// </summary>
    [SpecialName]
    internal class SyncDebugView
    {
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Synchronicity<>))]
        public SyncDebugView(Sync obj)
        {
            this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public T Item
        {
            [DebuggerNonUserCode]
            get => this._obj.item;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Synchronicity<T>.Sync _obj;
    }

    /// <summary>
    /// This view does the same for Async instances. It shows only the stored computation and does
    /// not run it.
    /// </summary>
    [SpecialName]
    internal class AsyncDebugView
    {
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Synchronicity<>))]
        public AsyncDebugView(Async obj)
        {
            this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public FSharpAsync<T> Item
        {
            [DebuggerNonUserCode]
            get => this._obj.item;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Synchronicity<T>.Async _obj;
    }
}

/// <summary>
/// Configuration options for an event collector.
/// </summary>
/// <typeparam name="TEvent">The type of events handled by the collector.</typeparam>
/// <typeparam name="TAcc">The internal type handled by the collector.</typeparam>
/// <typeparam name="TSnapshot">The type of snapshots returned by the collector.</typeparam>
[CompilationMapping(SourceConstructFlags.RecordType)]
[Serializable]
public sealed class EventCollectorOptions<TEvent, TAcc, TSnapshot>
{
    /// <summary>
    /// This is where the collector's events come from.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal IEventAgent<TEvent> eventAgent;

    /// <summary>
    /// This is the starting accumulator value before any event has been applied.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal TAcc zeroValue;

    /// <summary>
    /// This function is curried, taking first the event and then the current accumulator. For event
    /// e and accumulator a, Accumulator.Invoke(e).Invoke(a) returns either Sync with the next value
    /// or Async with a computation that yields it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<TEvent, FSharpFunc<TAcc, Synchronicity<TAcc>>> accumulatorFunc;

    /// <summary>
    /// This turns an accumulator value into the snapshot type that callers receive from Value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<TAcc, TSnapshot> snapshotFunc;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ILogger logger;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public IEventAgent<TEvent> Agent
    {
        [DebuggerNonUserCode]
        get => this.eventAgent;
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public TAcc Zero
    {
        [DebuggerNonUserCode]
        get => this.zeroValue;
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpFunc<TEvent, FSharpFunc<TAcc, Synchronicity<TAcc>>> Accumulator
    {
        [DebuggerNonUserCode]
        get => this.accumulatorFunc;
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpFunc<TAcc, TSnapshot> Snapshot
    {
        [DebuggerNonUserCode]
        get => this.snapshotFunc;
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public ILogger Logger
    {
        [DebuggerNonUserCode]
        get => this.logger;
    }

    /// <summary>
    /// The constructor stores every argument as given, with no null checks. A null agent or a null
    /// function is accepted here and fails only when the collector uses it.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(EventCollectorOptions<,,>))]
    public EventCollectorOptions(IEventAgent<TEvent> agent, TAcc zero, FSharpFunc<TEvent, FSharpFunc<TAcc, Synchronicity<TAcc>>> accumulator, FSharpFunc<TAcc, TSnapshot> snapshot, ILogger logger)
    {
        this.eventAgent = agent;
        this.zeroValue = zero;
        this.accumulatorFunc = accumulator;
        this.snapshotFunc = snapshot;
        this.logger = logger;
    }

    /// <summary>
    /// This prints every field with the %+A structured format, so it also formats the agent, the
    /// functions and the logger.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<EventCollectorOptions<TEvent, TAcc, TSnapshot>, string>>(new PrintfFormat<FSharpFunc<EventCollectorOptions<TEvent, TAcc, TSnapshot>, string>, Unit, string, string, EventCollectorOptions<TEvent, TAcc, TSnapshot>>("%+A")).Invoke(this);
}

/// <summary>
/// Collects, accumulates, and dispenses events.
/// </summary>
/// <remarks>
/// <para>The <see cref="EventCollector{TEvent,TAcc,TSnapshot}"/> collects and accumulates events through a supplied
/// agent. The accumulated value is returned as snapshot, which is yet another type.</para>
/// </remarks>
[CompilationMapping(SourceConstructFlags.ObjectType)]
[Serializable]
[Sealed]
public sealed partial class EventCollector<TEvent, TAcc, TSnapshot> : IEventAccumulator<TSnapshot>
{
    /// <summary>
    /// This posts the shared start message to the mailbox and waits for the reply for at most
    /// 100000 milliseconds. If no reply arrives in that time, PostAndAsyncReply raises a
    /// TimeoutException to the caller.
    /// </summary>
    public FSharpAsync<Unit> StartAsync() => this.agent.PostAndAsyncReply(EventCollectorImpl.StartMessageFactory<TEvent, TSnapshot>.Instance, FSharpOption<int>.Some(100000));

    public static FSharpAsync<IEventAccumulator<TSnapshot>> StartNew(EventCollectorOptions<TEvent, TAcc, TSnapshot> options)
    {
        // Delay means nothing happens when StartNew is called. Each time the returned computation
        // is run, it runs the start workflow again with the same options.
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<IEventAccumulator<TSnapshot>>(new EventCollectorImpl.StartNewWorkflow<TEvent, TAcc, TSnapshot>(options));
    }

    /// <inheritdoc/>
    ValueTask IAsyncDisposable.DisposeAsync() => this.usage.DisposeAsync(new EventCollectorImpl.DisposeWorkflow<TEvent, TAcc, TSnapshot>(this), default(FSharpOption<ILogger>));

    /// <inheritdoc/>
    FSharpAsync<TSnapshot> IEventAccumulator<TSnapshot>.Value
    {
        get
        {
            // While the usage state reports the collector as in use, the snapshot is requested
            // from the mailbox. The null timeout means the caller waits for the reply without a
            // time limit.
            if (this.usage.IsUsing)
                return this.agent.PostAndAsyncReply<TSnapshot>(EventCollectorImpl.ValueQuery<TEvent, TSnapshot>.Instance, null);
            // When the collector is not in use, the mailbox is not asked. Instead a delayed
            // workflow bound to this collector is returned, and it runs only when the caller runs
            // it.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<TSnapshot>(new EventCollectorImpl.ValueWorkflow<TEvent, TAcc, TSnapshot>(this));
        }
    }

    /// <summary>
    /// This field is static, so it is shared by every collector with the same three type arguments.
    /// It is created from the shared activity source.
    /// </summary>
    internal static Trace<EventCollector<TEvent, TAcc, TSnapshot>> trace = new(PrismActivitySources.activitySource);

    /// <summary>
    /// This state decides which path Value takes and coordinates DisposeAsync.
    /// </summary>
    internal AtomicUsageState<EventCollector<TEvent, TAcc, TSnapshot>> usage;

    internal TSnapshot finalValue;

    /// <summary>
    /// This mailbox receives the start message from StartAsync and the value query from Value. Both
    /// calls post to it and await a reply.
    /// </summary>
    internal FSharpMailboxProcessor<EventCollectorMessage<TEvent, TSnapshot>> agent;

    internal static int formatVersion = 1;
}
