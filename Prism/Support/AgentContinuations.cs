/*
 * Holds the continuation objects behind a workspace agent's message loop, each an F# function
 * value that captures the agent as @this plus the inputs one step needs. A message goes first to
 * MessageLoopHandler, which checks the agent state, logs, and replies when the message is refused.
 * It then hands off to MessageDispatchBody, which picks a handler by message case and wraps it in
 * a disposable trace span. The handlers read and write fields of the shared WorkspaceAgent
 * directly: file lists and maps, object and module maps, progress, and the file-tally counters.
 * The Bind and Continuation pairs chain two asyncs through AsyncPrimitives.Bind so that later
 * steps run only after earlier ones.
 */
using System;
using System.Buffers;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Syntax;
using Vallavan.Workspace;

namespace Support
{
  internal static partial class AgentContinuations
  {
    [Serializable]
    internal sealed partial class ModuleCompletionWithHandler : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
      /// <summary>
      /// Runs a module-completion computation with an error handler attached. The stop workflow,
      /// the completed module's agent and the handling span are kept only to build that handler.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public WorkspaceAgent @this;
      public FSharpAsync<Unit> stopDependentModules;
      public IWorkspaceModuleAgent completedModuleAgent;
      public Activity handleModuleCompletedSpan;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpAsync<Unit> computation;
      /// <summary>
      /// TryWith runs computation in the given activation context. If it raises,
      /// ModuleCompletedErrorHandler is applied to the exception with the captured values, so the
      /// failure is handled there.
      /// </summary>
      public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => 
        AsyncPrimitives.TryWith(ctxt, computation, new AgentContinuations.ModuleCompletedErrorHandler(@this, stopDependentModules, completedModuleAgent, handleModuleCompletedSpan));
    }

    [Serializable]
    internal sealed partial class ModuleCompletionHandler : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
      /// <summary>
      /// Handles a ModuleCompletion message once its trace span exists: given the span, it builds
      /// an async whose body is deferred until the async runs.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public WorkspaceAgent @this;
      public FSharpAsync<Unit> stopDependentModules;
      public IWorkspaceModuleAgent completedModuleAgent;
      /// <summary>
      /// Delay stops ModuleCompletionDeferredBody from running while the async is being built. That
      /// body gets only the agent; the completed module agent and the span go to the wrapper that
      /// supplies the error handler.
      /// </summary>
      public override FSharpAsync<Unit> Invoke(Activity handleModuleCompletedSpan) => 
        AsyncPrimitives.MakeAsync<Unit>(new AgentContinuations.ModuleCompletionWithHandler(@this, stopDependentModules, completedModuleAgent, handleModuleCompletedSpan, ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new AgentContinuations.ModuleCompletionDeferredBody(@this))));
    }

    [Serializable]
    internal sealed partial class FileTallyCompletedHandler : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
      /// <summary>
      /// Collects per-module file tallies and completes fileTally once as many reports have arrived
      /// as there are modules.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public WorkspaceAgent @this;
      public uint tally;
      public override FSharpAsync<Unit> Invoke(Activity span)
      {
        // With three modules reporting 10, 5 and 7, the aggregate reaches 22 and the counter
        // reaches 3 after the third message.
        this.@this.fileTallyAggregate = this.@this.fileTallyAggregate + tally;
        this.@this.fileTalliesCompleted = this.@this.fileTalliesCompleted + 1;
        // The test is equality, so the result is offered exactly when the counter reaches
        // modules.Length. A later message still adds to the aggregate but never reaches this
        // branch again.
        if (this.@this.fileTalliesCompleted == this.@this.modules.Length)
        {
          bool fileTallyWasSet = this.@this.fileTally.TrySetResult(this.@this.fileTallyAggregate);
          return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
        // Both branches yield an empty async, because all the work happens while Invoke runs.
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      }
    }

    [Serializable]
    internal sealed class ProgressSelector : FSharpFunc<IWorkspaceModuleAgent, ProgressIndex>
    {
      /// <summary>
      /// One shared instance is enough, since the function keeps no state.
      /// </summary>
      internal static readonly AgentContinuations.ProgressSelector Instance = new AgentContinuations.ProgressSelector();

      [DebuggerNonUserCode]
      internal ProgressSelector()
      {
      }

      /// <summary>
      /// Used by FileUpdatedHandler to sum the progress of every module.
      /// </summary>
      public override ProgressIndex Invoke(IWorkspaceModuleAgent moduleAgent) => moduleAgent.Progress;
    }

    [Serializable]
    internal sealed partial class CompilationUnitObjectRegistrar : FSharpFunc<AlObjectInfo, FSharpAsync<Unit>>
    {
      /// <summary>
      /// Registers one object declared in a compilation unit, keyed by the unit id and the object
      /// reference, so the object can be traced back to its file.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public WorkspaceAgent @this;
      public CompilationUnitFile cuf;
      public override FSharpAsync<Unit> Invoke(AlObjectInfo alObjectInfo)
      {
        QualifiedObjectReference qualifiedCodeunitReference = new QualifiedObjectReference(cuf.id, alObjectInfo.idReference);
        // The result of SetItem is stored back into the agent field, so the map is replaced rather
        // than edited in place.
        this.@this.objectCompilationUnitMap = this.@this.objectCompilationUnitMap.SetItem(qualifiedCodeunitReference, cuf);
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      }
    }

    [Serializable]
    internal sealed partial class FileUpdatedNotifier : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
      /// <summary>
      /// Raises the agent's fileUpdated event for one file. FileUpdatedHandler runs it last, after
      /// any object registration.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public WorkspaceAgent @this;
      public WorkspaceFile workspaceFile;
      public override FSharpAsync<Unit> Invoke(Unit unitVar)
      {
        // Passes the file as it arrived, not the copy that may have been mapped for storage, and
        // passes null as the event argument.
        this.@this.fileUpdated.Trigger(workspaceFile, null);
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      }
    }

    /// <summary>
    /// Ignores its unit input and returns the captured async, which is the second step of
    /// FileUpdatedHandler's sequence.
    /// </summary>
    [Serializable]
    internal sealed class ProcessingContinuation : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpAsync<Unit> computation2;
      [DebuggerNonUserCode]
      internal ProcessingContinuation(FSharpAsync<Unit> computation2)
      {
        this.computation2 = computation2;
      }

      public override FSharpAsync<Unit> Invoke(Unit unitVar0) => computation2;
    }

    /// <summary>
    /// Runs computation1 and then the async returned by part2, on the same activation context.
    /// </summary>
    [Serializable]
    internal sealed class ProcessingBind : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpAsync<Unit> computation1;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<Unit, FSharpAsync<Unit>> part2;
      [DebuggerNonUserCode]
      internal ProcessingBind(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
      {
        this.computation1 = computation1;
        this.part2 = part2;
      }

      public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => 
        AsyncPrimitives.Bind(ctxt, computation1, part2);
    }

    [Serializable]
    internal sealed partial class FileUpdatedHandler : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
      /// <summary>
      /// Records one updated file in the agent's state and returns an async that registers the
      /// file's contents and then notifies subscribers.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public WorkspaceAgent @this;
      public WorkspaceFile workspaceFile;
      public override FSharpAsync<Unit> Invoke(Activity span)
      {
        FSharpList<IWorkspaceModuleAgent> x = this.@this.modules;
        // Recomputed from every module's current progress on each update rather than incremented.
        this.@this.aggregateProgress = ProgressIndex.Sum(SeqModule.Map(AgentContinuations.ProgressSelector.Instance, x));
        // When keepCompilationUnitFiles is false, the file is passed through
        // MapCompilationUnitFile before it is stored. The match below looks at this stored copy.
        WorkspaceFile liftedWorkspaceFile = this.@this.agentOptions.keepCompilationUnitFiles ? workspaceFile : WorkspaceFileExtensions.MapCompilationUnitFile(workspaceFile);
        // The file is prepended, so files lists the newest first, and the same path seen twice
        // appears twice here. fileMap, by contrast, is written with SetItem under the path taken
        // from the original file's stamp.
        this.@this.files = FSharpList<WorkspaceFile>.Cons(liftedWorkspaceFile, this.@this.files);
        this.@this.fileMap = this.@this.fileMap.SetItem(WorkspaceFileExtensions.GetFileStamp(workspaceFile).filePath, liftedWorkspaceFile);
        FSharpAsync<Unit> b;
        // Everything above runs when Invoke is called. Only b and the notification run later, when
        // the returned async executes.
        if (liftedWorkspaceFile is WorkspaceFile.CompilationUnitFile compilationUnitFile)
        {
          CompilationUnitFile cuf = compilationUnitFile.item;
          FSharpResult<CompilationUnitInfo, Exception> matchResult1 = cuf.compilationUnitResult;
          // A failed result registers nothing, yet the file is still in files and fileMap, and the
          // event still fires.
          if (matchResult1.IsError)
          {
            b = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
          }
          else
          {
            CompilationUnitInfo cui = matchResult1.ResultValue;
            // For runs the registrar once per object, in order.
            b = ExtraTopLevelOperators.DefaultAsyncBuilder.For(cui.objects, new AgentContinuations.CompilationUnitObjectRegistrar(@this, cuf));
          }
        }
        else
        {
          // Any case other than CompilationUnitFile is taken to be a ModuleFile; if it is neither,
          // the cast throws InvalidCastException.
          ModuleFile moduleFile = ((WorkspaceFile.ModuleFile) liftedWorkspaceFile).item;
          FSharpResult<Module, Exception> matchResult0 = moduleFile.moduleResult;
          if (matchResult0.IsError)
          {
            b = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
          }
          else
          {
            Module module = matchResult0.ResultValue;
            // Keyed by the module's id, pointing at the file that defined the module.
            this.@this.moduleDefinitionMap = this.@this.moduleDefinitionMap.Add(module.id, moduleFile);
            b = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
          }
        }
        FSharpAsync<Unit> computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new AgentContinuations.FileUpdatedNotifier(@this, workspaceFile));
        FSharpFunc<Unit, FSharpAsync<Unit>> part2 = new AgentContinuations.ProcessingContinuation(computation);
        // Runs b before the notifier, so subscribers hear of the file only after its objects have
        // been registered.
        return AsyncPrimitives.MakeAsync(new AgentContinuations.ProcessingBind(b, part2));
      }
    }

    [Serializable]
    internal sealed partial class MessageDispatchBody : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
      /// <summary>
      /// Sends one message to the handler for its case, or does nothing when the agent state
      /// refused it.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public WorkspaceAgent @this;
      public FSharpMailboxProcessor<WorkspaceAgentMessage> inbox;
      public Dictionary<FilePath, IWorkspaceModuleAgent> moduleAgents;
      public FSharpAsync<Unit> stopDependentModules;
      public WorkspaceAgentMessage msg;
      public bool canProcessMessage;
      public override FSharpAsync<Unit> Invoke(Unit unitVar)
      {
        // When this is false, MessageLoopHandler has already sent the dropped-message reply, so no
        // handler runs.
        if (canProcessMessage)
        {
          switch (msg)
          {
            case WorkspaceAgentMessage.Start start:
              // Each case opens a trace span through Using. The handler receives the span, and the
              // span is disposed once the handler's async finishes or fails.
              return ExtraTopLevelOperators.DefaultAsyncBuilder.Using(WorkspaceAgent.trace.Info("HandleMessage.Start"), new AgentContinuations.ProcessMessageWorkflow(@this, inbox, moduleAgents, start.item));
            case WorkspaceAgentMessage.Stop stop:
              return ExtraTopLevelOperators.DefaultAsyncBuilder.Using(WorkspaceAgent.trace.Info("HandleMessage.Stop"), new AgentContinuations.StopAndReplyWorkflow(@this, stopDependentModules, stop.item));
            case WorkspaceAgentMessage.ModuleCompletion moduleCompletion:
              return ExtraTopLevelOperators.DefaultAsyncBuilder.Using(WorkspaceAgent.trace.Info("HandleMessage.ModuleCompletion"), new AgentContinuations.ModuleCompletionHandler(@this, stopDependentModules, moduleCompletion.item));
            case WorkspaceAgentMessage.FileTallyCompleted fileTallyCompleted:
              return ExtraTopLevelOperators.DefaultAsyncBuilder.Using(WorkspaceAgent.trace.Info("HandleMessage.FileTallyCompleted"), new AgentContinuations.FileTallyCompletedHandler(@this, fileTallyCompleted.item));
            case WorkspaceAgentMessage.FileUpdated fileUpdated:
              // FileUpdated logs at Verbose level, while every other case logs at Info.
              return ExtraTopLevelOperators.DefaultAsyncBuilder.Using(WorkspaceAgent.trace.Verbose("HandleMessage.FileUpdated"), new AgentContinuations.FileUpdatedHandler(@this, fileUpdated.item));
          }
        }
        // Reached for a refused message and for any case not matched above.
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      }
    }

    [Serializable]
    internal sealed class MessageLoopContinuation : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
      /// <summary>
      /// Returns the captured dispatch async whatever the input.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpAsync<Unit> computation2;
      [DebuggerNonUserCode]
      internal MessageLoopContinuation(FSharpAsync<Unit> computation2)
      {
        this.computation2 = computation2;
      }

      public override FSharpAsync<Unit> Invoke(Unit unitVar0) => computation2;
    }

    [Serializable]
    internal sealed class MessageLoopBind : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
      /// <summary>
      /// Runs an empty async and then the dispatch, so dispatch starts inside the async rather than
      /// while the handler is being built.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpAsync<Unit> computation1;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<Unit, FSharpAsync<Unit>> part2;
      [DebuggerNonUserCode]
      internal MessageLoopBind(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
      {
        this.computation1 = computation1;
        this.part2 = part2;
      }

      public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => 
        AsyncPrimitives.Bind(ctxt, computation1, part2);
    }

    [Serializable]
    internal sealed class MessageLoopHandler : FSharpFunc<WorkspaceAgentMessage, FSharpAsync<Unit>>
    {
      /// <summary>
      /// Handles one step of the agent's loop. The state check, the logging and any drop reply
      /// happen when Invoke is called; dispatch is deferred into the returned async.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public WorkspaceAgent @this;
      public FSharpMailboxProcessor<WorkspaceAgentMessage> inbox;
      public Dictionary<FilePath, IWorkspaceModuleAgent> moduleAgents;
      public FSharpAsync<Unit> stopDependentModules;
      public override FSharpAsync<Unit> Invoke(WorkspaceAgentMessage msg)
      {
        // Adds a MessageLoop event to the current span, if one exists.
        OpenTelemetryExtensions.AddSpanEvent(Activity.Current, "MessageLoop");
        // The gate is computed once and passed on, so the log entry, the drop reply and the
        // dispatch all act on the same decision.
        bool canProcessMessage = this.@this.state.CanProcess(msg);
        msg.Descriptor.LogTo(this.@this.agentOptions.logger, this.@this.agentDescriptor, canProcessMessage);
        if (!canProcessMessage)
          msg.ReplyDroppedMessage();
        FSharpAsync<Unit> initialAction = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        FSharpAsync<Unit> computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new AgentContinuations.MessageDispatchBody(@this, inbox, moduleAgents, stopDependentModules, msg, canProcessMessage));
        FSharpFunc<Unit, FSharpAsync<Unit>> binder = new AgentContinuations.MessageLoopContinuation(computation);
        return AsyncPrimitives.MakeAsync(new AgentContinuations.MessageLoopBind(initialAction, binder));
      }
    }

    [Serializable]
    internal sealed class MessageReceiveBind : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
      /// <summary>
      /// Binds an async that yields a message to the handler for that message, forming the
      /// receive-then-handle step of the loop.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpAsync<WorkspaceAgentMessage> computation;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<WorkspaceAgentMessage, FSharpAsync<Unit>> binder;
      [DebuggerNonUserCode]
      internal MessageReceiveBind(FSharpAsync<WorkspaceAgentMessage> computation, FSharpFunc<WorkspaceAgentMessage, FSharpAsync<Unit>> binder)
      {
        this.computation = computation;
        this.binder = binder;
      }

      public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => 
        AsyncPrimitives.Bind(ctxt, computation, binder);
    }

    [Serializable]
    internal sealed partial class MessageLoopDeferredBody : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
      /// <summary>
      /// Carries the same agent, inbox, module-agent dictionary and stop workflow that
      /// MessageLoopHandler and MessageDispatchBody capture.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public WorkspaceAgent @this;
      public FSharpMailboxProcessor<WorkspaceAgentMessage> inbox;
      public Dictionary<FilePath, IWorkspaceModuleAgent> moduleAgents;
      public FSharpAsync<Unit> stopDependentModules;
    }
  }
}
