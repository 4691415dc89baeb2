/*
 * Holds what discovery learns about a workspace's modules and runs the agent that learns it. Each
 * required module has a status that is never changed in place: every change builds a new status
 * and records the change at the head of a log. The state and message unions decide which mailbox
 * messages the agent handles at each stage. The agent's constructor starts an F# mailbox processor
 * at once. That processor builds two dataflow blocks, one for modules and one for packages, which
 * share one cancellation source and one discovery map, and passes them with the inbox to a process
 * loop. The sorted view of the discoveries is cached and rebuilt only when the discoveries list
 * itself is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;

namespace Vallavan.Workspace;

// A change made to a required module's status, kept so that the status can tell why it is what it is (F# union).
[Serializable]
public abstract class ChangeModuleStatus : IEquatable<ChangeModuleStatus>
{
    /// <summary>
    /// The tag numbers are the case discriminators, and GetHashCode returns them.
    /// </summary>
    public static class Tags { public const int AddApplicationMagicVersionContraint = 0, AddApplicationMagicVersionContraint2 = 1, AddResolution = 2, AddVersionConstraint = 3; }
    /// <summary>
    /// Internal, so no code outside this assembly can add a case to the union.
    /// </summary>
    internal ChangeModuleStatus() { }
    public abstract int Tag { get; }
    public static ChangeModuleStatus NewAddApplicationMagicVersionContraint(ModuleRef targetModuleRef, VersionConstraint versionConstraint) => new AddApplicationMagicVersionContraint(targetModuleRef, versionConstraint);
    public static ChangeModuleStatus NewAddResolution(ResolvedModule item) => new AddResolution(item);
    public static ChangeModuleStatus NewAddVersionConstraint(ModuleRef targetModuleRef, TraceableVersionConstraint versionConstraint) => new AddVersionConstraint(targetModuleRef, versionConstraint);
    /// <summary>
    /// A null argument is never equal; otherwise the comparison is left to
    /// AgentOperations.AreChangesEqual, called with a null comparer.
    /// </summary>
    public bool Equals(ChangeModuleStatus obj) => obj is not null && Support.AgentOperations.AreChangesEqual(this, obj, null);
    public override bool Equals(object obj) => Equals(obj as ChangeModuleStatus);
    /// <summary>
    /// Hashes by case only, so all changes of one case share a hash and hashed lookups among them
    /// fall back to Equals.
    /// </summary>
    public override int GetHashCode() => Tag;

    [Serializable] public sealed class AddApplicationMagicVersionContraint(ModuleRef targetModuleRef, VersionConstraint versionConstraint) : ChangeModuleStatus { public readonly ModuleRef targetModuleRef = targetModuleRef; public readonly VersionConstraint versionConstraint = versionConstraint; public override int Tag => Tags.AddApplicationMagicVersionContraint; }
    [Serializable] public sealed class AddApplicationMagicVersionContraint2(ModuleRef targetModuleRef, Module application, VersionConstraint versionConstraint) : ChangeModuleStatus { public readonly ModuleRef targetModuleRef = targetModuleRef; public readonly Module application = application; public readonly VersionConstraint versionConstraint = versionConstraint; public override int Tag => Tags.AddApplicationMagicVersionContraint2; }
    /// <summary>
    /// Unlike the other cases, the resolved module is exposed through the Item property rather than
    /// a field.
    /// </summary>
    [Serializable] public sealed class AddResolution(ResolvedModule item) : ChangeModuleStatus { public ResolvedModule Item => item; public override int Tag => Tags.AddResolution; }
    [Serializable] public sealed class AddVersionConstraint(ModuleRef targetModuleRef, TraceableVersionConstraint versionConstraint) : ChangeModuleStatus { public readonly ModuleRef targetModuleRef = targetModuleRef; public readonly TraceableVersionConstraint versionConstraint = versionConstraint; public override int Tag => Tags.AddVersionConstraint; }
}

// The module a required module was resolved to: the discovery it came from, where, which version, the constraints it met and who required it (F# record).
[Serializable]
public sealed class ResolvedModule(int discoveryId, FilePath path, ModuleSource source, global::System.Version version, Module module, ResolvableVersionConstraints constraints,
    FSharpList<ModuleRef> dependencyTrail, DateTimeOffset timestamp, WorkspaceDiscovery origin, ModuleRef moduleRef)
{
    /// <summary>
    /// Identifies the discovery this module came from.
    /// </summary>
    public readonly int discoveryId = discoveryId;
    public readonly FilePath path = path;
    public readonly ModuleSource source = source;
    public readonly global::System.Version version = version;
    public readonly Module module = module;
    public readonly ResolvableVersionConstraints constraints = constraints;
    /// <summary>
    /// The chain of module references that led to this module being required.
    /// </summary>
    public readonly FSharpList<ModuleRef> dependencyTrail = dependencyTrail;
    public readonly DateTimeOffset timestamp = timestamp;
    public readonly WorkspaceDiscovery origin = origin;
    public readonly ModuleRef moduleRef = moduleRef;
    /// <summary>
    /// Shows only the module, its path and its source; the version, constraints and trail are left
    /// out.
    /// </summary>
    public override string ToString() => $"{module} at {path} ({source})";
}

// What discovery knows of one required module: the constraints on its version, the module it resolved to, and the changes that led there (F# record).
[Serializable]
public sealed class RequiredModuleStatus(ResolvableVersionConstraints constraints, FSharpValueOption<ResolvedModule> resolution, FSharpList<ChangeModuleStatus> changes)
{
    public readonly ResolvableVersionConstraints constraints = constraints;
    public readonly FSharpValueOption<ResolvedModule> resolution = resolution;
    public readonly FSharpList<ChangeModuleStatus> changes = changes;

    /// <summary>
    /// The starting point for a module that is not yet known: no constraints, no resolution and an
    /// empty change log.
    /// </summary>
    public static RequiredModuleStatus Empty { get; } = new(new ResolvableVersionConstraints(FSharpList<TraceableVersionConstraint>.Empty), FSharpValueOption<ResolvedModule>.ValueNone, FSharpList<ChangeModuleStatus>.Empty);

    /// <summary>
    /// Prepends the change, so the log runs newest first. For example, AddVersionConstraint
    /// followed by AddResolution leaves AddResolution at the head and the constraint change second.
    /// </summary>
    RequiredModuleStatus With(ResolvableVersionConstraints newConstraints, FSharpValueOption<ResolvedModule> newResolution, ChangeModuleStatus change) =>
        new(newConstraints, newResolution, FSharpList<ChangeModuleStatus>.Cons(change, changes));

    /// <summary>
    /// A constraint already present returns this same instance and records no change, so applying
    /// one constraint twice leaves the status as it was.
    /// </summary>
    public RequiredModuleStatus AddVersionConstraint(ModuleRef target, TraceableVersionConstraint versionConstraint) =>
        constraints.Constraints.Contains(versionConstraint) ? this
            : With(constraints.Add(FSharpOption<TraceableVersionConstraint>.Some(versionConstraint)), resolution, ChangeModuleStatus.NewAddVersionConstraint(target, versionConstraint));

    /// <summary>
    /// Folds the constraints in one at a time, so duplicates, whether already held or repeated in
    /// the input, are skipped. An empty input returns this instance.
    /// </summary>
    public RequiredModuleStatus AddVersionConstraints(ModuleRef target, ResolvableVersionConstraints versionConstraints) =>
        versionConstraints.Constraints.Aggregate(this, (status, c) => status.AddVersionConstraint(target, c));

    /// <summary>
    /// Replaces any earlier resolution and keeps the constraints. The replaced resolution survives
    /// only in the older AddResolution entry of the change log.
    /// </summary>
    public RequiredModuleStatus AddResolution(ModuleRef target, ResolvedModule resolved) =>
        With(constraints, FSharpValueOption<ResolvedModule>.NewValueSome(resolved), ChangeModuleStatus.NewAddResolution(resolved));

    /// Requires the Application module at the version a module's application property names (the module is not known: the template stands for it).
    public RequiredModuleStatus AddApplicationMagic(VersionConstraint versionConstraint) =>
        With(constraints.Add(FSharpOption<TraceableVersionConstraint>.Some(TraceableVersionConstraint.FromApplicationMagic(ModuleExtensions.TemplateModule(), versionConstraint))),
            resolution, ChangeModuleStatus.NewAddApplicationMagicVersionContraint(ModuleRef.Application, versionConstraint));
}

public abstract partial class TraceableVersionConstraint
{
    /// The constraint a module's application property puts on the Application module.
    public static TraceableVersionConstraint FromApplicationMagic(Module application, VersionConstraint versionConstraint) =>
        NewApplication(FilePath.Empty, application, versionConstraint, ModuleSource.Workspace);
}

// The discovery agent's state (F# union).
[Serializable]
public sealed class WorkspaceDiscoveryAgentState : IEquatable<WorkspaceDiscoveryAgentState>
{
    /// <summary>
    /// Three states only: the private constructor and the three static instances mean equality by
    /// Tag is equality by state.
    /// </summary>
    public static class Tags { public const int Initial = 0, StartedDiscovery = 1, Stopped = 2; }
    WorkspaceDiscoveryAgentState(int tag) => Tag = tag;
    public int Tag { get; }
    public static WorkspaceDiscoveryAgentState Initial { get; } = new(Tags.Initial);
    public static WorkspaceDiscoveryAgentState StartedDiscovery { get; } = new(Tags.StartedDiscovery);
    public static WorkspaceDiscoveryAgentState Stopped { get; } = new(Tags.Stopped);
    public bool IsInitial => Tag == Tags.Initial;
    public bool IsStartedDiscovery => Tag == Tags.StartedDiscovery;
    public bool IsStopped => Tag == Tags.Stopped;

    /// Start only at first, Stop always, the rest while discovering.
    public bool CanProcess(WorkspaceDiscoveryAgentMessage msg) => msg.Tag switch
    {
        WorkspaceDiscoveryAgentMessage.Tags.Start => IsInitial,
        WorkspaceDiscoveryAgentMessage.Tags.Stop => true,
        _ => IsStartedDiscovery
    };

    public bool Equals(WorkspaceDiscoveryAgentState obj) => obj is not null && Tag == obj.Tag;
    public bool Equals(WorkspaceDiscoveryAgentState obj, System.Collections.IEqualityComparer comp) => Equals(obj);
    public override bool Equals(object obj) => Equals(obj as WorkspaceDiscoveryAgentState);
    public override int GetHashCode() => Tag;
    /// <summary>
    /// Any tag other than Initial or StartedDiscovery prints as "Stopped".
    /// </summary>
    public override string ToString() => Tag switch { Tags.Initial => "Initial", Tags.StartedDiscovery => "StartedDiscovery", _ => "Stopped" };
}

// The discovery agent's messages (F# union).
[Serializable]
public abstract class WorkspaceDiscoveryAgentMessage
{
    /// <summary>
    /// The order of the tags matters: Descriptor treats every tag up to Stop as an external
    /// message.
    /// </summary>
    public static class Tags { public const int Start = 0, Stop = 1, OnDiscovery = 2, ProcessDependencies = 3, CriticalDataflowError = 4; }
    internal WorkspaceDiscoveryAgentMessage() { }
    public abstract int Tag { get; }
    public static WorkspaceDiscoveryAgentMessage NewStart(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) => new Start(item);
    public static WorkspaceDiscoveryAgentMessage NewStop(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) => new Stop(item);
    public static WorkspaceDiscoveryAgentMessage NewOnDiscovery(FilePath item1, WorkspaceDiscovery item2) => new OnDiscovery(item1, item2);
    /// <summary>
    /// A single shared instance, because the message carries no data. Its class has a leading
    /// underscore so the name does not clash with this property.
    /// </summary>
    public static WorkspaceDiscoveryAgentMessage ProcessDependencies { get; } = new _ProcessDependencies();
    public static WorkspaceDiscoveryAgentMessage NewCriticalDataflowError(Exception item) => new CriticalDataflowError(item);

    /// <summary>
    /// Example: Start gives ("Start", Command, External), and _ProcessDependencies gives
    /// ("ProcessDependencies", Command, Internal), because the underscore is trimmed and its tag is
    /// above Stop.
    /// </summary>
    public AgentMessageDescriptor Descriptor => new(GetType().Name.TrimStart('_'), AgentMessageType.Command, Tag <= Tags.Stop ? AgentMessageAccess.External : AgentMessageAccess.Internal);

    /// <summary>
    /// The reply channel returns Ok () when the message succeeds, or the exception when it fails.
    /// </summary>
    [Serializable] public sealed class Start(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) : WorkspaceDiscoveryAgentMessage { internal readonly FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item = item; public override int Tag => Tags.Start; }
    [Serializable] public sealed class Stop(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) : WorkspaceDiscoveryAgentMessage { internal readonly FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item = item; public override int Tag => Tags.Stop; }
    /// <summary>
    /// Carries the file path that was walked and what was discovered there.
    /// </summary>
    [Serializable] public sealed class OnDiscovery(FilePath item1, WorkspaceDiscovery item2) : WorkspaceDiscoveryAgentMessage { internal readonly FilePath item1 = item1; internal readonly WorkspaceDiscovery item2 = item2; public override int Tag => Tags.OnDiscovery; }
    [Serializable] public sealed class _ProcessDependencies : WorkspaceDiscoveryAgentMessage { public override int Tag => Tags.ProcessDependencies; }
    [Serializable] public sealed class CriticalDataflowError(Exception item) : WorkspaceDiscoveryAgentMessage { internal readonly Exception item = item; public override int Tag => Tags.CriticalDataflowError; }
}

// What the discovery agent walks: the workspace's files from the search path on, the package folders each app.json's settings name, and where it logs.
[Serializable]
public sealed class WorkspaceDiscoveryAgentContext(IFileProvider fileProvider, FSharpOption<WorkspaceSourceRef> sourceRef, FilePath searchPath,
    FSharpFunc<FilePath, FSharpList<PackagePathSettingResolution>> packagePathResolver, ILogger logger)
{
    public IFileProvider FileProvider => fileProvider;
    public FSharpOption<WorkspaceSourceRef> SourceRef => sourceRef;
    public FilePath SearchPath => searchPath;
    /// <summary>
    /// Maps an app.json path to the package path settings to search for that module's dependencies.
    /// </summary>
    public FSharpFunc<FilePath, FSharpList<PackagePathSettingResolution>> PackagePathResolver => packagePathResolver;
    public ILogger Logger => logger;

    /// The package folder AL uses by default: .alpackages beside the app.json.
    public static FSharpFunc<FilePath, FSharpList<PackagePathSettingResolution>> DefaultPackagePathResolver { get; } =
        FuncConvert.FromFunc<FilePath, FSharpList<PackagePathSettingResolution>>(appJson => FSharpList<PackagePathSettingResolution>.Cons(
            new PackagePathSettingResolution(appJson.Parent.Combine(".alpackages")), FSharpList<PackagePathSettingResolution>.Empty));
}

// The discovery agent: finds the workspace's modules and the packages they may depend on, and resolves every module's dependencies.
public interface IWorkspaceDiscoveryAgent : IProcessAgent<Unit>
{
    /// <summary>
    /// Exposed in discovery order; the agent itself keeps the list newest first.
    /// </summary>
    FSharpList<WorkspaceDiscovery> Discoveries { get; }
    FSharpMap<ModuleRef, RequiredModuleStatus> Modules { get; }
    FSharpOption<WorkspaceSourceRef> SourceRef { get; }
}

/// <summary>
/// The mailbox processor is started inside the constructor, so the processor is already running
/// before New returns.
/// </summary>
public sealed class WorkspaceDiscoveryAgent : IWorkspaceDiscoveryAgent, IAsyncDisposable
{
    internal static Trace<WorkspaceDiscoveryAgent> trace;
    /// <summary>
    /// Shared by every agent in the process. The increment is interlocked so that agents built at
    /// the same time still get distinct numbers; the first agent is #1.
    /// </summary>
    internal static int lastId;

    internal readonly WorkspaceDiscoveryAgentContext Context;
    internal readonly string agentDescriptor;
    /// <summary>
    /// Starts as Initial, so only Start or Stop can be handled at first, as CanProcess decides.
    /// </summary>
    internal WorkspaceDiscoveryAgentState state = WorkspaceDiscoveryAgentState.Initial;
    internal readonly SafeTaskCompletionSource<Unit> completion;
    /// <summary>
    /// Keyed by module reference; Progress counts the entries that have a resolution.
    /// </summary>
    internal FSharpMap<ModuleRef, RequiredModuleStatus> requiredModules = MapModule.Empty<ModuleRef, RequiredModuleStatus>();
    /// <summary>
    /// Kept newest first; readers reverse it to get discovery order.
    /// </summary>
    internal FSharpList<WorkspaceDiscovery> discoveries = FSharpList<WorkspaceDiscovery>.Empty;
    internal readonly EventAgent<WorkspaceDiscovery> onDiscovery;
    /// <summary>
    /// Assigned inside the processor body, so it stays null until the mailbox runs that body.
    /// </summary>
    internal Lazy<Unit> cancelCts;
    internal readonly Vallavan.Basis.Cleanup.AtomicUsageState<WorkspaceDiscoveryAgent> usage = new();
    internal readonly FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage> agent;

    /// <summary>
    /// Forces AgentOperations' static constructor to run before any agent uses its helpers.
    /// </summary>
    static WorkspaceDiscoveryAgent() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Support.AgentOperations).TypeHandle);

    internal WorkspaceDiscoveryAgent(WorkspaceDiscoveryAgentContext context)
    {
        Context = context;
        // Unique within the process, for example "WorkspaceDiscoveryAgent#3". The completion and
        // OnDiscovery names are derived from it so that log entries can be traced back to this
        // agent.
        agentDescriptor = $"WorkspaceDiscoveryAgent#{Interlocked.Increment(ref lastId)}";
        completion = new SafeTaskCompletionSource<Unit>(context.Logger, agentDescriptor + ".completion.");
        onDiscovery = new EventAgent<WorkspaceDiscovery>(new EventAgentOptions(agentDescriptor + ".OnDiscovery", context.Logger));
        agent = FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage>.Start(FuncConvert.FromFunc<FSharpMailboxProcessor<WorkspaceDiscoveryAgentMessage>, FSharpAsync<Unit>>(inbox =>
        {
            // One source for both blocks, through blockOptions, and for the cancellation handler.
            // Cancelling it stops both blocks from taking new items.
            var cts = new CancellationTokenSource();
            cancelCts = LazyExtensions.Create(new Support.AgentOperations.CancellationHandler { @this = this, CancellationSource = cts });
            var keyComparer = EqualityComparer<FilePath>.Default;
            // Keyed by file path and shared by the module block's callback and the process loop.
            var discoveryMap = new Dictionary<FilePath, WorkspaceDiscovery>(keyComparer);
            // Each block runs up to one item per processor at once; with 8 processors, up to 8
            // modules and 8 packages can be handled concurrently.
            var blockOptions = new ExecutionDataflowBlockOptions { CancellationToken = cts.Token, MaxDegreeOfParallelism = Environment.ProcessorCount };
            // Each item is a file path together with the package path settings to search for it.
            var processModuleBlock = new ActionBlock<Tuple<FilePath, FSharpList<PackagePathSettingResolution>>>(
                new Support.AgentOperations.DiscoveryCallbackState { @this = this, cts = cts, cancelCts = cancelCts, inbox = inbox, discoveryMap = discoveryMap }.Invoke, blockOptions);
            var processPackageBlock = new ActionBlock<Tuple<FilePath, PackagePathSettingResolution>>(
                package => Support.AgentOperations.DiscoverPackage(this, cts, cancelCts, inbox, package.Item1, package.Item2), blockOptions);
            // Invoke(null) returns the async loop that the mailbox processor runs for the agent's
            // lifetime.
            return new Support.AgentOperations.ProcessLoopState(this, cts, cancelCts, keyComparer, inbox, discoveryMap, processModuleBlock, processPackageBlock).Invoke(null);
        }), null);
    }

    /// A discovery agent over the context's workspace; it starts walking when started and completes once every dependency is resolved.
    public static IWorkspaceDiscoveryAgent New(WorkspaceDiscoveryAgentContext context) => new WorkspaceDiscoveryAgent(context);

    // The discoveries list the sorted discoveries and the index were made from; they are made again only when it changes.
    FSharpList<WorkspaceDiscovery> sortedFrom;
    /// <summary>
    /// The cached result of the last sort; valid only while sortedFrom is the current discoveries
    /// list.
    /// </summary>
    FSharpList<WorkspaceDiscovery> sortedDiscoveries;
    /// <summary>
    /// Maps each discovery to its position in discovery order, including discoveries that have no
    /// module.
    /// </summary>
    Dictionary<WorkspaceDiscovery, int> discoveryIndex;

    /// The modules discovered, best candidates first: workspace modules, then higher versions.
    internal FSharpList<WorkspaceDiscovery> getSortedDiscoveries()
    {
        // Read once, so the list that is compared and the list that is sorted are the same even if
        // the field is replaced during the call.
        var current = discoveries;
        // F# lists are immutable, so a new discovery means a new list instance. The same reference
        // therefore means the cache is still current.
        if (ReferenceEquals(current, sortedFrom))
            return sortedDiscoveries;
        // A counter that ClassifyDiscovery can draw increasing numbers from through the function
        // passed to it.
        var order = 0;
        // LINQ ordering is stable, so ties keep discovery order. Discoveries without a module are
        // dropped. Workspace modules come first (true sorts before false when descending), then
        // higher parsed versions. A version that does not parse gives null, which the default
        // comparer puts last. For example, a workspace module at 1.0, a package at 2.0 and a
        // package at 2.1 sort as workspace 1.0, package 2.1, package 2.0.
        sortedDiscoveries = ListModule.OfSeq(current.Reverse().Where(d => d.TryGetModule is not null)
            .OrderByDescending(d => d.IsWorkspaceModule)
            .ThenByDescending(d => Modules.TryParseVersion(d.TryGetModule.Value.version)?.Value)
            .ThenBy(d => Support.AgentOperations.ClassifyDiscovery(FuncConvert.FromFunc(() => order++), d)));
        // Rebuilt together with the sort. TryAdd keeps the first position, so of two equal
        // discoveries the earlier one wins.
        discoveryIndex = new Dictionary<WorkspaceDiscovery, int>();
        var index = 0;
        foreach (var discovery in ListModule.Reverse(current))
            discoveryIndex.TryAdd(discovery, index++);
        // Set last, so sortedFrom only marks a list once both the sort and the index are built
        // from it.
        sortedFrom = current;
        return sortedDiscoveries;
    }

    /// The place of the discovery in discovery order (the first equal one's).
    internal int indexOfDiscovery(WorkspaceDiscovery discovery)
    {
        // Called for its side effect of refreshing discoveryIndex; a discovery not in the index
        // gives -1.
        getSortedDiscoveries();
        return discoveryIndex.TryGetValue(discovery, out var index) ? index : -1;
    }

    /// Whether a discovered module of the reference propagates its dependencies to the modules that depend on it.
    internal bool hasDiscoveryWithPropagatedDependencies(ModuleRef moduleRef) =>
        discoveries.Any(d => d.TryGetModule is { } m && ModuleExtensions.MatchesModuleRef(m.Value, moduleRef) && ModuleExtensions.ResolveIncludeFlag(m.Value));

    /// <summary>
    /// Reverses on every call, so each read allocates a new list in discovery order.
    /// </summary>
    FSharpList<WorkspaceDiscovery> IWorkspaceDiscoveryAgent.Discoveries => ListModule.Reverse(discoveries);
    FSharpMap<ModuleRef, RequiredModuleStatus> IWorkspaceDiscoveryAgent.Modules => requiredModules;
    FSharpOption<WorkspaceSourceRef> IWorkspaceDiscoveryAgent.SourceRef => Context.SourceRef;
    string IProcessAgent<Unit>.Descriptor => agentDescriptor;
    Task<Unit> IProcessAgent<Unit>.Completion => completion.Task;
    /// <summary>
    /// Resolved modules over required modules; for example, 3 resolved of 5 required gives 3/5. The
    /// total can grow as more dependencies become required.
    /// </summary>
    ProgressIndex IProcessAgent<Unit>.Progress => new((uint)requiredModules.Count(m => m.Value.resolution.IsSome), FSharpValueOption<uint>.NewValueSome((uint)requiredModules.Count));
    FSharpAsync<Unit> IProcessAgent<Unit>.StartAsync() => Support.AgentOperations.RunDiscoveryAsync(this, null);
    /// <summary>
    /// Delay makes the Stopped check happen when the async runs, not when it is built. An agent
    /// that is already stopped completes without posting; otherwise a Stop message is posted and
    /// its reply is awaited.
    /// </summary>
    FSharpAsync<Unit> IProcessAgent<Unit>.StopAsync() => ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(FuncConvert.FromFunc(() => state.IsStopped
        ? ExtraTopLevelOperators.DefaultAsyncBuilder.Zero()
        : MailboxProcessorExtensions.ConfigurablePostAndAsyncReply(agent, FuncConvert.FromFunc<FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>>, WorkspaceDiscoveryAgentMessage>(WorkspaceDiscoveryAgentMessage.NewStop), null)));
    /// <summary>
    /// Stops the agent first and then the OnDiscovery event agent. ContinueWith runs the second
    /// stop whether the first succeeded or faulted, and Unwrap waits for it.
    /// </summary>
    ValueTask IAsyncDisposable.DisposeAsync() => usage.DisposeAsync(FuncConvert.FromFunc<Unit, Task>(_ =>
        FSharpAsync.StartAsTask(((IProcessAgent<Unit>)this).StopAsync(), null, null).ContinueWith(_ => onDiscovery.StopAsync().AsTask()).Unwrap()), null);
}

public static class WorkspaceFileProviderExtensions
{
    /// The file as a source file of the module: its stamp (with its path on disk when the provider has one) and its text, read when asked.
    public static FSharpAsync<SourceFileInfo> ReadSourceFileAsync(this IFileProvider provider, FilePath path, Guid moduleId, [OptionalArgument] FSharpOption<bool> readNow) =>
        AgentLoops.FromTask(async () =>
        {
            // The name used to open the file through the provider.
            var name = FileName.NewFile(path);
            var stamp = Vallavan.FileSystem.IFileProviderExtensions.GetFile(provider, path);
            // Stays null unless the text is read up front.
            string text = null;
            // Reads now only when Some(true) is passed; None or false defers the read.
            if (readNow is { Value: true })
                using (var reader = new System.IO.StreamReader(provider.OpenRead(name)))
                    text = await reader.ReadToEndAsync();
            // With eager text, the content returns it. Otherwise each request opens and reads the
            // file again, so the file's current contents are returned and nothing is cached.
            return new SourceFileInfo(stamp, moduleId, new SourceFileContent(() =>
            {
                if (text is not null) return text;
                using var reader = new System.IO.StreamReader(provider.OpenRead(name));
                return reader.ReadToEnd();
            }));
        });
}
