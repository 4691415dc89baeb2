/*
 * Runs the message loop of a WorkspaceSymbolsAgent. The loop feeds workspace files into a
 * WorkspaceSymbolIndexBuilder and, on the completing message, freezes them into an immutable
 * WorkspaceSymbolIndex that is handed out through the agent's completion. Each nested class is one
 * step of an F# async workflow. MailboxBodyFactory opens a trace span, subscribes to the mailbox
 * Error event, registers a cancel log, creates the builder and then receives messages while the
 * state is not Stopped. ProcessMessageWorkflow sends each message to a start, stop, file-total,
 * file-updated or completion handler, and these change the agent's shared state, progress and
 * objectCount fields. Each place that sets state to Stopped also finishes completion, with a
 * result, an exception or a cancellation, and that ends the loop.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace ReportIndexHelpers
{
    internal static class WorkspaceSymbolsAgentWorkflows
    {
        /// <summary>
        /// Ends the run after building the index has failed. The message's descriptor logs the
        /// error, state becomes Stopped so the While guard in ProcessLoopWorkflow fails on its next
        /// check, and completion carries the exception to whoever awaits it. It returns an empty
        /// async so it can serve as the recovery branch that ContinueOnErrorHandler gives to
        /// TryWith, which means the mailbox body goes on instead of failing.
        /// </summary>
        internal static FSharpAsync<Unit> LogAndFailCompletion(Vallavan.Index.WorkspaceSymbolsAgent @this, Vallavan.Index.WorkspaceSymbolsAgentMessage msg, Exception ex)
        {
            msg.Descriptor.LogErrorTo(@this.agentOptions.logger, @this.agentDescriptor, ex);
            // Stopped is set before completion is faulted, so anything that resumes on the faulted
            // completion already sees the run as ended.
            @this.state = Vallavan.Index.WorkspaceSymbolsAgentState.Stopped;
            @this.completion.SetException(ex);
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }

        /// <summary>
        /// Recovery for a failure while adding one file. An AlParseException that holds exactly one
        /// parse error is treated as one bad compilation unit: it is logged as a warning, the
        /// method returns normally and the agent keeps running. Any other exception is rethrown
        /// unchanged, including an AlParseException with zero or several errors.
        /// HandleFileUpdatedTryWith then catches it and stops the agent.
        /// </summary>
        internal static FSharpAsync<Unit> HandleFileParseError(Vallavan.Index.WorkspaceSymbolsAgent @this, Vallavan.Workspace.WorkspaceFile workspaceFile,
            Exception exception)
        {
            // The Length check guards Head on the next line, which would fail on an empty list.
            // For example, a ParseErrors list of length 2 skips this branch and ends in the
            // rethrow below, which stops the whole run.
            if (exception is Vallavan.ALParser.Common.AlParseException parseException && parseException.ParseErrors.Length == 1)
            {
                Vallavan.ALParser.Common.IParseError parseError = parseException.ParseErrors.Head;
                int position = parseError.Position();

                string message;
                // The long message, with the given header text, is built only when the logger
                // would show Verbose events. Otherwise the short form keeps the warning compact.
                if (@this.agentOptions.logger.IsEnabled(Serilog.Events.LogEventLevel.Verbose))
                {
                    message = parseError.LongMessage("Compilation unit error.");
                }
                else
                {
                    message = parseError.ShortMessage();
                }

                // The file's stamp supplies the path, whose FileUri identifies the file in the
                // warning.
                Vallavan.FileSystem.FilePath path = Vallavan.Workspace.WorkspaceFileExtensions.GetFileStamp(workspaceFile).Path;

                // {agent:l} renders the descriptor as a literal, without the quotes Serilog puts
                // around strings. Passing the exception attaches its details to the warning event,
                // and the position from the single parse error is logged next to the message.
                @this.agentOptions.logger.Warning(parseException,
                    "{agent:l} experienced error in compilation unit {fileUri}: {message}\n\nPosition = {pos}",
                    new object[] { @this.agentDescriptor, path.FileUri, message, position });
                // A normal return marks the exception as handled. ProcessFileWorkflow then still
                // runs ObjectCountUpdater for this file, and the loop receives the next message.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }

            // ExceptionDispatchInfo rethrows the same exception object and keeps its first stack
            // trace, instead of starting a new trace at this method.
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();
            // Not reached, because Throw always raises; the return only satisfies the method's
            // async return type.
            return null;
        }

        /// <summary>
        /// Outer recovery for a FileUpdated message. It receives whatever HandleFileParseError
        /// rethrew, or any failure outside its try-with, and it ends the run. The exception is
        /// recorded on the message's span, state becomes Stopped, completion faults, and only after
        /// that is the error logged. A SymbolIndexingException is logged as a critical file error;
        /// anything else is logged with the file name. Either way the loop exits after this
        /// message.
        /// </summary>
        internal static FSharpAsync<Unit> HandleFileUpdatedError(Vallavan.Index.WorkspaceSymbolsAgent @this, Vallavan.Workspace.WorkspaceFile workspaceFile,
            Activity handleFileUpdatedSpan, Exception ex)
        {
            // The span is the HandleMessage.FileUpdated activity that HandleFileUpdatedWorkflow
            // received, so the trace shows which file message failed.
            Vallavan.Basis.OpenTelemetryExtensions.RecordSpanException(handleFileUpdatedSpan, ex);
            @this.state = Vallavan.Index.WorkspaceSymbolsAgentState.Stopped;
            @this.completion.SetException(ex);

            // A SymbolIndexingException is logged at Error level through
            // CriticalFileErrorLogWriter. That writer emits only the agent descriptor and fixed
            // text, so this message does not name the file; the exception object carries the
            // details.
            if (ex is Vallavan.Index.SymbolIndexingException indexingException)
            {
                Vallavan.Basis.SerilogExtensions.LogWithWriter(@this.agentOptions.logger, Serilog.Events.LogEventLevel.Error, indexingException,
                    new CriticalFileErrorLogWriter { @this = @this });
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }

            // Other exceptions name the file by its Name. The parse warning above uses the full
            // FileUri instead.
            Vallavan.FileSystem.FilePath path = Vallavan.Workspace.WorkspaceFileExtensions.GetFileStamp(workspaceFile).Path;

            Vallavan.Basis.ILoggerExtensions.LogErrorWithException(@this.agentOptions.logger, ex, "{agent:l} experienced error processing file {file}.",
                new object[] { @this.agentDescriptor, path.Name });
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int AgentIdCounter;

        /// <summary>
        /// Assigns the agent's shared trace before raising initializationFlag to 2. Every workflow
        /// here that uses trace first checks that the flag has reached 2 and calls FailStaticInit
        /// otherwise, so a workflow that runs too early raises an error instead of using an
        /// unassigned trace. lastId is reset to 0, and the flag then moves to 3.
        /// </summary>
        static WorkspaceSymbolsAgentWorkflows()
        {
            Vallavan.Index.WorkspaceSymbolsAgent.trace = new Vallavan.Basis.Trace<Vallavan.Index.WorkspaceSymbolsAgent>(
                Vallavan.Basis.PrismActivitySources.activitySource);
            Vallavan.Index.WorkspaceSymbolsAgent.initializationFlag = 2;
            Vallavan.Index.WorkspaceSymbolsAgent.lastId = 0;
            Vallavan.Index.WorkspaceSymbolsAgent.initializationFlag = 3;
        }

        /// <summary>
        /// Add half of the event that SubscribeErrorWorkflow builds: it attaches a delegate to the
        /// mailbox's Error event. ErrorEventRemover is built with the same inbox, so disposing the
        /// subscription can detach that same delegate.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ErrorEventAdder : FSharpFunc<FSharpHandler<Exception>, Unit>
        {
            /// <summary>
            /// Must be the same mailbox instance the remover holds; otherwise removal would not
            /// find the delegate that was added.
            /// </summary>
            public FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage> inbox;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ErrorEventAdder(FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage> inbox)
            {
                this.inbox = inbox;
            }

            public override Unit Invoke(FSharpHandler<Exception> eventDelegate)
            {
                inbox.Error += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Remove half of the Error event: it runs when the subscription from
        /// SubscribeErrorWorkflow is disposed at the end of the mailbox body, so
        /// CriticalErrorHandler stops receiving errors.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ErrorEventRemover : FSharpFunc<FSharpHandler<Exception>, Unit>
        {
            public FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage> inbox;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ErrorEventRemover(FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage> inbox)
            {
                this.inbox = inbox;
            }

            public override Unit Invoke(FSharpHandler<Exception> eventDelegate)
            {
                inbox.Error -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Holds a curried F# callback that takes a sender and then an exception, and exposes it as
        /// one two-argument method. That method can then back an FSharpHandler&lt;Exception&gt;
        /// delegate attached to the Error event.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet =
                global::System.Runtime.InteropServices.CharSet.Auto)]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class ErrorHandlerAdapter
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<Exception, Unit>> callback;

            public ErrorHandlerAdapter(FSharpFunc<object, FSharpFunc<Exception, Unit>> callback)
            {
                this.callback = callback;
            }

            /// <summary>
            /// InvokeFast passes both arguments in one call when the callback supports that.
            /// Otherwise it applies the sender first and then the exception to the function this
            /// returns.
            /// </summary>
            internal void Invoke(object delegateArg0, Exception delegateArg1)
            {
                FSharpFunc<object, Exception>.InvokeFast<Unit>
                    (callback, delegateArg0, delegateArg1);
            }
        }

        /// <summary>
        /// Third argument to CreateEvent: turns the curried callback supplied by the event
        /// subscription into the delegate type that the Error event accepts. It keeps no state, so
        /// one shared Instance serves every subscription.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ErrorHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<Exception, Unit>>, FSharpHandler<Exception>>
        {
            internal static readonly ErrorHandlerFactory Instance = new ErrorHandlerFactory();

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ErrorHandlerFactory()
            {
            }

            public override FSharpHandler<Exception> Invoke(FSharpFunc<object, FSharpFunc<Exception, Unit>> callback)
            {
                return new FSharpHandler<Exception>(new ErrorHandlerAdapter(callback).Invoke);
            }
        }

        /// <summary>
        /// Action that runs for each exception raised through the mailbox's Error event while
        /// SubscribeErrorWorkflow's subscription is open. It records the exception on the
        /// MailboxProcessor span and logs it as possibly critical. It does not touch state or
        /// completion.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet =
                global::System.Runtime.InteropServices.CharSet.Auto)]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class CriticalErrorHandler
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            /// <summary>
            /// The span opened by MailboxTraceWorkflow for the whole mailbox body, so these errors
            /// attach to the run and not to a single message.
            /// </summary>
            public Activity mailboxProcessorSpan;

            internal void Invoke(Exception ex)
            {
                Vallavan.Basis.OpenTelemetryExtensions.RecordSpanException(mailboxProcessorSpan, ex);
                Vallavan.Basis.ILoggerExtensions.LogErrorWithException(@this.agentOptions.logger, ex,
                    "{Descriptor:l} experienced possibly critical internal error", new object[] { @this.agentDescriptor });
            }
        }

        /// <summary>
        /// Runs if the mailbox body is cancelled while the registration from FSharpAsync.OnCancel
        /// in CancelHookWorkflow is still in scope. It only logs at Debug and leaves state and
        /// completion as they were.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CancelledLogger : FSharpFunc<Unit, Unit>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public override Unit Invoke(Unit unitVar0)
            {
                @this.agentOptions.logger.Debug("{agent:l} canceled", @this.agentDescriptor);
                return null;
            }
        }

        /// <summary>
        /// Loop guard of ProcessLoopWorkflow, checked before each receive. Once any handler sets
        /// Stopped, the message being handled finishes and no further message is received. For
        /// example, after Stop the loop exits and leaves later messages in the mailbox.
        /// </summary>
        [global::System.Serializable]
        internal sealed class NotStoppedCondition : FSharpFunc<Unit, bool>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public override bool Invoke(Unit unitVar)
            {
                // Structural comparison against the Stopped case: Initial, Started and every
                // Resolve phase all keep the loop running.
                return !@this.state.Equals(Vallavan.Index.WorkspaceSymbolsAgentState.Stopped,
                    LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Body of the Start reply. It moves state to Started and logs. It is passed to
        /// AsyncReply.DoAsync together with the Start message's reply channel, so the state change
        /// happens while that reply is being produced.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MarkStartedAction : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                @this.state = Vallavan.Index.WorkspaceSymbolsAgentState.Started;
                @this.agentOptions.logger.Information("{agent:l} started.", @this.agentDescriptor);
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Async body that succeeds at once with unit; UnitAsyncFactory wraps it as the step that
        /// follows the Start reply.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SucceedAsyncBody : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            internal static readonly SucceedAsyncBody Instance = new SucceedAsyncBody();

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SucceedAsyncBody()
            {
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncActivation<Unit>.Success(ctxt, (Unit)null);
            }
        }

        /// <summary>
        /// Continuation that ignores its input and returns the immediately succeeding async.
        /// Binding a computation to it keeps that computation's effects and errors and ends with
        /// unit.
        /// </summary>
        [global::System.Serializable]
        internal sealed class UnitAsyncFactory : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            internal static readonly UnitAsyncFactory Instance = new UnitAsyncFactory();

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal UnitAsyncFactory()
            {
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                return AsyncPrimitives.MakeAsync<Unit>(SucceedAsyncBody.Instance);
            }
        }

        /// <summary>
        /// Runs computation, then the async that binder makes from its result. StartReplyWorkflow
        /// uses it to chain the Start reply and the closing unit; an exception in the first step
        /// skips binder.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BindComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BindComputation(FSharpAsync<Unit> computation,
                FSharpFunc<Unit, FSharpAsync<Unit>> binder)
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
        /// Handles Start inside the HandleMessage.Start span. Delay keeps MarkStartedAction from
        /// running while the workflow is being built; it runs only when DoAsync runs it, after the
        /// span has opened.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StartReplyWorkflow : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            /// <summary>
            /// Reply channel taken from the Start message. Its Result type lets the sender receive
            /// either unit or an exception.
            /// </summary>
            public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel;

            public override FSharpAsync<Unit> Invoke(Activity span)
            {
                FSharpAsync<Unit> computation =
                    Vallavan.Basis.AsyncReply.DoAsync<Unit>
                        (replyChannel, ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>
                            (new MarkStartedAction { @this = @this }));
                return AsyncPrimitives.MakeAsync<Unit>
                    (new BindComputation
                        (computation,
                            UnitAsyncFactory.Instance));
            }
        }

        /// <summary>
        /// Stop handling: state becomes Stopped, so the loop ends after this message. Completion is
        /// cancelled rather than faulted or given a result, so awaiters see that this run produced
        /// no index. The log line marks the stop as a cancellation.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MarkStoppedCancelled : FSharpFunc<Unit, Unit>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public override Unit Invoke(Unit unitVar0)
            {
                @this.state = Vallavan.Index.WorkspaceSymbolsAgentState.Stopped;
                @this.completion.SetCanceled();
                @this.agentOptions.logger.Information("{agent:l} stopped (cancelled).", @this.agentDescriptor);
                return null;
            }
        }

        /// <summary>
        /// Handles Stop inside the HandleMessage.Stop span. Unlike Start, the body goes to
        /// AsyncReply.Do as a plain unit function and not as a delayed async, and the workflow then
        /// returns an empty async.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StopReplyWorkflow : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel;

            public override FSharpAsync<Unit> Invoke(Activity span)
            {
                Vallavan.Basis.AsyncReply.Do<Unit>
                    (replyChannel, new MarkStoppedCancelled { @this = @this });
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Records the announced file count in progress and keeps the current Index. For example,
        /// progress at Index 5 with no total, followed by HandleFileTotal 12, becomes
        /// ProgressIndex(5, ValueSome 12). A second total replaces the first, and Index is never
        /// reset here.
        /// </summary>
        [global::System.Serializable]
        internal sealed class HandleFileTotalWorkflow : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public uint total;

            public override FSharpAsync<Unit> Invoke(Activity span)
            {
                // The ref local reads the current Index, which is copied into the new value before
                // the field is overwritten.
                ref Vallavan.Basis.ProgressIndex progress = ref @this.progress;

                @this.progress = new Vallavan.Basis.ProgressIndex(progress.Index, FSharpValueOption<uint>.NewValueSome(total));
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Progress callback used by ToImmutable: each reported resolution phase becomes state
        /// Resolve(phase), so the agent's state shows which phase runs while the index is frozen.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet =
                global::System.Runtime.InteropServices.CharSet.Auto)]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class PhaseReporter
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            internal void Invoke(Vallavan.Index.WorkspaceSymbolIndexResolutionPhase phase)
            {
                @this.state = Vallavan.Index.WorkspaceSymbolsAgentState.NewResolve(phase);
            }
        }

        /// <summary>
        /// By default Progress&lt;T&gt; queues its callback onto the SynchronizationContext
        /// captured at construction, or onto the thread pool. Overriding OnReport without calling
        /// the base runs the handler directly on the reporting thread instead. Each Resolve state
        /// is therefore set in report order and before ToImmutable returns, and the ProgressChanged
        /// event is never raised.
        /// </summary>
        private sealed class SynchronousPhaseProgress : global::System.Progress<Vallavan.Index.WorkspaceSymbolIndexResolutionPhase>
        {
            /// <summary>
            /// Kept in this class because Progress&lt;T&gt; does not expose the handler passed to
            /// its constructor, and the OnReport override needs to call it.
            /// </summary>
            private readonly Action<Vallavan.Index.WorkspaceSymbolIndexResolutionPhase> handler;

            internal SynchronousPhaseProgress(Action<Vallavan.Index.WorkspaceSymbolIndexResolutionPhase> handler) : base(handler)
            {
                this.handler = handler;
            }

            protected override void OnReport(Vallavan.Index.WorkspaceSymbolIndexResolutionPhase value)
            {
                handler(value);
            }
        }

        /// <summary>
        /// Finishes the run. It freezes the builder into an immutable index, reporting phases
        /// through PhaseReporter, then sets Stopped, completes completion with the index wrapped in
        /// a ResetRef, logs and writes index statistics. If ToImmutable throws, none of the later
        /// lines run, and MessageTryWith passes the exception to LogAndFailCompletion.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CompleteIndexBuild : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Basis.ResetRef<Vallavan.Index.WorkspaceSymbolIndexBuilder> indexBuilder;

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                global::System.Progress<Vallavan.Index.WorkspaceSymbolIndexResolutionPhase> progress =
                    new SynchronousPhaseProgress
                        (new PhaseReporter { @this = @this }.Invoke);
                // Runs on the message loop, which handles one message at a time, so no FileUpdated
                // message can change the builder while ToImmutable reads it.
                Vallavan.Index.WorkspaceSymbolIndex index = indexBuilder.Value.ToImmutable(progress);
                // Stopped replaces any Resolve phase left by the progress callback. It has to be
                // set here so the While loop exits after this message.
                @this.state = Vallavan.Index.WorkspaceSymbolsAgentState.Stopped;
                @this.completion.SetResult(Vallavan.Basis.ResetRef<Vallavan.Index.WorkspaceSymbolIndex>.Of(index));
                @this.agentOptions.logger.Information("{agent:l} stopped (completed).", @this.agentDescriptor);
                index.LogStatistics();

                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Recovery branch for the completion message. Returning Some tells TryWith to run
        /// LogAndFailCompletion's async in place of the failed computation, whatever the exception
        /// type.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ContinueOnErrorHandler : FSharpFunc<Exception, FSharpOption<FSharpAsync<Unit>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Index.WorkspaceSymbolsAgentMessage msg;

            public override FSharpOption<FSharpAsync<Unit>> Invoke(Exception x)
            {
                return FSharpOption<FSharpAsync<Unit>>.Some(LogAndFailCompletion(@this, msg, x));
            }
        }

        /// <summary>
        /// Wraps CompleteIndexBuild in a try-with, so a failure while building the index ends the
        /// run through LogAndFailCompletion instead of propagating out of the mailbox body.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MessageTryWith : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Index.WorkspaceSymbolsAgentMessage msg;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.TryWith<Unit>
                (ctxt, computation, new ContinueOnErrorHandler { @this = @this, msg = msg });
            }
        }

        /// <summary>
        /// Handles the completion message inside its span. Delay defers CompleteIndexBuild, so any
        /// exception it throws is raised inside MessageTryWith and caught there, not while the
        /// workflow is assembled.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FileUpdatesCompletedWorkflow : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Basis.ResetRef<Vallavan.Index.WorkspaceSymbolIndexBuilder> indexBuilder;

            public Vallavan.Index.WorkspaceSymbolsAgentMessage msg;

            public override FSharpAsync<Unit> Invoke(Activity span)
            {
                FSharpAsync<Unit> computation =
                    ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>
                        (new CompleteIndexBuild { @this = @this, indexBuilder = indexBuilder });
                return AsyncPrimitives.MakeAsync<Unit>
                            (new MessageTryWith
                                { @this = @this, msg = msg,
                                    computation = computation });
            }
        }

        /// <summary>
        /// Async that succeeds at once with unit; SucceedComputationFactory uses it after a file's
        /// AddAsync.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SucceedAsyncComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            internal static readonly SucceedAsyncComputation Instance = new SucceedAsyncComputation();

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SucceedAsyncComputation()
            {
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncActivation<Unit>.Success(ctxt, (Unit)null);
            }
        }

        /// <summary>
        /// Continuation that discards the result of awaiting AddAsync and returns the immediately
        /// succeeding async.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SucceedComputationFactory : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            internal static readonly SucceedComputationFactory Instance = new SucceedComputationFactory();

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SucceedComputationFactory()
            {
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                return AsyncPrimitives.MakeAsync<Unit>(SucceedAsyncComputation.Instance);
            }
        }

        /// <summary>
        /// Awaits the AddAsync task, then returns unit. A failure of the task surfaces here and
        /// reaches FileTryWith.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BindFileComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BindFileComputation(FSharpAsync<Unit> computation,
                FSharpFunc<Unit, FSharpAsync<Unit>> binder)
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
        /// Adds one file to the shared builder. progress is advanced before AddAsync starts, so a
        /// file whose add fails still counts toward Index. Keeping Index in step with received file
        /// messages does not depend on parse success.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AddFileWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Basis.ResetRef<Vallavan.Index.WorkspaceSymbolIndexBuilder> indexBuilder;

            public Vallavan.Workspace.WorkspaceFile workspaceFile;

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                @this.progress = @this.progress.Increment;

                FSharpAsync<Unit> computation =
                    FSharpAsync.AwaitTask(indexBuilder.Value.AddAsync(workspaceFile));
                return AsyncPrimitives.MakeAsync<Unit>
                    (new BindFileComputation
                        (computation,
                            SucceedComputationFactory.Instance));
            }
        }

        /// <summary>
        /// Recovery branch for one file. It passes every exception to HandleFileParseError, which
        /// either returns normally for a single parse error or rethrows to the outer handler.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FileErrorHandler : FSharpFunc<Exception, FSharpOption<FSharpAsync<Unit>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Workspace.WorkspaceFile workspaceFile;

            public override FSharpOption<FSharpAsync<Unit>> Invoke(Exception x)
            {
                return FSharpOption<FSharpAsync<Unit>>.Some(HandleFileParseError(@this, workspaceFile, x));
            }
        }

        /// <summary>
        /// Innermost try-with around AddFileWorkflow. A file with one parse error is skipped with a
        /// warning while the agent keeps running; every other failure leaves through
        /// HandleFileParseError's rethrow.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FileTryWith : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Workspace.WorkspaceFile workspaceFile;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.TryWith<Unit>
                (ctxt, computation,
                    new FileErrorHandler { @this = @this, workspaceFile = workspaceFile });
            }
        }

        /// <summary>
        /// Adds the builder's net change in ObjectCount since this file's processing began to the
        /// agent's objectCount. For example, count1 40 and ObjectCount 43 add 3. A re-added file
        /// that now declares fewer objects, 43 then 41, subtracts 2. It runs only when FileTryWith
        /// finished, including after a handled parse error.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ObjectCountUpdater : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Basis.ResetRef<Vallavan.Index.WorkspaceSymbolIndexBuilder> indexBuilder;

            /// <summary>
            /// ObjectCount read when ProcessFileWorkflow began this file, before AddAsync ran.
            /// </summary>
            public int count1;

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                Vallavan.Index.WorkspaceSymbolIndexBuilder builder = indexBuilder.Value;
                int objectCount = builder.ObjectCount;

                @this.objectCount = @this.objectCount + (objectCount - count1);
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Ignores the unit from the guarded add and returns the stored object-count update.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ContinueWithComputation : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation2;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ContinueWithComputation(FSharpAsync<Unit> computation2)
            {
                this.computation2 = computation2;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar0)
            {
                return computation2;
            }
        }

        /// <summary>
        /// Runs the guarded add, then the count update. If an error escapes FileTryWith, Bind skips
        /// the update and the exception reaches HandleFileUpdatedTryWith.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SequentialAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation1;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> part2;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SequentialAsync(FSharpAsync<Unit> computation1,
                FSharpFunc<Unit, FSharpAsync<Unit>> part2)
            {
                this.computation1 = computation1;
                this.part2 = part2;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation1, part2);
            }
        }

        /// <summary>
        /// Per-file pipeline: read ObjectCount, add the file under FileTryWith, then apply the
        /// count difference. Because of Delay, this body runs only when the message is handled. The
        /// loop finishes one message before receiving the next, so countBefore cannot include
        /// another file's changes.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProcessFileWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Basis.ResetRef<Vallavan.Index.WorkspaceSymbolIndexBuilder> indexBuilder;

            public Vallavan.Workspace.WorkspaceFile workspaceFile;

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                int countBefore = indexBuilder.Value.ObjectCount;
                FSharpAsync<Unit> computation1 =
                    AsyncPrimitives.MakeAsync<Unit>(new FileTryWith
                        { @this = @this, workspaceFile = workspaceFile,
                            computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(
                                new AddFileWorkflow { @this = @this, indexBuilder = indexBuilder, workspaceFile = workspaceFile }) });
                FSharpAsync<Unit> updateCount =
                    ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new ObjectCountUpdater { @this = @this, indexBuilder = indexBuilder, count1 = countBefore });
                FSharpFunc<Unit, FSharpAsync<Unit>> part2 = new ContinueWithComputation(updateCount);
                return AsyncPrimitives.MakeAsync<Unit>
                    (new SequentialAsync(computation1,
                        part2));
            }
        }

        /// <summary>
        /// Builds the message for a SymbolIndexingException in pieces: the agent:l variable holding
        /// the descriptor, followed by the fixed text. It renders as the descriptor followed by "
        /// experienced critical file error.".
        /// </summary>
        [global::System.Serializable]
        internal sealed class CriticalFileErrorLogWriter : FSharpFunc<Vallavan.Basis.ILogWriter, Unit>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public override Unit Invoke(Vallavan.Basis.ILogWriter writer)
            {
                writer.Var("agent:l", @this.agentDescriptor);
                writer.Text(" experienced critical file error.");
                return null;
            }
        }

        /// <summary>
        /// Recovery branch for FileUpdated. It turns any exception from ProcessFileWorkflow into
        /// HandleFileUpdatedError, which stops the agent and faults completion.
        /// </summary>
        [global::System.Serializable]
        internal sealed class HandleFileUpdatedErrorHandler : FSharpFunc<Exception, FSharpOption<FSharpAsync<Unit>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Workspace.WorkspaceFile workspaceFile;

            /// <summary>
            /// Span of this message, passed along so the exception is recorded on the activity that
            /// covers the failed file.
            /// </summary>
            public Activity handleFileUpdatedSpan;

            public override FSharpOption<FSharpAsync<Unit>> Invoke(Exception x)
            {
                return FSharpOption<FSharpAsync<Unit>>.Some(HandleFileUpdatedError(@this, workspaceFile, handleFileUpdatedSpan, x));
            }
        }

        /// <summary>
        /// Outer try-with for one file. Only exceptions that HandleFileParseError rethrew, or that
        /// occur outside FileTryWith, such as while reading ObjectCount, arrive here.
        /// </summary>
        [global::System.Serializable]
        internal sealed class HandleFileUpdatedTryWith : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Workspace.WorkspaceFile workspaceFile;

            public Activity handleFileUpdatedSpan;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.TryWith<Unit>
                (ctxt, computation,
                    new HandleFileUpdatedErrorHandler { @this = @this, workspaceFile = workspaceFile, handleFileUpdatedSpan = handleFileUpdatedSpan });
            }
        }

        /// <summary>
        /// Handles FileUpdated inside its span. Delay defers ProcessFileWorkflow, so the
        /// ObjectCount read and the add both happen inside HandleFileUpdatedTryWith's protection.
        /// </summary>
        [global::System.Serializable]
        internal sealed class HandleFileUpdatedWorkflow : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Basis.ResetRef<Vallavan.Index.WorkspaceSymbolIndexBuilder> indexBuilder;

            public Vallavan.Workspace.WorkspaceFile workspaceFile;

            public override FSharpAsync<Unit> Invoke(Activity handleFileUpdatedSpan)
            {
                FSharpAsync<Unit> computation =
                    ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>
                        (new ProcessFileWorkflow { @this = @this, indexBuilder = indexBuilder, workspaceFile = workspaceFile });
                return AsyncPrimitives.MakeAsync<Unit>
                    (new HandleFileUpdatedTryWith
                        { @this = @this, workspaceFile = workspaceFile,
                            handleFileUpdatedSpan = handleFileUpdatedSpan, computation = computation });
            }
        }

        /// <summary>
        /// Dispatches one received message by case. Each handler runs inside its own trace span,
        /// which Using disposes once the handler finishes or fails. When canProcessMessage is false
        /// nothing runs, because MessageProcessor has already called ReplyDroppedMessage. Any
        /// message that is not Start, Stop, HandleFileTotal or HandleFileUpdated falls to the
        /// default branch and completes the index.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProcessMessageWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Basis.ResetRef<Vallavan.Index.WorkspaceSymbolIndexBuilder> indexBuilder;

            public Vallavan.Index.WorkspaceSymbolsAgentMessage msg;

            /// <summary>
            /// Decision MessageProcessor made from the state when the message arrived. It is
            /// carried here so that logging, the drop reply and the dispatch all use the same
            /// answer.
            /// </summary>
            public bool canProcessMessage;

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                if (canProcessMessage)
                {
                    switch (msg)
                    {
                        case Vallavan.Index.WorkspaceSymbolsAgentMessage.Start start:
                            // Reads of trace are guarded: if the static constructor has not yet
                            // assigned it, FailStaticInit raises before the span is opened.
                            if (Vallavan.Index.WorkspaceSymbolsAgent.initializationFlag < 2)
                            {
                                LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                            }

                            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Activity, Unit>
                            (Vallavan.Index.WorkspaceSymbolsAgent.trace.Info("HandleMessage.Start"),
                                new StartReplyWorkflow { @this = @this, replyChannel = start.Item });

                        case Vallavan.Index.WorkspaceSymbolsAgentMessage.Stop stop:
                            if (Vallavan.Index.WorkspaceSymbolsAgent.initializationFlag < 2)
                            {
                                LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                            }

                            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Activity, Unit>
                            (Vallavan.Index.WorkspaceSymbolsAgent.trace.Info("HandleMessage.Stop"),
                                new StopReplyWorkflow { @this = @this, replyChannel = stop.Item });

                        case Vallavan.Index.WorkspaceSymbolsAgentMessage.HandleFileTotal handleFileTotal:
                            if (Vallavan.Index.WorkspaceSymbolsAgent.initializationFlag < 2)
                            {
                                LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                            }

                            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Activity, Unit>
                            (Vallavan.Index.WorkspaceSymbolsAgent.trace.Info("HandleMessage.HandleFileTotal"),
                                new HandleFileTotalWorkflow { @this = @this, total = handleFileTotal.Item });

                        case Vallavan.Index.WorkspaceSymbolsAgentMessage.HandleFileUpdated handleFileUpdated:
                            if (Vallavan.Index.WorkspaceSymbolsAgent.initializationFlag < 2)
                            {
                                LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                            }

                            // FileUpdated arrives once per file, so its span uses Verbose; the
                            // spans of the other messages use Info.
                            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Activity, Unit>
                            (Vallavan.Index.WorkspaceSymbolsAgent.trace.Verbose("HandleMessage.FileUpdated"),
                                new HandleFileUpdatedWorkflow { @this = @this, indexBuilder = indexBuilder, workspaceFile = handleFileUpdated.Item });

                        // The default branch covers every remaining case; its span name marks it
                        // as the FileUpdatesCompleted handling.
                        default:
                            if (Vallavan.Index.WorkspaceSymbolsAgent.initializationFlag < 2)
                            {
                                LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                            }

                            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Activity, Unit>
                            (Vallavan.Index.WorkspaceSymbolsAgent.trace.Info("HandleMessage.FileUpdatesCompleted"),
                                new FileUpdatesCompletedWorkflow { @this = @this, indexBuilder = indexBuilder, msg = msg });
                    }
                }

                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Ignores the unit from the first step and returns the delayed dispatch that
        /// MessageProcessor built.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ContinueWithAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation2;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ContinueWithAsync(FSharpAsync<Unit> computation2)
            {
                this.computation2 = computation2;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar0)
            {
                return computation2;
            }
        }

        /// <summary>
        /// Runs the empty first step, then the dispatch; an exception in either ends this iteration
        /// with that exception.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BindMessageComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation1;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> part2;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BindMessageComputation(FSharpAsync<Unit> computation1,
                FSharpFunc<Unit, FSharpAsync<Unit>> part2)
            {
                this.computation1 = computation1;
                this.part2 = part2;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation1, part2);
            }
        }

        /// <summary>
        /// Runs for each received message. It adds a MessageLoop event to the current span, asks
        /// the state whether the message can be handled now, logs that decision through the
        /// message's descriptor, and calls ReplyDroppedMessage for rejected messages. It then hands
        /// the message to ProcessMessageWorkflow.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MessageProcessor : FSharpFunc<Vallavan.Index.WorkspaceSymbolsAgentMessage, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public Vallavan.Basis.ResetRef<Vallavan.Index.WorkspaceSymbolIndexBuilder> indexBuilder;

            public override FSharpAsync<Unit> Invoke(Vallavan.Index.WorkspaceSymbolsAgentMessage msg)
            {
                Vallavan.Basis.OpenTelemetryExtensions.AddSpanEvent(Activity.Current, "MessageLoop");
                // CanProcess is evaluated once, against the state before this message changes it.
                bool canProcessMessage = @this.state.CanProcess(msg);

                msg.Descriptor.LogTo(@this.agentOptions.logger, @this.agentDescriptor, canProcessMessage);
                FSharpAsync<Unit> current;
                // Both branches produce an empty async; only the rejected branch has a side
                // effect, the drop reply, which happens right away and not when the async runs.
                if (canProcessMessage)
                {
                    current = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }
                else
                {
                    msg.ReplyDroppedMessage();
                    current = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }

                // Delay builds the dispatch only when Bind reaches it, after the empty first step.
                FSharpAsync<Unit> computation =
                    ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>
                        (new ProcessMessageWorkflow
                            { @this = @this, indexBuilder = indexBuilder, msg = msg, canProcessMessage = canProcessMessage });
                FSharpFunc<Unit, FSharpAsync<Unit>> part2 = new ContinueWithAsync(computation);
                return AsyncPrimitives.MakeAsync<Unit>
                    (new BindMessageComputation(current,
                        part2));
            }
        }

        /// <summary>
        /// Waits for the next mailbox message and passes it to MessageProcessor as the bound
        /// continuation.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ReceiveMessageBind : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Vallavan.Index.WorkspaceSymbolsAgentMessage> computation;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public
            FSharpFunc<Vallavan.Index.WorkspaceSymbolsAgentMessage, FSharpAsync<Unit>>
                binder;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ReceiveMessageBind(FSharpAsync<Vallavan.Index.WorkspaceSymbolsAgentMessage> computation,
                FSharpFunc<Vallavan.Index.WorkspaceSymbolsAgentMessage, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Vallavan.Index.WorkspaceSymbolsAgentMessage>
                    (ctxt, computation, binder);
            }
        }

        /// <summary>
        /// One loop iteration: Receive(null) waits for a message using the mailbox's default
        /// timeout, then MessageProcessor handles it. A new MessageProcessor is built for each
        /// iteration, but each one shares the same indexBuilder.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MessageLoopWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage> inbox;

            public Vallavan.Basis.ResetRef<Vallavan.Index.WorkspaceSymbolIndexBuilder> indexBuilder;

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                FSharpAsync<Vallavan.Index.WorkspaceSymbolsAgentMessage> computation =
                    inbox.Receive(null);
                return AsyncPrimitives.MakeAsync<Unit>
                (new ReceiveMessageBind
                    (computation,
                        new MessageProcessor { @this = @this, indexBuilder = indexBuilder }));
            }
        }

        /// <summary>
        /// Logged at Debug once the While loop ends normally. An exception that escapes the loop
        /// skips it.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ExitedLogger : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                @this.agentOptions.logger.Debug("{agent:l} exited", @this.agentDescriptor);
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Ignores the loop's unit result and returns the exit log step.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ContinueWithExit : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation2;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ContinueWithExit(FSharpAsync<Unit> computation2)
            {
                this.computation2 = computation2;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar0)
            {
                return computation2;
            }
        }

        /// <summary>
        /// Runs the receive loop, then the exit log; an escaping exception skips the log.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BindExitComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation1;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> part2;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BindExitComputation(FSharpAsync<Unit> computation1,
                FSharpFunc<Unit, FSharpAsync<Unit>> part2)
            {
                this.computation1 = computation1;
                this.part2 = part2;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation1, part2);
            }
        }

        /// <summary>
        /// Runs the receive loop while state is not Stopped, then logs the exit. It runs inside the
        /// builder's ClearOnDispose scope, so that disposable is disposed after the exit log, or
        /// while an exception unwinds.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ProcessLoopWorkflow : FSharpFunc<IDisposable, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage> inbox;

            public Vallavan.Basis.ResetRef<Vallavan.Index.WorkspaceSymbolIndexBuilder> indexBuilder;

            public override FSharpAsync<Unit> Invoke(IDisposable builderCleanup)
            {
                FSharpAsync<Unit> computation1 =
                    ExtraTopLevelOperators.DefaultAsyncBuilder.While(new NotStoppedCondition { @this = @this },
                        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>
                            (new MessageLoopWorkflow
                                { @this = @this, inbox = inbox,
                                    indexBuilder = indexBuilder }));
                FSharpAsync<Unit> computation2 =
                    ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new ExitedLogger { @this = @this });
                FSharpFunc<Unit, FSharpAsync<Unit>> part2 = new ContinueWithExit(computation2);
                return AsyncPrimitives.MakeAsync<Unit>
                (new BindExitComputation(computation1,
                    part2));
            }
        }

        /// <summary>
        /// Creates a new WorkspaceSymbolIndexBuilder from the agent's workspace, fileProvider and
        /// logger, and wraps it in a ResetRef shared by every handler of this run. The disposable
        /// from ClearOnDispose is disposed when the loop is done.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IndexBuilderLifetime : FSharpFunc<IDisposable, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage> inbox;

            public override FSharpAsync<Unit> Invoke(IDisposable cancelHook)
            {
                Vallavan.Basis.ResetRef<Vallavan.Index.WorkspaceSymbolIndexBuilder> indexBuilder =
                    Vallavan.Basis.ResetRef<Vallavan.Index.WorkspaceSymbolIndexBuilder>.Of
                        (new Vallavan.Index.WorkspaceSymbolIndexBuilder(new
                            Vallavan.Index.WorkspaceSymbolIndexBuilderOptions(@this.agentOptions.workspace,
                            @this.agentOptions.fileProvider, @this.agentOptions.logger)));
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<IDisposable, Unit>
                    (indexBuilder.ClearOnDispose(), new ProcessLoopWorkflow
                        { @this = @this, inbox = inbox, indexBuilder = indexBuilder });
            }
        }

        /// <summary>
        /// Keeps the OnCancel registration alive for the builder's whole lifetime and disposes it
        /// when the loop ends, so a cancellation after that point is not logged as canceled.
        /// </summary>
        [global::System.Serializable]
        internal sealed class UsingWorkflow : FSharpFunc<IDisposable, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage> inbox;

            public override FSharpAsync<Unit> Invoke(IDisposable cancelHook)
            {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<IDisposable, Unit>
                (cancelHook, new IndexBuilderLifetime { @this = @this,
                    inbox = inbox });
            }
        }

        /// <summary>
        /// Awaits the OnCancel registration, then passes the disposable it yields to UsingWorkflow.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BindDisposableComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<IDisposable> computation;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<IDisposable, FSharpAsync<Unit>> binder;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BindDisposableComputation(FSharpAsync<IDisposable> computation,
                FSharpFunc<IDisposable, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, IDisposable>(ctxt, computation, binder);
            }
        }

        /// <summary>
        /// FSharpAsync.OnCancel registers CancelledLogger to run if this async is cancelled while
        /// the returned disposable is alive; UsingWorkflow then scopes that registration.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CancelHookWorkflow : FSharpFunc<IDisposable, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage> inbox;

            public override FSharpAsync<Unit> Invoke(IDisposable errorSubscription)
            {
                FSharpAsync<IDisposable> computation =
                    FSharpAsync.OnCancel(new CancelledLogger { @this = @this });
                return AsyncPrimitives.MakeAsync<Unit>
                (new BindDisposableComputation(computation,
                    new UsingWorkflow { @this = @this,
                        inbox = inbox }));
            }
        }

        /// <summary>
        /// Subscribes CriticalErrorHandler to the mailbox's Error event for the rest of the body.
        /// CreateEvent assembles an event from the adder, the remover and the handler factory.
        /// Subscribe with an Action returns the disposable that Using disposes when the body ends,
        /// which detaches the handler.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SubscribeErrorWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage> inbox;

            public Activity mailboxProcessorSpan;

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<IDisposable, Unit>
                (ObservableExtensions.Subscribe<Exception>
                    (Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<FSharpHandler<Exception>, Exception>
                        (new ErrorEventAdder(inbox),
                            new ErrorEventRemover(inbox),
                            ErrorHandlerFactory.Instance),
                    new Action<Exception>(new CriticalErrorHandler { @this = @this,
                        mailboxProcessorSpan = mailboxProcessorSpan }.Invoke)), new CancelHookWorkflow
                    { @this = @this, inbox = inbox });
            }
        }

        [global::System.Serializable]
        internal sealed class ContinueWithCleanup : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation2;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ContinueWithCleanup(FSharpAsync<Unit> computation2)
            {
                this.computation2 = computation2;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar0)
            {
                return computation2;
            }
        }

        [global::System.Serializable]
        internal sealed class BindCleanupComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation1;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> part2;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BindCleanupComputation(FSharpAsync<Unit> computation1,
                FSharpFunc<Unit, FSharpAsync<Unit>> part2)
            {
                this.computation1 = computation1;
                this.part2 = part2;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation1, part2);
            }
        }

        /// <summary>
        /// Tags the MailboxProcessor span with the type and name of the workspace discovery source
        /// when there is one, then runs the rest of the body. part1 is empty either way; the only
        /// difference is the tags.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MailboxProcessorWorkflow : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage> inbox;

            public override FSharpAsync<Unit> Invoke(Activity mailboxProcessorSpan)
            {
                FSharpAsync<Unit> part1;
                FSharpOption<Vallavan.Workspace.WorkspaceSourceRef> sourceRef =
                    @this.agentOptions.workspace.Discovery.SourceRef;

                // A None option is represented by null, so a non-null value here is the Some case.
                if (sourceRef != null)
                {
                    Vallavan.Workspace.WorkspaceSourceRef source = sourceRef.Value;
                    Vallavan.Basis.OpenTelemetryExtensions.SetSpanTag(mailboxProcessorSpan,
                        "source.type", source.Type);

                    Vallavan.Basis.OpenTelemetryExtensions.SetSpanTag(mailboxProcessorSpan,
                        "source.name", source.Name);
                    part1 = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }
                else
                {
                    part1 = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }

                FSharpAsync<Unit> current =
                    ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>
                        (new SubscribeErrorWorkflow
                            { @this = @this, inbox = inbox,
                                mailboxProcessorSpan = mailboxProcessorSpan });
                FSharpFunc<Unit, FSharpAsync<Unit>> part2 = new ContinueWithCleanup(current);
                return AsyncPrimitives.MakeAsync<Unit>(new BindCleanupComputation
                (part1,
                    part2));
            }
        }

        /// <summary>
        /// Opens the MailboxProcessor span around the whole body. The error subscription, cancel
        /// hook and builder scope are nested inside it, so Using ends the span only after those
        /// have been disposed.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MailboxTraceWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage> inbox;

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                if (Vallavan.Index.WorkspaceSymbolsAgent.initializationFlag < 2)
                {
                    LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                }

                return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Activity,
                    Unit>
                (Vallavan.Index.WorkspaceSymbolsAgent.trace.Verbose("MailboxProcessor"),
                    new MailboxProcessorWorkflow { @this = @this,
                    inbox = inbox });
            }
        }

        /// <summary>
        /// Has the shape of a MailboxProcessor body. For an inbox it returns a delayed workflow, so
        /// nothing runs until the mailbox starts it, not even the static-init check.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MailboxBodyFactory : FSharpFunc<FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage>,
            FSharpAsync<Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public override
            FSharpAsync<Unit> Invoke(FSharpMailboxProcessor<Vallavan.Index.WorkspaceSymbolsAgentMessage> inbox)
            {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(
                    new MailboxTraceWorkflow { @this = @this, inbox = inbox });
            }
        }

        /// <summary>
        /// Turns a reply channel into a Stop message; AgentHolder passes it so StopUnlessEnded can
        /// post Stop and await the reply.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StopMessageFactory : FSharpFunc<
            FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>>, Vallavan.Index.WorkspaceSymbolsAgentMessage>
        {
            internal static readonly StopMessageFactory Instance = new StopMessageFactory();

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StopMessageFactory()
            {
            }

            public override Vallavan.Index.WorkspaceSymbolsAgentMessage Invoke(
                FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> Item)
            {
                return Vallavan.Index.WorkspaceSymbolsAgentMessage.NewStop(Item);
            }
        }

        /// <summary>
        /// Wraps the stop step of an agent as a function that returns a Task. Passing null for both
        /// options means StartAsTask uses its default creation options and cancellation token.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AgentHolder : FSharpFunc<Unit, global::System.Threading.Tasks.Task<Unit>>
        {
            public Vallavan.Index.WorkspaceSymbolsAgent Agent;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AgentHolder(Vallavan.Index.WorkspaceSymbolsAgent agent)
            {
                this.Agent = agent;
            }

            // Stops the agent, unless it ends first: its loop ends as it completes, and leaves a Stop posted meanwhile unanswered.
            public override global::System.Threading.Tasks.Task<Unit> Invoke(Unit unitVar) =>
                FSharpAsync.StartAsTask(Vallavan.Workspace.AgentLoops.StopUnlessEnded(Agent.agent, StopMessageFactory.Instance, Agent.completion.Task), null, null);
        }

        /// <summary>
        /// Turns a reply channel into a Start message for ConfigurablePostAndAsyncReply in
        /// StartIfInitial.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StartMessageFactory : FSharpFunc<
            FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>>, Vallavan.Index.WorkspaceSymbolsAgentMessage>
        {
            internal static readonly StartMessageFactory Instance = new StartMessageFactory();

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StartMessageFactory()
            {
            }

            public override Vallavan.Index.WorkspaceSymbolsAgentMessage Invoke(
                FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> Item)
            {
                return Vallavan.Index.WorkspaceSymbolsAgentMessage.NewStart(Item);
            }
        }

        /// <summary>
        /// Async that succeeds at once with unit; SucceedFactory uses it after the Start reply.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SucceedContinuation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            internal static readonly SucceedContinuation Instance = new SucceedContinuation();

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SucceedContinuation()
            {
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncActivation<Unit>.Success(ctxt, (Unit)null);
            }
        }

        /// <summary>
        /// Continuation that discards the Start reply's unit and returns the immediately succeeding
        /// async.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SucceedFactory : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            internal static readonly SucceedFactory Instance = new SucceedFactory();

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SucceedFactory()
            {
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                return AsyncPrimitives.MakeAsync<Unit>(SucceedContinuation.Instance);
            }
        }

        /// <summary>
        /// Awaits the Start reply, then returns unit.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BindStartComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BindStartComputation(FSharpAsync<Unit> computation,
                FSharpFunc<Unit, FSharpAsync<Unit>> binder)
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
        /// Posts Start and awaits its reply only when the state is Initial. In any other state,
        /// such as Started, a Resolve phase or Stopped, it returns at once without sending a
        /// message, so a repeated start sends nothing.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StartIfInitial : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public Vallavan.Index.WorkspaceSymbolsAgent Agent;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StartIfInitial(Vallavan.Index.WorkspaceSymbolsAgent agent)
            {
                this.Agent = agent;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                Vallavan.Index.WorkspaceSymbolsAgentState state = Agent.state;

                if (state.Equals(Vallavan.Index.WorkspaceSymbolsAgentState.Initial,
                    LanguagePrimitives.GenericEqualityComparer))
                {
                    FSharpAsync<Unit> computation =
                        Vallavan.Basis.MailboxProcessorExtensions.ConfigurablePostAndAsyncReply<Vallavan.Index.WorkspaceSymbolsAgentMessage, Unit>(Agent.agent,
                            StartMessageFactory.Instance, null);
                    FSharpFunc<Unit, FSharpAsync<Unit>> binder = SucceedFactory.Instance;

                    return AsyncPrimitives.MakeAsync<Unit>(new BindStartComputation(computation, binder));
                }

                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Runs the reactor's Started notification, then StartIfInitial.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BindStartedComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BindStartedComputation(FSharpAsync<Unit> computation,
                FSharpFunc<Unit, FSharpAsync<Unit>> binder)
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
        /// Inside the StartAsync span, first awaits the reactor with a Started operation for
        /// SymbolIndexBuilderAgent, then starts the agent only if it is still Initial. The reactor
        /// is notified on every call, even when the agent had already started.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StartTracedWorkflow : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            public Vallavan.Index.WorkspaceSymbolsAgent Agent;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StartTracedWorkflow(Vallavan.Index.WorkspaceSymbolsAgent agent)
            {
                this.Agent = agent;
            }

            public override FSharpAsync<Unit> Invoke(Activity span)
            {
                FSharpAsync<Unit> computation =
                    Agent.agentOptions.reactor.Invoke(Vallavan.Basis.Operation<Vallavan.Basis.PrismEvent>.NewStarted(Vallavan.Basis.PrismEvent.SymbolIndexBuilderAgent));
                FSharpFunc<Unit, FSharpAsync<Unit>> binder = new StartIfInitial(Agent);
                return AsyncPrimitives.MakeAsync<Unit>(new BindStartedComputation(computation,
                    binder));
            }
        }

        /// <summary>
        /// Entry point for starting the agent. usage.Guard runs first with the descriptor, before
        /// the static-init check and before any span opens, so a guard failure produces no
        /// StartAsync span.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StartAsyncWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public Vallavan.Index.WorkspaceSymbolsAgent Agent;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StartAsyncWorkflow(Vallavan.Index.WorkspaceSymbolsAgent agent)
            {
                this.Agent = agent;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                Agent.usage.Guard(FSharpOption<string>.Some(Agent.agentDescriptor));

                if (Vallavan.Index.WorkspaceSymbolsAgent.initializationFlag < 2)
                {
                    LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                }

                return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Activity,
                    Unit>
                (Vallavan.Index.WorkspaceSymbolsAgent.trace.Info("StartAsync"), new StartTracedWorkflow(Agent));
            }
        }

        /// <summary>
        /// Async that succeeds at once with unit; SucceedBodyFactory uses it after DisposeAsync.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SucceedBody : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            internal static readonly SucceedBody Instance = new SucceedBody();

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SucceedBody()
            {
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncActivation<Unit>.Success(ctxt, (Unit)null);
            }
        }

        /// <summary>
        /// Continuation that discards the result of awaiting DisposeAsync and returns the
        /// immediately succeeding async.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SucceedBodyFactory : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            internal static readonly SucceedBodyFactory Instance = new SucceedBodyFactory();

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SucceedBodyFactory()
            {
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                return AsyncPrimitives.MakeAsync<Unit>(SucceedBody.Instance);
            }
        }

        /// <summary>
        /// Awaits the agent's disposal, then returns unit; a failure while disposing propagates to
        /// the StopAsync caller.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BindDisposeComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BindDisposeComputation(FSharpAsync<Unit> computation,
                FSharpFunc<Unit, FSharpAsync<Unit>> binder)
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
        /// Stops the agent through its own IAsyncDisposable.DisposeAsync. AsTask turns the
        /// ValueTask into a Task so AwaitTask can wait on it exactly once.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DisposeAsyncWorkflow : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public override FSharpAsync<Unit> Invoke(Activity span)
            {
                FSharpAsync<Unit> computation =
                    FSharpAsync.AwaitTask(((IAsyncDisposable)@this).DisposeAsync().AsTask());
                return AsyncPrimitives.MakeAsync<Unit>
                        (new BindDisposeComputation(computation,
                            SucceedBodyFactory.Instance));
            }
        }

        /// <summary>
        /// Entry point for stopping the agent. It mirrors StartAsyncWorkflow: usage.Guard first,
        /// then the static-init check, then the disposal inside a StopAsync span.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StopAsyncWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public Vallavan.Index.WorkspaceSymbolsAgent @this;

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                @this.usage.Guard(FSharpOption<string>.Some(@this.agentDescriptor));

                if (Vallavan.Index.WorkspaceSymbolsAgent.initializationFlag < 2)
                {
                    LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                }

                return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Activity,
                    Unit>
                (Vallavan.Index.WorkspaceSymbolsAgent.trace.Info("StopAsync"), new DisposeAsyncWorkflow { @this = @this });
            }
        }
    }
}
