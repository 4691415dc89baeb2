/*
 * Carries control and data messages to a mailbox agent that delivers values to subscribers of an
 * event that can be paused. Msg<T> is a tagged message. Pause and Resume are shared singleton
 * instances with tags 0 and 1, Next carries a value with tag 2, and Stop carries a reply channel
 * with tag 3. SuspendableEvent checks its usage state before each public call and then posts the
 * matching message to the agent. Values leave through trigger, which goes through a
 * synchronization context when one is held and otherwise raises the event directly.
 * RefCountedSuspendableEvent forwards triggering, subscription and disposal to the wrapped event.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis.Cleanup;

namespace Vallavan.Basis;

/// A control message for <see cref="SuspendableEvent{T}"/>.
[Serializable]
internal class Msg<T> : IEquatable<Msg<T>>, IStructuralEquatable
{
    /// <summary>
    /// The tag alone decides the case: 0 is Pause, 1 is Resume, 2 is Next and 3 is Stop. The
    /// subclasses fix tags 2 and 3 through the base constructor.
    /// </summary>
    internal readonly int tag;
    internal static readonly Msg<T> pause = new Msg<T>(0);
    internal static readonly Msg<T> resume = new Msg<T>(1);

    internal Msg(int tag)
    {
        this.tag = tag;
    }

    // Pause number calling.
    internal static Msg<T> Pause => pause;
    internal bool IsPause => Tag == 0;

    // Resume calling.
    internal static Msg<T> Resume => resume;
    internal bool IsResume => Tag == 1;

    // Publish.
    internal static Msg<T> NewNext(T item) => new Next(item);
    internal bool IsNext => Tag == 2;

    // Stop the agent because the queue should not be processed anymore.
    internal static Msg<T> NewStop(FSharpAsyncReplyChannel<Unit> item) => new Stop(item);
    internal bool IsStop => Tag == 3;

    internal int Tag => tag;

    public override string ToString() => this switch
    {
        Next next => $"Next {next.item}",
        Stop stop => $"Stop {stop.item}",
        _ => IsPause ? "Pause" : "Resume",
    };

    /// <summary>
    /// Mixes the tag into the item hash. For Next (tag 2) the result is -1640531527 + itemHash +
    /// 128; for Stop (tag 3) it is -1640531527 + itemHash + 192. The sum wraps on overflow in the
    /// default unchecked context.
    /// </summary>
    private static int CombineHash(int tagValue, int itemHash) =>
        -1640531527 + (itemHash + ((tagValue << 6) + (tagValue >> 2)));

    public int GetHashCode(IEqualityComparer comp)
    {
        switch (this)
        {
            case Next next:
                return CombineHash(2, LanguagePrimitives.GenericHashWithComparer(comp, next.item));
            case Stop stop:
                return CombineHash(3, LanguagePrimitives.GenericHashWithComparer(comp, stop.item));
            default:
                // Pause and Resume hash to their tag, 0 or 1.
                return tag;
        }
    }

    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Tags must match first, so a Pause never equals a Resume. Next and Stop then compare their
    /// items with the supplied comparer, and the cases without a payload are equal on tag alone.
    /// </summary>
    internal bool Equals(Msg<T> obj, IEqualityComparer comp)
    {
        if (obj is null || tag != obj.tag)
            return false;
        switch (this)
        {
            case Next next:
                return obj is Next otherNext && LanguagePrimitives.GenericEqualityWithComparer(comp, next.item, otherNext.item);
            case Stop stop:
                return obj is Stop otherStop && LanguagePrimitives.GenericEqualityWithComparer(comp, stop.item, otherStop.item);
            default:
                return true;
        }
    }

    public bool Equals(object obj, IEqualityComparer comp) => obj is Msg<T> msg && Equals(msg, comp);

    /// <summary>
    /// Follows the same rule as the comparer overload, but compares items with F#'s
    /// GenericEqualityER instead of a supplied comparer.
    /// </summary>
    public bool Equals(Msg<T> obj)
    {
        if (obj is null || tag != obj.tag)
            return false;
        switch (this)
        {
            case Next next:
                return obj is Next otherNext && LanguagePrimitives.GenericEqualityER(next.item, otherNext.item);
            case Stop stop:
                return obj is Stop otherStop && LanguagePrimitives.GenericEqualityER(stop.item, otherStop.item);
            default:
                return true;
        }
    }

    public sealed override bool Equals(object obj) => obj is Msg<T> msg && Equals(msg);

    [Serializable]
    internal class Next : Msg<T>
    {
        internal readonly T item;

        internal Next(T item) : base(2)
        {
            this.item = item;
        }

        internal T Item => item;
    }

    [Serializable]
    internal class Stop : Msg<T>
    {
        internal readonly FSharpAsyncReplyChannel<Unit> item;

        internal Stop(FSharpAsyncReplyChannel<Unit> item) : base(3)
        {
            this.item = item;
        }

        internal FSharpAsyncReplyChannel<Unit> Item => item;
    }
}

/// Models an event that can be paused and resumed.
[Serializable]
public sealed partial class SuspendableEvent<T> : IAsyncDisposable
{
    /// <summary>
    /// Names this event in usage checks and in logged errors.
    /// </summary>
    internal string descriptor;
    internal AtomicUsageState<SuspendableEvent<T>> usage;
    internal ILogger logger;
    internal FSharpEvent<T> output;
    /// <summary>
    /// Receives every Next, Pause and Resume message posted by the public methods.
    /// </summary>
    internal FSharpMailboxProcessor<Msg<T>> agent;

    /// Expose external API.
    public IEvent<FSharpHandler<T>, T> Event => output.Publish;

    /// <summary>
    /// Guard is called before posting, so if it throws, nothing is queued. The value is only queued
    /// here and is raised later through trigger.
    /// </summary>
    public void Trigger(T v)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        agent.Post(Msg<T>.NewNext(v));
    }

    public void Pause()
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        agent.Post(Msg<T>.Pause);
    }

    public void Resume()
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));
        agent.Post(Msg<T>.Resume);
    }

    /// Triggers the event directly without forwarding to the synchronization context.
    internal void triggerDirect(T value)
    {
        // If the trigger takes too long dispatching the events, then we can't pull the next event out of the queue as it's still being processed the call here. This is why we queue the triggerring of the event directly with the synchronization context.
        try
        {
            output.Trigger(value);
        }
        catch (Exception ex)
        {
            // Exceptions from subscribers are logged with the descriptor and not rethrown, so a
            // failing handler does not escape triggerDirect.
            logger.Error(ex, $"{descriptor} failed sending event to consumer");
        }
    }

    /// Triggers the event via the synchronization context.
    internal void trigger(T value)
    {
        // Both syncContext and the context it holds are checked for null. When both are present,
        // delivery is posted to that context and this method returns without raising the event
        // itself.
        if (syncContext != null && syncContext.Value != null)
        {
            syncContext.Value.Post(_ => triggerDirect(value), null);
            return;
        }
        triggerDirect(value);
    }
}

/// A reference-counted wrapper around a <see cref="SuspendableEvent{T}"/>.
[Serializable]
public sealed class RefCountedSuspendableEvent<T> : IAsyncDisposable
{
    internal SuspendableEvent<T> inner;
    internal Lock gate;
    internal int count;

    internal RefCountedSuspendableEvent(SuspendableEvent<T> inner)
    {
        this.inner = inner;
        gate = new Lock();
    }

    /// Expose external API.
    public IEvent<FSharpHandler<T>, T> Event => inner.output.Publish;

    public void Trigger(T v) => inner.Trigger(v);

    /// <summary>
    /// Disposal goes straight to the inner event's DisposeAsync.
    /// </summary>
    ValueTask IAsyncDisposable.DisposeAsync() => ((IAsyncDisposable)inner).DisposeAsync();
}
