/*
 * Wraps a DisposeAction with a tag and a synchronization context, falling back to the calling
 * thread's current context when none is given.
 */
using System.Threading;

namespace Vallavan.Basis.Cleanup
{
    public static class TaglessDisposeAction
    {
        public static TaggedDisposeAction<TTag> WithTag<TTag>(
            this DisposeAction action,
            TTag tag,
            SynchronizationContext synchronizationContext = null)
        {
            return new TaggedDisposeAction<TTag>(
                tag,
                action,
                synchronizationContext ?? SynchronizationContext.Current);
        }
    }
}
