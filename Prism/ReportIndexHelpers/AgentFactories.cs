/*
 * Runs the message loop of a workspace startup agent as a chain of F# async steps. A cleanup queue
 * is held open by a using scope around a loop. Each pass of the loop receives one message, logs
 * whether the agent's current state accepts it, and dispatches accepted messages by union tag to a
 * handler that runs inside a traced Activity span. Each closure class captures the agent (`@this`)
 * and, where needed, the inbox, the message and its payload, and its Invoke builds the next async
 * step; the Bind and thunk classes only run one computation after another. The agent's mutable
 * `state` is shared: the Stop and InternalStop handlers set it to Stopped, and the InternalStop
 * handler reads it to ignore a repeat. When the loop ends, an exit line is logged and the cleanup
 * queue is disposed.
 */
namespace ReportIndexHelpers {
  internal static partial class AgentFactories {
    [global::System.Serializable]
    internal sealed partial class InternalErrorHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> {
      /// <summary>
      /// Agent whose state is read and set here; the same instance goes on to the completion and
      /// logging steps, so they act on the agent that received the message.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Vallavan.Index.WorkspaceStartupAgent @this;
      /// <summary>
      /// The InternalStop message being handled; it is not inspected here, only passed on to the
      /// ErrorLoggingTryWith wrapper.
      /// </summary>
      public global::Vallavan.Index.WorkspaceStartupAgentMessage msg;
      /// <summary>
      /// Optional exception carried by the InternalStop message, or None; FailOrCancelCompletion
      /// receives it together with the agent.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpOption<global::System.Exception> errorOpt;
      /// <summary>
      /// Runs inside the span the dispatcher opened with Using. If the agent is not already
      /// stopped, it marks the agent stopped at once and returns an async that does the completion
      /// work under an exception handler.
      /// </summary>
      public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::System.Diagnostics.Activity span) {
        // A repeated InternalStop, or one that arrives after a Stop, finds the state already
        // Stopped and gets an empty async, so no completion step is built for it.
        if (this.@this.state.Equals(global::Vallavan.Index.WorkspaceStartupAgentState.Stopped, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) {
          return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
        // The state is set synchronously, before the completion work is even built. It therefore
        // stays Stopped even if that work throws, and any later InternalStop takes the early
        // return above.
        AgentFactories.SetState(this.@this, global::Vallavan.Index.WorkspaceStartupAgentState.Stopped);
        // Delay defers FailOrCancelCompletion until the returned async runs, so its work happens
        // inside the exception handler built on the next line rather than here.
        global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Microsoft.FSharp.Core.Unit>(new AgentFactories.FailOrCancelCompletion(this.@this, this.errorOpt));
        // ErrorLoggingTryWith gets the agent, the message and the delayed computation; MakeAsync
        // turns that activation function into the async that the dispatcher's Using block awaits.
        return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Microsoft.FSharp.Core.Unit>(new AgentFactories.ErrorLoggingTryWith(this.@this, this.msg, computation));
      }
    }
    [global::System.Serializable]
    internal sealed partial class StopReplyHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> {
      /// <summary>
      /// Agent whose completion is cancelled and whose state is set to Stopped when this step runs.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Vallavan.Index.WorkspaceStartupAgent @this;
      /// <summary>
      /// Reply channel taken from the Stop message; the sender waiting on it receives Ok () from
      /// this handler.
      /// </summary>
      public global::Microsoft.FSharp.Control.FSharpAsyncReplyChannel<global::Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Core.Unit, global::System.Exception>> replyChannel;
      /// <summary>
      /// Runs when the delayed async starts. The order is fixed: the Stop sender is answered first,
      /// then the agent's completion is cancelled, then the state becomes Stopped. If SetCanceled
      /// throws, the reply has already gone out, the state is not set by this method, and the
      /// exception reaches the ExceptionRecovery set up by StopMessageHandler.
      /// </summary>
      public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::Microsoft.FSharp.Core.Unit unitVar) {
        // A null Unit is F#'s unit value, so the sender sees a successful result with no payload.
        this.replyChannel.Reply(global::Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Core.Unit, global::System.Exception>.NewOk(((global::Microsoft.FSharp.Core.Unit)null)));
        this.@this.completion.SetCanceled();
        AgentFactories.SetState(this.@this, global::Vallavan.Index.WorkspaceStartupAgentState.Stopped);
        // All the work happened above while Delay was invoking this method; the empty async only
        // signals that the step is finished.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      }
    }
    [global::System.Serializable]
    internal sealed partial class ExceptionRecovery : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>>> {
      /// <summary>
      /// Agent that is passed, together with the failed message and the exception, to
      /// LogAndFailCompletion.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Vallavan.Index.WorkspaceStartupAgent @this;
      /// <summary>
      /// Message whose handling raised the exception.
      /// </summary>
      public global::Vallavan.Index.WorkspaceStartupAgentMessage msg;
      /// <summary>
      /// Always returns Some, so TryWith treats every exception as handled and continues with
      /// LogAndFailCompletion's async rather than letting the exception leave the message loop.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> Invoke(global::System.Exception x) {
        return global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>>.Some(AgentFactories.LogAndFailCompletion(this.@this, msg, x));
      }
    }
    [global::System.Serializable]
    internal sealed partial class ProtectedMessageHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit>, global::Microsoft.FSharp.Control.AsyncReturn> {
      /// <summary>
      /// Agent and message are captured only to build the ExceptionRecovery when the protected work
      /// fails.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Vallavan.Index.WorkspaceStartupAgent @this;
      public global::Vallavan.Index.WorkspaceStartupAgentMessage msg;
      /// <summary>
      /// The protected work; StopMessageHandler supplies the delayed StopReplyHandler here.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation;
      /// <summary>
      /// Runs the computation in the caller's activation context. Any exception it raises is handed
      /// to a new ExceptionRecovery for this agent and message, whose async then continues in the
      /// same context.
      /// </summary>
      public override global::Microsoft.FSharp.Control.AsyncReturn Invoke(global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit> ctxt) {
        return global::Microsoft.FSharp.Control.AsyncPrimitives.TryWith<global::Microsoft.FSharp.Core.Unit>(ctxt, this.computation, new AgentFactories.ExceptionRecovery(this.@this, msg));
      }
    }
    [global::System.Serializable]
    internal sealed partial class StopMessageHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> {
      /// <summary>
      /// Agent handed on to both the reply step and the exception recovery.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Vallavan.Index.WorkspaceStartupAgent @this;
      /// <summary>
      /// The Stop message, kept so that a failure while stopping can be logged against it.
      /// </summary>
      public global::Vallavan.Index.WorkspaceStartupAgentMessage msg;
      /// <summary>
      /// Reply channel from the Stop payload; only StopReplyHandler answers it.
      /// </summary>
      public global::Microsoft.FSharp.Control.FSharpAsyncReplyChannel<global::Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Core.Unit, global::System.Exception>> replyChannel;
      /// <summary>
      /// Builds the Stop handling without running it. The reply-and-cancel step is delayed, then
      /// wrapped so that an exception goes to LogAndFailCompletion instead of escaping the loop.
      /// </summary>
      public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::System.Diagnostics.Activity span) {
        global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> a = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Microsoft.FSharp.Core.Unit>(new AgentFactories.StopReplyHandler(this.@this, this.replyChannel));
        return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync(new AgentFactories.ProtectedMessageHandler(this.@this, this.msg, a));
      }
    }
    [global::System.Serializable]
    internal sealed partial class MessageDispatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> {
      /// <summary>
      /// Agent passed to whichever message handler is chosen.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Vallavan.Index.WorkspaceStartupAgent @this;
      /// <summary>
      /// Mailbox passed on to the Start and StartIndexing handlers, which get the inbox as well as
      /// the message.
      /// </summary>
      public global::Microsoft.FSharp.Control.FSharpMailboxProcessor<global::Vallavan.Index.WorkspaceStartupAgentMessage> inbox;
      /// <summary>
      /// Received message; its Tag selects the branch and the matching subtype cast below.
      /// </summary>
      public global::Vallavan.Index.WorkspaceStartupAgentMessage msg;
      /// <summary>
      /// Result of state.CanProcess(msg) computed in MessageLoopHandler; when it is false, Invoke
      /// returns an empty async and the message reaches no handler.
      /// </summary>
      public bool canProcessMessage;
      /// <summary>
      /// Picks the handler by the message's union tag and runs it inside a Using block, so the
      /// Activity span from trace.Info is disposed when the handler's async finishes or throws.
      /// </summary>
      public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::Microsoft.FSharp.Core.Unit unitVar) {
        if (this.canProcessMessage) {
          // Tags 0 to 4 match the Start, StartIndexing, Complete, InternalStop and Stop casts
          // below; default shares the Start branch.
          switch (this.msg.Tag) {
            case 0:
            default: {
              // The `as` cast relies on the tag checked above; the payload is the reply channel
              // that the Start sender waits on.
              global::Vallavan.Index.WorkspaceStartupAgentMessage.Start msg0 = this.msg as global::Vallavan.Index.WorkspaceStartupAgentMessage.Start;
              global::Microsoft.FSharp.Control.FSharpAsyncReplyChannel<global::Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Core.Unit, global::System.Exception>> replyChannel0 = msg0.item;
              global::Microsoft.FSharp.Control.FSharpAsyncBuilder builder = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;
              // Check on a static field of WorkspaceStartupAgent before its static trace source is
              // read; a value below 1 makes the library call FailStaticInit throw. The same check
              // comes before each trace.Info call below.
              if (global::Vallavan.Index.WorkspaceStartupAgent.lastAgentId < 1) {
                global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
              }
              // The span name records the message kind; StartMessageHandler gets the inbox, the
              // message and its reply channel.
              return builder.Using<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Core.Unit>(global::Vallavan.Index.WorkspaceStartupAgent.trace.Info("HandleMessage.Start"), new AgentFactories.StartMessageHandler(this.@this, this.inbox, this.msg, replyChannel0));
            }
            // No payload is taken out here; the StartIndexing handler gets the inbox and the whole
            // message.
            case 1: {
              global::Microsoft.FSharp.Control.FSharpAsyncBuilder builder = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;
              if (global::Vallavan.Index.WorkspaceStartupAgent.lastAgentId < 1) {
                global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
              }
              return builder.Using<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Core.Unit>(global::Vallavan.Index.WorkspaceStartupAgent.trace.Info("HandleMessage.StartIndexing"), new AgentFactories.StartIndexingMessageHandler(this.@this, this.inbox, this.msg));
            }
            // The Complete payload is a ResetRef around a WorkspaceSymbolIndex, passed unchanged
            // to CompleteMessageHandler.
            case 2: {
              global::Vallavan.Index.WorkspaceStartupAgentMessage.Complete msg1 = this.msg as global::Vallavan.Index.WorkspaceStartupAgentMessage.Complete;
              global::Vallavan.Basis.ResetRef<global::Vallavan.Index.WorkspaceSymbolIndex> state0 = msg1.item;
              global::Microsoft.FSharp.Control.FSharpAsyncBuilder builder = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;
              if (global::Vallavan.Index.WorkspaceStartupAgent.lastAgentId < 1) {
                global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
              }
              return builder.Using<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Core.Unit>(global::Vallavan.Index.WorkspaceStartupAgent.trace.Info("HandleMessage.Complete"), new AgentFactories.CompleteMessageHandler(this.@this, this.msg, state0));
            }
            // InternalStop carries an optional exception. Its span is named
            // HandleMessage.InternalError, and InternalErrorHandler ignores the message once the
            // state is Stopped.
            case 3: {
              global::Vallavan.Index.WorkspaceStartupAgentMessage.InternalStop msg2 = this.msg as global::Vallavan.Index.WorkspaceStartupAgentMessage.InternalStop;
              global::Microsoft.FSharp.Core.FSharpOption<global::System.Exception> errorOpt0 = msg2.item;
              global::Microsoft.FSharp.Control.FSharpAsyncBuilder builder = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;
              if (global::Vallavan.Index.WorkspaceStartupAgent.lastAgentId < 1) {
                global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
              }
              return builder.Using<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Core.Unit>(global::Vallavan.Index.WorkspaceStartupAgent.trace.Info("HandleMessage.InternalError"), new AgentFactories.InternalErrorHandler(this.@this, this.msg, errorOpt0));
            }
            // Stop carries the reply channel that StopReplyHandler answers with Ok ().
            case 4: {
              global::Vallavan.Index.WorkspaceStartupAgentMessage.Stop msg3 = this.msg as global::Vallavan.Index.WorkspaceStartupAgentMessage.Stop;
              global::Microsoft.FSharp.Control.FSharpAsyncReplyChannel<global::Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Core.Unit, global::System.Exception>> replyChannel1 = msg3.item;
              global::Microsoft.FSharp.Control.FSharpAsyncBuilder builder = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;
              if (global::Vallavan.Index.WorkspaceStartupAgent.lastAgentId < 1) {
                global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
              }
              return builder.Using<global::System.Diagnostics.Activity, global::Microsoft.FSharp.Core.Unit>(global::Vallavan.Index.WorkspaceStartupAgent.trace.Info("HandleMessage.Stop"), new AgentFactories.StopMessageHandler(this.@this, this.msg, replyChannel1));
            }
          }
        }
        // Reached only when canProcessMessage is false; the message has already been logged as not
        // processable and is dropped here.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      }
    }
    /// <summary>
    /// Continuation for MessageLoopBind: it ignores the unit result of the first step and returns
    /// the stored dispatcher computation, so the two run in sequence.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ComputationThunk : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation2;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ComputationThunk(global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation2) {
        this.computation2 = computation2;
      }
      public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0) {
        return this.computation2;
      }
    }
    /// <summary>
    /// Activation function that runs computation1 and, once it completes, the async that part2
    /// returns; MessageLoopHandler uses it to run its first step before the dispatcher.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MessageLoopBind : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit>, global::Microsoft.FSharp.Control.AsyncReturn> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> part2;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MessageLoopBind(global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> part2) {
        this.computation1 = computation1;
        this.part2 = part2;
      }
      public override global::Microsoft.FSharp.Control.AsyncReturn Invoke(global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit> ctxt) {
        return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit>(ctxt, this.computation1, this.part2);
      }
    }
    [global::System.Serializable]
    internal sealed partial class MessageLoopHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Index.WorkspaceStartupAgentMessage, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> {
      /// <summary>
      /// Agent whose state decides whether the message is processed and whose logger and descriptor
      /// record that decision.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Vallavan.Index.WorkspaceStartupAgent @this;
      /// <summary>
      /// Mailbox handed to the dispatcher for the Start and StartIndexing handlers.
      /// </summary>
      public global::Microsoft.FSharp.Control.FSharpMailboxProcessor<global::Vallavan.Index.WorkspaceStartupAgentMessage> inbox;
      /// <summary>
      /// Called with each received message. The span event, the CanProcess check and the log line
      /// run at once when the bind delivers the message, while handler selection waits inside the
      /// returned async.
      /// </summary>
      public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::Vallavan.Index.WorkspaceStartupAgentMessage msg) {
        // Records a MessageLoop event on whichever Activity is current, before any per-message
        // span from the dispatcher exists.
        global::Vallavan.Basis.OpenTelemetryExtensions.AddSpanEvent(global::System.Diagnostics.Activity.Current, "MessageLoop");
        // The current state decides whether this message is handled; the same flag is logged and
        // then given to the dispatcher, so the log matches what happens.
        bool a = this.@this.state.CanProcess(msg);
        msg.Descriptor.LogTo(this.@this.options.logger, this.@this.agentDescriptor, a);
        // Both branches produce the empty async, so the first step of the bind below does nothing
        // for either value of the flag.
        global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation;
        if (a) {
          computation = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
        else {
          computation = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
        // Delay keeps MessageDispatcher from choosing a handler until the bound async actually
        // runs.
        global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Microsoft.FSharp.Core.Unit>(new AgentFactories.MessageDispatcher(this.@this, this.inbox, msg, a));
        global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> part2 = new AgentFactories.ComputationThunk(computation1);
        return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync(new AgentFactories.MessageLoopBind(computation, part2));
      }
    }
    /// <summary>
    /// Binds the mailbox Receive to MessageLoopHandler, so the loop body waits for one message and
    /// finishes handling it before the While loop receives the next one.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ReceiveBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit>, global::Microsoft.FSharp.Control.AsyncReturn> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Control.FSharpAsync<global::Vallavan.Index.WorkspaceStartupAgentMessage> computation;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Index.WorkspaceStartupAgentMessage, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> binder;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ReceiveBinder(global::Microsoft.FSharp.Control.FSharpAsync<global::Vallavan.Index.WorkspaceStartupAgentMessage> computation, global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Index.WorkspaceStartupAgentMessage, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> binder) {
        this.computation = computation;
        this.binder = binder;
      }
      public override global::Microsoft.FSharp.Control.AsyncReturn Invoke(global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit> ctxt) {
        return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::Microsoft.FSharp.Core.Unit, global::Vallavan.Index.WorkspaceStartupAgentMessage>(ctxt, this.computation, this.binder);
      }
    }
    [global::System.Serializable]
    internal sealed partial class ReceiveLoop : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> {
      /// <summary>
      /// Agent passed to the per-message handler.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Vallavan.Index.WorkspaceStartupAgent @this;
      /// <summary>
      /// Mailbox this loop reads from; each iteration takes exactly one message.
      /// </summary>
      public global::Microsoft.FSharp.Control.FSharpMailboxProcessor<global::Vallavan.Index.WorkspaceStartupAgentMessage> inbox;
      /// <summary>
      /// One loop iteration. Receive is called with no timeout argument, so the mailbox's
      /// DefaultTimeout applies while it waits for the next message.
      /// </summary>
      public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::Microsoft.FSharp.Core.Unit unitVar) {
        global::Microsoft.FSharp.Control.FSharpAsync<global::Vallavan.Index.WorkspaceStartupAgentMessage> computation = this.inbox.Receive(null);
        global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Index.WorkspaceStartupAgentMessage, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> binder = new AgentFactories.MessageLoopHandler(this.@this, this.inbox);
        return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync(new AgentFactories.ReceiveBinder(computation, binder));
      }
    }
    [global::System.Serializable]
    internal sealed partial class ExitLogger : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> {
      /// <summary>
      /// Agent whose descriptor is written to its logger.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Vallavan.Index.WorkspaceStartupAgent @this;
      /// <summary>
      /// Runs once, after the While loop in CleanupLoop ends, and logs the agent descriptor at
      /// debug level.
      /// </summary>
      public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::Microsoft.FSharp.Core.Unit unitVar) {
        this.@this.options.logger.Debug<string>("{agent:l} exited", this.@this.agentDescriptor);
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      }
    }
    /// <summary>
    /// Continuation for CleanupBind that ignores the loop's unit result and returns the delayed
    /// exit log.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ResultThunk : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation2;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ResultThunk(global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation2) {
        this.computation2 = computation2;
      }
      public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0) {
        return this.computation2;
      }
    }
    /// <summary>
    /// Activation function that runs the message loop to its end and then the exit logging.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CleanupBind : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit>, global::Microsoft.FSharp.Control.AsyncReturn> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> part2;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CleanupBind(global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> part2) {
        this.computation1 = computation1;
        this.part2 = part2;
      }
      public override global::Microsoft.FSharp.Control.AsyncReturn Invoke(global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit> ctxt) {
        return global::Microsoft.FSharp.Control.AsyncPrimitives.Bind<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit>(ctxt, this.computation1, this.part2);
      }
    }
    [global::System.Serializable]
    internal sealed partial class CleanupLoop : global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Basis.Cleanup.CleanupQueue<string>, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> {
      /// <summary>
      /// Agent passed to the loop condition, to each iteration and to the exit logger.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Vallavan.Index.WorkspaceStartupAgent @this;
      /// <summary>
      /// Mailbox read by every ReceiveLoop iteration.
      /// </summary>
      public global::Microsoft.FSharp.Control.FSharpMailboxProcessor<global::Vallavan.Index.WorkspaceStartupAgentMessage> inbox;
      /// <summary>
      /// Builds the agent's main body: a While loop whose body is one delayed ReceiveLoop
      /// iteration, followed by ExitLogger. Because of Delay, each iteration builds a fresh
      /// Receive.
      /// </summary>
      public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::Vallavan.Basis.Cleanup.CleanupQueue<string> cleanup) {
        // NotStoppedCondition is checked before each Receive; the agent it holds is the same
        // instance whose state the Stop and InternalStop handlers set to Stopped.
        global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.While(new AgentFactories.NotStoppedCondition(this.@this), global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Microsoft.FSharp.Core.Unit>(new AgentFactories.ReceiveLoop(this.@this, this.inbox)));
        global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation0 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Microsoft.FSharp.Core.Unit>(new AgentFactories.ExitLogger(this.@this));
        global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> part2 = new AgentFactories.ResultThunk(computation0);
        return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Microsoft.FSharp.Core.Unit>(new AgentFactories.CleanupBind(computation, part2));
      }
    }
    [global::System.Serializable]
    internal sealed partial class CleanupScope : global::Microsoft.FSharp.Core.FSharpFunc<global::System.IDisposable, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit>> {
      /// <summary>
      /// Agent passed on to CleanupLoop.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Vallavan.Index.WorkspaceStartupAgent @this;
      /// <summary>
      /// Queue that the Using below disposes when the loop and the exit log finish or fail.
      /// </summary>
      public global::Vallavan.Basis.Cleanup.CleanupQueue<string> cleanup;
      /// <summary>
      /// Mailbox handed down to the receive loop.
      /// </summary>
      public global::Microsoft.FSharp.Control.FSharpMailboxProcessor<global::Vallavan.Index.WorkspaceStartupAgentMessage> inbox;
      /// <summary>
      /// Wraps the whole loop in Using over the cleanup queue, so the queue is disposed whether the
      /// loop ends normally or with an exception.
      /// </summary>
      public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.Unit> Invoke(global::System.IDisposable mailboxProcessorSpan) {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Using<global::Vallavan.Basis.Cleanup.CleanupQueue<string>, global::Microsoft.FSharp.Core.Unit>(this.cleanup, new AgentFactories.CleanupLoop(this.@this, this.inbox));
      }
    }
  }
}
