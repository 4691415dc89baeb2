/*
 * Builds an event whose triggers pass through a mailbox agent, which forwards them or, while
 * paused, keeps them merged by an aggregate function. The constructor starts the agent at once
 * with a start closure holding the event and the aggregate. The closure classes below hold the
 * event, aggregate and inbox, and most also hold the pause flag and buffered value. Disposal goes
 * through the usage state, which posts a stop message and waits for the agent's reply.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using App.SuspendableEvents;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis.Cleanup;

namespace Vallavan.Basis
{
    public sealed partial class SuspendableEvent<T>
    {
        /// <summary>
        /// Stored as passed; null is F# None.
        /// </summary>
        internal FSharpOption<SynchronizationContext> syncContext;

        /// Starts the agent that forwards triggers, or keeps them while paused, merged by <paramref name="aggregate"/> (default: the last one).
        public SuspendableEvent(string descriptor, ILogger logger, [OptionalArgument] FSharpOption<FSharpFunc<T, FSharpFunc<T, T>>> aggregate,
            [OptionalArgument] FSharpOption<SynchronizationContext> syncContext)
        {
            this.descriptor = descriptor;
            this.logger = logger;
            this.syncContext = syncContext;
            usage = new AtomicUsageState<SuspendableEvent<T>>();
            output = new FSharpEvent<T>();
            // The agent starts last, after every field it can reach through this is assigned; the
            // null last argument passes no cancellation token.
            agent = FSharpMailboxProcessor<Msg<T>>.Start(new SuspendableEventAsync.LoopStart<T>
            {
                @this = this,
                aggregate = aggregate != null ? aggregate.Value : SuspendableEventAsync.ReturnSecond<T>.Instance,
            }, null);
        }

        /// <summary>
        /// The stop message carries a reply channel, and the returned task ends only once the agent
        /// answers it.
        /// </summary>
        public ValueTask DisposeAsync() =>
            usage.DisposeAsync(FSharpFunc<Unit, Task>.FromConverter(_ =>
                FSharpAsync.StartAsTask(agent.PostAndAsyncReply(SuspendableEventAsync.StopMessageFactory<T>.Instance, null), null, null)), null);
    }
}

namespace App.SuspendableEvents
{
    using Vallavan.Basis;

    internal static partial class SuspendableEventAsync
    {
        internal sealed partial class ResumeLoopThunk<T>
        {
            /// <summary>
            /// Captures no pause flag or buffer, unlike the other three loop closures.
            /// </summary>
            internal ResumeLoopThunk(SuspendableEvent<T> @this, FSharpFunc<T, FSharpFunc<T, T>> aggregate, FSharpMailboxProcessor<Msg<T>> inbox) =>
                (this.@this, this.aggregate, this.inbox) = (@this, aggregate, inbox);
        }

        internal sealed partial class MessageHandler<T>
        {
            internal MessageHandler(SuspendableEvent<T> @this, FSharpFunc<T, FSharpFunc<T, T>> aggregate, FSharpMailboxProcessor<Msg<T>> inbox,
                bool isPaused, FSharpOption<T> buffered, SuspendableEvent<T> _this) =>
                (this.@this, this.aggregate, this.inbox, this.isPaused, this.buffered, this._this) = (@this, aggregate, inbox, isPaused, buffered, _this);
        }

        internal sealed partial class ReceiveLoop<T>
        {
            internal ReceiveLoop(SuspendableEvent<T> @this, FSharpFunc<T, FSharpFunc<T, T>> aggregate, FSharpMailboxProcessor<Msg<T>> inbox,
                bool isPaused, FSharpOption<T> buffered, SuspendableEvent<T> _this) =>
                (this.@this, this.aggregate, this.inbox, this.isPaused, this.buffered, this._this) = (@this, aggregate, inbox, isPaused, buffered, _this);
        }

        internal sealed partial class DelayedLoop<T>
        {
            internal DelayedLoop(SuspendableEvent<T> @this, FSharpFunc<T, FSharpFunc<T, T>> aggregate, FSharpMailboxProcessor<Msg<T>> inbox,
                bool isPaused, FSharpOption<T> buffered, SuspendableEvent<T> _this) =>
                (this.@this, this.aggregate, this.inbox, this.isPaused, this.buffered, this._this) = (@this, aggregate, inbox, isPaused, buffered, _this);
        }
    }
}
