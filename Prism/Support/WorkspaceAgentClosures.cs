/*
 * Closures that drive the workspace agent's mailbox and the mailbox of a package-cache module
 * agent, sharing state through the agent fields they capture. On Start, ProcessMessageWorkflow
 * replies at once, waits for discovery and builds at most one module agent per resolved path. It
 * routes each module's file updates, tally and completion back into the workspace inbox as
 * messages, then starts the modules. ModuleCompletionDeferredBody counts completion messages
 * against modules and completes the workspace on the last one. The error handler and the stop
 * workflow stop dependent modules, then fault or cancel fileTally and completion.
 * WorkspaceAgentSupport runs a package module: Start lists the stored units and sets the file
 * count, and parse results arrive as messages until progress completes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Syntax;
using Vallavan.Syntax.Xliff;
using Vallavan.Workspace;
using ReplyChannel = Microsoft.FSharp.Control.FSharpAsyncReplyChannel<Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, System.Exception>>;

namespace Support;

// The workspace agent's closures that AgentContinuations.cs calls but does not hold, and the constructors of those it holds.
internal static partial class AgentContinuations
{
    /// <summary>
    /// Workflows here use F#'s default async builder, so Bind, TryWith, Delay and Zero behave as in
    /// an F# async block.
    /// </summary>
    static FSharpAsyncBuilder Builder => ExtraTopLevelOperators.DefaultAsyncBuilder;

    internal sealed partial class ModuleCompletionWithHandler
    {
        internal ModuleCompletionWithHandler(WorkspaceAgent @this, FSharpAsync<Unit> stopDependentModules, IWorkspaceModuleAgent completedModuleAgent, Activity handleModuleCompletedSpan, FSharpAsync<Unit> computation) =>
            (this.@this, this.stopDependentModules, this.completedModuleAgent, this.handleModuleCompletedSpan, this.computation) = (@this, stopDependentModules, completedModuleAgent, handleModuleCompletedSpan, computation);
    }

    internal sealed partial class ModuleCompletionHandler
    {
        internal ModuleCompletionHandler(WorkspaceAgent @this, FSharpAsync<Unit> stopDependentModules, IWorkspaceModuleAgent completedModuleAgent) =>
            (this.@this, this.stopDependentModules, this.completedModuleAgent) = (@this, stopDependentModules, completedModuleAgent);
    }

    internal sealed partial class FileTallyCompletedHandler { internal FileTallyCompletedHandler(WorkspaceAgent @this, uint tally) => (this.@this, this.tally) = (@this, tally); }
    internal sealed partial class CompilationUnitObjectRegistrar { internal CompilationUnitObjectRegistrar(WorkspaceAgent @this, CompilationUnitFile cuf) => (this.@this, this.cuf) = (@this, cuf); }
    internal sealed partial class FileUpdatedNotifier { internal FileUpdatedNotifier(WorkspaceAgent @this, WorkspaceFile workspaceFile) => (this.@this, this.workspaceFile) = (@this, workspaceFile); }
    internal sealed partial class FileUpdatedHandler { internal FileUpdatedHandler(WorkspaceAgent @this, WorkspaceFile workspaceFile) => (this.@this, this.workspaceFile) = (@this, workspaceFile); }

    internal sealed partial class MessageDispatchBody
    {
        internal MessageDispatchBody(WorkspaceAgent @this, FSharpMailboxProcessor<WorkspaceAgentMessage> inbox, Dictionary<FilePath, IWorkspaceModuleAgent> moduleAgents,
            FSharpAsync<Unit> stopDependentModules, WorkspaceAgentMessage msg, bool canProcessMessage) =>
            (this.@this, this.inbox, this.moduleAgents, this.stopDependentModules, this.msg, this.canProcessMessage) = (@this, inbox, moduleAgents, stopDependentModules, msg, canProcessMessage);
    }

    // The mailbox's loop: receive a message and handle it until the agent is stopped.
    internal sealed partial class MessageLoopDeferredBody
    {
        internal MessageLoopDeferredBody(WorkspaceAgent @this, FSharpMailboxProcessor<WorkspaceAgentMessage> inbox, Dictionary<FilePath, IWorkspaceModuleAgent> moduleAgents, FSharpAsync<Unit> stopDependentModules) =>
            (this.@this, this.inbox, this.moduleAgents, this.stopDependentModules) = (@this, inbox, moduleAgents, stopDependentModules);

        /// <summary>
        /// The condition is passed as a function, so the state is read afresh whenever the loop
        /// checks it. The single handler built here shares the moduleAgents dictionary that Start
        /// fills, so later messages see those modules.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _) => AgentLoops.Run(inbox, FuncConvert.FromFunc(() => !@this.state.IsTerminal),
            new MessageLoopHandler { @this = @this, inbox = inbox, moduleAgents = moduleAgents, stopDependentModules = stopDependentModules });
    }

    // Start: once discovery has resolved the modules, one agent per resolved module (a workspace module's sources, or a package through the package cache);
    // their files reach the workspace as they are parsed; a source file that changes is parsed again.
    internal sealed class ProcessMessageWorkflow(WorkspaceAgent @this, FSharpMailboxProcessor<WorkspaceAgentMessage> inbox, Dictionary<FilePath, IWorkspaceModuleAgent> moduleAgents, ReplyChannel replyChannel)
        : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Activity handleStartSpan)
        {
            // The caller is answered before any module is loaded. Failures after this point
            // surface only through fileTally and completion.
            replyChannel.Reply(FSharpResult<Unit, Exception>.NewOk(null));
            // Started is set before discovery runs, not once the modules are loaded.
            @this.state = WorkspaceAgentState.Started;
            // An exception from discovery, the package cache or a module's start is caught here.
            // It is recorded on the span, logged, and used to fault both tasks, then the workflow
            // returns Zero, so the exception goes no further.
            return Builder.TryWith(AgentLoops.FromTask(StartModulesAsync), FuncConvert.FromFunc<Exception, FSharpAsync<Unit>>(ex =>
            {
                OpenTelemetryExtensions.RecordException(handleStartSpan, ex);
                ILoggerExtensions.LogError(@this.agentOptions.logger, ex, "{agent:l} could not start its modules", new object[] { @this.agentDescriptor });
                // TrySet is used because either task may already have been completed elsewhere.
                @this.fileTally.TrySetException(ex);
                @this.completion.TrySetException(ex);
                return Builder.Zero();
            }));
        }

        async Task StartModulesAsync()
        {
            var options = @this.agentOptions;
            var discovery = options.discovery;
            // Discovery is started and then its Completion awaited, so Modules is read only once
            // resolution is finished.
            await FSharpAsync.StartAsTask(discovery.StartAsync(), null, null);
            await discovery.Completion;
            // Modules without a resolution are skipped. DistinctBy keeps the first requirement per
            // resolved path, so two requirements that resolve to path P yield one agent keyed by
            // P.
            foreach (var required in discovery.Modules.Where(m => m.Value.resolution.IsSome).DistinctBy(m => m.Value.resolution.Item.path))
            {
                var resolved = required.Value.resolution.Item;
                IWorkspaceModuleAgent moduleAgent;
                // A workspace module's sources are read from the parent directory of its resolved
                // path.
                if (resolved.source == ModuleSource.Workspace)
                    moduleAgent = new WorkspaceSourceModuleAgent(new WorkspaceSourceModuleAgentContext(options.reactor, resolved.path.Parent, required.Value, options.logger, options.fileProvider, @this.parser, options.keepCompilationUnitFiles));
                else if (options.packageCache is { } packageCache)
                {
                    // Only a discovered package module supplies a signature, its Item5; any other
                    // origin passes null.
                    var signature = resolved.origin is WorkspaceDiscovery.PackageModule package ? package.Item5 : null;
                    // The cache yields the stored package for this path, and the module already
                    // resolved is passed along as Some.
                    var stored = await FSharpAsync.StartAsTask(packageCache.Value.GetOrAddAsync(new FileProviderFileAccessor(options.fileProvider, resolved.path),
                        FSharpOption<Module>.Some(resolved.module), signature), null, null);
                    moduleAgent = WorkspacePackageCacheModuleAgent.New(new WorkspacePackageCacheModuleAgentOptions(stored, required.Value, options.logger, @this.parser, options.keepCompilationUnitFiles));
                }
                else
                {
                    // Without a package cache the package is skipped with a warning rather than
                    // failing the start. It is then missing from moduleAgents and from the module
                    // count.
                    options.logger.Warning("{agent:l} has no package cache to load the package {path} from", @this.agentDescriptor, resolved.path.Name);
                    continue;
                }
                // Indexer assignment replaces an existing entry instead of throwing; after
                // DistinctBy a path does not repeat within one start.
                moduleAgents[resolved.path] = moduleAgent;
            }
            // modules is what ModuleCompletionDeferredBody counts against, so it is set before any
            // module agent starts.
            @this.modules = ListModule.OfSeq(moduleAgents.Values.ToList());
            options.logger.Information("{agent:l} loading {count} modules", @this.agentDescriptor, moduleAgents.Count);
            // With no modules, no ModuleCompletion message will ever come, so the workspace
            // completes here with a tally of 0.
            if (moduleAgents.Count == 0)
            {
                @this.fileTally.TrySetResult(0u);
                @this.completion.TrySetResult(null);
                return;
            }
            foreach (var moduleAgent in moduleAgents.Values)
            {
                var scope = (IWorkspaceFileScope)moduleAgent;
                // Handlers are attached before any module is started. A file update is posted to
                // the inbox as a FileUpdated message instead of being handled on the module's
                // side.
                await FSharpAsync.StartAsTask(scope.FileUpdated.Subscribe(FuncConvert.FromAction<WorkspaceFile>(file => inbox.Post(WorkspaceAgentMessage.NewFileUpdated(file)))), null, null);
                // OnlyOnRanToCompletion: a faulted or cancelled tally posts nothing, and
                // tally.Result is read only when it exists.
                _ = scope.FileTally.ContinueWith(tally => inbox.Post(WorkspaceAgentMessage.NewFileTallyCompleted(tally.Result)), TaskContinuationOptions.OnlyOnRanToCompletion);
                // Posted however the module ends, whether it succeeds, faults or is cancelled; the
                // completion body sorts out which.
                _ = moduleAgent.Completion.ContinueWith(_ => inbox.Post(WorkspaceAgentMessage.NewModuleCompletion(moduleAgent)), TaskScheduler.Default);
                // Only source modules get a file watcher; package modules are not watched.
                if (moduleAgent is WorkspaceSourceModuleAgent)
                    @this.watchers.Add(WatchSources(moduleAgent, scope));
            }
            // Modules start one after another, each awaited, and only after every module has been
            // wired.
            foreach (var moduleAgent in moduleAgents.Values)
                await FSharpAsync.StartAsTask(moduleAgent.StartAsync(), null, null);
        }

        // A source file that is written again is parsed again; its new compilation unit reaches the workspace as an update.
        IDisposable WatchSources(IWorkspaceModuleAgent moduleAgent, IWorkspaceFileScope scope) => scope.FileProvider.Observe(scope.Path, PathRecursionDepth.Bottom)
            .Where(e => e.Path is not null && e.Change is System.IO.WatcherChangeTypes.Created or System.IO.WatcherChangeTypes.Changed
                && WorkspaceFilePatterns.CompilationUnitFilePathPattern.IsMatch(e.Path.Value))
            .Subscribe(e => ((ICompilationUnitParserAgent)@this.parser).Parse(new CompilationUnitParseRequest(scope.FileProvider, e.Path.Value, moduleAgent.Id, moduleAgent.Module.resolution.Item.module.property28,
                FuncConvert.FromAction<CompilationUnitFile>(file => inbox.Post(WorkspaceAgentMessage.NewFileUpdated(WorkspaceFile.NewCompilationUnitFile(file)))))),
                ex => @this.agentOptions.logger.Warning(ex, "{agent:l} stopped watching {path}", @this.agentDescriptor, scope.Path.Name));
    }

    // ModuleCompletion: once every module has completed, the workspace has; a module that failed fails it.
    internal sealed class ModuleCompletionDeferredBody(WorkspaceAgent @this) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Example: with 3 modules, the first two messages return at once (1 &lt; 3, 2 &lt; 3), and
        /// only the third (3 == 3) goes on to check and complete.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            // Counted by their messages: a module completes after its files are posted, but maybe before another module's message is handled.
            if (++@this.modulesCompleted < @this.modules.Length)
                return Builder.Zero();
            // A module that did not succeed fails the workspace with its inner exception. A
            // cancelled module has no exception, so an OperationCanceledException naming it is
            // thrown instead.
            if (@this.modules.FirstOrDefault(m => !m.Completion.IsCompletedSuccessfully) is { } failed)
                throw failed.Completion.Exception?.InnerException ?? new OperationCanceledException($"{failed.Descriptor} was stopped");
            // The workspace completes only after the fileUpdated Cycle workflow finishes. The file
            // count logged is the size of fileMap at that point.
            return Builder.Bind(@this.fileUpdated.Cycle, FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ =>
            {
                @this.agentOptions.logger.Information("{agent:l} loaded {files} files of {modules} modules", @this.agentDescriptor, @this.fileMap.Count, @this.modules.Length);
                @this.completion.TrySetResult(null);
                return Builder.Zero();
            }));
        }
    }

    internal sealed class ModuleCompletedErrorHandler(WorkspaceAgent @this, FSharpAsync<Unit> stopDependentModules, IWorkspaceModuleAgent completedModuleAgent, Activity handleModuleCompletedSpan)
        : FSharpFunc<Exception, FSharpOption<FSharpAsync<Unit>>>
    {
        /// <summary>
        /// Always returns Some, so the exception is handled here. Dependent modules are stopped
        /// first, and both workspace tasks fault only after that stop finishes.
        /// </summary>
        public override FSharpOption<FSharpAsync<Unit>> Invoke(Exception ex)
        {
            OpenTelemetryExtensions.RecordException(handleModuleCompletedSpan, ex);
            ILoggerExtensions.LogError(@this.agentOptions.logger, ex, "{agent:l} module {module:l} failed; the other modules are stopped", new object[] { @this.agentDescriptor, completedModuleAgent.Descriptor });
            return FSharpOption<FSharpAsync<Unit>>.Some(Builder.Bind(stopDependentModules, FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ =>
            {
                @this.fileTally.TrySetException(ex);
                @this.completion.TrySetException(ex);
                return Builder.Zero();
            })));
        }
    }

    // Stop: stops the modules' agents, then the workspace's.
    internal sealed class StopAndReplyWorkflow(WorkspaceAgent @this, FSharpAsync<Unit> stopDependentModules, ReplyChannel replyChannel) : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        /// <summary>
        /// The reply goes through AsyncReply.DoAsync around the stop. The state becomes Stopped and
        /// both tasks are cancelled only after dependent modules have stopped; TrySetCanceled
        /// leaves a task that has already ended as it is.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Activity _) => AsyncReply.DoAsync(replyChannel, Builder.Bind(stopDependentModules, FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ =>
        {
            @this.state = WorkspaceAgentState.Stopped;
            @this.fileTally.TrySetCanceled();
            @this.completion.TrySetCanceled();
            @this.agentOptions.logger.Information("{agent:l} stopped", @this.agentDescriptor);
            return Builder.Zero();
        })));
    }
}

// The start, stop, dispose and mailbox of a package module's agent: the package's stored files, parsed like a workspace module's.
internal static class WorkspaceAgentSupport
{
    static FSharpAsyncBuilder Builder => ExtraTopLevelOperators.DefaultAsyncBuilder;

    /// <summary>
    /// Initial and Started keep the mailbox loop running and let Stop send its message; any other
    /// state does neither.
    /// </summary>
    static bool IsActive(WorkspacePackageCacheModuleAgent agent) => agent.state.IsInitial || agent.state.IsStarted;

    internal sealed class StartCallback(WorkspacePackageCacheModuleAgent agent) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            // usage.Guard runs on every call, even after the agent has left Initial.
            agent.usage.Guard(FSharpOption<string>.Some(agent.agentDescriptor));
            // Only an agent still in Initial posts Start and waits for its reply; any later call
            // does nothing.
            return agent.state.IsInitial
                ? MailboxProcessorExtensions.ConfigurablePostAndAsyncReply(agent.agent, FuncConvert.FromFunc<ReplyChannel, WorkspaceSourceModuleAgentMessage>(WorkspaceSourceModuleAgentMessage.NewStart), null)
                : Builder.Zero();
        }
    }

    internal sealed class StopCallback(WorkspacePackageCacheModuleAgent agent) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// An inactive agent is not sent Stop; the completion task goes to StopUnlessEnded together
        /// with the Stop message.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _) => IsActive(agent)
            ? AgentLoops.StopUnlessEnded(agent.agent, FuncConvert.FromFunc<ReplyChannel, WorkspaceSourceModuleAgentMessage>(WorkspaceSourceModuleAgentMessage.NewStop), agent.completion.Task)
            : Builder.Zero();
    }

    internal sealed class DisposeCallback(WorkspacePackageCacheModuleAgent agent) : FSharpFunc<Unit, Task>
    {
        /// <summary>
        /// ContinueWith runs however the stop ends, so fileUpdated is stopped even after a failed
        /// stop. Unwrap makes the returned task wait for that second stop.
        /// </summary>
        public override Task Invoke(Unit _) => FSharpAsync.StartAsTask(new StopCallback(agent).Invoke(null), null, null).ContinueWith(_ => agent.fileUpdated.StopAsync().AsTask()).Unwrap();
    }

    internal sealed class MailboxBody(WorkspacePackageCacheModuleAgent agent) : FSharpFunc<FSharpMailboxProcessor<WorkspaceSourceModuleAgentMessage>, FSharpAsync<Unit>>
    {
        /// <summary>
        /// The loop ends once Complete, HandleStop or a start error moves the state out of Initial
        /// and Started.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(FSharpMailboxProcessor<WorkspaceSourceModuleAgentMessage> inbox) =>
            AgentLoops.Run(inbox, FuncConvert.FromFunc(() => IsActive(agent)), FuncConvert.FromFunc<WorkspaceSourceModuleAgentMessage, FSharpAsync<Unit>>(msg =>
            {
                // A message the current state cannot take is logged, then answered through
                // ReplyDroppedMessage instead of being handled.
                var canProcessMessage = agent.state.CanProcess(msg);
                msg.Descriptor.LogTo(agent.options.logger, agent.agentDescriptor, canProcessMessage);
                if (!canProcessMessage)
                {
                    msg.ReplyDroppedMessage();
                    return Builder.Zero();
                }
                // Delay puts the building of Start's workflow inside TryWith as well, so a throw
                // there also reaches HandleStartError. Any message that is neither Start nor a
                // parse result is taken to be Stop.
                return msg switch
                {
                    WorkspaceSourceModuleAgentMessage.Start start => Builder.TryWith(Builder.Delay(FuncConvert.FromFunc(() => HandleStart(start.Item))), FuncConvert.FromFunc<Exception, FSharpAsync<Unit>>(HandleStartError)),
                    WorkspaceSourceModuleAgentMessage.CompilationUnitParseResult parsed => HandleCompilationUnitParseResult(parsed.Item),
                    _ => HandleStop(((WorkspaceSourceModuleAgentMessage.Stop)msg).Item)
                };
            }));

        // The stored package's manifest and compilation units: its sources when it holds them, else its symbol files.
        FSharpAsync<Unit> HandleStart(ReplyChannel replyChannel)
        {
            // The starter is answered at once; the loading below happens after its
            // PostAndAsyncReply has returned.
            replyChannel.Reply(FSharpResult<Unit, Exception>.NewOk(null));
            // Nothing is listed until the package agent's Completion finishes; the PackageCommit
            // it yields is not used.
            return Builder.Bind(FSharpAsync.AwaitTask(agent.options.packageAgent.Completion), FuncConvert.FromFunc<PackageCommit, FSharpAsync<Unit>>(commit =>
            {
                var provider = agent.options.packageAgent.FileProvider;
                var directory = agent.options.packageAgent.LocalPath;
                var resolution = agent.options.moduleSource.resolution.Item;
                // The manifest is reported first, carrying the module already resolved instead of
                // a parse of the file.
                var moduleFile = WorkspaceFile.NewModuleFile(new ModuleFile(Vallavan.FileSystem.IFileProviderExtensions.GetFile(provider, directory.Combine("NavxManifest.xml")),
                    FSharpResult<Module, Exception>.NewOk(resolution.module)));
                // Files are prepended, so the list holds the newest first.
                agent.files = FSharpList<WorkspaceFile>.Cons(moduleFile, agent.files);
                agent.progress = agent.progress.Increment;
                agent.fileUpdated.Trigger(moduleFile, null);
                // Only files are kept, found at any depth under the package directory.
                var listed = provider.List(directory, PathRecursionDepth.Bottom).Where(n => n.IsFile).ToList();
                List<FilePath> Find(FilePathPattern pattern) => listed.Where(n => n.Matches(pattern)).Select(n => n.Path).ToList();
                var units = Find(WorkspaceFilePatterns.CompilationUnitFilePathPattern);
                // Fallback order: compilation-unit sources, then .prism-symbol files, then files
                // named SymbolReference.json. The first kind found is used alone.
                if (units.Count == 0) units = Find(FilePathPattern.HasExtension(".prism-symbol"));
                if (units.Count == 0) units = Find(FilePathPattern.HasLastName("SymbolReference.json", null));
                // The count includes the manifest: 4 units give a tally and a progress total of 5.
                var fileCount = (uint)(units.Count + 1);
                agent.progress = new ProgressIndex(agent.progress.Index, FSharpValueOption<uint>.NewValueSome(fileCount));
                // Set once here, on the single Start this agent can handle while in Initial.
                agent.fileTally.SetResult(fileCount);
                // Translation metadata for all languages loads in the background. Its task is
                // awaited before completing, both when there are no units and after the last parse
                // result.
                agent.translationsTask = FSharpAsync.StartAsTask(Builder.Bind(global::FSharp.Control.AsyncSeq.toListAsync(WorkspaceTranslationScanner.loadTranslationFilesFromModuleAgentAsync(
                        agent, WorkspaceTranslationScanner.LoadKind.Metadata, AcceptedLanguages.All, AcceptedLanguages.All, null, agent.options.logger)),
                    FuncConvert.FromFunc<FSharpList<TranslationFileMetadata>, FSharpAsync<Unit>>(loaded => { agent.translations = [.. loaded]; return Builder.Zero(); })), null, null);
                // Started is set only after the units are listed and the tally is known.
                agent.state = WorkspaceSourceModuleAgentState.Started;
                agent.options.logger.Information("{agent:l} started with {count} compilation units of package {path}", agent.agentDescriptor, units.Count, directory.Name);
                // With no units there will be no parse results, so completion waits only for the
                // translations.
                if (units.Count == 0)
                    return Builder.Bind(FSharpAsync.AwaitTask(agent.translationsTask), FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ => Complete()));
                IWorkspaceModuleAgent self = agent;
                // Each parse result returns through the agent's CompilationUnitParseResult,
                // reached by casting to the interface. This handler does not wait for any parse to
                // finish.
                foreach (var unit in units)
                    agent.options.parser.Parse(new CompilationUnitParseRequest(provider, unit, agent.moduleId, resolution.module.property28, FuncConvert.FromAction<CompilationUnitFile>(self.CompilationUnitParseResult)));
                return Builder.Zero();
            }));
        }

        /// <summary>
        /// The state becomes Error and both tasks fault only after the fileUpdated Cycle workflow
        /// finishes.
        /// </summary>
        FSharpAsync<Unit> HandleStartError(Exception ex) => Builder.Bind(agent.fileUpdated.Cycle, FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ =>
        {
            agent.state = WorkspaceSourceModuleAgentState.NewError(ex);
            ILoggerExtensions.LogError(agent.options.logger, ex, "{agent:l} start error.", new object[] { agent.agentDescriptor });
            agent.fileTally.TrySetException(ex);
            agent.completion.TrySetException(ex);
            return Builder.Zero();
        }));

        FSharpAsync<Unit> HandleCompilationUnitParseResult(CompilationUnitFile file)
        {
            var workspaceFile = WorkspaceFile.NewCompilationUnitFile(file);
            // When compilation-unit files are not kept, the MapCompilationUnitFile form is stored,
            // but subscribers still get the full file.
            agent.files = FSharpList<WorkspaceFile>.Cons(agent.options.keepCompilationUnitFiles ? workspaceFile : WorkspaceFileExtensions.MapCompilationUnitFile(workspaceFile), agent.files);
            agent.progress = agent.progress.Increment;
            agent.fileUpdated.Trigger(workspaceFile, null);
            // After the last expected file, completion waits for the fileUpdated Cycle and then
            // the translations task.
            return agent.progress.HasCompleted
                ? Builder.Bind(agent.fileUpdated.Cycle, FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ =>
                    Builder.Bind(FSharpAsync.AwaitTask(agent.translationsTask), FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ => Complete()))))
                : Builder.Zero();
        }

        /// <summary>
        /// Reached from HandleStart when there are no units, or from the parse result that
        /// completes progress.
        /// </summary>
        FSharpAsync<Unit> Complete()
        {
            agent.state = WorkspaceSourceModuleAgentState.Completed;
            agent.completion.TrySetResult(null);
            return Builder.Zero();
        }

        /// <summary>
        /// Both tasks are cancelled before the state becomes Completed, and TrySet leaves a task
        /// that has already ended as it is. The reply is sent last, so the stopper resumes only
        /// after all of this.
        /// </summary>
        FSharpAsync<Unit> HandleStop(ReplyChannel replyChannel)
        {
            agent.fileTally.TrySetCanceled();
            agent.completion.TrySetCanceled();
            agent.state = WorkspaceSourceModuleAgentState.Completed;
            agent.options.logger.Information("{agent:l} stopped.", agent.agentDescriptor);
            replyChannel.Reply(FSharpResult<Unit, Exception>.NewOk(null));
            return Builder.Zero();
        }
    }
}
