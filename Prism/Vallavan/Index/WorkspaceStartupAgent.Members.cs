/*
 * Drives the loading of a workspace through a mailbox loop whose state moves from Initial to
 * Discovery, Indexing and Completed, while CanProcess decides which message each state accepts. A
 * Start message creates and starts the discovery agent, and its completion posts StartIndexing.
 * That handler creates the workspace and symbols agents, passes every updated file to the symbols
 * agent, and forwards the file total and the end of updates; the symbols agent's completion then
 * posts Complete, which sets the agent's completion to the index. A sub-agent that fails or is
 * cancelled posts InternalStop instead. Each sub-agent joins the cleanup queue as it is created,
 * and once the loop ends the file provider is disposed and `exited` is set, which disposal awaits.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.Basis.Cleanup;
using Vallavan.FileSystem;
using Vallavan.Index;
using Vallavan.Syntax;
using Vallavan.Workspace;
using ReplyChannel = Microsoft.FSharp.Control.FSharpAsyncReplyChannel<Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, System.Exception>>;
using Reactor = Microsoft.FSharp.Core.FSharpFunc<Vallavan.Basis.Operation<Vallavan.Basis.PrismEvent>, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>>;

namespace Vallavan.Index
{
    // The agent that loads a workspace: discovery, then the workspace's files indexed by the symbols agent, then the frozen index.
    public interface IWorkspaceStartupAgent : IProcessAgent<ResetRef<WorkspaceSymbolIndex>>, IAsyncDisposable
    {
        WorkspaceStartupStage Stage { get; }
        WorkspaceSourceRef SourceRef { get; }
        IFileProvider FileProvider { get; }
        IPackageCacheAgent PackageCache { get; }
        ICompilationUnitParserAgent Parser { get; }
        /// <summary>
        /// The three sub-agents in the order startup creates them: discovery first, then workspace
        /// and symbols together once discovery has completed.
        /// </summary>
        IWorkspaceDiscoveryAgent Discovery { get; }
        IWorkspaceAgent Workspace { get; }
        IWorkspaceSymbolsAgent Symbols { get; }
    }

    /// <summary>
    /// The values match the first four state tags, 0 to 3, which lets the state's ToString cast its
    /// tag to this enum; tag 4, Stopped, has no stage.
    /// </summary>
    public enum WorkspaceStartupStage { Initial, Discovery, Indexing, Completed }

    // The startup agent's state (F# union).
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class WorkspaceStartupAgentState : IEquatable<WorkspaceStartupAgentState>, IStructuralEquatable
    {
        /// <summary>
        /// Tags 0 to 3 follow the order of the stages, so a check such as Tag &lt; Completed means
        /// any state before the index is complete; Stopped is last, at 4, and so fails that check
        /// too.
        /// </summary>
        public static class Tags { public const int Initial = 0, Discovery = 1, Indexing = 2, Completed = 3, Stopped = 4; }
        /// <summary>
        /// Private, so only the five static instances below exist; none carries data, which is why
        /// equality and hashing use the tag alone.
        /// </summary>
        WorkspaceStartupAgentState(int tag) => Tag = tag;
        public int Tag { get; }
        public static WorkspaceStartupAgentState Initial { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get; } = new(Tags.Initial);
        public static WorkspaceStartupAgentState Discovery { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get; } = new(Tags.Discovery);
        public static WorkspaceStartupAgentState Indexing { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get; } = new(Tags.Indexing);
        public static WorkspaceStartupAgentState Completed { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] get; } = new(Tags.Completed);
        public static WorkspaceStartupAgentState Stopped { [CompilationMapping(SourceConstructFlags.UnionCase, 4)] get; } = new(Tags.Stopped);

        /// Each stage's message in its stage; Stop until the index is complete; an internal stop until stopped.
        public bool CanProcess(WorkspaceStartupAgentMessage msg) => msg.Tag switch
        {
            WorkspaceStartupAgentMessage.Tags.Start => Tag == Tags.Initial,
            WorkspaceStartupAgentMessage.Tags.StartIndexing => Tag == Tags.Discovery,
            WorkspaceStartupAgentMessage.Tags.Complete => Tag == Tags.Indexing,
            WorkspaceStartupAgentMessage.Tags.InternalStop => Tag != Tags.Stopped,
            _ => Tag < Tags.Completed,
        };

        /// <summary>
        /// Two states are equal exactly when their tags are; the overload taking a comparer ignores
        /// it.
        /// </summary>
        public bool Equals(WorkspaceStartupAgentState obj) => obj is not null && Tag == obj.Tag;
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as WorkspaceStartupAgentState);
        public override bool Equals(object obj) => Equals(obj as WorkspaceStartupAgentState);
        public int GetHashCode(IEqualityComparer comp) => Tag;
        public override int GetHashCode() => Tag;
        /// <summary>
        /// Stopped is named here because it has no stage; any other tag is cast to
        /// WorkspaceStartupStage, whose names are the same.
        /// </summary>
        public override string ToString() => Tag == Tags.Stopped ? "Stopped" : ((WorkspaceStartupStage)Tag).ToString();
    }

    // The startup agent's messages (F# union).
    [Serializable]
    public abstract class WorkspaceStartupAgentMessage
    {
        /// <summary>
        /// Start and Stop carry the external caller's reply channel, Complete the finished index
        /// and InternalStop an optional error; StartIndexing carries nothing, so one shared
        /// instance serves every post.
        /// </summary>
        public static class Tags { public const int Start = 0, StartIndexing = 1, Complete = 2, InternalStop = 3, Stop = 4; }
        /// <summary>
        /// Internal, so outside the assembly the nested cases below remain the only subclasses.
        /// </summary>
        internal WorkspaceStartupAgentMessage() { }
        public abstract int Tag { get; }
        public static WorkspaceStartupAgentMessage NewStart(ReplyChannel item) => new Start(item);
        public static WorkspaceStartupAgentMessage StartIndexing { get; } = new _StartIndexing();
        public static WorkspaceStartupAgentMessage NewComplete(ResetRef<WorkspaceSymbolIndex> item) => new Complete(item);
        public static WorkspaceStartupAgentMessage NewInternalStop(FSharpOption<Exception> item) => new InternalStop(item);
        public static WorkspaceStartupAgentMessage NewStop(ReplyChannel item) => new Stop(item);

        /// <summary>
        /// The name is the case's class name with leading underscores trimmed, so _StartIndexing
        /// logs as StartIndexing. Complete is an event and every other case a command; only Start
        /// and Stop are external, the rest being posted by the agent's own continuations and
        /// disposal.
        /// </summary>
        public AgentMessageDescriptor Descriptor => new(GetType().Name.TrimStart('_'), Tag == Tags.Complete ? AgentMessageType.Event : AgentMessageType.Command,
            Tag is Tags.Start or Tags.Stop ? AgentMessageAccess.External : AgentMessageAccess.Internal);

        [Serializable] public sealed class Start(ReplyChannel item) : WorkspaceStartupAgentMessage { internal readonly ReplyChannel item = item; public override int Tag => Tags.Start; }
        /// <summary>
        /// The underscore keeps the class name apart from the static StartIndexing property above.
        /// </summary>
        [Serializable] public sealed class _StartIndexing : WorkspaceStartupAgentMessage { public override int Tag => Tags.StartIndexing; }
        [Serializable] public sealed class Complete(ResetRef<WorkspaceSymbolIndex> item) : WorkspaceStartupAgentMessage { internal readonly ResetRef<WorkspaceSymbolIndex> item = item; public override int Tag => Tags.Complete; }
        /// <summary>
        /// None is the plain stop that disposal posts; Some carries the exception of a sub-agent
        /// that failed.
        /// </summary>
        [Serializable] public sealed class InternalStop(FSharpOption<Exception> item) : WorkspaceStartupAgentMessage { internal readonly FSharpOption<Exception> item = item; public override int Tag => Tags.InternalStop; }
        [Serializable] public sealed class Stop(ReplyChannel item) : WorkspaceStartupAgentMessage { internal readonly ReplyChannel item = item; public override int Tag => Tags.Stop; }
    }

    public partial class WorkspaceStartupAgent
    {
        /// The sub-agents, disposed once the agent's loop ends.
        internal readonly CleanupQueue<string> cleanup;
        /// Set once the loop has ended and the sub-agents and the file provider are disposed.
        internal readonly TaskCompletionSource exited = new(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// One trace for the class, bound to the shared activity source; the mailbox loop runs
        /// inside its verbose MailboxProcessor span.
        /// </summary>
        static WorkspaceStartupAgent() => trace = new Trace<WorkspaceStartupAgent>(PrismActivitySources.activitySource);

        internal WorkspaceStartupAgent(WorkspaceStartupAgentOptions options)
        {
            this.options = options;
            // Interlocked.Increment gives each agent a distinct number even when agents are
            // created concurrently, so logs read WorkspaceStartupAgent#1, WorkspaceStartupAgent#2
            // and so on.
            agentDescriptor = $"WorkspaceStartupAgent#{Interlocked.Increment(ref lastAgentId)}";
            // Checked through Guard by the start and stop steps before they post anything.
            usage = new AtomicUsageState<WorkspaceStartupAgent>();
            state = WorkspaceStartupAgentState.Initial;
            // The task callers await for the index; the label ties its log lines to this agent.
            completion = new SafeTaskCompletionSource<ResetRef<WorkspaceSymbolIndex>>(options.logger, agentDescriptor + ".completion.");
            // Dead references until the Start and StartIndexing handlers replace them;
            // StartIndexing reads workspaceDiscoveryAgent.Value, so it relies on Start having run
            // first.
            workspaceDiscoveryAgent = ResetRef.Dead<IWorkspaceDiscoveryAgent>();
            workspaceAgent = ResetRef.Dead<IWorkspaceAgent>();
            workspaceSymbolsAgent = ResetRef.Dead<IWorkspaceSymbolsAgent>();
            // The queue the handlers add each sub-agent to as they create it, under the tags
            // discovery, workspace and symbols.
            cleanup = new CleanupQueue<string>(options.logger, null, FSharpOption<string>.Some(agentDescriptor + ".cleanup"), null);
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            // The loop runs inside the trace span and the cleanup scope; the finally action runs
            // whether the loop ends normally or by an exception, and no cancellation token is
            // passed.
            agent = FSharpMailboxProcessor<WorkspaceStartupAgentMessage>.Start(FuncConvert.FromFunc<FSharpMailboxProcessor<WorkspaceStartupAgentMessage>, FSharpAsync<Unit>>(inbox =>
                builder.TryFinally(builder.Delay(FuncConvert.FromFunc(() =>
                        builder.Using<IDisposable, Unit>(trace.Verbose("MailboxProcessor"), new ReportIndexHelpers.AgentFactories.CleanupScope(this, cleanup, inbox)))),
                    FuncConvert.FromAction(() =>
                    {
                        // Waited on synchronously because the finally action is not async; the
                        // provider is disposed here even when it was passed in to Create.
                        options.fileProvider.DisposeAsync().AsTask().Wait();
                        // Set last, so a disposer awaiting exited resumes only once the provider
                        // is disposed; the source runs continuations asynchronously, so that
                        // disposer does not resume inline on this thread.
                        exited.TrySetResult();
                    }))), null);
        }

        /// A startup agent over the source: its files read through the provider given (which the agent then owns) or opened now,
        /// packages stored through the cache, .al files read by the AL parser.
        public static IWorkspaceStartupAgent Create(WorkspaceSourceRef sourceRef, IPackageCacheAgent packageCache, ILogger logger, FSharpOption<Reactor> reactor,
            FSharpOption<bool> memoryCacheFiles, FSharpOption<Synchronicity> loading, FSharpOption<bool> keepObjectsInMemory, FSharpOption<FSharpEvent<Tuple<AlObjectInfo, Guid>>> onObject,
            FSharpOption<PackageResolutionDepth> packageResolutionDepth, FSharpOption<bool> isResolvingModulesUsingPackageCache,
            FSharpOption<IPackageCachePathSettingResolver> settingResolver, FSharpOption<ModuleFormats> acceptedModuleFormats, IFileProvider fileProvider = null)
        {
            // Without a provider the source opens one now, and the caller is blocked until it is
            // ready.
            fileProvider ??= FSharpAsync.RunSynchronously(sourceRef.GetFileProviderAsync(logger, loading, memoryCacheFiles, null), null, null);
            // Without a setting resolver the discovery context's default package path resolver is
            // used; otherwise the resolver's Resolve method is wrapped as an F# function.
            var resolver = settingResolver is null ? WorkspaceDiscoveryAgentContext.DefaultPackagePathResolver
                : FuncConvert.FromFunc<FilePath, FSharpList<PackagePathSettingResolution>>(settingResolver.Value.Resolve);
            return New(NewOptions(fileProvider, sourceRef, packageCache, logger, reactor, loading, keepObjectsInMemory, onObject, packageResolutionDepth,
                isResolvingModulesUsingPackageCache, resolver, acceptedModuleFormats));
        }

        /// <summary>
        /// Unset options take defaults here: package resolution depth All, module resolution
        /// through the package cache on, module format PrettyText, objects not kept in memory,
        /// asynchronous loading, and a reactor that returns an empty async; .al files are always
        /// parsed by the AL source parser.
        /// </summary>
        internal static WorkspaceStartupAgentOptions NewOptions(IFileProvider fileProvider, WorkspaceSourceRef sourceRef, IPackageCacheAgent packageCache, ILogger logger,
            FSharpOption<Reactor> reactor, FSharpOption<Synchronicity> loading, FSharpOption<bool> keepObjectsInMemory, FSharpOption<FSharpEvent<Tuple<AlObjectInfo, Guid>>> onObject,
            FSharpOption<PackageResolutionDepth> packageResolutionDepth, FSharpOption<bool> isResolvingModulesUsingPackageCache,
            FSharpFunc<FilePath, FSharpList<PackagePathSettingResolution>> packagePathResolver, FSharpOption<ModuleFormats> acceptedModuleFormats) =>
            new(fileProvider, sourceRef, packageResolutionDepth?.Value ?? PackageResolutionDepth.All, isResolvingModulesUsingPackageCache?.Value ?? true, packagePathResolver,
                packageCache, acceptedModuleFormats?.Value ?? ModuleFormats.PrettyText, keepObjectsInMemory?.Value ?? false, onObject, loading?.Value ?? Synchronicity.Asynchronous,
                FuncConvert.FromFunc<Tuple<SourceFileInfo, FSharpSet<PreprocessorSymbol>, FSharpList<CompilerDirective>>, CompilationUnitFile>(
                    request => Vallavan.ALParser.AlSourceParser.parse(request.Item1, request.Item2, request.Item3)),
                logger, reactor?.Value ?? FuncConvert.FromFunc<Operation<PrismEvent>, FSharpAsync<Unit>>(_ => ExtraTopLevelOperators.DefaultAsyncBuilder.Zero()));
    }
}

namespace ReportIndexHelpers
{
    internal static partial class AgentFactories
    {
        /// <summary>
        /// The default F# async builder, used for the empty asyncs the steps return when they have
        /// nothing to do.
        /// </summary>
        static FSharpAsyncBuilder Builder => ExtraTopLevelOperators.DefaultAsyncBuilder;

        /// The agent's next state, logged.
        internal static void SetState(WorkspaceStartupAgent @this, WorkspaceStartupAgentState state)
        {
            // Logged before the assignment, so the line reads old then new state, for example
            // Discovery -> Indexing.
            @this.options.logger.Debug("{agent:l} {from:l} -> {to:l}", @this.agentDescriptor, @this.state.ToString(), state.ToString());
            @this.state = state;
        }

        /// A message that failed: logged, and the agent stopped with the error.
        internal static FSharpAsync<Unit> LogAndFailCompletion(WorkspaceStartupAgent @this, WorkspaceStartupAgentMessage msg, Exception ex)
        {
            // The error is logged against the message's descriptor before the stop is handled.
            msg.Descriptor.LogErrorTo(@this.options.logger, @this.agentDescriptor, ex);
            // The error goes to the internal error handler as Some, and that handler is invoked at
            // once with a null unit argument.
            return new InternalErrorHandler(@this, msg, FSharpOption<Exception>.Some(ex)).Invoke(null);
        }

        /// <summary>
        /// Yields the first inner exception of a failed task's AggregateException; a cancelled task
        /// has not failed, so it yields None, and the InternalStop posted then has no error, the
        /// case FailOrCancelCompletion treats as a cancellation.
        /// </summary>
        static FSharpOption<Exception> Failure(Task task) => task.IsFaulted ? FSharpOption<Exception>.Some(task.Exception.InnerException) : null;

        /// <summary>
        /// Runs the task-returning body as an F# async through ProtectedMessageHandler, together
        /// with the agent and the message it handles.
        /// </summary>
        static FSharpAsync<Unit> Protected(WorkspaceStartupAgent @this, WorkspaceStartupAgentMessage msg, Func<Task> body) =>
            AsyncPrimitives.MakeAsync(new ProtectedMessageHandler(@this, msg, AgentLoops.FromTask(body)));

        // Start: the discovery agent; once it completes, indexing starts.
        internal sealed class StartMessageHandler(WorkspaceStartupAgent @this, FSharpMailboxProcessor<WorkspaceStartupAgentMessage> inbox, WorkspaceStartupAgentMessage msg, ReplyChannel replyChannel)
            : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            public override FSharpAsync<Unit> Invoke(Activity span) => Protected(@this, msg, async () =>
            {
                // The reply is sent before discovery runs, so the Start caller resumes without
                // waiting for the index, which is awaited through the completion.
                replyChannel.Reply(FSharpResult<Unit, Exception>.NewOk(null));
                SetState(@this, WorkspaceStartupAgentState.Discovery);
                var options = @this.options;
                // Discovery reads through the shared file provider, starting from the empty path,
                // with the package path resolver chosen in the options.
                var discovery = WorkspaceDiscoveryAgent.New(new WorkspaceDiscoveryAgentContext(options.fileProvider, FSharpOption<WorkspaceSourceRef>.Some(options.sourceRef),
                    FilePath.Empty, options.packageCachePathResolver, options.logger));
                // StartIndexing later reads this reference to hand the discovery agent to the
                // workspace agent.
                @this.workspaceDiscoveryAgent = ResetRef<IWorkspaceDiscoveryAgent>.Of(discovery);
                // Registered before it starts, so it is still disposed when the loop ends if
                // starting it throws.
                @this.cleanup.Add(new TaggedDisposeAction<string>("discovery", DisposeAction.NewAsyncDisposable((IAsyncDisposable)discovery), null));
                // Awaits only the start; discovery's outcome arrives through its completion below.
                await FSharpAsync.StartAsTask(discovery.StartAsync(), null, null);
                // The continuation runs on the thread pool and posts back into the mailbox, so the
                // next step runs on the agent's loop: success leads to StartIndexing, anything
                // else to InternalStop.
                _ = discovery.Completion.ContinueWith(done => inbox.Post(done.IsCompletedSuccessfully ? WorkspaceStartupAgentMessage.StartIndexing
                    : WorkspaceStartupAgentMessage.NewInternalStop(Failure(done))), TaskScheduler.Default);
            });
        }

        // StartIndexing: the workspace agent loads the discovered modules and hands each file to the symbols agent; the symbols agent's index completes the start.
        internal sealed class StartIndexingMessageHandler(WorkspaceStartupAgent @this, FSharpMailboxProcessor<WorkspaceStartupAgentMessage> inbox, WorkspaceStartupAgentMessage msg)
            : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            public override FSharpAsync<Unit> Invoke(Activity span) => Protected(@this, msg, async () =>
            {
                var options = @this.options;
                // Modules resolve through the package cache only when that option is on; otherwise
                // no cache is passed.
                var workspace = WorkspaceAgent.New(new WorkspaceAgentOptions(@this.workspaceDiscoveryAgent.Value,
                    options.isResolvingModulesUsingPackageCache ? FSharpOption<IPackageCacheAgent>.Some(options.packageCache) : null,
                    options.fileProvider, options.parser, options.keepObjectsInMemory, options.logger, options.reactor));
                @this.workspaceAgent = ResetRef<IWorkspaceAgent>.Of(workspace);
                @this.cleanup.Add(new TaggedDisposeAction<string>("workspace", DisposeAction.NewAsyncDisposable((IAsyncDisposable)workspace), null));
                // The symbols agent indexes what this workspace agent loads, reading through the
                // same file provider.
                var symbols = WorkspaceSymbolsAgent.New(new WorkspaceSymbolsAgentOptions(workspace, options.fileProvider, options.logger, options.reactor));
                @this.workspaceSymbolsAgent = ResetRef<IWorkspaceSymbolsAgent>.Of(symbols);
                @this.cleanup.Add(new TaggedDisposeAction<string>("symbols", DisposeAction.NewAsyncDisposable((IAsyncDisposable)symbols), null));
                // Indexing is the only state in which the Complete posted below is accepted.
                SetState(@this, WorkspaceStartupAgentState.Indexing);
                // done.Result is read only on success; the index it holds becomes the agent's
                // completion once Complete is handled.
                _ = symbols.Completion.ContinueWith(done => inbox.Post(done.IsCompletedSuccessfully ? WorkspaceStartupAgentMessage.NewComplete(done.Result)
                    : WorkspaceStartupAgentMessage.NewInternalStop(Failure(done))), TaskScheduler.Default);
                await FSharpAsync.StartAsTask(symbols.StartAsync(), null, null);
                // The subscription is made before workspace.StartAsync below.
                await FSharpAsync.StartAsTask(workspace.FileUpdated.Subscribe(FuncConvert.FromAction<WorkspaceFile>(file =>
                {
                    // Each file goes to the symbols agent before any onObject event is raised for
                    // it.
                    symbols.HandleFileUpdated(file);
                    // Only a compilation unit whose parse result is Ok raises onObject, once per
                    // object with the file's id; a failed parse or any other kind of file raises
                    // nothing.
                    if (options.onObject is { } onObject && file is WorkspaceFile.CompilationUnitFile { item.compilationUnitResult.IsOk: true } unit)
                        foreach (var info in unit.item.compilationUnitResult.ResultValue.objects)
                            onObject.Value.Trigger(Tuple.Create(info, unit.item.id));
                })), null, null);
                // The total reaches the symbols agent only when the tally task runs to completion;
                // a tally that fails or is cancelled is ignored by this continuation.
                _ = workspace.FileTally.ContinueWith(total => symbols.HandleFileTotal(total.Result), TaskContinuationOptions.OnlyOnRanToCompletion);
                // A successful workspace completion tells the symbols agent that file updates are
                // over; a failure or cancellation stops the agent.
                _ = workspace.Completion.ContinueWith(done =>
                {
                    if (done.IsCompletedSuccessfully) symbols.FileUpdatesCompleted();
                    else inbox.Post(WorkspaceStartupAgentMessage.NewInternalStop(Failure(done)));
                }, TaskScheduler.Default);
                // Started last, after every subscription and continuation on the workspace agent
                // is in place.
                await FSharpAsync.StartAsTask(workspace.StartAsync(), null, null);
            });
        }

        // Complete: the index is the agent's completion.
        internal sealed class CompleteMessageHandler(WorkspaceStartupAgent @this, WorkspaceStartupAgentMessage msg, ResetRef<WorkspaceSymbolIndex> state0) : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            public override FSharpAsync<Unit> Invoke(Activity span) => Protected(@this, msg, () =>
            {
                // Complete is accepted only in Indexing and the state leaves Indexing here, so
                // CanProcess refuses any later Complete before it reaches this handler.
                SetState(@this, WorkspaceStartupAgentState.Completed);
                @this.completion.SetResult(state0);
                // Logged only after the completion holds the index.
                @this.options.logger.Information("{agent:l} completed", @this.agentDescriptor);
                return Task.CompletedTask;
            });
        }

        // An internal stop: the completion fails with the error, or is cancelled without one.
        internal sealed class FailOrCancelCompletion(WorkspaceStartupAgent @this, FSharpOption<Exception> errorOpt) : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public override FSharpAsync<Unit> Invoke(Unit _)
            {
                // With an error the completion fails and the error is logged; without one it is
                // cancelled.
                if (errorOpt is { } error)
                {
                    @this.completion.TrySetException(error.Value);
                    @this.options.logger.Error(error.Value, "{agent:l} stopped (failed)", @this.agentDescriptor);
                }
                else if (@this.completion.TrySetCanceled())
                    @this.options.logger.Information("{agent:l} stopped (cancelled)", @this.agentDescriptor);
                // The stop itself finishes synchronously, so an empty async is returned.
                return Builder.Zero();
            }
        }

        /// <summary>
        /// Runs the computation and, on an exception, logs it against the message and continues
        /// with an empty async, so the exception goes no further than this wrapper.
        /// </summary>
        internal sealed class ErrorLoggingTryWith(WorkspaceStartupAgent @this, WorkspaceStartupAgentMessage msg, FSharpAsync<Unit> computation) : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => AsyncPrimitives.TryWith(ctxt, computation,
                FuncConvert.FromFunc<Exception, FSharpOption<FSharpAsync<Unit>>>(ex =>
                {
                    msg.Descriptor.LogErrorTo(@this.options.logger, @this.agentDescriptor, ex);
                    return FSharpOption<FSharpAsync<Unit>>.Some(Builder.Zero());
                }));
        }

        internal sealed class NotStoppedCondition(WorkspaceStartupAgent @this) : FSharpFunc<Unit, bool>
        {
            /// <summary>
            /// The loop's condition: it goes on taking messages until the state is Stopped.
            /// </summary>
            public override bool Invoke(Unit _) => !@this.state.Equals(WorkspaceStartupAgentState.Stopped);
        }

        internal sealed class StartAgentStep(WorkspaceStartupAgent @this) : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public override FSharpAsync<Unit> Invoke(Unit _)
            {
                // Guard is called before the state is read.
                @this.usage.Guard(FSharpOption<string>.Some(@this.agentDescriptor));
                // Only an Initial agent posts Start and awaits its reply; in any later state
                // starting again does nothing.
                return @this.state.Equals(WorkspaceStartupAgentState.Initial)
                    ? MailboxProcessorExtensions.ConfigurablePostAndAsyncReply(@this.agent, FuncConvert.FromFunc<ReplyChannel, WorkspaceStartupAgentMessage>(WorkspaceStartupAgentMessage.NewStart), null)
                    : Builder.Zero();
            }
        }

        // Stop: until the index is complete the start is cancelled; the sub-agents are disposed as the loop ends.
        internal sealed class StopAgentStep(WorkspaceStartupAgent @this) : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public override FSharpAsync<Unit> Invoke(Unit _)
            {
                @this.usage.Guard(FSharpOption<string>.Some(@this.agentDescriptor));
                // Before Completed, Stop is posted and its reply awaited; in Completed or Stopped
                // (tags 3 and 4) stopping does nothing and the index stays the result.
                return @this.state.Tag < WorkspaceStartupAgentState.Tags.Completed
                    ? MailboxProcessorExtensions.ConfigurablePostAndAsyncReply(@this.agent, FuncConvert.FromFunc<ReplyChannel, WorkspaceStartupAgentMessage>(WorkspaceStartupAgentMessage.NewStop), null)
                    : Builder.Zero();
            }
        }

        // Dispose: the loop ends (a start not complete is cancelled), then the sub-agents and the file provider are disposed.
        internal sealed class AgentDisposer(WorkspaceStartupAgent @this) : FSharpFunc<Unit, Task<Unit>>
        {
            public override async Task<Unit> Invoke(Unit _)
            {
                // InternalStop is posted rather than Stop because CanProcess accepts it in every
                // state but Stopped, including Completed, where Stop is refused; it carries no
                // error.
                if (!@this.state.Equals(WorkspaceStartupAgentState.Stopped))
                    @this.agent.Post(WorkspaceStartupAgentMessage.NewInternalStop(null));
                // Awaits the loop's finally action, so disposal returns only after the sub-agents
                // and the file provider are disposed.
                await @this.exited.Task;
                // Null is the F# unit value.
                return null;
            }
        }

        // A source with no module file: an artificial app.json depending on the packages it holds, which are searched for anywhere in it.
        internal sealed class ArtificialAsyncDeferred(WorkspaceSourceRef sourceRef, IPackageCacheAgent packageCache, IFileProvider fileProvider, ILogger logger,
            FSharpOption<Reactor> reactor, FSharpOption<Synchronicity> loading, FSharpOption<FSharpEvent<Tuple<AlObjectInfo, Guid>>> onObject,
            FSharpOption<bool> isResolvingModulesUsingPackageCache, FSharpOption<ModuleFormats> acceptedModuleFormats) : FSharpFunc<Unit, FSharpAsync<IWorkspaceStartupAgent>>
        {
            /// <summary>
            /// One resolution with the empty path, returned for every module file whatever its
            /// path.
            /// </summary>
            static readonly FSharpList<PackagePathSettingResolution> Anywhere = FSharpList<PackagePathSettingResolution>.Cons(new PackagePathSettingResolution(FilePath.Empty),
                FSharpList<PackagePathSettingResolution>.Empty);

            /// <summary>
            /// The artificial app.json is added through a new provider, which the options use in
            /// place of the given one; keepObjectsInMemory and packageResolutionDepth are left
            /// unset, so they take NewOptions' defaults, false and All.
            /// </summary>
            public override FSharpAsync<IWorkspaceStartupAgent> Invoke(Unit _) =>
                Builder.Bind(ArtificialModuleAugmentation.AddAppJsonFileWithDepencenciesAsync(fileProvider, sourceRef.Type, logger),
                    FuncConvert.FromFunc<IFileProvider, FSharpAsync<IWorkspaceStartupAgent>>(provider => Builder.Return(WorkspaceStartupAgent.New(
                        WorkspaceStartupAgent.NewOptions(provider, sourceRef, packageCache, logger, reactor, loading, null, onObject, null, isResolvingModulesUsingPackageCache,
                            FuncConvert.FromFunc<FilePath, FSharpList<PackagePathSettingResolution>>(_ => Anywhere), acceptedModuleFormats)))));
        }

        internal sealed partial class InternalErrorHandler
        {
            /// <summary>
            /// The error option is kept as given; LogAndFailCompletion passes Some, so its stop
            /// carries the error.
            /// </summary>
            internal InternalErrorHandler(WorkspaceStartupAgent @this, WorkspaceStartupAgentMessage msg, FSharpOption<Exception> errorOpt) =>
                (this.@this, this.msg, this.errorOpt) = (@this, msg, errorOpt);
        }

        internal sealed partial class StopReplyHandler
        {
            /// <summary>
            /// The channel is the Stop caller's, the one the stop step awaits a reply on.
            /// </summary>
            internal StopReplyHandler(WorkspaceStartupAgent @this, ReplyChannel replyChannel) => (this.@this, this.replyChannel) = (@this, replyChannel);
        }

        internal sealed partial class ExceptionRecovery
        {
            internal ExceptionRecovery(WorkspaceStartupAgent @this, WorkspaceStartupAgentMessage msg) => (this.@this, this.msg) = (@this, msg);
        }

        internal sealed partial class ProtectedMessageHandler
        {
            /// <summary>
            /// The computation is the handler body Protected builds from the task-returning
            /// delegate.
            /// </summary>
            internal ProtectedMessageHandler(WorkspaceStartupAgent @this, WorkspaceStartupAgentMessage msg, FSharpAsync<Unit> computation) =>
                (this.@this, this.msg, this.computation) = (@this, msg, computation);
        }

        internal sealed partial class StopMessageHandler
        {
            internal StopMessageHandler(WorkspaceStartupAgent @this, WorkspaceStartupAgentMessage msg, ReplyChannel replyChannel) =>
                (this.@this, this.msg, this.replyChannel) = (@this, msg, replyChannel);
        }

        internal sealed partial class MessageDispatcher
        {
            internal MessageDispatcher(WorkspaceStartupAgent @this, FSharpMailboxProcessor<WorkspaceStartupAgentMessage> inbox, WorkspaceStartupAgentMessage msg, bool canProcessMessage) =>
                (this.@this, this.inbox, this.msg, this.canProcessMessage) = (@this, inbox, msg, canProcessMessage);
        }

        internal sealed partial class MessageLoopHandler
        {
            internal MessageLoopHandler(WorkspaceStartupAgent @this, FSharpMailboxProcessor<WorkspaceStartupAgentMessage> inbox) => (this.@this, this.inbox) = (@this, inbox);
        }

        internal sealed partial class ReceiveLoop
        {
            internal ReceiveLoop(WorkspaceStartupAgent @this, FSharpMailboxProcessor<WorkspaceStartupAgentMessage> inbox) => (this.@this, this.inbox) = (@this, inbox);
        }

        internal sealed partial class ExitLogger
        {
            internal ExitLogger(WorkspaceStartupAgent @this) => this.@this = @this;
        }

        internal sealed partial class CleanupLoop
        {
            internal CleanupLoop(WorkspaceStartupAgent @this, FSharpMailboxProcessor<WorkspaceStartupAgentMessage> inbox) => (this.@this, this.inbox) = (@this, inbox);
        }

        internal sealed partial class CleanupScope
        {
            /// <summary>
            /// Holds the same cleanup queue the agent keeps, the one the Start and StartIndexing
            /// handlers add sub-agents to.
            /// </summary>
            internal CleanupScope(WorkspaceStartupAgent @this, CleanupQueue<string> cleanup, FSharpMailboxProcessor<WorkspaceStartupAgentMessage> inbox) =>
                (this.@this, this.cleanup, this.inbox) = (@this, cleanup, inbox);
        }
    }
}
