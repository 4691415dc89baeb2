/*
 * Bridges F# cleanup code to .NET disposal through function-object classes that wrap Dispose or
 * DisposeAsync, with variants that run once, pass errors to a handler or logger, or gather every
 * failure. Async disposal is made synchronous by RunValueTaskSynchronously, which
 * ScheduleDisposeAsync reaches through DisposeAsyncThunk and ValueTaskStarter. Once-only behavior
 * comes from a shared int ref cell flipped from 0 to 1 under a lock. The remaining types hold
 * state for AdHocCleanup's action list, its resumable task state machine and its cleanup thunks.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Vallavan.Basis.Cleanup;

namespace App.SuspendableEvents
{
    internal static partial class ValueTaskBridge
    {
        internal static void RunValueTaskSynchronously(FSharpFunc<Unit, ValueTask> start)
        {
            var starter = new ValueTaskStarter(start);
            // The ValueTask is started on a thread-pool thread and turned into a Task so it can be
            // blocked on. Starting it there keeps its continuations off the caller's
            // SynchronizationContext, which a blocking wait on that context could deadlock.
            // GetResult rethrows the task's own exception, not an AggregateException.
            Task.Run(() => starter.Invoke().AsTask()).GetAwaiter().GetResult();
        }

        internal sealed class OnceDisposable : IDisposable
        {
            public FSharpFunc<Unit, Unit> action;
            /// <summary>
            /// Shared flag cell: 0 means not yet disposed and 1 means disposed, so several objects
            /// built on the same cell run their actions at most once between them.
            /// </summary>
            public FSharpRef<int> disposed;

            internal OnceDisposable(FSharpFunc<Unit, Unit> action, FSharpRef<int> disposed) => (this.action, this.disposed) = (action, disposed);

            void IDisposable.Dispose()
            {
                bool first;
                // The check and the flip happen together under the lock, so two concurrent Dispose
                // calls cannot both see 0.
                lock (disposed)
                {
                    first = disposed.contents == 0;
                    if (first)
                    {
                        disposed.contents = 1;
                    }
                }

                if (first)
                {
                    // The action runs outside the lock, so a slow or re-entrant action does not
                    // hold it; if the action throws, the flag stays 1 and a later Dispose will not
                    // retry.
                    action.Invoke(null);
                }
            }
        }

        internal sealed class ValueTaskStarter
        {
            public FSharpFunc<Unit, ValueTask> start;

            public ValueTaskStarter(FSharpFunc<Unit, ValueTask> start)
            {
                this.start = start;
            }

            internal ValueTask Invoke() => start.Invoke(null);
        }

        internal sealed class DisposeAsyncThunk : FSharpFunc<Unit, ValueTask>
        {
            public IAsyncDisposable disposable;

            internal DisposeAsyncThunk(IAsyncDisposable disposable)
            {
                this.disposable = disposable;
            }

            public override ValueTask Invoke(Unit unitVar) => disposable.DisposeAsync();
        }

        internal sealed class ScheduleDisposeAsync : FSharpFunc<Unit, Unit>
        {
            public IAsyncDisposable disposable;

            internal ScheduleDisposeAsync(IAsyncDisposable disposable)
            {
                this.disposable = disposable;
            }

            public override Unit Invoke(Unit _)
            {
                // A null disposable makes this a no-op instead of a NullReferenceException.
                if (disposable != null)
                {
                    // Blocks the calling thread until DisposeAsync completes; its exceptions
                    // propagate to the caller of Invoke.
                    RunValueTaskSynchronously(new DisposeAsyncThunk(disposable));
                }

                return null;
            }
        }

        internal sealed class DisposeThunk : FSharpFunc<Unit, Unit>
        {
            public IDisposable resource;

            internal DisposeThunk(IDisposable resource)
            {
                this.resource = resource;
            }

            public override Unit Invoke(Unit unitVar)
            {
                resource.Dispose();
                return null;
            }
        }

        internal sealed class DisposeWithHandler : FSharpFunc<Unit, Unit>
        {
            public IDisposable resource;
            public FSharpFunc<Exception, Unit> handler;

            internal DisposeWithHandler(IDisposable resource, FSharpFunc<Exception, Unit> handler)
            {
                this.resource = resource;
                this.handler = handler;
            }

            public override Unit Invoke(Unit unitVar)
            {
                try
                {
                    resource.Dispose();
                }
                catch (Exception e)
                {
                    // The exception goes to the handler and is not rethrown, so Invoke only fails
                    // if the handler itself throws.
                    handler.Invoke(e);
                }

                return null;
            }
        }

        internal sealed class DisposeWithLogging : FSharpFunc<Unit, Unit>
        {
            public IDisposable resource;
            public FSharpOption<ILogger> logger;

            internal DisposeWithLogging(IDisposable resource, FSharpOption<ILogger> logger)
            {
                this.resource = resource;
                this.logger = logger;
            }

            public override Unit Invoke(Unit unitVar)
            {
                try
                {
                    resource.Dispose();
                }
                catch (Exception e)
                {
                    // F# None is represented as null, so the first test covers an absent logger;
                    // with no logger the exception is dropped silently.
                    if (logger != null && logger.Value != null)
                    {
                        logger.Value.LogError(e, "Error disposing resource");
                    }
                }

                return null;
            }
        }

        internal sealed class DisposeAllAggregate<TDisposable> : FSharpFunc<Unit, Unit>
            where TDisposable : IDisposable
        {
            public TDisposable[] disposables;

            internal DisposeAllAggregate(TDisposable[] disposables)
            {
                this.disposables = disposables;
            }

            public override Unit Invoke(Unit unitVar)
            {
                var errors = FSharpList<Exception>.Empty;
                // Every element is disposed even after an earlier one throws, so one failure does
                // not leave the rest undisposed.
                foreach (var disposable in disposables)
                {
                    try
                    {
                        disposable.Dispose();
                    }
                    catch (Exception e)
                    {
                        // Cons prepends, so the list and the AggregateException built from it hold
                        // the failures in reverse order: if elements 0 and 2 throw, element 2's
                        // exception comes first.
                        errors = FSharpList<Exception>.Cons(e, errors);
                    }
                }

                // Nothing is thrown when every Dispose succeeded or the array is empty.
                if (errors.Length > 0)
                {
                    throw new AggregateException(errors);
                }

                return null;
            }
        }

        internal sealed class HasSyncContextPredicate : FSharpFunc<TaggedDisposeAction<string>, bool>
        {
            internal static readonly HasSyncContextPredicate Shared = new HasSyncContextPredicate();

            internal HasSyncContextPredicate()
            {
            }

            public override bool Invoke(TaggedDisposeAction<string> action)
            {
                SynchronizationContext context = action.SynchronizationContext;
                // True only for actions that carry a SynchronizationContext, so a filter can
                // separate them from actions with no context.
                return context != null;
            }
        }

        internal sealed class ClearActionsThunk : FSharpFunc<Unit, Unit>
        {
            public AdHocCleanup @this;

            public override Unit Invoke(Unit _)
            {
                // Replaces the list with a new empty one; F# lists are immutable, so code already
                // holding the old list keeps its contents.
                this.@this.actions = FSharpList<TaggedDisposeAction<string>>.Empty;
                return null;
            }
        }

        internal sealed class ResetActionsThunk : FSharpFunc<Unit, Unit>
        {
            public AdHocCleanup @this;

            public override Unit Invoke(Unit _)
            {
                this.@this.actions = FSharpList<TaggedDisposeAction<string>>.Empty;
                return null;
            }
        }

        internal partial struct CleanupStateMachine : IAsyncStateMachine, IResumableStateMachine<TaskStateMachineData<Unit>>
        {
            /// <summary>
            /// Data and ResumptionPoint carry the task builder's state between resumptions. The
            /// interface members forward to these fields, and the Data setter writes back into this
            /// struct.
            /// </summary>
            public TaskStateMachineData<Unit> Data;
            public int ResumptionPoint;
            public AdHocCleanup @this;
            public FSharpOption<bool> ensureSuccess;
            public IDisposable resource;
            /// <summary>
            /// Kept as a field so the pending awaiter survives a suspension of the state machine.
            /// </summary>
            public TaskAwaiter<CleanupResult<string>> awaiter;

            int IResumableStateMachine<TaskStateMachineData<Unit>>.ResumptionPoint => ResumptionPoint;

            TaskStateMachineData<Unit> IResumableStateMachine<TaskStateMachineData<Unit>>.Data
            {
                get => Data;
                set => Data = value;
            }
        }

        internal sealed partial class CancelSourceOnDispose : FSharpFunc<Unit, Unit>
        {
            public CancellationTokenSource cts;
            public bool cancel;

            internal CancelSourceOnDispose(CancellationTokenSource cts, bool cancel)
            {
                this.cts = cts;
                this.cancel = cancel;
            }
        }

        internal sealed partial class CleanupTaskThunk : FSharpFunc<Unit, Task<Unit>>
        {
            public AdHocCleanup @this;
            /// <summary>
            /// ensureSuccess is an F# option, where null stands for None.
            /// </summary>
            public FSharpOption<bool> ensureSuccess;
        }

        internal sealed partial class CleanupThunk : FSharpFunc<Unit, Unit>
        {
            public AdHocCleanup @this;
            public FSharpOption<bool> ensureSuccess;
        }
    }
}
