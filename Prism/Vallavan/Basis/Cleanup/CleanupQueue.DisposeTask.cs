/*
 * Disposes the queued cleanup actions when usage.TryStartDispose allows it. The actions run as one
 * F# async computation, the list is cleared, disposal is marked complete, and the outcome is
 * logged. Depending on raiseExceptionOnFailure, the failures are then rethrown. A tagless view
 * wraps a tagged queue so that every added action carries its tag and the caller's synchronization
 * context.
 */
using System.Threading;
using System.Threading.Tasks;
using App.SuspendableEvents;
using Microsoft.FSharp.Control;
using Vallavan.Basis.Cleanup;

namespace Vallavan.Basis.Cleanup
{
    public partial class CleanupQueue<T>
    {
        public async Task DisposeTaskAsync()
        {
            if (usage.TryStartDispose())
            {
                // With nothing queued, disposal completes at once and no async run is started.
                if (actions.Count == 0)
                {
                    usage.TryCompleteDispose();
                    logger.Verbose("{Descriptor:l} was empty", descriptor);
                }
                else
                {
                    logger.Debug("{Descriptor:l} dispose started", descriptor);

                    // Both null arguments are F# None, so the task gets default creation options
                    // and no cancellation token.
                    var result =
                        await FSharpAsync.StartAsTask(Cleanup.executeMany(actions), null, null);

                    // The list is cleared after every action has run, whether they succeeded or
                    // failed, and before disposal is marked complete.
                    actions.Clear();
                    var _completed = usage.TryCompleteDispose();
                    var exceptionCount = Cleanup.countFailureExceptions(result);

                    if (exceptionCount == 0)
                    {
                        logger.Debug("{Descriptor:l} dispose completed with success", descriptor);
                    }
                    else
                    {
                        logger.Error(
                            "{Descriptor:l} dispose completed with {ExceptionCount} steps failing",
                            descriptor,
                            exceptionCount);
                        Cleanup.logFailure(result, logger, descriptor);
                    }

                    // An unset flag counts as true, so by default failures go to ensureSuccess
                    // after they have been logged.
                    if (raiseExceptionOnFailure == null || raiseExceptionOnFailure.Value)
                    {
                        Cleanup.ensureSuccess(result);
                    }
                }
            }
        }
    }

    public static class ICleanupQueueExtensions
    {
        public static ITaglessCleanupQueue CreateTaglessView<TTag>(this CleanupQueue<TTag> queue, TTag tag)
        {
            return queue.WithTag(tag);
        }
    }
}

namespace App.SuspendableEvents
{
    internal static partial class CleanupAsyncHelpers
    {
        internal sealed class TaggedCleanupQueueAdapter<TTag> : ITaglessCleanupQueue
        {
            public CleanupQueue<TTag> queue;
            public TTag tag;

            internal TaggedCleanupQueueAdapter(CleanupQueue<TTag> queue, TTag tag) => (this.queue, this.tag) = (queue, tag);

            void ITaglessCleanupQueue.Add(DisposeAction action)
            {
                // Captures the SynchronizationContext current at the time of Add, not the one
                // current at disposal.
                queue.Add(new TaggedDisposeAction<TTag>(tag, action, SynchronizationContext.Current));
            }
        }
    }
}
