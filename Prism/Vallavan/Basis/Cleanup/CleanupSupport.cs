/*
 * Runs cleanup steps once, with the outcome of each step kept and logged. AtomicUsageState moves
 * through Using, Disposing and Disposed so that DisposeAsync runs its action only on the first
 * call, and it keeps instance counters. CleanupQueue and AdHocCleanup each own one of these
 * states. AdHocCleanup gathers tagged dispose actions and runs them through Cleanup.executeMany,
 * either blocking (Execute) or as a task (CleanupStateMachine). Either way ensureSuccess checks
 * the result unless the caller passes Some false. Small FSharpFunc adapters let .NET delegates and
 * tasks serve as F# unit functions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using App.SuspendableEvents;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;

namespace Vallavan.Basis.Cleanup
{
    /// The states of an <see cref="AtomicUsageState{TOwner}"/>.
    public enum UsageState
    {
        Using = 0,
        Disposing = 1,
        Disposed = 2,
    }

    public sealed partial class AtomicUsageState<TOwner>
    {
        public AtomicUsageState()
        {
            // Interlocked keeps the counters exact when owners are created on several threads. The
            // incremented value becomes this instance's id: the third call gives 3, and
            // CleanupQueue turns that into its default descriptor "CleanupQueue#3".
            instanceId = Interlocked.Increment(ref instanceCount);
            // aliveCount is raised here and lowered only by the finalizer, so it counts instances
            // that have not yet been finalized.
            Interlocked.Increment(ref aliveCount);
            Interlocked.Increment(ref dirtyCount);
        }

        /// <summary>
        /// This runs only when the collector finalizes the object, so aliveCount lags behind
        /// objects that are unreachable but not yet collected.
        /// </summary>
        ~AtomicUsageState() => Interlocked.Decrement(ref aliveCount);

        /// Runs <paramref name="action"/> once, on the first call, between the start and the end of the dispose.
        public async ValueTask DisposeAsync(FSharpFunc<Unit, ValueTask> action, [OptionalArgument] FSharpOption<ILogger> logger)
        {
            // A later or concurrent call returns at once and does not await the first call's
            // action.
            if (!TryStartDispose())
                return;
            try
            {
                // null stands for F# unit, the action's only argument.
                await action.Invoke(null);
            }
            catch (Exception ex) when (logger != null && logger.Value != null)
            {
                // This logs only when a logger option is present and holds a logger. The exception
                // is rethrown either way, so callers still see it.
                logger.Value.Error(ex, "{Owner:l}#{InstanceId} dispose failed", ownerTypeName, instanceId);
                throw;
            }
            finally
            {
                // This is attempted even when the action throws.
                TryCompleteDispose();
            }
        }

        /// <summary>
        /// Wraps the Task&lt;Unit&gt; in a ValueTask and drops its Unit result, so both overloads
        /// share one dispose path.
        /// </summary>
        public ValueTask DisposeAsync(FSharpFunc<Unit, Task<Unit>> action, [OptionalArgument] FSharpOption<ILogger> logger) =>
            DisposeAsync(FSharpFunc<Unit, ValueTask>.FromConverter(_ => new ValueTask(action.Invoke(null))), logger);
    }

    public sealed partial class CleanupQueue<T>
    {
        internal FSharpOption<SynchronizationContext> synchronizationContext;

        public CleanupQueue(ILogger logger, FSharpOption<bool> raiseExceptionOnFailure, FSharpOption<string> descriptor,
            FSharpOption<SynchronizationContext> synchronizationContext)
        {
            this.logger = logger;
            this.raiseExceptionOnFailure = raiseExceptionOnFailure;
            // usage must exist before the descriptor, because the default descriptor uses its
            // instanceId.
            usage = new AtomicUsageState<CleanupQueue<T>>();
            // A None option is null, so a missing descriptor falls back to the numbered name.
            this.descriptor = descriptor != null ? descriptor.Value : $"CleanupQueue#{usage.instanceId}";
            this.synchronizationContext = synchronizationContext;
            actions = new System.Collections.Concurrent.ConcurrentQueue<TaggedDisposeAction<T>>();
        }
    }

    public sealed partial class AdHocCleanup
    {
        internal SynchronizationContext synchronizationContext;

        internal AdHocCleanup(string descriptor)
        {
            this.descriptor = descriptor;
            usage = new AtomicUsageState<AdHocCleanup>();
            actions = FSharpList<TaggedDisposeAction<string>>.Empty;
            // Captures the caller's context when the cleanup is created. This is null on threads
            // without one.
            synchronizationContext = SynchronizationContext.Current;
        }
    }

    public static class Dispose
    {
        /// A cleanup built step by step and run once, in the order of adding.
        public static AdHocCleanup AdHoc([OptionalArgument] FSharpOption<string> descriptor) =>
            new AdHocCleanup(descriptor != null ? descriptor.Value : "AdHocCleanup");
    }

    public static partial class CleanupQueueExtensions
    {
        /// <summary>
        /// Each disposable becomes its own action, added in list order.
        /// </summary>
        public static void Add(ITaglessCleanupQueue queue, FSharpList<IDisposable> disposables)
        {
            foreach (var disposable in disposables)
                queue.Add(DisposeAction.NewDisposable(disposable));
        }

        internal sealed partial class CancelSourceThunk
        {
            public override Unit Invoke(Unit _) => ValueTaskBridge.CancelAndDispose(cts, cancel);
        }
    }

    public static partial class Cleanup
    {
        /// <summary>
        /// Returns the failing step's tag with the exception as an Error value instead of throwing,
        /// so the caller learns which step failed.
        /// </summary>
        private static FSharpAsync<FSharpResult<Unit, Tuple<T, Exception>>> stepFailure<T>(TaggedDisposeAction<T> step, Exception ex) =>
            builder.Return(FSharpResult<Unit, Tuple<T, Exception>>.NewError(Tuple.Create(step.tag, ex)));

        private static void logSingleFailure<T>(T tag, Exception ex, ILogger logger, string descriptor)
        {
            // A default or unit tag carries nothing to report, so the message leaves it out.
            if (isTagDefaultOrUnit(tag))
                logger.Error(ex, "{Descriptor:l} cleanup step failed", descriptor);
            else
                logger.Error(ex, "{Descriptor:l} cleanup step {Tag} failed", descriptor, tag);
        }
    }
}

namespace App.SuspendableEvents
{
    using Vallavan.Basis.Cleanup;

    internal static class TaskHelpers
    {
        /// <summary>
        /// Lets a Task-returning F# function serve where a ValueTask-returning one is expected.
        /// </summary>
        internal sealed class AsyncTaskAdapter(FSharpFunc<Unit, Task> action) : FSharpFunc<Unit, ValueTask>
        {
            public override ValueTask Invoke(Unit _) => new ValueTask(action.Invoke(null));
        }

        internal sealed class UnitActionFunc(Action action) : FSharpFunc<Unit, Unit>
        {
            public override Unit Invoke(Unit _)
            {
                action();
                // F# unit is represented by null.
                return null;
            }
        }

        internal sealed class UnitTaskFunc(Func<Task> action) : FSharpFunc<Unit, Task>
        {
            public override Task Invoke(Unit _) => action();
        }

        internal sealed class UnitTaskFuncWrapper(Func<Task> action) : FSharpFunc<Unit, Task>
        {
            public override Task Invoke(Unit _) => action();
        }
    }

    internal static partial class CleanupAsyncHelpers
    {
        internal sealed class DisposeQueueStep<T>(CleanupQueue<T> queue) : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            /// <summary>
            /// Awaits the nested queue's own dispose task, so a queue can be disposed as one step
            /// of an F# async cleanup.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit _) => FSharpAsync.AwaitTask(queue.DisposeTaskAsync());
        }
    }

    internal static partial class ValueTaskBridge
    {
        internal static Unit CancelAndDispose(CancellationTokenSource cts, bool cancel)
        {
            // Cancel must come before Dispose, because cancelling a disposed source throws
            // ObjectDisposedException.
            if (cancel)
                cts.Cancel();
            cts.Dispose();
            return null;
        }

        internal static CleanupResult<string> Execute(AdHocCleanup cleanup, FSharpOption<bool> ensureSuccess)
        {
            // Blocks the calling thread until every step has run. The null arguments select the
            // default timeout and cancellation token.
            var result = FSharpAsync.RunSynchronously(Cleanup.executeMany(cleanup.buildUnguarded()), null, null);
            // A null option is None, so the check runs by default and is skipped only for Some
            // false.
            if (ensureSuccess == null || ensureSuccess.Value)
                Cleanup.ensureSuccess(result);
            return result;
        }

        internal sealed partial class CancelSourceOnDispose
        {
            public override Unit Invoke(Unit _) => CancelAndDispose(cts, cancel);
        }

        internal sealed partial class CleanupThunk
        {
            internal CleanupThunk(AdHocCleanup @this, FSharpOption<bool> ensureSuccess)
            {
                this.@this = @this;
                this.ensureSuccess = ensureSuccess;
            }

            public override Unit Invoke(Unit _)
            {
                // The result is dropped; failures reach the caller only when ensureSuccess throws.
                Execute(@this, ensureSuccess);
                return null;
            }
        }

        internal sealed partial class CleanupTaskThunk
        {
            internal CleanupTaskThunk(AdHocCleanup @this, FSharpOption<bool> ensureSuccess)
            {
                this.@this = @this;
                this.ensureSuccess = ensureSuccess;
            }

            public override Task<Unit> Invoke(Unit _)
            {
                // Start runs MoveNext on this thread until the first await that is not yet
                // complete.
                var machine = new CleanupStateMachine { @this = @this, ensureSuccess = ensureSuccess };
                machine.Data.MethodBuilder = AsyncTaskMethodBuilder<Unit>.Create();
                machine.Data.MethodBuilder.Start(ref machine);
                return machine.Data.MethodBuilder.Task;
            }
        }

        /// Runs the cleanup's steps, then checks their result where <see cref="ensureSuccess"/> asks for it.
        internal partial struct CleanupStateMachine
        {
            public void MoveNext()
            {
                try
                {
                    if (ResumptionPoint == 0)
                    {
                        // Resumption point 0 is the first entry, which starts the cleanup steps as
                        // a task.
                        awaiter = FSharpAsync.StartAsTask(Cleanup.executeMany(@this.buildUnguarded()), null, null).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            // Records where to resume, so the builder's later call to MoveNext
                            // skips straight to GetResult.
                            ResumptionPoint = 1;
                            Data.MethodBuilder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    // GetResult rethrows a failure of the cleanup task, which the catch below
                    // turns into the returned task's exception.
                    var result = awaiter.GetResult();
                    if (ensureSuccess == null || ensureSuccess.Value)
                        Cleanup.ensureSuccess(result);
                    Data.MethodBuilder.SetResult(null);
                }
                catch (Exception ex)
                {
                    Data.MethodBuilder.SetException(ex);
                }
            }

            /// <summary>
            /// Hands the builder the boxed copy of this struct, so resumption works on that copy.
            /// </summary>
            public void SetStateMachine(IAsyncStateMachine machine) => Data.MethodBuilder.SetStateMachine(machine);
        }
    }
}
