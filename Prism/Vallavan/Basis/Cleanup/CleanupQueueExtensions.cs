/*
 * Adds a synchronous dispose action to a cleanup queue, which invokes a CancelSourceThunk built
 * from the given CancellationTokenSource and cancel flag when the queue runs it.
 */
using System.Threading;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis.Cleanup;

[AutoOpen]
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class CleanupQueueExtensions
{
    /// <summary>
    /// The argument counts make F# see this as curried: the queue first, then the cts and cancel
    /// pair.
    /// </summary>
    [CompilationArgumentCounts(new[] {1, 2} )]
    public static void AddCancellationAction(ITaglessCleanupQueue queue, CancellationTokenSource cts, bool cancel)
    {
        FSharpFunc<Unit, Unit> action = new CancelSourceThunk(cts, cancel);
        queue.Add(DisposeAction.NewSync(action));
    }

    internal sealed partial class CancelSourceThunk : FSharpFunc<Unit, Unit>
    {
        public CancellationTokenSource cts;
        public bool cancel;

        internal CancelSourceThunk(CancellationTokenSource cts, bool cancel)
        {
            this.cts = cts;
            this.cancel = cancel;
        }
    }
}
