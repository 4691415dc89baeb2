/*
 * Static helpers and small closure classes support a workspace discovery agent that runs on an F#
 * mailbox processor. The helpers check whether a discovered module fits the version constraints
 * the agent already holds, build async workflows for package processing, discovery and failure
 * handling, and record state changes and errors through the logger and OpenTelemetry events. A
 * failure on a package file becomes an error discovery that is posted back to the same inbox, so
 * the agent's message loop handles it like any other discovery. The FSharpFunc subclasses carry
 * captured values into those workflows and into RequiredModuleStatus updates, and each update
 * returns the status produced by chained Add calls. The static constructor sets the agent's shared
 * trace and resets lastId when AgentOperations is first used.
 */
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Syntax;
using Vallavan.Workspace;

namespace Support;

internal static partial class AgentOperations
{
    /// <summary>
    /// Runs once, before the first use of AgentOperations' static members. It binds the agent's
    /// static trace to the Prism activity source and resets the shared id counter to 0.
    /// </summary>
    static AgentOperations()
    {
        WorkspaceDiscoveryAgent.trace = new Trace<WorkspaceDiscoveryAgent>(PrismActivitySources.activitySource);
        WorkspaceDiscoveryAgent.lastId = 0;
    }

    /// <summary>
    /// Returns true only when three checks all pass: the candidate's version constraint against the
    /// system module, its minimum version constraint against the application, and every declared
    /// dependency. All three are computed before the final test, so the dependency walk runs even
    /// when an earlier check has already failed.
    /// </summary>
    internal static bool
      IsCandidateCompatible(
        WorkspaceDiscoveryAgent @this,
        Module candidate)
    {
        // An F# option of None is a null reference here, so a missing constraint counts as
        // satisfied instead of being checked.
        var tupledArg = ModuleExtensions.GetVersionConstraint(candidate);
        bool flag =
            (object)tupledArg == null
            || SatisfiesVersionConstraint(@this, ModuleRef.NewModuleId(KnownModules.Microsoft.System.Id),
                tupledArg.Value);
        var tupledArg1 = ModuleExtensions.GetMinimumVersionConstraint(candidate);
        bool s =
            (object)tupledArg1 == null
            || SatisfiesVersionConstraint(@this, ModuleRef.Application, tupledArg1.Value);
        var tupledArg2 = candidate.dependencies;
        // ForAll stops at the first dependency that fails. An empty dependency list yields true.
        var s0 = SeqModule.ForAll<ModuleDependency>(
                    new DependencyCompatibilityCheck(@this), tupledArg2);
        // Example: if the system and application checks pass but one dependency fails, s0 is false
        // and the method returns false.
        if (flag && s)
        {
            return s0;
        }
        return false;
    }

    /// <summary>
    /// Delay defers FetchSourceFile until the returned async is started, and it runs the body again
    /// on each start. The trailing Unit parameter is only F#'s unit argument.
    /// </summary>
    internal static FSharpAsync<Unit> ProcessPackageFileAsync(
        WorkspaceDiscoveryAgent @this,
        FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox,
        FSharpList<PackagePathSettingResolution> settingResolution,
        FilePath path, long len,
        Unit unitVar0)
    {
        return
            ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
                new FetchSourceFile(inbox, settingResolution, path, len, @this));
    }

    /// <summary>
    /// Unlike the Delay-based helpers, all of this work happens when the method is called, and the
    /// returned async is already empty. The exception is handled first, then logged, then recorded
    /// as a discovery so that the agent's loop learns that this path failed.
    /// </summary>
    internal static FSharpAsync<Unit>
      ReportPackageFailureAsync(
        WorkspaceDiscoveryAgent @this,
        Lazy<Unit> cancelCts,
        FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox,
        PackagePathSettingResolution settingResolution,
        FilePath path,
        long len,
        DateTimeOffset timestamp,
        Exception ex)
    {
        HandlePackageException(@this, cancelCts, inbox, ex);
        ILoggerExtensions.LogErrorWithException(
            @this.Context.Logger,
            ex,
            "{agent:l} failed processing package file: {path}.",
            new object[] { @this.agentDescriptor, path.Name });
        // The discovery keeps the path, length, timestamp and setting resolution, and its module
        // result is set to the error. This lets later consumers tell this failed package apart
        // from an unvisited one.
        var discovery =
            WorkspaceDiscovery.NewPackageModule(path, len, timestamp, null, null,
                settingResolution, FSharpResult<Module, Exception>.NewError(ex));
        // Post only queues the message and doesn't wait. The agent processes OnDiscovery later in
        // its own loop.
        inbox.Post(WorkspaceDiscoveryAgentMessage.NewOnDiscovery(path, discovery));
        return
            ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }

    /// <summary>
    /// The package discovery body is deferred through Delay, so nothing touches the inbox or the
    /// cancellation lazy until the async is started.
    /// </summary>
    internal static FSharpAsync<Unit>
      StartPackageDiscoveryAsync(
        WorkspaceDiscoveryAgent @this,
        Lazy<Unit> cancelCts,
        FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox,
        PackagePathSettingResolution settingResolution,
        FilePath path,
        long len,
        DateTimeOffset timestamp,
        Unit unitVar0)
    {
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
            new PackageDiscoveryBody(@this, cancelCts, inbox, settingResolution, path, len, timestamp, @this));
    }

    /// <summary>
    /// Moving to a state that is structurally equal to the current one does nothing, so repeated
    /// transitions don't produce duplicate events or log lines.
    /// </summary>
    internal static void
      TransitionState(
        WorkspaceDiscoveryAgent @this,
        WorkspaceDiscoveryAgentState newState)
    {
        WorkspaceDiscoveryAgentState tupledArg = @this.state;
        var compare =
            newState.Equals(tupledArg, LanguagePrimitives.GenericEqualityComparer);
        if (!compare)
        {
            // The old state is read again just before the overwrite so that both the events and
            // the log can report it.
            tupledArg = @this.state;
            @this.state = newState;
            // The old state and the new state go out as two separate UpdateState events on the
            // current activity, each tagged with a single key.
            OpenTelemetryExtensions.AddEventWithTags(
                Activity.Current,
                "UpdateState",
                ListModule.OfArray(new[]
                    { new Tuple<string, WorkspaceDiscoveryAgentState>("state.old", tupledArg) }));
            OpenTelemetryExtensions.AddEventWithTags(
                Activity.Current,
                "UpdateState",
                ListModule.OfArray(new[]
                    { new Tuple<string, WorkspaceDiscoveryAgentState>("state.new", newState) }));
            // Any state that is neither StartedDiscovery nor Stopped is printed as "Initial". For
            // example, a move from Stopped to StartedDiscovery logs "from Stopped to
            // StartedDiscovery".
            @this.Context.Logger.Verbose<string, string, string>(
                "{agent:l} changed state from {oldState:l} to {newState:l}",
                @this.agentDescriptor,
                tupledArg.IsStartedDiscovery
                    ? "StartedDiscovery"
                    : tupledArg.IsStopped
                        ? "Stopped"
                        : "Initial",
                newState.IsStartedDiscovery
                    ? "StartedDiscovery"
                    : newState.IsStopped
                        ? "Stopped"
                        : "Initial");
        }

        return;
    }

    /// <summary>
    /// The steps run in a fixed order: record the exception on the span, log it, switch the agent
    /// to Stopped, fault the completion, then force the cancellation lazy. Waiters on completion
    /// therefore see the exception after the state already says Stopped.
    /// </summary>
    internal static FSharpAsync<Unit>
      HandleDiscoveryFailureAsync(
        WorkspaceDiscoveryAgent @this,
        Lazy<Unit> cancelCts,
        Activity handleStartSpan,
        Exception ex)
    {
        OpenTelemetryExtensions.RecordException(handleStartSpan, ex);
        ILoggerExtensions.LogErrorWithException(
            @this.Context.Logger,
            ex,
            "{agent:l} completion with exception.",
            new object[] { @this.agentDescriptor });
        TransitionState(@this, WorkspaceDiscoveryAgentState.Stopped);
        @this.completion.SetException(ex);
        // Forcing the lazy runs the cancellation. Later forcings reuse the cached result, so the
        // cancellation body runs only the first time from any handler.
        var _1 = cancelCts.Value;
        var zero = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        return zero;
    }

    /// <summary>
    /// Walks the discoveries in the order getSortedDiscoveries returns them and returns the first
    /// ResolvedModule the picker yields. The result is None when the list is empty or no discovery
    /// matches.
    /// </summary>
    internal static FSharpOption<ResolvedModule>
      FindResolvedModule(
        WorkspaceDiscoveryAgent @this,
        RequiredModuleStatus requiredModuleStatus,
        ModuleRef requiredModuleRef,
        Unit unitVar0)
    {
        var projectDiscoveriesByPriority = @this.getSortedDiscoveries();
        return SeqModule.TryPick<WorkspaceDiscovery, ResolvedModule>(
            new ResolvedModulePicker(@this, requiredModuleStatus, requiredModuleRef, @this),
            projectDiscoveriesByPriority);
    }

    /// <summary>
    /// asyncSeq.Delay builds the sequence again on each enumeration, so every consumer sees the
    /// agent's discoveries as they are when it starts enumerating.
    /// </summary>
    internal static global::FSharp.Control.IAsyncEnumerable<ResolvedModule>
      EnumerateResolvedModules(
        WorkspaceDiscoveryAgent @this,
        Unit unitVar0)
    {
        return
          global::FSharp.Control.AsyncSeqExtensions.asyncSeq.Delay<ResolvedModule>(
            new ResolvedModulesSequence(@this, @this));
    }

    /// <summary>
    /// Deferred through Delay, so the discovery body only starts when the caller starts the
    /// returned async.
    /// </summary>
    internal static FSharpAsync<Unit>
      RunDiscoveryAsync(
        WorkspaceDiscoveryAgent @this,
        Unit unitVar0)
    {
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
            new DiscoveryBody(@this, @this));
    }

    /// <summary>
    /// Construction captures only the propagating module and the agent, with every other field
    /// empty and a zero counter. The (ModuleRef, ModuleDependency) pairs come from enumerating the
    /// returned object.
    /// </summary>
    internal static IEnumerable<Tuple<ModuleRef, ModuleDependency>>
      PropagateDependencies(
        WorkspaceDiscoveryAgent @this,
        Module propagatingModule)
    {
        return new DependencyPropagationSequence(propagatingModule, @this, null, null, null, null, null, null, 0, null);
    }

    /// <summary>
    /// Like PropagateDependencies, this captures the agent and starts from empty fields and a zero
    /// counter. The edges are produced only when the returned object is enumerated.
    /// </summary>
    internal static IEnumerable<Tuple<ModuleRef, ModuleDependency>>
      EnumerateDependencyEdges(
        WorkspaceDiscoveryAgent @this,
        Unit unitVar0)
    {
        return new DependencyEdgeSequence(@this, @this, null, null, null, 0, null);
    }

    /// <summary>
    /// Only records the exception and logs a fixed message that has no agent descriptor. Unlike
    /// HandleDiscoveryFailureAsync, it leaves the state, the completion and the cancellation
    /// untouched and returns an empty async.
    /// </summary>
    internal static FSharpAsync<Unit>
      HandleErrorHandlerFailureAsync(
        WorkspaceDiscoveryAgent @this,
        Activity exceptionHandlerSpan,
        Exception ex)
    {
        OpenTelemetryExtensions.RecordException(exceptionHandlerSpan, ex);
        ILoggerExtensions.LogErrorWithException(
            @this.Context.Logger,
            ex,
            "Internal error during discovery error handling.",
            Array.Empty<object>());
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }

    /// <summary>
    /// The exception is recorded on the dependency-processing span first. ResolutionErrorHandler
    /// then runs inside Using with an "ExceptionHandler" activity, so that activity is disposed
    /// whether the handler finishes or throws.
    /// </summary>
    internal static FSharpAsync<Unit>
      HandleDependencyProcessingFailureAsync(
        WorkspaceDiscoveryAgent @this,
        Lazy<Unit> cancelCts,
        Activity handleProcessDependenciesSpan,
        Lazy<Unit> createCausalChain,
        Lazy<Unit> determineUsedDiscoveries,
        Exception ex)
    {
        OpenTelemetryExtensions.RecordException(handleProcessDependenciesSpan, ex);
        FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
        return builder.Using<Activity, Unit>(
            WorkspaceDiscoveryAgent.trace.Info("ExceptionHandler"),
            new ResolutionErrorHandler(@this, cancelCts, createCausalChain, determineUsedDiscoveries, ex, @this));
    }

    /// <summary>
    /// entropy is invoked exactly once for each discovery, including discoveries without a module,
    /// so every tuple carries a fresh value. The result is (include flag, is application, entropy).
    /// </summary>
    internal static Tuple<bool, bool, int>
      ClassifyDiscovery(
        FSharpFunc<Unit, int> entropy,
        WorkspaceDiscovery x)
    {
        int entropyValue = entropy.Invoke(null);
        FSharpOption<Module> discovered = x.TryGetModule;
        if ((object)discovered == null)
        {
            // A discovery without a module is treated as neither included nor the application.
            return new Tuple<bool, bool, int>(false, false, entropyValue);
        }

        Module module = discovered.Value;
        bool includeFlag = ModuleExtensions.ResolveIncludeFlag(module);
        // The match ignores case. For example, publisher "microsoft" with name "APPLICATION" is
        // still treated as the application.
        bool isApplication =
            string.Equals("Microsoft", module.publisher, StringComparison.OrdinalIgnoreCase)
            && string.Equals("Application", module.name, StringComparison.OrdinalIgnoreCase);
        return new Tuple<bool, bool, int>(includeFlag, isApplication, entropyValue);
    }

    /// <summary>
    /// When a resolution exists, its module's include flag alone decides the result, even when that
    /// flag is false. Propagated dependencies are consulted only for unresolved entries.
    /// </summary>
    internal static bool
      IsResolvedOrPropagated(
        WorkspaceDiscoveryAgent @this,
        KeyValuePair<ModuleRef, RequiredModuleStatus> x)
    {
        FSharpValueOption<ResolvedModule> resolution = x.Value.resolution;
        if (resolution.IsSome)
        {
            return ModuleExtensions.ResolveIncludeFlag(resolution.Value.module);
        }
        return @this.hasDiscoveryWithPropagatedDependencies(x.Key);
    }

    /// <summary>
    /// This is structural equality over the change cases. The cases must have the same tag, and
    /// then the fields of that case must be equal. Every tag not listed below is handled as
    /// AddVersionConstraint.
    /// </summary>
    internal static bool
      AreChangesEqual(
        ChangeModuleStatus @this,
        ChangeModuleStatus obj,
        Unit unitVar)
    {
        // Comparing tags first guarantees that both casts below target the same case on both
        // sides.
        if (@this.Tag != obj.Tag)
        {
            return false;
        }

        switch (@this.Tag)
        {
            case ChangeModuleStatus.Tags.AddApplicationMagicVersionContraint:
            {
                var left = (ChangeModuleStatus.AddApplicationMagicVersionContraint)@this;
                var right = (ChangeModuleStatus.AddApplicationMagicVersionContraint)obj;
                return left.targetModuleRef.Equals(right.targetModuleRef)
                       && left.versionConstraint.Equals(right.versionConstraint);
            }
            // This case adds the application module to the comparison, so two changes with equal
            // targets and constraints but different applications are not equal.
            case ChangeModuleStatus.Tags.AddApplicationMagicVersionContraint2:
            {
                var left = (ChangeModuleStatus.AddApplicationMagicVersionContraint2)@this;
                var right = (ChangeModuleStatus.AddApplicationMagicVersionContraint2)obj;
                return left.targetModuleRef.Equals(right.targetModuleRef)
                       && left.application.Equals(right.application)
                       && left.versionConstraint.Equals(right.versionConstraint);
            }
            case ChangeModuleStatus.Tags.AddResolution:
            {
                var left = (ChangeModuleStatus.AddResolution)@this;
                var right = (ChangeModuleStatus.AddResolution)obj;
                return left.Item.Equals(right.Item);
            }
            default:
            {
                var left = (ChangeModuleStatus.AddVersionConstraint)@this;
                var right = (ChangeModuleStatus.AddVersionConstraint)obj;
                return left.targetModuleRef.Equals(right.targetModuleRef)
                       && left.versionConstraint.Equals(right.versionConstraint);
            }
        }
    }

    /// <summary>
    /// Cancels the source, logs the cancellation, then disposes the source. It must run at most
    /// once, because Cancel on a disposed CancellationTokenSource throws ObjectDisposedException.
    /// </summary>
    [Serializable]
    internal sealed class CancellationHandler : FSharpFunc<Unit, Unit>
    {
        /// <summary>
        /// The agent back-reference is hidden from the debugger's member view but is used here for
        /// its logger and descriptor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public WorkspaceDiscoveryAgent @this;
        public CancellationTokenSource CancellationSource;

        public override Unit Invoke(Unit unitVar)
        {
            this.CancellationSource.Cancel();
            this.@this.Context.Logger.Debug<string>(
                "{agent:l} cancelled discovery dataflow.",
                this.@this.agentDescriptor);
            this.CancellationSource.Dispose();
            // F# represents the unit result as null.
            return null;
        }
    }

    /// <summary>
    /// The body holds no state, so the single shared Instance can serve every caller. It returns an
    /// async that completes immediately with unit.
    /// </summary>
    [Serializable]
    internal sealed class NoOpAsyncFunction : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal NoOpAsyncFunction()
        {
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }

        internal static readonly NoOpAsyncFunction Instance = new NoOpAsyncFunction();
    }

    /// <summary>
    /// Ignores its argument and returns a delayed no-op async. One shared instance exists for each
    /// TArg.
    /// </summary>
    [Serializable]
    internal sealed class DelayedAsyncFunction<TArg> : FSharpFunc<TArg, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal DelayedAsyncFunction()
        {
        }

        public override FSharpAsync<Unit> Invoke(TArg arg)
        {
            return
                ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
                    NoOpAsyncFunction.Instance);
        }

        internal static readonly DelayedAsyncFunction<TArg> Instance = new DelayedAsyncFunction<TArg>();
    }

    /// <summary>
    /// The status update is applied to the status passed in, while the captured
    /// requiredModuleStatus is used only to compare constraints. When the old and new constraints
    /// differ, the new ones are added under the application before the resolution.
    /// </summary>
    [Serializable]
    internal sealed class ApplyResolutionUpdate : FSharpFunc<RequiredModuleStatus, RequiredModuleStatus>
    {
        public RequiredModuleStatus requiredModuleStatus;
        public RequiredModuleStatus newRequiredModuleStatus;
        public ResolvedModule resolution;

        [DebuggerNonUserCode]
        internal ApplyResolutionUpdate(RequiredModuleStatus requiredModuleStatus, RequiredModuleStatus newRequiredModuleStatus,
            ResolvedModule resolution)
        {
            this.requiredModuleStatus = requiredModuleStatus;
            this.newRequiredModuleStatus = newRequiredModuleStatus;
            this.resolution = resolution;
        }

        public override RequiredModuleStatus Invoke(RequiredModuleStatus status)
        {
            RequiredModuleStatus requiredModuleStatus = status;
            bool compare;
            var tupledArg = this.requiredModuleStatus.constraints;
            var tupledArg1 = this.newRequiredModuleStatus.constraints;
            compare =
                !tupledArg.Equals(tupledArg1, LanguagePrimitives.GenericEqualityComparer);
            if (compare)
            {
                requiredModuleStatus =
                    requiredModuleStatus.AddVersionConstraints(ModuleRef.Application,
                        this.newRequiredModuleStatus.constraints);
            }

            // The resolution is copied with its module reference replaced by
            // ModuleRef.Application, and every other field is kept. A resolution first found under
            // a module id is therefore stored as the application's resolution.
            requiredModuleStatus = requiredModuleStatus.AddResolution(ModuleRef.Application,
                new ResolvedModule(resolution.discoveryId, resolution.path, resolution.source, resolution.version,
                    resolution.module, resolution.constraints, resolution.dependencyTrail, resolution.timestamp,
                    resolution.origin, ModuleRef.Application));
            return requiredModuleStatus;
        }
    }

    /// <summary>
    /// Adds the new constraints, then the resolution, both under targetRef. Constraints come first,
    /// so the resolution is added to a status that already holds them.
    /// </summary>
    [Serializable]
    internal sealed class AddResolutionStep : FSharpFunc<RequiredModuleStatus, RequiredModuleStatus>
    {
        public RequiredModuleStatus newRequiredModuleStatus;
        public ResolvedModule resolution;
        public ModuleRef targetRef;

        [DebuggerNonUserCode]
        internal AddResolutionStep(RequiredModuleStatus newRequiredModuleStatus, ResolvedModule resolution, ModuleRef targetRef)
        {
            this.newRequiredModuleStatus = newRequiredModuleStatus;
            this.resolution = resolution;
            this.targetRef = targetRef;
        }

        public override RequiredModuleStatus Invoke(RequiredModuleStatus status)
        {
            return status.AddVersionConstraints(targetRef, this.newRequiredModuleStatus.constraints)
                .AddResolution(targetRef, resolution);
        }
    }

    /// <summary>
    /// Adds a single traceable constraint under the captured module reference and changes nothing
    /// else.
    /// </summary>
    [Serializable]
    internal sealed class AddTraceableConstraintStep : FSharpFunc<RequiredModuleStatus, RequiredModuleStatus>
    {
        public TraceableVersionConstraint versionConstraint;
        public ModuleRef targetModuleRef;

        [DebuggerNonUserCode]
        internal AddTraceableConstraintStep(TraceableVersionConstraint versionConstraint, ModuleRef targetModuleRef)
        {
            this.versionConstraint = versionConstraint;
            this.targetModuleRef = targetModuleRef;
        }

        public override RequiredModuleStatus Invoke(RequiredModuleStatus status)
        {
            return status.AddVersionConstraint(targetModuleRef, versionConstraint);
        }
    }

    /// <summary>
    /// Forwards the captured constraint to AddApplicationMagic on the status it is given.
    /// </summary>
    [Serializable]
    internal sealed class AddApplicationMagicStep : FSharpFunc<RequiredModuleStatus, RequiredModuleStatus>
    {
        public VersionConstraint versionConstraint;

        [DebuggerNonUserCode]
        internal AddApplicationMagicStep(VersionConstraint versionConstraint)
        {
            this.versionConstraint = versionConstraint;
        }

        public override RequiredModuleStatus Invoke(RequiredModuleStatus implicitStatus)
        {
            return implicitStatus.AddApplicationMagic(versionConstraint);
        }
    }

    /// <summary>
    /// Wraps the constraint through FromApplicationMagic together with the application module
    /// before adding it under ModuleRef.Application, so the stored constraint names that module as
    /// its source.
    /// </summary>
    [Serializable]
    internal sealed class AddApplicationModuleStep : FSharpFunc<RequiredModuleStatus, RequiredModuleStatus>
    {
        public VersionConstraint versionConstraint;
        public Module application;

        [DebuggerNonUserCode]
        internal AddApplicationModuleStep(VersionConstraint versionConstraint, Module application)
        {
            this.versionConstraint = versionConstraint;
            this.application = application;
        }

        public override RequiredModuleStatus Invoke(RequiredModuleStatus status)
        {
            return
                status.AddVersionConstraint(ModuleRef.Application,
                    TraceableVersionConstraint.FromApplicationMagic(application, versionConstraint));
        }
    }

    /// <summary>
    /// The key is the resolution's own moduleRef, so unlike ApplyResolutionUpdate the resolution is
    /// stored under the module it was resolved for.
    /// </summary>
    [Serializable]
    internal sealed class AddModuleResolutionStep : FSharpFunc<RequiredModuleStatus, RequiredModuleStatus>
    {
        public ResolvedModule resolution;

        [DebuggerNonUserCode]
        internal AddModuleResolutionStep(ResolvedModule resolution)
        {
            this.resolution = resolution;
        }

        public override RequiredModuleStatus Invoke(RequiredModuleStatus status)
        {
            return status.AddResolution(this.resolution.moduleRef, this.resolution);
        }
    }

    /// <summary>
    /// Tests whether a dependency's version range could join the constraints already recorded for
    /// its module. A module that isn't required yet has nothing to conflict with, so the result is
    /// true.
    /// </summary>
    [Serializable]
    internal sealed class DependencySatisfiabilityCheck : FSharpFunc<ModuleDependency, bool>
    {
        public Module moduleDefinition;
        public ModuleSource source;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public WorkspaceDiscoveryAgent @this;

        public override bool Invoke(ModuleDependency dep)
        {
            ModuleRef item = ModuleRef.NewModuleId(dep.moduleId);
            FSharpOption<RequiredModuleStatus> tupledArg = this.@this.requiredModules.TryFind(item);
            if ((object)tupledArg == null)
            {
                return true;
            }

            RequiredModuleStatus value = tupledArg.Value;
            // The constraint is traced to an empty file path, together with the module definition
            // and source captured in this instance.
            TraceableVersionConstraint item1 = TraceableVersionConstraint.FromDependency(FilePath.Empty,
                this.moduleDefinition, dep, this.source);
            // The combined set is only resolved here and never written back to requiredModules.
            // For example, an existing range that doesn't overlap the dependency's range makes
            // Resolve an error, and the method returns false.
            ResolvableVersionConstraints updatedStatus = value.constraints.Add(
                FSharpOption<TraceableVersionConstraint>.Some(item1));
            FSharpResult<VersionConstraint, VersionConstraintsConflict> copyOfStruct = updatedStatus.Resolve;
            return copyOfStruct.IsOk;
        }
    }

    /// <summary>
    /// A dependency without a version constraint always passes. Otherwise its constraint is checked
    /// against the dependency's module id through SatisfiesVersionConstraint.
    /// </summary>
    [Serializable]
    internal sealed class DependencyCompatibilityCheck : FSharpFunc<ModuleDependency, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public WorkspaceDiscoveryAgent @this;

        internal DependencyCompatibilityCheck(WorkspaceDiscoveryAgent @this)
        {
            this.@this = @this;
        }

        public override bool Invoke(ModuleDependency dep)
        {
            FSharpOption<VersionConstraint> tupledArg = ModuleExtensions.GetDependencyVersionConstraint(dep);
            if ((object)tupledArg == null)
            {
                return true;
            }

            return SatisfiesVersionConstraint(this.@this,
                ModuleRef.NewModuleId(dep.moduleId),
                tupledArg.Value);
        }
    }

    [Serializable]
    internal sealed partial class PackageFileHandler : FSharpFunc<ModuleFile, FSharpAsync<Unit>>
    {
        /// <summary>
        /// These fields hold what PackageFileHandler captures: the inbox for posting results, the
        /// candidate setting resolutions, and the package path and length.
        /// </summary>
        public FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> inbox;
        public FSharpList<PackagePathSettingResolution> settingResolution;
        public FilePath path;
        public long len;
    }
}
