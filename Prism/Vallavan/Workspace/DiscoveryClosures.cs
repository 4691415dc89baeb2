/*
 * Holds the discovery agent's message handlers and helpers, each written as a class that carries
 * what it needs: the agent, the cancellation Lazy, the inbox, the path map and the blocks. Start
 * lists the app.json files and the package files of the folders their settings name, feeds both
 * blocks, completes them, and once both blocks finish posts either ProcessDependencies or
 * CriticalDataflowError. The blocks run the module and package readers synchronously on their own
 * threads, and DiscoveryHandler records each discovery. ProcessDependenciesBody requires every
 * workspace module, resolves required references again and again until a pass resolves nothing,
 * logs what stays unresolved, raises ModuleResolutionCompleted and completes the agent. Stop
 * forces cancellation, moves the state to Stopped and cancels the completion.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Workspace;

namespace Support
{

// The discovery agent's closures that the surviving files call but do not hold, and the constructors of those they hold.
internal static partial class AgentOperations
{
    /// <summary>
    /// A shorthand for the default F# async builder, used by every handler here.
    /// </summary>
    static FSharpAsyncBuilder Builder => ExtraTopLevelOperators.DefaultAsyncBuilder;

    /// Whether the module resolved for the reference, if any, meets the constraint.
    internal static bool SatisfiesVersionConstraint(WorkspaceDiscoveryAgent @this, ModuleRef moduleRef, VersionConstraint versionConstraint) =>
        @this.requiredModules.TryFind(moduleRef) is not { } status || status.Value.resolution.IsNone || Satisfies(versionConstraint, status.Value.resolution.Item.version);

    internal static bool Satisfies(VersionConstraint versionConstraint, global::System.Version version) =>
        versionConstraint.IsExact ? version == versionConstraint.item : version >= versionConstraint.item;

    // The mailbox's loop: receive a message and handle it until the agent is stopped.
    internal sealed partial class ProcessLoopState
    {
        /// <summary>
        /// Carries the captures of the mailbox body into the loop.
        /// </summary>
        internal ProcessLoopState(WorkspaceDiscoveryAgent @this, CancellationTokenSource cts, Lazy<Unit> cancelCts, IEqualityComparer<FilePath> keyComparer,
            FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox, Dictionary<FilePath, WorkspaceDiscovery> discoveryMap,
            ActionBlock<Tuple<FilePath, FSharpList<PackagePathSettingResolution>>> processModuleBlock, ActionBlock<Tuple<FilePath, PackagePathSettingResolution>> processPackageBlock) =>
            (this.@this, this.cts, this.cancelCts, this.keyComparer, this.inbox, this.discoveryMap, this.processModuleBlock, this.processPackageBlock) =
            (@this, cts, cancelCts, keyComparer, inbox, discoveryMap, processModuleBlock, processPackageBlock);

        /// <summary>
        /// The stop test runs through the predicate, so the loop ends once a handler has set the
        /// state to Stopped.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _) => AgentLoops.Run(inbox, FuncConvert.FromFunc(() => !@this.state.IsStopped),
            new MessageLoopHandler(@this, cts, cancelCts, keyComparer, inbox, discoveryMap, processModuleBlock, processPackageBlock));
    }

    internal sealed partial class MessageLoopHandler
    {
        internal MessageLoopHandler(WorkspaceDiscoveryAgent @this, CancellationTokenSource cts, Lazy<Unit> cancelCts, IEqualityComparer<FilePath> keyComparer,
            FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox, Dictionary<FilePath, WorkspaceDiscovery> discoveryMap,
            ActionBlock<Tuple<FilePath, FSharpList<PackagePathSettingResolution>>> processModuleBlock, ActionBlock<Tuple<FilePath, PackagePathSettingResolution>> processPackageBlock) =>
            (this.@this, this.cts, this.cancelCts, this.keyComparer, this.inbox, this.discoveryMap, this.processModuleBlock, this.processPackageBlock) =
            (@this, cts, cancelCts, keyComparer, inbox, discoveryMap, processModuleBlock, processPackageBlock);
    }

    internal sealed partial class HandleMessageStep
    {
        /// <summary>
        /// Built for each received message; it carries that message along with the loop's captures.
        /// </summary>
        internal HandleMessageStep(WorkspaceDiscoveryAgent @this, CancellationTokenSource cts, Lazy<Unit> cancelCts, IEqualityComparer<FilePath> keyComparer,
            FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox, Dictionary<FilePath, WorkspaceDiscovery> discoveryMap,
            ActionBlock<Tuple<FilePath, FSharpList<PackagePathSettingResolution>>> processModuleBlock, ActionBlock<Tuple<FilePath, PackagePathSettingResolution>> processPackageBlock,
            WorkspaceDiscoveryAgentMessage msg) =>
            (this.@this, this.cts, this.cancelCts, this.keyComparer, this.inbox, this.discoveryMap, this.processModuleBlock, this.processPackageBlock, this.msg) =
            (@this, cts, cancelCts, keyComparer, inbox, discoveryMap, processModuleBlock, processPackageBlock, msg);
    }

    // Start: lists the workspace's app.json files and the package files of the folders their settings name, and hands them to the dataflow;
    // once both blocks are done the dependencies are processed.
    internal sealed class StartHandler(WorkspaceDiscoveryAgent @this, CancellationTokenSource cts, Lazy<Unit> cancelCts, IEqualityComparer<FilePath> keyComparer,
        FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox, ActionBlock<Tuple<FilePath, FSharpList<PackagePathSettingResolution>>> processModuleBlock,
        ActionBlock<Tuple<FilePath, PackagePathSettingResolution>> processPackageBlock, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> startReply)
        : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Any exception thrown while listing or posting is handed to HandleDiscoveryFailureAsync
        /// with this message's span.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Activity handleStartSpan) => Builder.TryWith(Builder.Delay(FuncConvert.FromFunc(() =>
        {
            // Replies before the walk, so StartAsync returns as soon as discovery begins; a later
            // failure shows up in the completion, not in this reply.
            startReply.Reply(FSharpResult<Unit, Exception>.NewOk(null));
            // The new state lets the internal messages through CanProcess; while the state is
            // Initial they would be refused.
            TransitionState(@this, WorkspaceDiscoveryAgentState.StartedDiscovery);
            var provider = @this.Context.FileProvider;
            // Package files seen so far. Two app.json files that name the same folder still post
            // each package once.
            var packages = new HashSet<FilePath>(keyComparer);
            // Each package folder is scanned only once, even when several settings name it.
            var packageFolders = new HashSet<FilePath>(keyComparer);
            // A list, so the files can be counted for the log line and walked only once.
            var modules = Vallavan.FileSystem.IFileProviderExtensions.FindFiles(provider, @this.Context.SearchPath, PathRecursionDepth.Bottom, WorkspaceFilePatterns.ModuleFilePathPattern).ToList();
            foreach (var appJson in modules)
            {
                var settingResolution = @this.Context.PackagePathResolver.Invoke(appJson);
                // Posted before the folders are scanned, so the module block can start parsing
                // while packages are still being listed.
                processModuleBlock.Post(Tuple.Create(appJson, settingResolution));
                foreach (var packageFolder in settingResolution)
                    if (provider.Exists(FileName.NewDirectory(packageFolder.path)) && packageFolders.Add(packageFolder.path))
                        foreach (var package in Vallavan.FileSystem.IFileProviderExtensions.FindFiles(provider, packageFolder.path, PathRecursionDepth.Bottom, WorkspaceFilePatterns.PackageFilePathPattern))
                            if (packages.Add(package))
                                processPackageBlock.Post(Tuple.Create(package, packageFolder));
            }
            // The package count is that of distinct files, after duplicates were skipped.
            @this.Context.Logger.Information("{agent:l} discovering {modules} modules and {packages} packages", @this.agentDescriptor, modules.Count, packages.Count);
            // Completing both blocks means they finish their queued items and take no more; until
            // then their Completion tasks never end.
            processModuleBlock.Complete();
            processPackageBlock.Complete();
            // The continuation runs on the default scheduler, outside the mailbox, and only posts
            // a message, so the outcome is handled inside the mailbox.
            Task.WhenAll(processModuleBlock.Completion, processPackageBlock.Completion).ContinueWith(done =>
            {
                // WhenAll gathers the faults of both blocks; the first inner exception of the
                // flattened fault is reported. When the blocks were cancelled by Stop nothing is
                // posted, since Stop has already been handled.
                if (done.IsFaulted)
                    inbox.Post(WorkspaceDiscoveryAgentMessage.NewCriticalDataflowError(done.Exception.Flatten().InnerException));
                else if (!done.IsCanceled)
                    inbox.Post(WorkspaceDiscoveryAgentMessage.ProcessDependencies);
            }, TaskScheduler.Default);
            // Returns without waiting for the blocks, which leaves the mailbox free to receive
            // OnDiscovery messages while the files are read.
            return Builder.Zero();
        })), FuncConvert.FromFunc<Exception, FSharpAsync<Unit>>(ex => HandleDiscoveryFailureAsync(@this, cancelCts, handleStartSpan, ex)));
    }

    internal sealed class CriticalErrorHandler(WorkspaceDiscoveryAgent @this, Exception error) : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Fails discovery with the dataflow's exception, through the same cancellation Lazy that
        /// Stop forces.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Activity span) => HandleDiscoveryFailureAsync(@this, @this.cancelCts, span, error);
    }

    // OnDiscovery: keeps the discovery and tells the subscribers.
    internal sealed class DiscoveryHandler(WorkspaceDiscoveryAgent @this, Dictionary<FilePath, WorkspaceDiscovery> discoveryMap, FilePath path, WorkspaceDiscovery discovery)
        : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Activity _)
        {
            // The dataflow threads lock this map too; a second discovery for the same path
            // replaces the first.
            lock (discoveryMap)
                discoveryMap[path] = discovery;
            // A new list, newest first; the new reference also makes getSortedDiscoveries rebuild
            // its cache.
            @this.discoveries = FSharpList<WorkspaceDiscovery>.Cons(discovery, @this.discoveries);
            @this.Context.Logger.Debug("{agent:l} discovered {discovery:l}", @this.agentDescriptor, discovery.Descriptor);
            // Subscribers are told of each discovery as it is recorded.
            return @this.onDiscovery.TriggerAsync(discovery, null);
        }
    }

    // Stop: cancels the dataflow; a discovery that had not completed is cancelled.
    internal sealed class StopHandler(WorkspaceDiscoveryAgent @this, Lazy<Unit> cancelCts, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> stopReply) : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Activity handleStopSpan) => AsyncReply.DoAsync(stopReply, Builder.Delay(FuncConvert.FromFunc(() =>
        {
            // Forcing the Lazy cancels the dataflow once; if a failure already forced it, nothing
            // runs again.
            _ = cancelCts.Value;
            // Stopped ends the loop, and from then on CanProcess lets only Stop through.
            TransitionState(@this, WorkspaceDiscoveryAgentState.Stopped);
            // TrySetCanceled does nothing if resolution has already completed the task.
            @this.completion.TrySetCanceled();
            // The Stopped event tells subscribers that no more discoveries will come.
            return @this.onDiscovery.TriggerAsync(WorkspaceDiscovery.Stopped, null);
        })));
    }

    internal sealed partial class TriggerModuleDiscovery
    {
        internal TriggerModuleDiscovery(WorkspaceDiscoveryAgent @this, Lazy<Unit> cancelCts, Dictionary<FilePath, WorkspaceDiscovery> discoveryMap) =>
            (this.@this, this.cancelCts, this.discoveryMap) = (@this, cancelCts, discoveryMap);
    }

    internal sealed partial class ProcessDependenciesStep
    {
        internal ProcessDependenciesStep(WorkspaceDiscoveryAgent @this, Lazy<Unit> cancelCts, Dictionary<FilePath, WorkspaceDiscovery> discoveryMap, Activity handleProcessDependenciesSpan) =>
            (this.@this, this.cancelCts, this.discoveryMap, this.handleProcessDependenciesSpan) = (@this, cancelCts, discoveryMap, handleProcessDependenciesSpan);
    }

    internal sealed partial class ProcessDependenciesTryWith
    {
        internal ProcessDependenciesTryWith(WorkspaceDiscoveryAgent @this, Lazy<Unit> cancelCts, Activity handleProcessDependenciesSpan, Lazy<Unit> createCausalChain,
            Lazy<Unit> determineUsedDiscoveries, FSharpAsync<Unit> computation) =>
            (this.@this, this.cancelCts, this.handleProcessDependenciesSpan, this.createCausalChain, this.determineUsedDiscoveries, this.computation) =
            (@this, cancelCts, handleProcessDependenciesSpan, createCausalChain, determineUsedDiscoveries, computation);
    }

    internal sealed partial class ProcessDependenciesExceptionFilter
    {
        internal ProcessDependenciesExceptionFilter(WorkspaceDiscoveryAgent @this, Lazy<Unit> cancelCts, Activity handleProcessDependenciesSpan, Lazy<Unit> createCausalChain, Lazy<Unit> determineUsedDiscoveries) =>
            (this.@this, this.cancelCts, this.handleProcessDependenciesSpan, this.createCausalChain, this.determineUsedDiscoveries) =
            (@this, cancelCts, handleProcessDependenciesSpan, createCausalChain, determineUsedDiscoveries);
    }

    internal sealed partial class ResolutionErrorHandler
    {
        internal ResolutionErrorHandler(WorkspaceDiscoveryAgent @this, Lazy<Unit> cancelCts, Lazy<Unit> createCausalChain, Lazy<Unit> determineUsedDiscoveries, Exception error, WorkspaceDiscoveryAgent this0) =>
            (this.@this, this.cancelCts, this.createCausalChain, this.determineUsedDiscoveries, this.Error, this.this0) = (@this, cancelCts, createCausalChain, determineUsedDiscoveries, error, this0);
    }

    // Logs, once, which modules were required and why (their constraints), and which discoveries resolved them.
    internal sealed class LazyCancelCheck(WorkspaceDiscoveryAgent @this) : FSharpFunc<Unit, Unit>
    {
        /// <summary>
        /// Logs the agent's state, through LogAgentState, to the context's logger.
        /// </summary>
        public override Unit Invoke(Unit _)
        {
            IWorkspaceDiscoveryAgentExtensions.LogAgentState(@this, @this.Context.Logger);
            return null;
        }
    }

    // Logs, once, the discoveries that were used by a resolution.
    internal sealed class LazyCausalCheck(WorkspaceDiscoveryAgent @this) : FSharpFunc<Unit, Unit>
    {
        public override Unit Invoke(Unit _)
        {
            // One Debug line per resolved reference; two references resolved to the same module
            // each log it.
            foreach (var used in @this.requiredModules.Where(m => m.Value.resolution.IsSome).Select(m => m.Value.resolution.Item))
                @this.Context.Logger.Debug("{agent:l} resolved {module} from {path}", @this.agentDescriptor, used.module.ToString(), used.path.Name);
            // Returns unit; the logging above is the only thing this does.
            return null;
        }
    }

    internal sealed class CausalChainDelay(Lazy<Unit> createCausalChain, Lazy<Unit> determineUsedDiscoveries, WorkspaceDiscoveryAgent this0) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            // Forcing both Lazy values here and in ProcessDependenciesBody still logs each only
            // once.
            _ = createCausalChain.Value;
            _ = determineUsedDiscoveries.Value;
            return Builder.Zero();
        }
    }

    internal sealed class ResolutionErrorAsync(WorkspaceDiscoveryAgent this0, Activity exceptionHandlerSpan, FSharpAsync<Unit> computation) : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        /// <summary>
        /// An exception thrown inside the error handler's own computation is not lost: it goes to
        /// HandleErrorHandlerFailureAsync with the handler's span.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => AsyncPrimitives.TryWith(ctxt, computation,
            FuncConvert.FromFunc<Exception, FSharpOption<FSharpAsync<Unit>>>(ex => FSharpOption<FSharpAsync<Unit>>.Some(HandleErrorHandlerFailureAsync(this0, exceptionHandlerSpan, ex))));
    }

    // After a resolution error the discovery ends: it completes with the error.
    internal sealed class ResolutionErrorRecovery(WorkspaceDiscoveryAgent @this, Lazy<Unit> cancelCts, Exception error, WorkspaceDiscoveryAgent this0) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Passes no span, so the failure is handled without a span.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _) => HandleDiscoveryFailureAsync(@this, cancelCts, null, error);
    }

    internal sealed class ResolutionErrorContinuation(FSharpAsync<Unit> computation2) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Ignores its unit argument and hands back the second computation, so that Bind runs it
        /// after the first.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _) => computation2;
    }

    internal sealed class ResolutionErrorBind(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2) : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        /// <summary>
        /// Runs computation1 and then part2 with its result.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => AsyncPrimitives.Bind(ctxt, computation1, part2);
    }

    // ProcessDependencies: requires every workspace module at its own version, then resolves the required modules against the discoveries, best first,
    // and requires what each resolved module depends on, until nothing more resolves. What stays unresolved is reported.
    internal sealed class ProcessDependenciesBody(WorkspaceDiscoveryAgent @this, Lazy<Unit> cancelCts, Dictionary<FilePath, WorkspaceDiscovery> discoveryMap,
        Activity handleProcessDependenciesSpan, Lazy<Unit> createCausalChain, Lazy<Unit> determineUsedDiscoveries) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// A reference with no entry starts from Empty. Every call builds a new map and assigns it,
        /// so readers see whole snapshots.
        /// </summary>
        void Update(ModuleRef moduleRef, FSharpFunc<RequiredModuleStatus, RequiredModuleStatus> change) =>
            @this.requiredModules = @this.requiredModules.Add(moduleRef, change.Invoke(@this.requiredModules.TryFind(moduleRef)?.Value ?? RequiredModuleStatus.Empty));

        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            var logger = @this.Context.Logger;
            List<WorkspaceDiscovery> projects;
            // A snapshot under the lock, since dataflow threads may still write the map; only
            // workspace modules whose app.json gave a module are kept.
            lock (discoveryMap)
                projects = discoveryMap.Values.Where(d => d.IsWorkspaceModule && d.TryGetModule is not null).ToList();
            // A module id shared by several workspace modules is logged as an error with their
            // file names. None of them is dropped, so that id gets a constraint from each one.
            foreach (var duplicate in projects.GroupBy(d => d.TryGetModule.Value.id).Where(g => g.Count() > 1))
                logger.Error("{agent:l} found the module id {id} in more than one module: {paths}", @this.agentDescriptor, duplicate.Key,
                    duplicate.Select(d => d.Path.Value.Name).ToArray());
            foreach (var project in projects)
            {
                var module = project.TryGetModule.Value;
                var moduleRef = ModuleRef.NewModuleId(module.id);
                // Each workspace module becomes required through a constraint built from its own
                // app.json.
                Update(moduleRef, new AddTraceableConstraintStep(TraceableVersionConstraint.FromIntrinsic(project.Path.Value, module), moduleRef));
            }

            // Repeats until a whole pass resolves nothing. Each resolution can add new required
            // references, and those are tried in the next pass.
            for (var resolvedAny = true; resolvedAny;)
            {
                resolvedAny = false;
                // A snapshot, because Resolve replaces the map during the pass. The F# map
                // enumerates in key order, so references are tried in ModuleRef order, and an
                // entry once resolved is never tried again.
                foreach (var required in @this.requiredModules.Where(m => m.Value.resolution.IsNone).ToList())
                    if (FindResolvedModule(@this, required.Value, required.Key, null) is { } resolved)
                    {
                        Resolve(resolved.Value);
                        resolvedAny = true;
                    }
            }

            foreach (var unresolved in @this.requiredModules.Where(m => m.Value.resolution.IsNone))
            {
                // Resolve combines all the constraints into one; an Error result is logged as
                // conflicting constraints.
                var constraint = unresolved.Value.constraints.Resolve;
                logger.Error("{agent:l} resolution error: no module satisfies {module} {constraint:l}, required by {requiredBy}", @this.agentDescriptor,
                    unresolved.Key.ToString(), constraint.IsOk ? constraint.ResultValue.ToString() : "(conflicting constraints)",
                    unresolved.Value.constraints.Constraints.Select(c => c.SourceModule.ToString()).Distinct().ToArray());
            }
            // Logs the required modules and the discoveries used, once each, after resolution has
            // finished.
            _ = createCausalChain.Value;
            _ = determineUsedDiscoveries.Value;
            @this.Context.Logger.Information("{agent:l} resolved {resolved} of {required} required modules", @this.agentDescriptor,
                @this.requiredModules.Count(m => m.Value.resolution.IsSome), @this.requiredModules.Count);
            // Subscribers get ModuleResolutionCompleted before the completion is set, so the event
            // is raised before awaiters of Completion continue.
            return Builder.Bind(@this.onDiscovery.TriggerAsync(WorkspaceDiscovery.ModuleResolutionCompleted, null), FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ =>
            {
                // Does nothing if Stop has already cancelled the completion.
                @this.completion.TrySetResult(null);
                return Builder.Zero();
            }));
        }

        // The module is resolved; what it depends on, and the Application version its application property names, become required.
        void Resolve(ResolvedModule resolved)
        {
            // The status before this resolution, kept for the Application update below; the F# map
            // indexer throws if the reference has no entry.
            var before = @this.requiredModules[resolved.moduleRef];
            Update(resolved.moduleRef, new AddModuleResolutionStep(resolved));
            // Applies only when an id reference resolved to a Microsoft-published module with the
            // Application name, and ModuleRef.Application is already required but unresolved. That
            // reference is then updated from this resolution, given the status before and after.
            if (resolved.moduleRef.IsModuleId && ModuleExtensions.IsMicrosoftPublisher(resolved.module) && ModuleExtensions.IsApplicationName(resolved.module)
                && @this.requiredModules.TryFind(ModuleRef.Application) is { Value.resolution.IsNone: true })
                Update(ModuleRef.Application, new ApplyResolutionUpdate(before, @this.requiredModules[resolved.moduleRef], resolved));
            // Dependencies without a version constraint add no requirement.
            foreach (var dependency in resolved.module.dependencies.Where(d => ModuleExtensions.GetDependencyVersionConstraint(d) is not null))
            {
                var dependencyRef = ModuleRef.NewModuleId(dependency.moduleId);
                // The constraint is traced to the resolved module's path and source, so an error
                // can name which module asked for it.
                Update(dependencyRef, new AddTraceableConstraintStep(TraceableVersionConstraint.FromDependency(resolved.path, resolved.module, dependency, resolved.source), dependencyRef));
            }
            // A module whose application property gives a minimum version puts that constraint on
            // ModuleRef.Application.
            if (ModuleExtensions.GetMinimumVersionConstraint(resolved.module) is { } application)
                Update(ModuleRef.Application, new AddApplicationModuleStep(application.Value, resolved.module));
        }
    }

    // A discovery that offers the required module in a version its constraints allow, whose own requirements still hold.
    internal sealed class ResolvedModulePicker(WorkspaceDiscoveryAgent @this, RequiredModuleStatus requiredModuleStatus, ModuleRef requiredModuleRef, WorkspaceDiscoveryAgent this0)
        : FSharpFunc<WorkspaceDiscovery, FSharpOption<ResolvedModule>>
    {
        public override FSharpOption<ResolvedModule> Invoke(WorkspaceDiscovery discovery)
        {
            var module = discovery.TryGetModule.Value;
            // One combined constraint; when the constraints conflict no candidate can pass.
            var constraint = requiredModuleStatus.constraints.Resolve;
            // Rejects a discovery of another module, one whose version does not parse, any
            // candidate when the constraints conflict, a version outside the constraint, and a
            // module IsCandidateCompatible refuses.
            if (!ModuleExtensions.MatchesModuleRef(module, requiredModuleRef) || Modules.TryParseVersion(module.version) is not { } version
                || constraint.IsError || !Satisfies(constraint.ResultValue, version.Value) || !IsCandidateCompatible(@this, module))
                return null;
            var source = discovery.IsWorkspaceModule ? ModuleSource.Workspace : ModuleSource.Package;
            var check = new DependencySatisfiabilityCheck { moduleDefinition = module, source = source, @this = @this };
            // A single constrained dependency that fails the check rejects the whole candidate.
            if (!module.dependencies.Where(d => ModuleExtensions.GetDependencyVersionConstraint(d) is not null).All(check.Invoke))
                return null;
            // Item3 of either case is the timestamp; a discovery of any other case would fail the
            // cast.
            var timestamp = discovery is WorkspaceDiscovery.WorkspaceModule w ? w.Item3 : ((WorkspaceDiscovery.PackageModule)discovery).Item3;
            // Records the discovery's place in discovery order, and as its trail the distinct ids
            // of the modules whose constraints required it.
            return FSharpOption<ResolvedModule>.Some(new ResolvedModule(this0.indexOfDiscovery(discovery), discovery.Path.Value, source, version.Value,
                module, requiredModuleStatus.constraints, ListModule.OfSeq(requiredModuleStatus.constraints.Constraints.Select(c => ModuleRef.NewModuleId(c.SourceModule.id)).Distinct()),
                timestamp, discovery, requiredModuleRef));
        }
    }

    // The resolved modules, once discovery has completed, each once.
    internal sealed class ResolvedModulesSequence(WorkspaceDiscoveryAgent @this, WorkspaceDiscoveryAgent this0) : FSharpFunc<Unit, global::FSharp.Control.IAsyncEnumerable<ResolvedModule>>
    {
        public override global::FSharp.Control.IAsyncEnumerable<ResolvedModule> Invoke(Unit _) => global::FSharp.Control.AsyncSeqInterop.ofAsyncEnum(Enumerate());

        async IAsyncEnumerable<ResolvedModule> Enumerate()
        {
            // Yields nothing before discovery completes; if Stop cancelled the completion, this
            // await throws and the enumeration fails.
            await this0.completion.Task;
            // Two references resolved to the same file yield it once, from the first in key order.
            foreach (var resolved in this0.requiredModules.Where(m => m.Value.resolution.IsSome).Select(m => m.Value.resolution.Item).DistinctBy(r => r.path))
                yield return resolved;
        }
    }

    // StartAsync: starts the discovery once.
    internal sealed class DiscoveryBody(WorkspaceDiscoveryAgent @this, WorkspaceDiscoveryAgent this0) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            // The usage state is guarded before anything is posted.
            this0.usage.Guard(FSharpOption<string>.Some(this0.agentDescriptor));
            // Only Initial posts Start; afterwards this is a no-op. A second Start that reaches
            // the mailbox after the first has been handled is refused by CanProcess.
            return this0.state.IsInitial
                ? MailboxProcessorExtensions.ConfigurablePostAndAsyncReply(this0.agent, FuncConvert.FromFunc<FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>>, WorkspaceDiscoveryAgentMessage>(WorkspaceDiscoveryAgentMessage.NewStart), null)
                : Builder.Zero();
        }
    }

    // The dependencies a module hands on to the modules that depend on it, when it propagates them.
    internal sealed class DependencyPropagationSequence(Module propagatingModule, WorkspaceDiscoveryAgent @this, object e1, object e2, object e3, object c1, object c2, object c3, int pc, object current)
        : IEnumerable<Tuple<ModuleRef, ModuleDependency>>
    {
        /// <summary>
        /// Without the include flag the module propagates nothing. With it, every dependency is
        /// paired with the propagating module's own id reference.
        /// </summary>
        public IEnumerator<Tuple<ModuleRef, ModuleDependency>> GetEnumerator() => (ModuleExtensions.ResolveIncludeFlag(propagatingModule)
            ? propagatingModule.dependencies.Select(d => Tuple.Create(ModuleRef.NewModuleId(propagatingModule.id), d))
            : []).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    // Every dependency of the resolved modules, with those their dependencies propagate to them.
    internal sealed class DependencyEdgeSequence(WorkspaceDiscoveryAgent @this, WorkspaceDiscoveryAgent this0, object e1, object e2, object c1, int pc, object current)
        : IEnumerable<Tuple<ModuleRef, ModuleDependency>>
    {
        /// <summary>
        /// Yields each direct dependency of a resolved module. For each resolved module with the
        /// dependency's id, it also yields, under the depending module, whatever
        /// PropagateDependencies gives for that module. If A depends on B and the propagation for B
        /// gives B's dependency on C, both (A, B) and (A, C) come out. Propagated entries are not
        /// followed any further.
        /// </summary>
        public IEnumerator<Tuple<ModuleRef, ModuleDependency>> GetEnumerator()
        {
            // Read when enumeration starts, so the edges reflect the map at that time, not when
            // the sequence was built.
            var resolved = this0.requiredModules.Where(m => m.Value.resolution.IsSome).Select(m => m.Value.resolution.Item).ToList();
            foreach (var module in resolved)
                foreach (var dependency in module.module.dependencies)
                {
                    yield return Tuple.Create(module.moduleRef, dependency);
                    foreach (var target in resolved.Where(r => r.module.id == dependency.moduleId))
                        foreach (var propagated in PropagateDependencies(this0, target.module))
                            yield return Tuple.Create(module.moduleRef, propagated.Item2);
                }
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal sealed partial class FetchSourceFile
    {
        internal FetchSourceFile(FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox, FSharpList<PackagePathSettingResolution> settingResolution, FilePath path, long len,
            WorkspaceDiscoveryAgent @this) => (this.inbox, this.settingResolution, this.path, this.len, this.@this) = (inbox, settingResolution, path, len, @this);
    }

    // An app.json file: read and parsed in the dataflow, its discovery posted to the agent.
    internal static void DiscoverWorkspaceModule(WorkspaceDiscoveryAgent @this, CancellationTokenSource cts, Lazy<Unit> cancelCts, FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox,
        Dictionary<FilePath, WorkspaceDiscovery> discoveryMap, FilePath path, FSharpList<PackagePathSettingResolution> settingResolution)
    {
        // The span ends when this method returns.
        using var span = WorkspaceDiscoveryAgent.trace.Info("DiscoverWorkspaceModule");
        var discovery = new FileLengthDiscovery { @this = @this, cancelCts = cancelCts, inbox = inbox, discoveryMap = discoveryMap, path = path, settingResolution = settingResolution, this0 = @this, span = span };
        // Blocks the block's worker thread until the discovery finishes, and holds the map's lock
        // while discovery.Invoke is called. Forcing cancellation cancels the token passed in.
        FSharpAsync.RunSynchronously(Builder.Delay(FuncConvert.FromFunc(() => { lock (discoveryMap) return discovery.Invoke(null); })), null, FSharpOption<CancellationToken>.Some(cts.Token));
    }

    // A package file: its manifest read in the dataflow, its discovery posted to the agent.
    internal static void DiscoverPackage(WorkspaceDiscoveryAgent @this, CancellationTokenSource cts, Lazy<Unit> cancelCts, FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox,
        FilePath path, PackagePathSettingResolution settingResolution)
    {
        // A path that is missing or is not a file gives length -1 and a timestamp of
        // DateTimeOffset.MinValue.
        var file = @this.Context.FileProvider.TryGet(FileName.NewFile(path)) is { Value: Vallavan.FileSystem.FileSystemInfo.File f } ? f.item : null;
        // Blocks the package block's worker thread, cancellable through the dataflow's token.
        FSharpAsync.RunSynchronously(StartPackageDiscoveryAsync(@this, cancelCts, inbox, settingResolution, path, file?.length ?? -1L, file?.lastWriteTime ?? DateTimeOffset.MinValue, null),
            null, FSharpOption<CancellationToken>.Some(cts.Token));
    }

    internal sealed class PackageDiscoveryBody(WorkspaceDiscoveryAgent @this, Lazy<Unit> cancelCts, FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox,
        PackagePathSettingResolution settingResolution, FilePath path, long len, DateTimeOffset timestamp, WorkspaceDiscoveryAgent this0) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Unit _) => Builder.TryWith(Builder.Delay(FuncConvert.FromFunc(() =>
        {
            // The stream is opened here and given to Using below, which disposes it when the
            // handler ends, whether it succeeds or fails.
            var stream = this0.Context.FileProvider.OpenRead(FileName.NewFile(path));
            // The signature is looked for before the manifest is read, and the result is handed to
            // the handler with the stream.
            var signature = Package.findSignature(stream, true);
            return Builder.Using(stream, new PackageStreamHandler { @this = @this, cancelCts = cancelCts, inbox = inbox, settingResolution = settingResolution, path = path, len = len,
                timestamp = timestamp, this0 = this0, signature = signature });
        })), FuncConvert.FromFunc<Exception, FSharpAsync<Unit>>(ex => ReportPackageFailureAsync(@this, cancelCts, inbox, settingResolution, path, len, timestamp, ex)));
    }

    internal sealed partial class PackageStreamHandler
    {
        public override FSharpAsync<Unit> Invoke(Stream packageStream) =>
            Builder.Bind(Package.extractPackageManifestFromStreamAsync(packageStream, AsyncClosures.IgnorePackageStatus.Instance), new ManifestResultHandler
            {
                @this = @this, cancelCts = cancelCts, inbox = inbox, settingResolution = settingResolution, path = path, len = len, timestamp = timestamp, this0 = this0, signature = signature
            });
    }

    /// A module file that could not be read: it is reported, and discovery goes on with the other modules.
    internal static void ReportCriticalError(WorkspaceDiscoveryAgent @this, Lazy<Unit> cancelCts, FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox, Exception error) =>
        @this.Context.Logger.Warning(error, "{agent:l} a module file could not be read; its discovery is reported as failed", @this.agentDescriptor);

    /// A package file that could not be read: discovery goes on, unless it was stopped.
    internal static void HandlePackageException(WorkspaceDiscoveryAgent @this, Lazy<Unit> cancelCts, FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox, Exception error)
    {
        // A cancellation comes from Stop and is not logged; any other exception is logged as a
        // warning by ReportCriticalError.
        if (error is not OperationCanceledException)
            ReportCriticalError(@this, cancelCts, inbox, error);
    }
}
}

namespace Vallavan.Workspace
{
    public static partial class IWorkspaceDiscoveryAgentExtensions
    {
        internal sealed partial class AgentWriter { internal AgentWriter(IWorkspaceDiscoveryAgent @this) => this.@this = @this; }
        internal sealed partial class DiscoveryLogAction { internal DiscoveryLogAction(IWorkspaceDiscoveryAgent @this, ILogCommitter writer) => (this.@this, this.writer) = (@this, writer); }
        internal sealed partial class DiscoveriesWriter { internal DiscoveriesWriter(IWorkspaceDiscoveryAgent @this, ILogCommitter writer) => (this.@this, this.writer) = (@this, writer); }
    }
}
