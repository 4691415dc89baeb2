/*
 * Builds the agent's start and stop workflows as chains of async steps, plus the steps that settle
 * its completion. Starting opens a "StartAsync" trace activity and reports a Started event to the
 * options' Reactor. Then, only when the agent state equals Initial, it posts a Start message and
 * waits for the reply. Stopping opens a "StopAsync" activity and, unless the state's tag is 3 or
 * 4, posts a Stop message, waits for the reply, and only then reports Stopped. Each Bind class
 * runs one computation and continues with its binder; the completion steps settle the agent's
 * shared completion with a result, an exception or a cancellation.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Workspace;

namespace Support
{
    internal static partial class PackageCacheAgentSteps
    {
        internal sealed partial class UnitAsyncThunk : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            /// <summary>
            /// Runs after the Start reply arrives: the unit reply is dropped and the workflow
            /// finishes through the shared StartSuccessReturnAsync step.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit unitArg)
            {
                return AsyncPrimitives.MakeAsync<Unit>(StartSuccessReturnAsync.Instance);
            }

            /// <summary>
            /// Holds no state, so one shared instance serves every agent and every call.
            /// </summary>
            internal static readonly UnitAsyncThunk Instance = new UnitAsyncThunk();
        }

        /// <summary>
        /// Runs the Start request and passes its unit result to the binder within the same
        /// activation, so the caller's cancellation and exception continuations cover both steps.
        /// </summary>
        [Serializable]
        internal sealed class BindAsyncReturn : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            /// <summary>
            /// Runs first; if it faults or is canceled, the binder is never invoked.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            /// <summary>
            /// Receives the computation's unit result and supplies the rest of the workflow.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal BindAsyncReturn(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        /// <summary>
        /// Decides whether a Start message is sent at all.
        /// </summary>
        [Serializable]
        internal sealed class StartRequestThunk : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public PackageCacheModuleAgent Agent;

            [DebuggerNonUserCode]
            internal StartRequestThunk(PackageCacheModuleAgent agent)
            {
                this.Agent = agent;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitArg)
            {
                // The state is read when this step runs, not when the workflow is built, so a
                // change made by the agent in between is seen here.
                PackageCacheModuleAgentState current = Agent.state;
                PackageCacheModuleAgentState initial = PackageCacheModuleAgentState.Initial;
                // Structural equality against Initial; any other state yields an empty async that
                // completes at once. A repeated StartAsync posts nothing, although the Started
                // event from the step before has already fired.
                if (current.Equals(initial, LanguagePrimitives.GenericEqualityComparer))
                {
                    // Posts through the agent's mailbox and suspends until the agent answers on
                    // the reply channel built by StartMessageFactory.
                    FSharpAsync<Unit> request = MailboxProcessorExtensions.ConfigurablePostAndAsyncReply<PackageCacheModuleAgentMessage, Unit>(Agent.agent, StartMessageFactory.Instance, null);
                    FSharpFunc<Unit, FSharpAsync<Unit>> next = UnitAsyncThunk.Instance;
                    return AsyncPrimitives.MakeAsync<Unit>(new BindAsyncReturn(request, next));
                }
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Chains the Started notification ahead of the state check, so the notification finishes
        /// before the state is read.
        /// </summary>
        [Serializable]
        internal sealed class BindStartAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal BindStartAsync(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        /// <summary>
        /// Body of the "StartAsync" using block; the activity is passed in but not read, and it
        /// stays open while the notification and the request run.
        /// </summary>
        [Serializable]
        internal sealed class TraceStartedThunk : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            public PackageCacheModuleAgent Agent;

            [DebuggerNonUserCode]
            internal TraceStartedThunk(PackageCacheModuleAgent agent)
            {
                this.Agent = agent;
            }

            public override FSharpAsync<Unit> Invoke(Activity activity)
            {
                // Runs on every StartAsync call, whatever the state, because the Initial check
                // comes only in the next step.
                FSharpAsync<Unit> notify = Agent.options.Reactor.Invoke(Operation<PrismEvent>.NewStarted(PrismEvent.PackageCacheModuleAgent));
                FSharpFunc<Unit, FSharpAsync<Unit>> next = new StartRequestThunk(Agent);
                return AsyncPrimitives.MakeAsync<Unit>(new BindStartAsync(notify, next));
            }
        }

        /// <summary>
        /// Entry step for starting: every invocation builds a new workflow with its own trace
        /// activity.
        /// </summary>
        [Serializable]
        internal sealed class StartAsyncBuilder : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public PackageCacheModuleAgent Agent;

            [DebuggerNonUserCode]
            internal StartAsyncBuilder(PackageCacheModuleAgent agent)
            {
                this.Agent = agent;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
                // Using disposes the activity when the body ends, whether it succeeds, faults or
                // is canceled, so the trace covers the whole start sequence.
                return builder.Using<Activity, Unit>(PackageCacheModuleAgent.trace.Info("StartAsync"), new TraceStartedThunk(Agent));
            }
        }

        /// <summary>
        /// Wraps the reply channel, whose Result carries either unit or an exception, in a Stop
        /// message for the agent to answer.
        /// </summary>
        [Serializable]
        internal sealed class StopMessageFactory : FSharpFunc<FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>>, PackageCacheModuleAgentMessage>
        {
            [DebuggerNonUserCode]
            internal StopMessageFactory()
            {
            }

            public override PackageCacheModuleAgentMessage Invoke(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel)
            {
                return PackageCacheModuleAgentMessage.NewStop(replyChannel);
            }

            /// <summary>
            /// Holds no state, so a single instance is shared.
            /// </summary>
            internal static readonly StopMessageFactory Instance = new StopMessageFactory();
        }

        /// <summary>
        /// Final step that completes the activation with the unit value.
        /// </summary>
        [Serializable]
        internal sealed class SuccessReturnAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerNonUserCode]
            internal SuccessReturnAsync()
            {
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                // The unit value is represented as null at run time, so this signals plain
                // success.
                return AsyncActivation<Unit>.Success(ctxt, null);
            }

            internal static readonly SuccessReturnAsync Instance = new SuccessReturnAsync();
        }

        /// <summary>
        /// Last binder of the stop chain; it ends the workflow once Stopped has been reported.
        /// </summary>
        [Serializable]
        internal sealed class ReturnCompletedThunk : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerNonUserCode]
            internal ReturnCompletedThunk()
            {
            }

            public override FSharpAsync<Unit> Invoke(Unit unitArg)
            {
                return AsyncPrimitives.MakeAsync<Unit>(SuccessReturnAsync.Instance);
            }

            internal static readonly ReturnCompletedThunk Instance = new ReturnCompletedThunk();
        }

        /// <summary>
        /// Runs the Stopped notification, then the finishing step, within one activation.
        /// </summary>
        [Serializable]
        internal sealed class BindStoppedAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal BindStoppedAsync(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        /// <summary>
        /// Runs only after the Stop reply arrives, so Stopped is reported after the agent has
        /// handled the message. If the reply faults, this step is skipped and no Stopped event is
        /// raised.
        /// </summary>
        [Serializable]
        internal sealed class NotifyStoppedThunk : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public PackageCacheModuleAgent Agent;

            [DebuggerNonUserCode]
            internal NotifyStoppedThunk(PackageCacheModuleAgent agent)
            {
                this.Agent = agent;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitArg)
            {
                // Notifies the Reactor with a Stopped operation for this agent and waits for the
                // reactor's async to finish.
                FSharpAsync<Unit> notify = Agent.options.Reactor.Invoke(Operation<PrismEvent>.NewStopped(PrismEvent.PackageCacheModuleAgent));
                FSharpFunc<Unit, FSharpAsync<Unit>> next = ReturnCompletedThunk.Instance;
                return AsyncPrimitives.MakeAsync<Unit>(new BindStoppedAsync(notify, next));
            }
        }

        /// <summary>
        /// Sequences the Stop request before the Stopped notification.
        /// </summary>
        [Serializable]
        internal sealed class BindPostStopAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal BindPostStopAsync(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        /// <summary>
        /// Body of the "StopAsync" using block; it decides whether a Stop message is sent.
        /// </summary>
        [Serializable]
        internal sealed class PostStopRequestThunk : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            public PackageCacheModuleAgent Agent;

            [DebuggerNonUserCode]
            internal PostStopRequestThunk(PackageCacheModuleAgent agent)
            {
                this.Agent = agent;
            }

            public override FSharpAsync<Unit> Invoke(Activity activity)
            {
                // Reads the tag of the current state case when the step runs.
                int tag = Agent.state.Tag;
                // For example, a state with tag 3 makes this true. The step then returns an empty
                // async: nothing is posted and no Stopped event is raised, though the activity
                // still opens and closes.
                bool alreadyStopping = tag == 3 || tag == 4;
                if (!alreadyStopping)
                {
                    // Suspends until the agent answers the Stop message built by
                    // StopMessageFactory.
                    FSharpAsync<Unit> request = MailboxProcessorExtensions.ConfigurablePostAndAsyncReply<PackageCacheModuleAgentMessage, Unit>(Agent.agent, StopMessageFactory.Instance, null);
                    FSharpFunc<Unit, FSharpAsync<Unit>> next = new NotifyStoppedThunk(Agent);
                    return AsyncPrimitives.MakeAsync<Unit>(new BindPostStopAsync(request, next));
                }
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Entry step for stopping: each invocation builds a new workflow with its own trace
        /// activity.
        /// </summary>
        [Serializable]
        internal sealed class StopAsyncBuilder : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public PackageCacheModuleAgent Agent;

            [DebuggerNonUserCode]
            internal StopAsyncBuilder(PackageCacheModuleAgent agent)
            {
                this.Agent = agent;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
                // The activity is disposed when the body ends on success, fault or cancellation.
                return builder.Using<Activity, Unit>(PackageCacheModuleAgent.trace.Info("StopAsync"), new PostStopRequestThunk(Agent));
            }
        }

        [Serializable]
        internal sealed partial class CompleteWithCommitThunk : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            /// <summary>
            /// Agent whose completion and commit are used when this step runs.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public PackageCacheModuleAgent @this;

            public override FSharpAsync<Unit> Invoke(Unit unitArg)
            {
                // The commit value is read at settle time. The Try form does not throw if the
                // completion is already settled by a fault or cancellation; it returns false, and
                // that flag is ignored.
                bool completed = this.@this.completion.TrySetResult(this.@this.commit.Value);
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Runs a computation and then, within one activation, the binder that settles the
        /// completion.
        /// </summary>
        [Serializable]
        internal sealed class BindCompleteAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal BindCompleteAsync(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        [Serializable]
        internal sealed partial class FailCompletionThunk : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            /// <summary>
            /// Agent whose completion this step faults.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public PackageCacheModuleAgent @this;

            /// <summary>
            /// Failure whose Exception becomes the completion's fault.
            /// </summary>
            public PackageCacheModuleAgentFailure err;

            public override FSharpAsync<Unit> Invoke(Unit unitArg)
            {
                // If the completion was already settled, this returns false and the first outcome
                // stands.
                bool failed = this.@this.completion.TrySetException(err.Exception);
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Runs a computation, then the binder that faults the completion.
        /// </summary>
        [Serializable]
        internal sealed class BindFailAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal BindFailAsync(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        [Serializable]
        internal sealed partial class CancelCompletionThunk : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            /// <summary>
            /// Agent whose completion this step cancels.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public PackageCacheModuleAgent @this;

            public override FSharpAsync<Unit> Invoke(Unit unitArg)
            {
                // Has no effect when the completion already holds a result or a fault; the
                // returned flag is ignored.
                bool canceled = this.@this.completion.TrySetCanceled();
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Runs a computation, then the binder that cancels the completion.
        /// </summary>
        [Serializable]
        internal sealed class BindCancelAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal BindCancelAsync(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        [Serializable]
        internal sealed partial class PendingStateHolder : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            /// <summary>
            /// Agent that this step acts on.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public PackageCacheModuleAgent @this;

            /// <summary>
            /// State value carried along for this step.
            /// </summary>
            public PackageCacheModuleAgentState newState;
        }
    }
}
