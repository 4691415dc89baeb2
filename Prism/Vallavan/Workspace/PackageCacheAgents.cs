/*
 * Declares the package cache and its per-package agents as F# mailbox processors: the cache agent
 * takes PackageCacheAgentMessage values, and each module agent takes
 * PackageCacheModuleAgentMessage values. Each side has a state whose CanProcess decides whether a
 * message is handled or answered as dropped. Callers reach the cache through IPackageCacheAgent,
 * whose operations have matching message cases carrying a reply channel or, for TryFindPackages, a
 * channel to write results to. A module agent is created by New from a stored directory or a
 * package file, moves from Initial to Started and then to Ready, Failed or Stopped, and settles
 * its completion on those. Both agents run their loops while their state is not Stopped.
 */
using System;
using System.Collections.Immutable;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;

namespace Vallavan.Workspace;

// The package cache: one module agent per package stored in its folder, found on start and added from .app files on request.
public interface IPackageCacheAgent
{
    IFileProvider FileProvider { get; }
    IEventAgent<PackageCacheAgentEvent> OnEvent { get; }
    /// <summary>
    /// The matching message is answered with None, not an error, when the cache's state drops it.
    /// </summary>
    FSharpOption<IPackageCacheModuleAgent> TryGetPackage(FilePath path);
    FSharpList<IPackageCacheModuleAgent> Packages { get; }
    FSharpAsync<Unit> StartAsync();
    FSharpAsync<Unit> StopAsync();
    /// <summary>
    /// Callers may omit the module and the signature; they then arrive as None in the GetOrAdd
    /// message.
    /// </summary>
    FSharpAsync<IPackageCacheModuleAgent> GetOrAddAsync(IFileAccessor package, [OptionalArgument] FSharpOption<Module> moduleDefinitionOpt, [OptionalArgument] FSharpOption<PackageSignature> packageSignatureOpt);
    FSharpAsync<Unit> WipeCleanPackageAsync(FilePath path);
    FSharpAsync<Unit> WipeCleanAsync();
    /// The stored packages of the module, written to the reader as each is ready.
    ChannelReader<IPackageCacheModuleAgent> TryFindPackages(ModuleRef module);
}

// One package of the cache: its folder, and the commit it completes with once the package is stored.
public interface IPackageCacheModuleAgent : IProcessAgent<PackageCommit>
{
    IFileProvider FileProvider { get; }
    FilePath LocalPath { get; }
}

// What the package cache tells its subscribers (F# union).
[Serializable]
public abstract class PackageCacheAgentEvent
{
    public static class Tags { public const int FoundPackage = 0, WipedCleanPackage = 1, WipedClean = 2; }
    internal PackageCacheAgentEvent() { }
    public abstract int Tag { get; }
    public static PackageCacheAgentEvent NewFoundPackage(IPackageCacheModuleAgent item) => new FoundPackage(item);
    public static PackageCacheAgentEvent NewWipedCleanPackage(FilePath item) => new WipedCleanPackage(item);
    /// <summary>
    /// WipedClean carries no data and is one shared instance; the other two cases carry the found
    /// agent or the wiped path.
    /// </summary>
    public static PackageCacheAgentEvent WipedClean { get; } = new _WipedClean();
    public bool IsFoundPackage => Tag == Tags.FoundPackage;
    public bool IsWipedCleanPackage => Tag == Tags.WipedCleanPackage;
    public bool IsWipedClean => Tag == Tags.WipedClean;

    [Serializable] public sealed class FoundPackage(IPackageCacheModuleAgent item) : PackageCacheAgentEvent { public IPackageCacheModuleAgent Item => item; public override int Tag => Tags.FoundPackage; }
    [Serializable] public sealed class WipedCleanPackage(FilePath item) : PackageCacheAgentEvent { public FilePath Item => item; public override int Tag => Tags.WipedCleanPackage; }
    [Serializable] public sealed class _WipedClean : PackageCacheAgentEvent { public override int Tag => Tags.WipedClean; }
}

// The package cache agent's messages (F# union); each names itself for the logs and can be answered as dropped.
[Serializable]
public abstract class PackageCacheAgentMessage
{
    public static class Tags { public const int Start = 0, Stop = 1, GetOrAdd = 2, TryGetPackage = 3, TryFindPackages = 4, WipeCleanPackage = 5, WipeClean = 6; }
    internal PackageCacheAgentMessage() { }
    public abstract int Tag { get; }
    public static PackageCacheAgentMessage NewStart(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) => new Start(item);
    public static PackageCacheAgentMessage NewStop(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) => new Stop(item);
    public static PackageCacheAgentMessage NewGetOrAdd(IFileAccessor item1, FSharpOption<Module> item2, FSharpOption<PackageSignature> item3, FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>> item4) => new GetOrAdd(item1, item2, item3, item4);
    public static PackageCacheAgentMessage NewTryGetPackage(FilePath item1, FSharpAsyncReplyChannel<FSharpOption<IPackageCacheModuleAgent>> item2) => new TryGetPackage(item1, item2);
    public static PackageCacheAgentMessage NewTryFindPackages(ModuleRef item1, Channel<IPackageCacheModuleAgent> item2) => new TryFindPackages(item1, item2);
    public static PackageCacheAgentMessage NewWipeCleanPackage(FilePath item1, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item2) => new WipeCleanPackage(item1, item2);
    public static PackageCacheAgentMessage NewWipeClean(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) => new WipeClean(item);

    /// <summary>
    /// TryGetPackage and TryFindPackages are logged as queries and the rest as commands; every case
    /// uses External access.
    /// </summary>
    public AgentMessageDescriptor Descriptor => new(GetType().Name, this is TryGetPackage or TryFindPackages ? AgentMessageType.Query : AgentMessageType.Command, AgentMessageAccess.External);

    /// Answers the sender of a message the agent's state does not let it handle.
    public void ReplyDroppedMessage()
    {
        // Builds one error naming PackageCacheAgent and this message's descriptor, then answers
        // each case through its own reply channel.
        var error = Descriptor.DroppedError(nameof(PackageCacheAgent));
        switch (this)
        {
            case Start m: m.item.Reply(FSharpResult<Unit, Exception>.NewError(error)); break;
            case Stop m: m.item.Reply(FSharpResult<Unit, Exception>.NewError(error)); break;
            case GetOrAdd m: m.item4.Reply(FSharpResult<IPackageCacheModuleAgent, Exception>.NewError(error)); break;
            // A dropped TryGetPackage gets None, so its caller sees not-found rather than an
            // exception.
            case TryGetPackage m: m.item2.Reply(null); break;
            // A dropped TryFindPackages completes the channel with the error, so the reader handed
            // out by TryFindPackages faults instead of staying open; TryComplete does nothing if
            // the channel is already complete.
            case TryFindPackages m: m.item2.Writer.TryComplete(error); break;
            case WipeCleanPackage m: m.item2.Reply(FSharpResult<Unit, Exception>.NewError(error)); break;
            case WipeClean m: m.item.Reply(FSharpResult<Unit, Exception>.NewError(error)); break;
        }
    }

    [Serializable] public sealed class Start(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) : PackageCacheAgentMessage { internal readonly FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item = item; public override int Tag => Tags.Start; }
    [Serializable] public sealed class Stop(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) : PackageCacheAgentMessage { internal readonly FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item = item; public override int Tag => Tags.Stop; }
    [Serializable]
    public sealed class GetOrAdd(IFileAccessor item1, FSharpOption<Module> item2, FSharpOption<PackageSignature> item3, FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>> item4) : PackageCacheAgentMessage
    {
        internal readonly IFileAccessor item1 = item1;
        internal readonly FSharpOption<Module> item2 = item2;
        internal readonly FSharpOption<PackageSignature> item3 = item3;
        internal readonly FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>> item4 = item4;
        public override int Tag => Tags.GetOrAdd;
    }
    [Serializable] public sealed class TryGetPackage(FilePath item1, FSharpAsyncReplyChannel<FSharpOption<IPackageCacheModuleAgent>> item2) : PackageCacheAgentMessage { internal readonly FilePath item1 = item1; internal readonly FSharpAsyncReplyChannel<FSharpOption<IPackageCacheModuleAgent>> item2 = item2; public override int Tag => Tags.TryGetPackage; }
    [Serializable] public sealed class TryFindPackages(ModuleRef item1, Channel<IPackageCacheModuleAgent> item2) : PackageCacheAgentMessage { internal readonly ModuleRef item1 = item1; internal readonly Channel<IPackageCacheModuleAgent> item2 = item2; public override int Tag => Tags.TryFindPackages; }
    [Serializable] public sealed class WipeCleanPackage(FilePath item1, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item2) : PackageCacheAgentMessage { internal readonly FilePath item1 = item1; internal readonly FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item2 = item2; public override int Tag => Tags.WipeCleanPackage; }
    [Serializable] public sealed class WipeClean(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) : PackageCacheAgentMessage { internal readonly FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item = item; public override int Tag => Tags.WipeClean; }
}

// The package cache agent's state: it serves requests once started, none once stopped (F# union).
[Serializable]
public sealed class PackageCacheAgentState : IEquatable<PackageCacheAgentState>
{
    public static class Tags { public const int Initial = 0, Started = 1, Stopped = 2; }
    PackageCacheAgentState(int tag) => Tag = tag;
    public int Tag { get; }
    public static PackageCacheAgentState Initial { get; } = new(Tags.Initial);
    public static PackageCacheAgentState Started { get; } = new(Tags.Started);
    public static PackageCacheAgentState Stopped { get; } = new(Tags.Stopped);
    public bool IsStopped => Tag == Tags.Stopped;

    /// <summary>
    /// Initial accepts only Start and Stop; Started accepts everything except a second Start;
    /// Stopped accepts nothing.
    /// </summary>
    public bool CanProcess(PackageCacheAgentMessage msg) => Tag switch
    {
        Tags.Initial => msg.Tag is PackageCacheAgentMessage.Tags.Start or PackageCacheAgentMessage.Tags.Stop,
        Tags.Started => msg.Tag != PackageCacheAgentMessage.Tags.Start,
        _ => false
    };

    public bool Equals(PackageCacheAgentState obj) => obj is not null && Tag == obj.Tag;
    public override bool Equals(object obj) => Equals(obj as PackageCacheAgentState);
    public override int GetHashCode() => Tag;
    public override string ToString() => Tag switch { Tags.Initial => "Initial", Tags.Started => "Started", _ => "Stopped" };
}

// A package already stored in the cache folder: the cache, its directory (the key the cache knows it by), logger and reactor.
[Serializable]
public sealed class InitialPackageDirectoryOptions(IFileProvider fileProvider, FilePath packageId, FilePath packageDirectory, ILogger logger,
    FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> reactor)
{
    public IFileProvider FileProvider => fileProvider;
    public FilePath PackageDirectory => packageDirectory;
    public ILogger Logger => logger;
    public FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> Reactor => reactor;
}

// A package file to store in the cache: the cache (restricted to the package's directory), the directory, the file, its signature and module.
[Serializable]
public sealed class InitialPackageOptions(IFileProvider fileProvider, FilePath packageDirectory, IFileAccessor package, PackageSignature signature, Module module,
    ILogger logger, FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> reactor)
{
    public IFileProvider FileProvider => fileProvider;
    public FilePath PackageDirectory => packageDirectory;
    public IFileAccessor Package => package;
    public PackageSignature Signature => signature;
    public Module Module => module;
    public ILogger Logger => logger;
    public FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> Reactor => reactor;
}

// What a package cache module agent starts from: a stored package's directory or a package file (F# union).
[Serializable]
public abstract class InitialPackageCacheModuleState
{
    public static class Tags { public const int Directory = 0, Package = 1; }
    internal InitialPackageCacheModuleState() { }
    public abstract int Tag { get; }
    public static InitialPackageCacheModuleState NewDirectory(InitialPackageDirectoryOptions item) => new Directory(item);
    public static InitialPackageCacheModuleState NewPackage(InitialPackageOptions item) => new Package(item);
    [Serializable] public sealed class Directory(InitialPackageDirectoryOptions item) : InitialPackageCacheModuleState { public InitialPackageDirectoryOptions Item => item; public override int Tag => Tags.Directory; }
    [Serializable] public sealed class Package(InitialPackageOptions item) : InitialPackageCacheModuleState { public InitialPackageOptions Item => item; public override int Tag => Tags.Package; }
}

// A package cache module agent's settings: where its package is stored, and for a package file, the file and module (none for a stored package).
[Serializable]
public sealed class PackageCacheModuleAgentOptions(IFileProvider fileProvider, FilePath localPath, FSharpOption<IFileAccessor> package, PackageSignature signature,
    Module module, ILogger logger, FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> reactor)
{
    public IFileProvider FileProvider => fileProvider;
    public FilePath LocalPath => localPath;
    /// <summary>
    /// When New builds these options from a stored directory, Package is None and Signature and
    /// Module are null, so readers of these properties have to handle that case.
    /// </summary>
    public FSharpOption<IFileAccessor> Package => package;
    public PackageSignature Signature => signature;
    public Module Module => module;
    public ILogger Logger => logger;
    public FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> Reactor => reactor;
}

// Why a package could not be stored or loaded (F# union).
[Serializable]
public abstract class PackageCacheModuleAgentFailure
{
    public static class Tags { public const int OpenPackageError = 0, PackageCommitError = 1; }
    /// <summary>
    /// Both cases share this one exception field; Tag tells an open failure from a commit failure.
    /// </summary>
    internal readonly Exception item;
    internal PackageCacheModuleAgentFailure(Exception item) => this.item = item;
    public abstract int Tag { get; }
    public static PackageCacheModuleAgentFailure NewOpenPackageError(Exception item) => new OpenPackageError(item);
    public static PackageCacheModuleAgentFailure NewPackageCommitError(Exception item) => new PackageCommitError(item);
    public bool IsOpenPackageError => Tag == Tags.OpenPackageError;
    public bool IsPackageCommitError => Tag == Tags.PackageCommitError;
    public Exception Exception => item;
    /// <summary>
    /// For example an OpenPackageError whose exception message is "denied" prints as
    /// "OpenPackageError denied".
    /// </summary>
    public override string ToString() => $"{GetType().Name} {item.Message}";
    [Serializable] public sealed class OpenPackageError(Exception item) : PackageCacheModuleAgentFailure(item) { public override int Tag => Tags.OpenPackageError; }
    [Serializable] public sealed class PackageCommitError(Exception item) : PackageCacheModuleAgentFailure(item) { public override int Tag => Tags.PackageCommitError; }
}

// A package cache module agent's state (F# union): it is Ready once its commit is loaded.
[Serializable]
public sealed class PackageCacheModuleAgentState : IEquatable<PackageCacheModuleAgentState>
{
    public static class Tags { public const int Initial = 0, Started = 1, Ready = 2, Failed = 3, Stopped = 4; }
    /// <summary>
    /// item is set only for Failed; every other state is a shared singleton holding null.
    /// </summary>
    internal readonly PackageCacheModuleAgentFailure item;
    PackageCacheModuleAgentState(int tag, PackageCacheModuleAgentFailure item) => (Tag, this.item) = (tag, item);
    public int Tag { get; }
    public static PackageCacheModuleAgentState Initial { get; } = new(Tags.Initial, null);
    public static PackageCacheModuleAgentState Started { get; } = new(Tags.Started, null);
    public static PackageCacheModuleAgentState Ready { get; } = new(Tags.Ready, null);
    public static PackageCacheModuleAgentState Stopped { get; } = new(Tags.Stopped, null);
    public static PackageCacheModuleAgentState NewFailed(PackageCacheModuleAgentFailure item) => new(Tags.Failed, item);
    public bool IsInitial => Tag == Tags.Initial;
    public bool IsReady => Tag == Tags.Ready;
    public bool IsFailed => Tag == Tags.Failed;
    public bool IsStopped => Tag == Tags.Stopped;
    public PackageCacheModuleAgentFailure Item => item;

    /// <summary>
    /// Initial accepts Start and Stop; Started accepts ProcessDirectory and Stop; Ready and Failed
    /// accept only Stop; Stopped accepts nothing. A second Start after starting is therefore
    /// dropped.
    /// </summary>
    public bool CanProcess(PackageCacheModuleAgentMessage msg) => Tag switch
    {
        Tags.Initial => msg.Tag is PackageCacheModuleAgentMessage.Tags.Start or PackageCacheModuleAgentMessage.Tags.Stop,
        Tags.Started => msg.Tag is PackageCacheModuleAgentMessage.Tags.ProcessDirectory or PackageCacheModuleAgentMessage.Tags.Stop,
        Tags.Stopped => false,
        _ => msg.Tag == PackageCacheModuleAgentMessage.Tags.Stop
    };

    /// <summary>
    /// Failures compare with object.Equals, which these classes leave as reference identity, so two
    /// Failed states are equal only when they hold the same failure object; GetHashCode uses the
    /// tag alone, which stays consistent with that.
    /// </summary>
    public bool Equals(PackageCacheModuleAgentState obj) => obj is not null && Tag == obj.Tag && Equals(item, obj.item);
    public bool Equals(PackageCacheModuleAgentState obj, System.Collections.IEqualityComparer comp) => Equals(obj);
    public override bool Equals(object obj) => Equals(obj as PackageCacheModuleAgentState);
    public override int GetHashCode() => Tag;
    /// <summary>
    /// Failed shows its failure, for example "Failed (PackageCommitError denied)".
    /// </summary>
    public override string ToString() => Tag switch
    {
        Tags.Initial => "Initial", Tags.Started => "Started", Tags.Ready => "Ready", Tags.Failed => $"Failed ({item})", _ => "Stopped"
    };
}

// A package cache module agent's messages (F# union).
[Serializable]
public abstract class PackageCacheModuleAgentMessage
{
    public static class Tags { public const int Start = 0, Stop = 1, ProcessDirectory = 2; }
    internal PackageCacheModuleAgentMessage() { }
    public abstract int Tag { get; }
    public static PackageCacheModuleAgentMessage NewStart(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) => new Start(item);
    public static PackageCacheModuleAgentMessage NewStop(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) => new Stop(item);
    /// <summary>
    /// ProcessDirectory is one shared instance with no reply channel.
    /// </summary>
    public static PackageCacheModuleAgentMessage ProcessDirectory { get; } = new _ProcessDirectory();

    /// <summary>
    /// TrimStart drops the underscore of _ProcessDirectory, so logs read ProcessDirectory; that
    /// case is Internal, the other two External, and every case is a command.
    /// </summary>
    public AgentMessageDescriptor Descriptor => new(GetType().Name.TrimStart('_'), AgentMessageType.Command, this is _ProcessDirectory ? AgentMessageAccess.Internal : AgentMessageAccess.External);

    public void ReplyDroppedMessage()
    {
        // Only Start and Stop have a reply channel to answer; a dropped ProcessDirectory gets no
        // reply.
        var error = FSharpResult<Unit, Exception>.NewError(Descriptor.DroppedError(nameof(PackageCacheModuleAgent)));
        if (this is Start start) start.item.Reply(error);
        else if (this is Stop stop) stop.item.Reply(error);
    }

    [Serializable] public sealed class Start(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) : PackageCacheModuleAgentMessage { internal readonly FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item = item; public override int Tag => Tags.Start; }
    [Serializable] public sealed class Stop(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) : PackageCacheModuleAgentMessage { internal readonly FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item = item; public override int Tag => Tags.Stop; }
    [Serializable] public sealed class _ProcessDirectory : PackageCacheModuleAgentMessage { public override int Tag => Tags.ProcessDirectory; }
}

public sealed partial class PackageCacheAgent
{
    /// <summary>
    /// One counter for all PackageCacheAgent instances; Interlocked.Increment gives each a distinct
    /// number starting at 1, even when instances are built on several threads.
    /// </summary>
    static int lastId;

    /// <summary>
    /// trace is set once for the type, before the first instance is built.
    /// </summary>
    static PackageCacheAgent() => trace = new Trace<PackageCacheAgent>(PrismActivitySources.activitySource);

    internal PackageCacheAgent(PackageCacheAgentOptions options)
    {
        this.options = options;
        // The first instance is named PackageCacheAgent#1, and its event agent
        // PackageCacheAgent#1.OnEvent.
        agentDescriptor = $"PackageCacheAgent#{System.Threading.Interlocked.Increment(ref lastId)}";
        usage = new Vallavan.Basis.Cleanup.AtomicUsageState<PackageCacheAgent>();
        onEvent = new EventAgent<PackageCacheAgentEvent>(new EventAgentOptions(agentDescriptor + ".OnEvent", options.Logger));
        // Starting in Initial means only Start or Stop is accepted until the state moves on; the
        // package map starts empty.
        state = PackageCacheAgentState.Initial;
        packageAgentsByFilePath = ImmutableDictionary<FilePath, IPackageCacheModuleAgent>.Empty;
        // self wraps this in an F# ref that is handed to the loop step.
        var self = new FSharpRef<PackageCacheAgent>(this);
        // The mailbox starts inside the constructor, so the loop is live as soon as the object
        // exists; the async's cancellation token is read once, and each message goes to the step
        // while the state is not Stopped.
        agent = FSharpMailboxProcessor<PackageCacheAgentMessage>.Start(FuncConvert.FromFunc<FSharpMailboxProcessor<PackageCacheAgentMessage>, FSharpAsync<Unit>>(inbox =>
            ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(FSharpAsync.CancellationToken, FuncConvert.FromFunc<System.Threading.CancellationToken, FSharpAsync<Unit>>(token =>
                AgentLoops.Run(inbox, FuncConvert.FromFunc(() => !state.IsStopped), new Support.AsyncClosures.MessageLoopStep(this, self, token))))), null);
    }

    ChannelReader<IPackageCacheModuleAgent> IPackageCacheAgent.TryFindPackages(ModuleRef module)
    {
        // The channel is unbounded, so the agent's writes never wait for the reader; the caller
        // gets the reader at once, and a dropped request completes it with the dropped error.
        var found = Channel.CreateUnbounded<IPackageCacheModuleAgent>();
        agent.Post(PackageCacheAgentMessage.NewTryFindPackages(module, found));
        return found.Reader;
    }

    /// Deletes the package's commit file, so that the directory is no longer taken for a stored package.
    internal void removeAgentCommitFile(FilePath key)
    {
        // Only the commit file is removed; the extracted files stay in the directory, and a
        // missing commit file is not an error.
        var commitFile = FileName.NewFile(key.Combine(PackageCache.CommitFileName));
        if (options.FileProvider.Exists(commitFile))
            options.FileProvider.Delete(commitFile, PathRecursionDepth.Bottom);
    }

    /// Deletes the package's directory with all it holds.
    internal FSharpAsync<Unit> removeAgentDirectory(FilePath key) => AgentLoops.FromTask(() =>
    {
        // The cleaning runs synchronously inside the function handed to FromTask, which then
        // returns an already completed task.
        Vallavan.FileSystem.IFileProviderExtensions.CleanDirectory(options.FileProvider, key, ".");
        return Task.CompletedTask;
    });
}

// One package of the cache: stores a package file (open, extract, commit) or loads a stored package's commit, and completes with the commit.
[Serializable]
public sealed class PackageCacheModuleAgent : IPackageCacheModuleAgent, IAsyncDisposable
{
    internal static Trace<PackageCacheModuleAgent> trace = new(PrismActivitySources.activitySource);
    /// <summary>
    /// A separate counter from PackageCacheAgent's, numbering module agents from 1.
    /// </summary>
    static int lastId;

    internal PackageCacheModuleAgentOptions options;
    internal string agentDescriptor;
    /// <summary>
    /// Written by updateWorkStateAsync and read by the message loop before each message.
    /// </summary>
    internal PackageCacheModuleAgentState state;
    /// <summary>
    /// Callers await this through IProcessAgent.Completion; updateWorkStateAsync settles it.
    /// </summary>
    internal SafeTaskCompletionSource<PackageCommit> completion;
    internal FSharpOption<PackageCommit> commit;
    internal ProgressIndex packageExtractionProgress;
    internal FSharpValueOption<ProgressIndex> symbolPartitionProgress;
    internal Vallavan.Basis.Cleanup.AtomicUsageState<PackageCacheModuleAgent> usage;
    internal FSharpMailboxProcessor<PackageCacheModuleAgentMessage> agent;

    internal PackageCacheModuleAgent(PackageCacheModuleAgentOptions options)
    {
        this.options = options;
        // For example PackageCacheModuleAgent#2[MyApp] when LocalPath's name is MyApp.
        agentDescriptor = $"PackageCacheModuleAgent#{System.Threading.Interlocked.Increment(ref lastId)}[{options.LocalPath.Name}]";
        state = PackageCacheModuleAgentState.Initial;
        completion = new SafeTaskCompletionSource<PackageCommit>(options.Logger, agentDescriptor + ".completion.");
        packageExtractionProgress = ProgressIndex.Zero;
        symbolPartitionProgress = FSharpValueOption<ProgressIndex>.ValueNone;
        usage = new Vallavan.Basis.Cleanup.AtomicUsageState<PackageCacheModuleAgent>();
        // One token source per agent, handed to every message step, so all handlers of this agent
        // share it.
        var packageCancellationTokenSource = new System.Threading.CancellationTokenSource();
        agent = FSharpMailboxProcessor<PackageCacheModuleAgentMessage>.Start(FuncConvert.FromFunc<FSharpMailboxProcessor<PackageCacheModuleAgentMessage>, FSharpAsync<Unit>>(inbox =>
            AgentLoops.Run(inbox, FuncConvert.FromFunc(() => !state.IsStopped), FuncConvert.FromFunc<PackageCacheModuleAgentMessage, FSharpAsync<Unit>>(msg =>
            {
                // Each message is checked against the state as it is at that moment, the result is
                // logged, and a dropped message is answered before the step is built; the step
                // still receives msg and the flag.
                var canProcessMessage = state.CanProcess(msg);
                msg.Descriptor.LogTo(options.Logger, agentDescriptor, canProcessMessage);
                if (!canProcessMessage)
                    msg.ReplyDroppedMessage();
                // Delay postpones the step's body until the loop runs the returned async.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new Support.PackageCacheAgentSteps.HandleMessageStep(this, packageCancellationTokenSource, inbox, msg, canProcessMessage));
            }))), null);
    }

    /// The module agent of the initial state: the module constructor a package cache is given.
    public static IPackageCacheModuleAgent New(InitialPackageCacheModuleState initial) => new PackageCacheModuleAgent(initial switch
    {
        InitialPackageCacheModuleState.Directory d => new PackageCacheModuleAgentOptions(d.Item.FileProvider, d.Item.PackageDirectory, null, null, null, d.Item.Logger, d.Item.Reactor),
        InitialPackageCacheModuleState.Package p => new PackageCacheModuleAgentOptions(p.Item.FileProvider, p.Item.PackageDirectory, FSharpOption<IFileAccessor>.Some(p.Item.Package),
            p.Item.Signature, p.Item.Module, p.Item.Logger, p.Item.Reactor),
        _ => throw new ArgumentOutOfRangeException(nameof(initial))
    });

    public PackageCacheModuleAgentState State => state;

    /// Takes the package's progress into the agent's progress counters.
    internal FSharpAsync<Unit> handlePackageProgressAsync(PackageCacheProcessingStatus status) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new Support.PackageCacheAgentSteps.PackageProgressUpdater(this, status));

    /// Moves to the new state and settles the completion when the state is final: the commit when Ready, the failure's error when Failed.
    internal FSharpAsync<Unit> updateWorkStateAsync(PackageCacheModuleAgentState newState)
    {
        var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
        // Logs the old and new state before the assignment, for example from Started to Ready.
        options.Logger.Verbose("{agent:l} changed state from {oldState:l} to {newState:l}", agentDescriptor, state.ToString(), newState.ToString());
        // The state changes as soon as the method is called, before the returned async runs; only
        // the completion work is deferred.
        state = newState;
        // Stopped also gets a completion step, one named for cancelling; Initial and Started do
        // nothing further.
        return newState.Tag switch
        {
            PackageCacheModuleAgentState.Tags.Ready => builder.Delay(new Support.PackageCacheAgentSteps.CompleteWithCommitThunk(this)),
            PackageCacheModuleAgentState.Tags.Failed => builder.Delay(new Support.PackageCacheAgentSteps.FailCompletionThunk(this, newState.item)),
            PackageCacheModuleAgentState.Tags.Stopped => builder.Delay(new Support.PackageCacheAgentSteps.CancelCompletionThunk(this)),
            _ => builder.Zero()
        };
    }

    IFileProvider IPackageCacheModuleAgent.FileProvider => options.FileProvider;
    FilePath IPackageCacheModuleAgent.LocalPath => options.LocalPath;
    string IProcessAgent<PackageCommit>.Descriptor => agentDescriptor;
    Task<PackageCommit> IProcessAgent<PackageCommit>.Completion => completion.Task;
    /// <summary>
    /// Progress reports package extraction only; symbolPartitionProgress is not part of it.
    /// </summary>
    ProgressIndex IProcessAgent<PackageCommit>.Progress => packageExtractionProgress;
    /// <summary>
    /// Start and Stop are wrapped in Delay, so nothing happens until the returned async runs.
    /// </summary>
    FSharpAsync<Unit> IProcessAgent<PackageCommit>.StartAsync() => ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new Support.PackageCacheAgentSteps.StartAsyncBuilder(this));
    FSharpAsync<Unit> IProcessAgent<PackageCommit>.StopAsync() => ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new Support.PackageCacheAgentSteps.StopAsyncBuilder(this));
    /// <summary>
    /// Disposal goes through usage with a callback that runs StopAsync as a Task with default
    /// options and no cancellation token.
    /// </summary>
    ValueTask IAsyncDisposable.DisposeAsync() => usage.DisposeAsync(FuncConvert.FromFunc<Unit, Task>(_ => FSharpAsync.StartAsTask(((IProcessAgent<PackageCommit>)this).StopAsync(), null, null)), null);
}
