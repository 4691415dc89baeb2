/*
 * Runs an agent that builds the workspace's symbol index from the files handed to it. Callers post
 * the file total, each updated file and a final completion through the interface, and each call
 * becomes a message on an F# mailbox whose body lives in the workflow classes. The state union
 * decides which messages the current phase accepts: Start only from Initial, Stop until Stopped,
 * and the file messages only while Started. Start and Stop carry reply channels, so a dropped one
 * still gets an error answer. The finished index is handed out through the Completion task.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.Basis.Cleanup;
using Vallavan.FileSystem;
using Vallavan.Workspace;
using ReplyChannel = Microsoft.FSharp.Control.FSharpAsyncReplyChannel<Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, System.Exception>>;

namespace Vallavan.Index;

// The symbols agent: fed the workspace's files one at a time (and their total), indexes each, and once the files are all in
// freezes the index and completes with it.
public interface IWorkspaceSymbolsAgent : IProcessAgent<ResetRef<WorkspaceSymbolIndex>>
{
    /// <summary>
    /// Each of these three posts a message and returns at once; CanProcess accepts them only in the
    /// Started state.
    /// </summary>
    void HandleFileTotal(uint total);
    void HandleFileUpdated(WorkspaceFile file);
    void FileUpdatesCompleted();
}

// What the symbols agent works with: the workspace (workspace), its files (fileProvider), where it logs (logger) and whom it tells of its start (reactor).
[Serializable]
public sealed class WorkspaceSymbolsAgentOptions(IWorkspaceAgent workspace, IFileProvider fileProvider, ILogger logger, FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> reactor)
{
    internal readonly IWorkspaceAgent workspace = workspace;
    internal readonly IFileProvider fileProvider = fileProvider;
    internal readonly ILogger logger = logger;
    /// <summary>
    /// reactor maps a PrismEvent operation to an F# async, so telling it of an event is itself an
    /// async step that must be run.
    /// </summary>
    internal readonly FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> reactor = reactor;
}

// The symbols agent's state (F# union): files are taken while Started; Resolve while the index freezes.
[Serializable]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class WorkspaceSymbolsAgentState : IEquatable<WorkspaceSymbolsAgentState>, IStructuralEquatable
{
    /// <summary>
    /// Tag numbers follow the union case order; CanProcess and ToString switch on them.
    /// </summary>
    public static class Tags { public const int Initial = 0, Started = 1, Resolve = 2, Stopped = 3; }
    /// <summary>
    /// Only NewResolve sets item; the other cases are shared singletons with a null item.
    /// </summary>
    readonly WorkspaceSymbolIndexResolutionPhase item;
    WorkspaceSymbolsAgentState(int tag, WorkspaceSymbolIndexResolutionPhase item) => (Tag, this.item) = (tag, item);
    public int Tag { get; }
    public static WorkspaceSymbolsAgentState Initial { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get; } = new(Tags.Initial, null);
    public static WorkspaceSymbolsAgentState Started { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get; } = new(Tags.Started, null);
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static WorkspaceSymbolsAgentState NewResolve(WorkspaceSymbolIndexResolutionPhase item) => new(Tags.Resolve, item);
    public static WorkspaceSymbolsAgentState Stopped { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] get; } = new(Tags.Stopped, null);
    [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
    public WorkspaceSymbolIndexResolutionPhase Item => item;

    /// Start only at first, Stop until stopped, the files while started.
    public bool CanProcess(WorkspaceSymbolsAgentMessage msg) => msg.Tag switch
    {
        WorkspaceSymbolsAgentMessage.Tags.Start => Tag == Tags.Initial,
        WorkspaceSymbolsAgentMessage.Tags.Stop => Tag != Tags.Stopped,
        _ => Tag == Tags.Started,
    };

    /// <summary>
    /// Two states are equal when their tags match and, for Resolve, their phases are equal; the
    /// structural overload ignores its comparer.
    /// </summary>
    public bool Equals(WorkspaceSymbolsAgentState obj) => obj is not null && Tag == obj.Tag && Equals(item, obj.item);
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as WorkspaceSymbolsAgentState);
    public override bool Equals(object obj) => Equals(obj as WorkspaceSymbolsAgentState);
    public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    /// <summary>
    /// Hashing on the tag alone stays consistent with Equals, since equal states always share a
    /// tag; every Resolve state lands in one bucket.
    /// </summary>
    public override int GetHashCode() => Tag;
    /// <summary>
    /// Only Resolve prints its phase; any tag other than the first three prints as Stopped.
    /// </summary>
    public override string ToString() => Tag switch { Tags.Initial => "Initial", Tags.Started => "Started", Tags.Resolve => $"Resolve {item}", _ => "Stopped" };
}

// The symbols agent's messages (F# union).
[Serializable]
public abstract class WorkspaceSymbolsAgentMessage
{
    /// <summary>
    /// Start and Stop come first, so Descriptor can split commands from events with Tag &lt;= Stop.
    /// </summary>
    public static class Tags { public const int Start = 0, Stop = 1, HandleFileTotal = 2, HandleFileUpdated = 3, FileUpdatesCompleted = 4; }
    /// <summary>
    /// The internal constructor limits the cases to the nested classes and this assembly.
    /// </summary>
    internal WorkspaceSymbolsAgentMessage() { }
    public abstract int Tag { get; }
    public static WorkspaceSymbolsAgentMessage NewStart(ReplyChannel item) => new Start(item);
    public static WorkspaceSymbolsAgentMessage NewStop(ReplyChannel item) => new Stop(item);

    /// <summary>
    /// Start and Stop are external commands; HandleFileTotal, HandleFileUpdated and
    /// FileUpdatesCompleted are internal events.
    /// </summary>
    public AgentMessageDescriptor Descriptor => new(GetType().Name, Tag <= Tags.Stop ? AgentMessageType.Command : AgentMessageType.Event,
        Tag <= Tags.Stop ? AgentMessageAccess.External : AgentMessageAccess.Internal);

    /// <summary>
    /// Answers a refused message so its sender is not left waiting; only Start and Stop carry a
    /// reply channel, so the file messages get no reply.
    /// </summary>
    public void ReplyDroppedMessage()
    {
        // The error text comes from the descriptor's DroppedError, given the message type and the
        // agent's name.
        var error = FSharpResult<Unit, Exception>.NewError(Descriptor.DroppedError(nameof(WorkspaceSymbolsAgent)));
        if (this is Start start) start.Item.Reply(error);
        else if (this is Stop stop) stop.Item.Reply(error);
    }

    [Serializable] public sealed class Start(ReplyChannel item) : WorkspaceSymbolsAgentMessage { public ReplyChannel Item => item; public override int Tag => Tags.Start; }
    [Serializable] public sealed class Stop(ReplyChannel item) : WorkspaceSymbolsAgentMessage { public ReplyChannel Item => item; public override int Tag => Tags.Stop; }
    [Serializable] public sealed class HandleFileTotal(uint item) : WorkspaceSymbolsAgentMessage { public uint Item => item; public override int Tag => Tags.HandleFileTotal; }
    [Serializable] public sealed class HandleFileUpdated(WorkspaceFile item) : WorkspaceSymbolsAgentMessage { public WorkspaceFile Item => item; public override int Tag => Tags.HandleFileUpdated; }
    [Serializable] public sealed class FileUpdatesCompleted : WorkspaceSymbolsAgentMessage { public override int Tag => Tags.FileUpdatesCompleted; }
}

public sealed class WorkspaceSymbolsAgent : IWorkspaceSymbolsAgent, IAsyncDisposable
{
    internal static Trace<WorkspaceSymbolsAgent> trace;
    internal static int initializationFlag;
    internal static int lastId;

    internal readonly WorkspaceSymbolsAgentOptions agentOptions;
    internal readonly string agentDescriptor;
    internal readonly SafeTaskCompletionSource<ResetRef<WorkspaceSymbolIndex>> completion;
    /// <summary>
    /// Every agent begins Initial, so Start is the only message accepted before it runs.
    /// </summary>
    internal WorkspaceSymbolsAgentState state = WorkspaceSymbolsAgentState.Initial;
    internal ProgressIndex progress = ProgressIndex.Zero;
    internal int objectCount;
    internal readonly AtomicUsageState<WorkspaceSymbolsAgent> usage = new();
    internal readonly FSharpMailboxProcessor<WorkspaceSymbolsAgentMessage> agent;

    /// <summary>
    /// Forces the workflow class's static initialisation to run before any agent is built, ahead of
    /// the mailbox body the constructor starts.
    /// </summary>
    static WorkspaceSymbolsAgent() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ReportIndexHelpers.WorkspaceSymbolsAgentWorkflows).TypeHandle);

    WorkspaceSymbolsAgent(WorkspaceSymbolsAgentOptions options)
    {
        agentOptions = options;
        // lastId is shared by all instances, and Interlocked.Increment gives each agent its own
        // number, so the first one built is WorkspaceSymbolsAgent#1.
        agentDescriptor = $"WorkspaceSymbolsAgent#{Interlocked.Increment(ref lastId)}";
        // The prefix built from the descriptor tags what the completion source logs.
        completion = new SafeTaskCompletionSource<ResetRef<WorkspaceSymbolIndex>>(options.logger, agentDescriptor + ".completion.");
        // The mailbox starts running here with a body factory that holds this agent, so
        // agentOptions and completion must be assigned before this line; no cancellation token is
        // passed.
        agent = FSharpMailboxProcessor<WorkspaceSymbolsAgentMessage>.Start(new ReportIndexHelpers.WorkspaceSymbolsAgentWorkflows.MailboxBodyFactory { @this = this }, null);
    }

    /// A symbols agent over the workspace's files; it indexes the files it is handed once started.
    public static IWorkspaceSymbolsAgent New(WorkspaceSymbolsAgentOptions options) => new WorkspaceSymbolsAgent(options);

    /// <summary>
    /// These calls return at once; the mailbox queues the messages in the order they are posted.
    /// </summary>
    void IWorkspaceSymbolsAgent.HandleFileTotal(uint total) => agent.Post(new WorkspaceSymbolsAgentMessage.HandleFileTotal(total));
    void IWorkspaceSymbolsAgent.HandleFileUpdated(WorkspaceFile file) => agent.Post(new WorkspaceSymbolsAgentMessage.HandleFileUpdated(file));
    void IWorkspaceSymbolsAgent.FileUpdatesCompleted() => agent.Post(new WorkspaceSymbolsAgentMessage.FileUpdatesCompleted());
    string IProcessAgent<ResetRef<WorkspaceSymbolIndex>>.Descriptor => agentDescriptor;
    /// <summary>
    /// Completes with the index once the agent is done; callers await this rather than the file
    /// posts.
    /// </summary>
    Task<ResetRef<WorkspaceSymbolIndex>> IProcessAgent<ResetRef<WorkspaceSymbolIndex>>.Completion => completion.Task;
    ProgressIndex IProcessAgent<ResetRef<WorkspaceSymbolIndex>>.Progress => progress;
    /// <summary>
    /// Delay builds the start workflow only when the returned async runs, so calling StartAsync by
    /// itself sends nothing.
    /// </summary>
    FSharpAsync<Unit> IProcessAgent<ResetRef<WorkspaceSymbolIndex>>.StartAsync() =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new ReportIndexHelpers.WorkspaceSymbolsAgentWorkflows.StartAsyncWorkflow(this));
    FSharpAsync<Unit> IProcessAgent<ResetRef<WorkspaceSymbolIndex>>.StopAsync() =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new ReportIndexHelpers.WorkspaceSymbolsAgentWorkflows.StopAsyncWorkflow { @this = this });
    /// <summary>
    /// Disposal goes through the usage state, which is given a holder of this agent.
    /// </summary>
    ValueTask IAsyncDisposable.DisposeAsync() => usage.DisposeAsync(new ReportIndexHelpers.WorkspaceSymbolsAgentWorkflows.AgentHolder(this), null);
}
