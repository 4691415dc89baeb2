/*
 * Builds the async workflow of a workspace discovery agent from small function objects, each of
 * which either creates an F# async step or runs one against an activation context.
 * MessageLoopHandler logs each received WorkspaceDiscoveryAgentMessage and defers to
 * HandleMessageStep, which checks the agent state and sends Start, CriticalDataflowError,
 * OnDiscovery, ProcessDependencies or Stop to a handler wrapped in a tracing Activity.
 * ProcessDependencies first raises the module discovery completed event, then runs the dependency
 * work inside a try-with whose filter routes exceptions to a failure handler. The agent,
 * cancellation values, mailbox, discovery map and dataflow blocks are passed by reference from
 * object to object, so all steps built for a message share them.
 */
using AsyncUtil = Microsoft.FSharp.Control.AsyncPrimitives;
namespace Support
{
    using AsyncUtil = Microsoft.FSharp.Control.AsyncPrimitives;
    internal static partial class AgentOperations
    {
        [global::System.Serializable]
        internal sealed partial class ResolutionErrorHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>>
        {
            /// <summary>
            /// Agent handed to ResolutionErrorRecovery together with this0; Invoke reads the logger
            /// and descriptor only from this0.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Vallavan.Workspace.WorkspaceDiscoveryAgent @this;

            /// <summary>
            /// Lazy Unit values hold one-off side effects: the first force runs the work and later
            /// forces return the cached unit, so steps sharing an instance never repeat it.
            /// </summary>
            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> cancelCts;

            /// <summary>
            /// Given to CausalChainDelay together with determineUsedDiscoveries to build the first
            /// of the two steps Invoke sequences.
            /// </summary>
            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> createCausalChain;

            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> determineUsedDiscoveries;

            /// <summary>
            /// Exception being handled; Invoke logs it before building any step and then passes it
            /// on to ResolutionErrorRecovery.
            /// </summary>
            public global::System.Exception Error;

            /// <summary>
            /// Supplies the logger and agentDescriptor for the error log and is passed to
            /// CausalChainDelay, ResolutionErrorAsync and ResolutionErrorRecovery.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Vallavan.Workspace.WorkspaceDiscoveryAgent this0;

            /// <summary>
            /// Receives the span covering exception handling and returns an async that runs the
            /// causal chain step under that span and then the recovery step. The error is logged
            /// when Invoke is called, before the returned async starts, so the log entry is written
            /// even if that async never runs.
            /// </summary>
            public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::System.Diagnostics.Activity exceptionHandlerSpan)
            {
                global::Vallavan.Basis.ILoggerExtensions.LogErrorWithException(this0.Context.Logger, Error, "{agent:l} resolution error.", new object[] { this0.agentDescriptor });
                global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> errorStep;
                // ResolutionErrorAsync captures this first delayed value on the next line before
                // the variable is reassigned, so the reassignment below does not change errorStep.
                global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> delayed = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Microsoft.FSharp.Core.Unit>(new CausalChainDelay(createCausalChain, determineUsedDiscoveries, this0));
                errorStep = AsyncUtil.MakeAsync<global::Microsoft.FSharp.Core.Unit>(new ResolutionErrorAsync(this0, exceptionHandlerSpan, delayed));
                // The recovery step gets cancelCts and the error; being delayed, it does nothing
                // until the bind reaches it.
                delayed = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Microsoft.FSharp.Core.Unit>(new ResolutionErrorRecovery(this.@this, cancelCts, Error, this0));
                global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> continuation = new ResolutionErrorContinuation(delayed);
                // Bind runs errorStep to completion before calling the continuation, so if
                // errorStep throws, recovery never starts and the exception leaves the returned
                // async instead.
                return AsyncUtil.MakeAsync<global::Microsoft.FSharp.Core.Unit>(new ResolutionErrorBind(errorStep, continuation));
            }
        }

        [global::System.Serializable]
        internal sealed partial class ProcessDependenciesExceptionFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Vallavan.Workspace.WorkspaceDiscoveryAgent @this;

            /// <summary>
            /// Same Lazy instances the try body sees, so an effect already forced in the body is
            /// not rerun if the failure handler forces it.
            /// </summary>
            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> cancelCts;

            /// <summary>
            /// Span of the current dependency processing run, handed to the failure handler along
            /// with the exception.
            /// </summary>
            public global::System.Diagnostics.Activity handleProcessDependenciesSpan;

            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> createCausalChain;

            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> determineUsedDiscoveries;

            /// <summary>
            /// Returns Some for every exception it is given, so none passes this try-with
            /// unhandled; each is turned into HandleDependencyProcessingFailureAsync, which runs in
            /// place of the body and supplies the final result.
            /// </summary>
            public override global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> Invoke(global::System.Exception x)
            {
                return global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>>.Some(AgentOperations.HandleDependencyProcessingFailureAsync(this.@this, cancelCts, handleProcessDependenciesSpan, createCausalChain, determineUsedDiscoveries, x));
            }
        }

        [global::System.Serializable]
        internal sealed partial class ProcessDependenciesTryWith : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit>, global::Microsoft.FSharp.Control.AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Vallavan.Workspace.WorkspaceDiscoveryAgent @this;

            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> cancelCts;

            public global::System.Diagnostics.Activity handleProcessDependenciesSpan;

            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> createCausalChain;

            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> determineUsedDiscoveries;

            /// <summary>
            /// Dependency body built with Delay by ProcessDependenciesStep; none of it runs until
            /// TryWith starts it.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation;

            /// <summary>
            /// Runs computation under ctxt: a normal result goes straight to ctxt's success
            /// continuation, while an exception is handed to a new filter built from the same
            /// shared references.
            /// </summary>
            public override global::Microsoft.FSharp.Control.AsyncReturn Invoke(global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit> ctxt)
            {
                return AsyncUtil.TryWith<global::Microsoft.FSharp.Core.Unit>(ctxt, computation, new ProcessDependenciesExceptionFilter(this.@this, cancelCts, handleProcessDependenciesSpan, createCausalChain, determineUsedDiscoveries));
            }
        }

        [global::System.Serializable]
        internal sealed partial class ProcessDependenciesStep : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Vallavan.Workspace.WorkspaceDiscoveryAgent @this;

            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> cancelCts;

            /// <summary>
            /// Map from file path to recorded discovery; the same instance DiscoveryHandler
            /// receives when OnDiscovery messages are handled, so the body sees entries added
            /// there.
            /// </summary>
            public global::System.Collections.Generic.Dictionary<global::Vallavan.FileSystem.FilePath, global::Vallavan.Workspace.WorkspaceDiscovery> discoveryMap;

            /// <summary>
            /// Activity opened by the ProcessDependencies branch of HandleMessageStep and passed in
            /// through TriggerModuleDiscovery.
            /// </summary>
            public global::System.Diagnostics.Activity handleProcessDependenciesSpan;

            /// <summary>
            /// Builds fresh Lazy values on every call and shares them between the body and the
            /// exception filter, so once-only work from one run never carries into the next.
            /// </summary>
            public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
            {
                global::System.Lazy<global::Microsoft.FSharp.Core.Unit> cancelCheck = global::Microsoft.FSharp.Control.LazyExtensions.Create<global::Microsoft.FSharp.Core.Unit>(new LazyCancelCheck(this.@this));
                global::System.Lazy<global::Microsoft.FSharp.Core.Unit> causalCheck = global::Microsoft.FSharp.Control.LazyExtensions.Create<global::Microsoft.FSharp.Core.Unit>(new LazyCausalCheck(this.@this));
                global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> body = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Microsoft.FSharp.Core.Unit>(new ProcessDependenciesBody(this.@this, cancelCts, discoveryMap, handleProcessDependenciesSpan, cancelCheck, causalCheck));
                // cancelCheck and causalCheck fill the createCausalChain and
                // determineUsedDiscoveries slots of ProcessDependenciesTryWith by position, so the
                // failure handler gets these same instances.
                return AsyncUtil.MakeAsync<global::Microsoft.FSharp.Core.Unit>(new ProcessDependenciesTryWith(this.@this, cancelCts, handleProcessDependenciesSpan, cancelCheck, causalCheck, body));
            }
        }

        /// <summary>
        /// Runs a unit computation, then passes its unit result to binder and runs the async it
        /// returns under the same activation; an exception in the first computation skips binder.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SequenceBind : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit>, global::Microsoft.FSharp.Control.AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> binder;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SequenceBind(global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override global::Microsoft.FSharp.Control.AsyncReturn Invoke(global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit> ctxt)
            {
                return AsyncUtil.Bind<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit>(ctxt, computation, binder);
            }
        }

        [global::System.Serializable]
        internal sealed partial class TriggerModuleDiscovery : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Vallavan.Workspace.WorkspaceDiscoveryAgent @this;

            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> cancelCts;

            public global::System.Collections.Generic.Dictionary<global::Vallavan.FileSystem.FilePath, global::Vallavan.Workspace.WorkspaceDiscovery> discoveryMap;

            /// <summary>
            /// Called by Using with the newly opened span. The event trigger is built here but
            /// raised only when the returned async runs, and ProcessDependenciesStep is invoked
            /// only after that trigger async completes.
            /// </summary>
            public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::System.Diagnostics.Activity handleProcessDependenciesSpan)
            {
                // The trigger sits outside the try-with built later, so an exception raised here
                // ends the step without reaching the dependency failure handler.
                global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> trigger = this.@this.onDiscovery.TriggerAsync(global::Vallavan.Workspace.WorkspaceDiscovery.ModuleDiscoveryCompleted, null);
                global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> continuation = new ProcessDependenciesStep(this.@this, cancelCts, discoveryMap, handleProcessDependenciesSpan);
                return AsyncUtil.MakeAsync<global::Microsoft.FSharp.Core.Unit>(new SequenceBind(trigger, continuation));
            }
        }

        [global::System.Serializable]
        internal sealed partial class HandleMessageStep : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Vallavan.Workspace.WorkspaceDiscoveryAgent @this;

            /// <summary>
            /// Cancellation source handed only to StartHandler.
            /// </summary>
            public global::System.Threading.CancellationTokenSource cts;

            /// <summary>
            /// Reaches StartHandler and StopHandler directly and the dependency steps through
            /// TriggerModuleDiscovery.
            /// </summary>
            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> cancelCts;

            /// <summary>
            /// Path comparer handed only to StartHandler.
            /// </summary>
            public global::System.Collections.Generic.IEqualityComparer<global::Vallavan.FileSystem.FilePath> keyComparer;

            /// <summary>
            /// This agent's own mailbox, given only to StartHandler.
            /// </summary>
            public global::Microsoft.FSharp.Control.FSharpMailboxProcessor<global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage> inbox;

            public global::System.Collections.Generic.Dictionary<global::Vallavan.FileSystem.FilePath, global::Vallavan.Workspace.WorkspaceDiscovery> discoveryMap;

            /// <summary>
            /// The two dataflow blocks take a path with its package path resolutions, as a list or
            /// one at a time; only StartHandler receives them.
            /// </summary>
            public global::System.Threading.Tasks.Dataflow.ActionBlock<global::System.Tuple<global::Vallavan.FileSystem.FilePath, global::Microsoft.FSharp.Collections.FSharpList<global::Vallavan.Workspace.PackagePathSettingResolution>>> processModuleBlock;

            public global::System.Threading.Tasks.Dataflow.ActionBlock<global::System.Tuple<global::Vallavan.FileSystem.FilePath, global::Vallavan.Workspace.PackagePathSettingResolution>> processPackageBlock;

            /// <summary>
            /// Message captured when MessageLoopHandler built this step.
            /// </summary>
            public global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage msg;

            /// <summary>
            /// Because this step is delayed, CanProcess is checked when the step starts, not when
            /// the message arrives, so it sees the agent state at that moment.
            /// </summary>
            public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
            {
                if (this.@this.state.CanProcess(msg))
                {
                    // Every branch opens a trace span named after the message and hands it to its
                    // handler through Using, which disposes the Activity when the handler's async
                    // finishes or fails.
                    switch (msg.Tag)
                    {
                        case global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage.Tags.Start:
                        {
                            global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage.Start start = (global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage.Start)msg;
                            // The caller's reply channel goes only to StartHandler here, along
                            // with the full set of shared resources.
                            Microsoft.FSharp.Control.FSharpAsyncReplyChannel<Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Core.Unit, System.Exception>> startReply = start.item;
                            Microsoft.FSharp.Control.FSharpAsyncBuilder builder = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;
                            return builder.Using<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Core.Unit>(global::Vallavan.Workspace.WorkspaceDiscoveryAgent.trace.Info("HandleMessage.Start"), new StartHandler(this.@this, cts, cancelCts, keyComparer, inbox, processModuleBlock, processPackageBlock, startReply));
                        }
                        case global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage.Tags.CriticalDataflowError:
                        {
                            global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage.CriticalDataflowError criticalError = (global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage.CriticalDataflowError)msg;
                            // Only the agent and the carried exception reach CriticalErrorHandler;
                            // no other shared state is passed.
                            global::System.Exception error = criticalError.item;
                            Microsoft.FSharp.Control.FSharpAsyncBuilder builder = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;
                            return builder.Using<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Core.Unit>(global::Vallavan.Workspace.WorkspaceDiscoveryAgent.trace.Info("HandleMessage.CriticalDataflowError"), new CriticalErrorHandler(this.@this, error));
                        }
                        case global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage.Tags.OnDiscovery:
                        {
                            global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage.OnDiscovery onDiscovery = (global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage.OnDiscovery)msg;
                            // The path and discovery travel with discoveryMap to DiscoveryHandler.
                            global::Vallavan.FileSystem.FilePath path = onDiscovery.item1;
                            global::Vallavan.Workspace.WorkspaceDiscovery discovery = onDiscovery.item2;
                            Microsoft.FSharp.Control.FSharpAsyncBuilder builder = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;
                            return builder.Using<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Core.Unit>(global::Vallavan.Workspace.WorkspaceDiscoveryAgent.trace.Info("HandleMessage.OnDiscovery"), new DiscoveryHandler(this.@this, discoveryMap, path, discovery));
                        }
                        case global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage.Tags.ProcessDependencies:
                        {
                            // This message carries no data; the branch works only from
                            // discoveryMap and cancelCts.
                            Microsoft.FSharp.Control.FSharpAsyncBuilder builder = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;
                            return builder.Using<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Core.Unit>(global::Vallavan.Workspace.WorkspaceDiscoveryAgent.trace.Info("HandleMessage.ProcessDependencies"), new TriggerModuleDiscovery(this.@this, cancelCts, discoveryMap));
                        }
                        // Every tag not matched above is cast to Stop, so a new message case needs
                        // its own branch ahead of this one.
                        default:
                        {
                            global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage.Stop stop = (global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage.Stop)msg;
                            Microsoft.FSharp.Control.FSharpAsyncReplyChannel<Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Core.Unit, System.Exception>> stopReply = stop.item;
                            Microsoft.FSharp.Control.FSharpAsyncBuilder builder = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;
                            return builder.Using<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Core.Unit>(global::Vallavan.Workspace.WorkspaceDiscoveryAgent.trace.Info("HandleMessage.Stop"), new StopHandler(this.@this, cancelCts, stopReply));
                        }
                    }
                }
                // Reached only when CanProcess rejects the message: nothing runs and no reply is
                // posted on a Start or Stop reply channel.
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Ignores its unit argument and returns the same stored computation on every call, turning
        /// a ready async into the continuation a bind expects.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConstantStep : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation2;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ConstantStep(global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation2)
            {
                this.computation2 = computation2;
            }

            public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0)
            {
                return computation2;
            }
        }

        /// <summary>
        /// Runs computation1, then asks part2 for the next async and runs it under the same
        /// activation, so results, errors and cancellation all flow through ctxt.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SequenceThen : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit>, global::Microsoft.FSharp.Control.AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> part2;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SequenceThen(global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> part2)
            {
                this.computation1 = computation1;
                this.part2 = part2;
            }

            public override global::Microsoft.FSharp.Control.AsyncReturn Invoke(global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit> ctxt)
            {
                return AsyncUtil.Bind<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit>(ctxt, computation1, part2);
            }
        }

        [global::System.Serializable]
        internal sealed partial class MessageLoopHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Vallavan.Workspace.WorkspaceDiscoveryAgent @this;

            /// <summary>
            /// These fields match HandleMessageStep's and are passed into a new one for each
            /// message, while the objects they refer to stay shared.
            /// </summary>
            public global::System.Threading.CancellationTokenSource cts;

            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> cancelCts;

            public global::System.Collections.Generic.IEqualityComparer<global::Vallavan.FileSystem.FilePath> keyComparer;

            public global::Microsoft.FSharp.Control.FSharpMailboxProcessor<global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage> inbox;

            public global::System.Collections.Generic.Dictionary<global::Vallavan.FileSystem.FilePath, global::Vallavan.Workspace.WorkspaceDiscovery> discoveryMap;

            public global::System.Threading.Tasks.Dataflow.ActionBlock<global::System.Tuple<global::Vallavan.FileSystem.FilePath, global::Microsoft.FSharp.Collections.FSharpList<global::Vallavan.Workspace.PackagePathSettingResolution>>> processModuleBlock;

            public global::System.Threading.Tasks.Dataflow.ActionBlock<global::System.Tuple<global::Vallavan.FileSystem.FilePath, global::Vallavan.Workspace.PackagePathSettingResolution>> processPackageBlock;

            /// <summary>
            /// Called with each received message. It adds a MessageLoop event to the current
            /// Activity, logs the message descriptor with the agent descriptor and the CanProcess
            /// result, then defers the handling to HandleMessageStep.
            /// </summary>
            public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage msg)
            {
                Vallavan.Basis.OpenTelemetryExtensions.AddSpanEvent(global::System.Diagnostics.Activity.Current, "MessageLoop");
                // This flag feeds the log entry; HandleMessageStep evaluates CanProcess again when
                // it actually runs.
                bool canProcess = this.@this.state.CanProcess(msg);
                msg.Descriptor.LogTo(this.@this.Context.Logger, this.@this.agentDescriptor, canProcess);
                // preamble is Zero whichever way the flag goes, completing at once with unit
                // before the handling step runs.
                global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> preamble = canProcess ? Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero() : Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                // Delay means HandleMessageStep.Invoke, and so its state check and span, run only
                // when SequenceThen reaches this step.
                global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> handleStep = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Microsoft.FSharp.Core.Unit>(new HandleMessageStep(this.@this, cts, cancelCts, keyComparer, inbox, discoveryMap, processModuleBlock, processPackageBlock, msg));
                global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> continuation = new ConstantStep(handleStep);
                return AsyncUtil.MakeAsync<global::Microsoft.FSharp.Core.Unit>(new SequenceThen(preamble, continuation));
            }
        }

        /// <summary>
        /// Binds an async that yields a message to a binder turning that message into a unit async,
        /// so a receive can be followed directly by a handler such as MessageLoopHandler.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ReceiveMessageBind : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit>, global::Microsoft.FSharp.Control.AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Control.FSharpAsync<global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage> computation;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> binder;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ReceiveMessageBind(global::Microsoft.FSharp.Control.FSharpAsync<global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage> computation, global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override global::Microsoft.FSharp.Control.AsyncReturn Invoke(global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit> ctxt)
            {
                return AsyncUtil.Bind<global::Microsoft.FSharp.Core.Unit, global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage>(ctxt, computation, binder);
            }
        }

        [global::System.Serializable]
        internal sealed partial class ProcessLoopState : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>>
        {
            /// <summary>
            /// Agent whose state, logger and descriptor the message handling reads.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Vallavan.Workspace.WorkspaceDiscoveryAgent @this;

            /// <summary>
            /// In the handlers shown, cts reaches only StartHandler, while the Lazy cancelCts goes
            /// to StopHandler and the dependency steps.
            /// </summary>
            public global::System.Threading.CancellationTokenSource cts;

            public global::System.Lazy<global::Microsoft.FSharp.Core.Unit> cancelCts;

            public global::System.Collections.Generic.IEqualityComparer<global::Vallavan.FileSystem.FilePath> keyComparer;

            public global::Microsoft.FSharp.Control.FSharpMailboxProcessor<global::Vallavan.Workspace.WorkspaceDiscoveryAgentMessage> inbox;

            /// <summary>
            /// Same dictionary type as the discoveryMap that DiscoveryHandler writes and the
            /// dependency steps read.
            /// </summary>
            public global::System.Collections.Generic.Dictionary<global::Vallavan.FileSystem.FilePath, global::Vallavan.Workspace.WorkspaceDiscovery> discoveryMap;

            /// <summary>
            /// Same block types as MessageLoopHandler's processModuleBlock and processPackageBlock
            /// fields.
            /// </summary>
            public global::System.Threading.Tasks.Dataflow.ActionBlock<global::System.Tuple<global::Vallavan.FileSystem.FilePath, global::Microsoft.FSharp.Collections.FSharpList<global::Vallavan.Workspace.PackagePathSettingResolution>>> processModuleBlock;

            public global::System.Threading.Tasks.Dataflow.ActionBlock<global::System.Tuple<global::Vallavan.FileSystem.FilePath, global::Vallavan.Workspace.PackagePathSettingResolution>> processPackageBlock;
        }
    }
}
