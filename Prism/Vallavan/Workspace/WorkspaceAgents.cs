/*
 * Loads the modules of a workspace and parses their files through message-driven agents.
 * WorkspaceAgent runs an F# mailbox loop that keeps its module agents in a dictionary local to
 * that loop, and it stops all of them when it stops. Module agents are given the shared
 * CompilationUnitParserAgent, which parses CompilationUnitParseRequest values in parallel and
 * hands each file back through the request's reply.
 * IWorkspaceModuleAgent.CompilationUnitParseResult is how a parsed file reaches a module agent's
 * mailbox. The union-style message and state types decide which messages an agent accepts and who
 * may send them; Start and Stop carry reply channels, which receive an error when their message is
 * dropped. GetObject finds an object's compilation unit through the workspace's map, then returns
 * the kept tree or parses the source again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.SymbolReference;
using Vallavan.SymbolReference.Parser;
using Vallavan.Syntax;

namespace Vallavan.Workspace;

// One module of the workspace, loaded by its own agent: its files are parsed and its translation files read.
public interface IWorkspaceModuleAgent : IProcessAgent<Unit>
{
    Guid Id { get; }
    RequiredModuleStatus Module { get; }
    /// <summary>
    /// None for a workspace source module, whose agent returns null here.
    /// </summary>
    FSharpOption<IPackageCacheModuleAgent> Cache { get; }
    ImmutableArray<TranslationFileMetadata> TranslationFileMetadata { get; }
    /// <summary>
    /// Hands a parsed file to the module's agent. The source module agent posts it to its mailbox
    /// and returns at once.
    /// </summary>
    void CompilationUnitParseResult(CompilationUnitFile file);
}

// The files of a module: those loaded so far, each as it is loaded, how many there are, and where they are.
public interface IWorkspaceFileScope
{
    FSharpList<WorkspaceFile> Files { get; }
    IEventAgent<WorkspaceFile> FileUpdated { get; }
    /// <summary>
    /// Completes with the number of files in scope.
    /// </summary>
    Task<uint> FileTally { get; }
    IFileProvider FileProvider { get; }
    FilePath Path { get; }
}

// A compilation unit file of a module to parse; the parsed file goes to the reply.
[Serializable]
public sealed class CompilationUnitParseRequest(IFileProvider fileProvider, FilePath path, Guid moduleId, FSharpSet<PreprocessorSymbol> symbols, FSharpFunc<CompilationUnitFile, Unit> reply)
{
    public IFileProvider FileProvider => fileProvider;
    public FilePath Path => path;
    public Guid ModuleId => moduleId;
    public FSharpSet<PreprocessorSymbol> Symbols => symbols;
    /// <summary>
    /// Called with the parsed file, or with an error file when reading or parsing failed.
    /// </summary>
    public FSharpFunc<CompilationUnitFile, Unit> Reply => reply;
}

// Parses the compilation unit files of the workspace, several at once.
public interface ICompilationUnitParserAgent
{
    void Parse(CompilationUnitParseRequest request);
}

// The parser of the workspace: .al files through the AL parser function it is given, symbol files (SymbolReference.json, .prism-symbol) into their objects.
public sealed class CompilationUnitParserAgent : ICompilationUnitParserAgent
{
    /// <summary>
    /// The function used for .al files and files of unknown type. The workspace passes the parser
    /// from its options, and GetObject uses that same function when it parses again.
    /// </summary>
    readonly FSharpFunc<Tuple<SourceFileInfo, FSharpSet<PreprocessorSymbol>, FSharpList<CompilerDirective>>, CompilationUnitFile> parser;
    readonly ActionBlock<CompilationUnitParseRequest> block;

    public CompilationUnitParserAgent(FSharpFunc<Tuple<SourceFileInfo, FSharpSet<PreprocessorSymbol>, FSharpList<CompilerDirective>>, CompilationUnitFile> parser, ILogger logger)
    {
        this.parser = parser;
        // Each request runs as an async action, up to ProcessorCount at once. Replies can
        // therefore come back in a different order from the posts, and each Reply runs on a worker
        // of the block.
        block = new ActionBlock<CompilationUnitParseRequest>(async request =>
        {
            CompilationUnitFile file;
            try
            {
                file = await ParseAsync(request);
            }
            catch (Exception ex)
            {
                logger.Warning(ex, "Compilation unit {path} could not be read", request.Path.Name);
                var type = WorkspaceFileExtensions.TryGetCompilationUnitType(request.Path, PathComparison.CaseInsensitive);
                // The stamp uses DateTimeOffset.MinValue because no file time was read. The type
                // comes from the extension and falls back to Al when the extension is unknown.
                file = new CompilationUnitFile(new FileStamp(request.Path, DateTimeOffset.MinValue, null), request.ModuleId, type.IsSome ? type.Item : CompilationUnitType.Al,
                    FSharpResult<CompilationUnitInfo, Exception>.NewError(ex));
            }
            request.Reply.Invoke(file);
        }, new ExecutionDataflowBlockOptions { MaxDegreeOfParallelism = Environment.ProcessorCount });
    }

    /// <summary>
    /// Post queues the request and returns at once; the parsed file arrives only through the
    /// request's reply.
    /// </summary>
    void ICompilationUnitParserAgent.Parse(CompilationUnitParseRequest request) => block.Post(request);

    async Task<CompilationUnitFile> ParseAsync(CompilationUnitParseRequest request)
    {
        // Runs the provider's async read as a Task with default options and no cancellation token.
        var source = await FSharpAsync.StartAsTask(request.FileProvider.ReadSourceFileAsync(request.Path, request.ModuleId, null), null, null);
        var type = WorkspaceFileExtensions.TryGetCompilationUnitType(request.Path, PathComparison.CaseInsensitive);
        // Unknown extensions are parsed as AL, with the request's preprocessor symbols and an
        // empty directive list.
        if (type.IsNone || type.Item.Equals(CompilationUnitType.Al))
            return parser.Invoke(Tuple.Create(source, request.Symbols, FSharpList<CompilerDirective>.Empty));
        return ReadSymbols(source, type.Item);
    }

    /// The objects of a symbol file (SymbolReference.json, or one object's .prism-symbol in the folder of its kind), each with the tree the file gives of it.
    internal static CompilationUnitFile ReadSymbols(SourceFileInfo source, CompilationUnitType type)
    {
        // The using declaration disposes the JsonDocument when the method returns.
        using var json = JsonDocument.Parse(source.Content.ReadText());
        // A SymbolReference file yields only the Object entries of the structure parser. Any other
        // symbol type yields one object. Its ObjectType is parsed from the name of the parent
        // folder, and Enum.Parse throws when that name is not a member; its Id and Name are read
        // from the root properties.
        var objects = type.Equals(CompilationUnitType.SymbolReference)
            ? JsonSymbolStructureParser.Parse(json, new JsonSymbolStructureParserOptions(true)).OfType<SymbolStructure.Object>().Select(o => o.Item)
            : [new SymbolReferenceObject(Enum.Parse<ObjectType>(source.Id.Path.Parent.LastNameAsPath.Name), json.RootElement.GetProperty("Id").GetInt32(),
                json.RootElement.GetProperty("Name").GetString(), json.RootElement)];
        // Symbol files carry no source positions, so every object gets this zero position as both
        // of its bounds.
        var origin = new Position(0, 0, 0, 0);
        // ToList enumerates the lazy object sequence, and builds each object's tree, here, while
        // the JsonDocument is still open.
        var infos = ListModule.OfSeq(objects.Select(o => new AlObjectInfo(o.IdReference, o.NameReference, source.Id, origin, origin, SymbolObjectTree.Of(o))).ToList());
        // The result here is Ok, and the namespace, directive and error lists are empty. A failure
        // throws instead, and the parser's block catches it.
        return new CompilationUnitFile(source.Id, source.ModuleId, type, FSharpResult<CompilationUnitInfo, Exception>.NewOk(new CompilationUnitInfo(source, infos,
            FSharpList<NamespaceName>.Empty, FSharpList<NamespaceName>.Empty, FSharpList<CompilerDirective>.Empty, FSharpList<Exception>.Empty, FSharpList<Exception>.Empty)));
    }
}

// The workspace: its modules' agents, their files as they are parsed, the objects they declare, and their progress.
public interface IWorkspaceAgent : IProcessAgent<Unit>
{
    ILogger Logger { get; }
    ICompilationUnitParserAgent Parser { get; }
    IWorkspaceDiscoveryAgent Discovery { get; }
    FSharpList<IWorkspaceModuleAgent> Modules { get; }
    FSharpList<WorkspaceFile> Files { get; }
    IEventAgent<WorkspaceFile> FileUpdated { get; }
    Task<uint> FileTally { get; }
    FSharpOption<CompilationUnitFile> TryGetCompilationUnit(QualifiedObjectReference objectRef);
}

// An item of a module: the module's id and the item.
[Serializable]
public sealed class ModuleItem<T>(Guid moduleId, T item)
{
    public Guid ModuleId => moduleId;
    public T Item => item;
}

// How an object is looked up: from the tree kept in memory, or by parsing its file again.
public enum ObjectLookupAction { FromMemory, FromFile }

public static class IWorkspaceAgentExtensions
{
    /// The object's syntax tree, with its module: kept in memory, or parsed (a symbol file read) again from its compilation unit's source when not
    /// kept or when asked; null for an object of a symbol file that gives no tree of it.
    public static FSharpAsync<ModuleItem<AlObject>> GetObject(IWorkspaceAgent workspace, QualifiedObjectReference objectRef, ObjectLookupAction lookupAction) =>
        AgentLoops.FromTask(() => Task.Run(() =>
        {
            // On None, which is null, ?.Value yields null, so an unmapped object throws
            // KeyNotFoundException.
            var file = workspace.TryGetCompilationUnit(objectRef)?.Value ?? throw new KeyNotFoundException($"No compilation unit declares {objectRef}");
            var info = file.compilationUnitResult.ResultValue;
            // First throws InvalidOperationException if the unit declares no object with that id
            // reference.
            AlObjectInfo Find(CompilationUnitInfo unit) => unit.objects.First(o => o.idReference.Equals(objectRef.ObjectReference));
            // FromMemory returns a kept tree without parsing. FromFile, or a unit kept without
            // trees, goes on to parse again.
            if (lookupAction == ObjectLookupAction.FromMemory && Find(info).contextObject is { } kept)
                return new ModuleItem<AlObject>(file.id, kept.Value);
            // Uses the preprocessor symbols of the resolution of the module agent whose Id matches
            // file.id. When no such agent exists or the module is unresolved, it uses an empty
            // set.
            var symbols = workspace.Modules.FirstOrDefault(m => m.Id == file.id)?.Module.resolution is { IsSome: true } r ? r.Item.module.property28 : SetModule.Empty<PreprocessorSymbol>();
            // Parsing AL again takes the parser from WorkspaceAgent's options, so this cast needs
            // the workspace to be a WorkspaceAgent. Symbol files go through ReadSymbols again.
            var parsed = file.Type.Equals(CompilationUnitType.Al) ? ((WorkspaceAgent)workspace).agentOptions.parser.Invoke(Tuple.Create(info.source, symbols, FSharpList<CompilerDirective>.Empty))
                : CompilationUnitParserAgent.ReadSymbols(info.source, file.Type);
            // Null when the newly parsed unit gives no tree of the object.
            return Find(parsed.compilationUnitResult.ResultValue).contextObject is { } tree ? new ModuleItem<AlObject>(file.id, tree.Value) : null;
        }));
}

// The workspace agent's settings: its discovery, package cache, files and parser, whether it keeps the parsed trees, where it logs and whom it tells of its module agents.
[Serializable]
public sealed class WorkspaceAgentOptions(IWorkspaceDiscoveryAgent discovery, FSharpOption<IPackageCacheAgent> packageCache, IFileProvider fileProvider,
    FSharpFunc<Tuple<SourceFileInfo, FSharpSet<PreprocessorSymbol>, FSharpList<CompilerDirective>>, CompilationUnitFile> parser, bool keepCompilationUnitFiles, ILogger logger,
    FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> reactor)
{
    internal readonly IWorkspaceDiscoveryAgent discovery = discovery;
    internal readonly FSharpOption<IPackageCacheAgent> packageCache = packageCache;
    internal readonly IFileProvider fileProvider = fileProvider;
    internal readonly FSharpFunc<Tuple<SourceFileInfo, FSharpSet<PreprocessorSymbol>, FSharpList<CompilerDirective>>, CompilationUnitFile> parser = parser;
    internal readonly bool keepCompilationUnitFiles = keepCompilationUnitFiles;
    internal readonly ILogger logger = logger;
    internal readonly FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> reactor = reactor;
}

// The workspace agent's messages (F# union).
[Serializable]
public abstract class WorkspaceAgentMessage
{
    /// <summary>
    /// The order of the tags drives Descriptor: tags from ModuleCompletion up are events, and those
    /// up to Stop are external.
    /// </summary>
    public static class Tags { public const int Start = 0, Stop = 1, ModuleCompletion = 2, FileTallyCompleted = 3, FileUpdated = 4; }
    internal WorkspaceAgentMessage() { }
    public abstract int Tag { get; }
    public static WorkspaceAgentMessage NewStart(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) => new Start(item);
    public static WorkspaceAgentMessage NewStop(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) => new Stop(item);
    public static WorkspaceAgentMessage NewModuleCompletion(IWorkspaceModuleAgent item) => new ModuleCompletion(item);
    public static WorkspaceAgentMessage NewFileTallyCompleted(uint item) => new FileTallyCompleted(item);
    public static WorkspaceAgentMessage NewFileUpdated(WorkspaceFile item) => new FileUpdated(item);

    /// <summary>
    /// For example, Stop (1) is an external command, and FileTallyCompleted (3) is an internal
    /// event.
    /// </summary>
    public AgentMessageDescriptor Descriptor => new(GetType().Name, Tag >= Tags.ModuleCompletion ? AgentMessageType.Event : AgentMessageType.Command,
        Tag <= Tags.Stop ? AgentMessageAccess.External : AgentMessageAccess.Internal);

    /// <summary>
    /// Only Start and Stop carry a reply channel, so their caller receives the dropped error. The
    /// other messages are dropped without a reply.
    /// </summary>
    public void ReplyDroppedMessage()
    {
        var error = FSharpResult<Unit, Exception>.NewError(Descriptor.DroppedError(nameof(WorkspaceAgent)));
        if (this is Start start) start.item.Reply(error);
        else if (this is Stop stop) stop.item.Reply(error);
    }

    [Serializable] public sealed class Start(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) : WorkspaceAgentMessage { internal readonly FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item = item; public override int Tag => Tags.Start; }
    [Serializable] public sealed class Stop(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) : WorkspaceAgentMessage { internal readonly FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item = item; public override int Tag => Tags.Stop; }
    [Serializable] public sealed class ModuleCompletion(IWorkspaceModuleAgent item) : WorkspaceAgentMessage { internal readonly IWorkspaceModuleAgent item = item; public override int Tag => Tags.ModuleCompletion; }
    [Serializable] public sealed class FileTallyCompleted(uint item) : WorkspaceAgentMessage { internal readonly uint item = item; public override int Tag => Tags.FileTallyCompleted; }
    [Serializable] public sealed class FileUpdated(WorkspaceFile item) : WorkspaceAgentMessage { internal readonly WorkspaceFile item = item; public override int Tag => Tags.FileUpdated; }
}

// The workspace agent: once discovery has resolved the modules, starts one agent per module (a workspace module's sources, a package from the
// package cache), gathers their files and objects as they are parsed, parses a source file again when it changes, and completes once every module has.
public sealed class WorkspaceAgent : IWorkspaceAgent, IAsyncDisposable
{
    internal static Trace<WorkspaceAgent> trace = new(PrismActivitySources.activitySource);
    /// <summary>
    /// Shared by every instance. Interlocked gives each agent a distinct number, as in
    /// WorkspaceAgent#1.
    /// </summary>
    static int lastId;

    internal readonly WorkspaceAgentOptions agentOptions;
    internal readonly string agentDescriptor;
    internal WorkspaceAgentState state = WorkspaceAgentState.Initial;
    internal readonly SafeTaskCompletionSource<Unit> completion;
    internal readonly SafeTaskCompletionSource<uint> fileTally;
    internal uint fileTallyAggregate;
    internal int fileTalliesCompleted;
    internal int modulesCompleted;
    internal ProgressIndex aggregateProgress = ProgressIndex.Zero;
    internal FSharpList<IWorkspaceModuleAgent> modules = FSharpList<IWorkspaceModuleAgent>.Empty;
    /// <summary>
    /// Files returns this list reversed, so it is kept in the reverse of the order it is exposed
    /// in.
    /// </summary>
    internal FSharpList<WorkspaceFile> files = FSharpList<WorkspaceFile>.Empty;
    internal ImmutableDictionary<FilePath, WorkspaceFile> fileMap = ImmutableDictionary<FilePath, WorkspaceFile>.Empty;
    internal ImmutableDictionary<Guid, ModuleFile> moduleDefinitionMap = ImmutableDictionary<Guid, ModuleFile>.Empty;
    /// <summary>
    /// Backs TryGetCompilationUnit and so GetObject. The map is immutable and replaced whole, so a
    /// reader holds a complete snapshot.
    /// </summary>
    internal ImmutableDictionary<QualifiedObjectReference, CompilationUnitFile> objectCompilationUnitMap = ImmutableDictionary<QualifiedObjectReference, CompilationUnitFile>.Empty;
    internal readonly EventAgent<WorkspaceFile> fileUpdated;
    internal readonly CompilationUnitParserAgent parser;
    /// <summary>
    /// Disposed, all of them, before the module agents are stopped.
    /// </summary>
    internal readonly List<IDisposable> watchers = [];
    internal readonly Vallavan.Basis.Cleanup.AtomicUsageState<WorkspaceAgent> usage = new();
    internal readonly FSharpMailboxProcessor<WorkspaceAgentMessage> agent;

    /// <summary>
    /// Every field is set before the mailbox starts, because the body captures this and begins
    /// running as soon as Start returns.
    /// </summary>
    internal WorkspaceAgent(WorkspaceAgentOptions options)
    {
        agentOptions = options;
        agentDescriptor = $"WorkspaceAgent#{Interlocked.Increment(ref lastId)}";
        completion = new SafeTaskCompletionSource<Unit>(options.logger, agentDescriptor + ".completion.");
        fileTally = new SafeTaskCompletionSource<uint>(options.logger, agentDescriptor + ".fileTally.");
        fileUpdated = new EventAgent<WorkspaceFile>(new EventAgentOptions(agentDescriptor + ".FileUpdated", options.logger));
        parser = new CompilationUnitParserAgent(options.parser, options.logger);
        agent = FSharpMailboxProcessor<WorkspaceAgentMessage>.Start(FuncConvert.FromFunc<FSharpMailboxProcessor<WorkspaceAgentMessage>, FSharpAsync<Unit>>(inbox =>
        {
            // Local to the loop and keyed by path, so only the mailbox body touches it.
            var moduleAgents = new Dictionary<FilePath, IWorkspaceModuleAgent>();
            // Delay defers disposing the watchers and stopping the modules until the async is run;
            // building it here does nothing yet.
            var stopDependentModules = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(FuncConvert.FromFunc(() =>
            {
                foreach (var watcher in watchers) watcher.Dispose();
                // The module agents stop in parallel, and their results are discarded.
                return FSharpAsync.Ignore(FSharpAsync.Parallel(moduleAgents.Values.Select(m => m.StopAsync()).ToList()));
            }));
            // Hands the loop its agent, inbox, module dictionary and stop action, then runs it
            // with unit.
            return new Support.AgentContinuations.MessageLoopDeferredBody(this, inbox, moduleAgents, stopDependentModules).Invoke(null);
        }), null);
    }

    /// A workspace agent over the discovery's modules; it starts the discovery if nobody has.
    public static IWorkspaceAgent New(WorkspaceAgentOptions options) => new WorkspaceAgent(options);

    ILogger IWorkspaceAgent.Logger => agentOptions.logger;
    ICompilationUnitParserAgent IWorkspaceAgent.Parser => parser;
    IWorkspaceDiscoveryAgent IWorkspaceAgent.Discovery => agentOptions.discovery;
    FSharpList<IWorkspaceModuleAgent> IWorkspaceAgent.Modules => modules;
    FSharpList<WorkspaceFile> IWorkspaceAgent.Files => ListModule.Reverse(files);
    IEventAgent<WorkspaceFile> IWorkspaceAgent.FileUpdated => fileUpdated;
    Task<uint> IWorkspaceAgent.FileTally => fileTally.Task;
    /// <summary>
    /// None when no file maps the object.
    /// </summary>
    FSharpOption<CompilationUnitFile> IWorkspaceAgent.TryGetCompilationUnit(QualifiedObjectReference objectRef) =>
        objectCompilationUnitMap.TryGetValue(objectRef, out var file) ? FSharpOption<CompilationUnitFile>.Some(file) : null;
    string IProcessAgent<Unit>.Descriptor => agentDescriptor;
    Task<Unit> IProcessAgent<Unit>.Completion => completion.Task;
    ProgressIndex IProcessAgent<Unit>.Progress => aggregateProgress;
    /// <summary>
    /// Delay makes the state check happen when the async runs, not when it is built. Start is
    /// posted only from Initial and waits for its reply; otherwise the async completes at once.
    /// </summary>
    FSharpAsync<Unit> IProcessAgent<Unit>.StartAsync() => ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(FuncConvert.FromFunc(() => state.IsInitial
        ? MailboxProcessorExtensions.ConfigurablePostAndAsyncReply(agent, FuncConvert.FromFunc<FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>>, WorkspaceAgentMessage>(WorkspaceAgentMessage.NewStart), null)
        : ExtraTopLevelOperators.DefaultAsyncBuilder.Zero()));
    /// <summary>
    /// Stopping an agent that is already terminal completes at once without posting.
    /// </summary>
    FSharpAsync<Unit> IProcessAgent<Unit>.StopAsync() => ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(FuncConvert.FromFunc(() => state.IsTerminal
        ? ExtraTopLevelOperators.DefaultAsyncBuilder.Zero()
        : MailboxProcessorExtensions.ConfigurablePostAndAsyncReply(agent, FuncConvert.FromFunc<FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>>, WorkspaceAgentMessage>(WorkspaceAgentMessage.NewStop), null)));
    /// <summary>
    /// Stops the agent, then stops the event agent. ContinueWith runs whatever the stop's outcome,
    /// and Unwrap yields a task that ends when the event agent has stopped.
    /// </summary>
    ValueTask IAsyncDisposable.DisposeAsync() => usage.DisposeAsync(FuncConvert.FromFunc<Unit, Task>(_ =>
        FSharpAsync.StartAsTask(((IProcessAgent<Unit>)this).StopAsync(), null, null).ContinueWith(_ => fileUpdated.StopAsync().AsTask()).Unwrap()), null);
}

// What a workspace module's agent works with: whom it tells of its start and stop, its folder, its module, where it logs, its files, the parser, whether it keeps the trees.
[Serializable]
public sealed class WorkspaceSourceModuleAgentContext(FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> publishEvent, FilePath searchPath, RequiredModuleStatus moduleSource,
    ILogger logger, IFileProvider fileProvider, ICompilationUnitParserAgent parser, bool keepCompilationUnitFiles)
{
    internal readonly FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> publishEvent = publishEvent;
    internal readonly FilePath searchPath = searchPath;
    internal readonly RequiredModuleStatus moduleSource = moduleSource;
    internal readonly ILogger logger = logger;
    internal readonly IFileProvider fileProvider = fileProvider;
    internal readonly ICompilationUnitParserAgent parser = parser;
    internal readonly bool keepCompilationUnitFiles = keepCompilationUnitFiles;
}

// A module agent's state (F# union): it completes once every file is parsed, or ends in error.
[Serializable]
public sealed class WorkspaceSourceModuleAgentState : IEquatable<WorkspaceSourceModuleAgentState>
{
    public static class Tags { public const int Initial = 0, Started = 1, Completed = 2, Error = 3; }
    internal readonly Exception item;
    /// <summary>
    /// Private, so the three data-less states are shared singletons, and only NewError builds new
    /// values.
    /// </summary>
    WorkspaceSourceModuleAgentState(int tag, Exception item) => (Tag, this.item) = (tag, item);
    public int Tag { get; }
    public static WorkspaceSourceModuleAgentState Initial { get; } = new(Tags.Initial, null);
    public static WorkspaceSourceModuleAgentState Started { get; } = new(Tags.Started, null);
    public static WorkspaceSourceModuleAgentState Completed { get; } = new(Tags.Completed, null);
    public static WorkspaceSourceModuleAgentState NewError(Exception item) => new(Tags.Error, item);
    public bool IsInitial => Tag == Tags.Initial;
    public bool IsStarted => Tag == Tags.Started;
    public bool IsCompleted => Tag == Tags.Completed;
    public bool IsError => Tag == Tags.Error;

    /// <summary>
    /// Start is accepted only in Initial, and Stop in Initial or Started. Parse results are
    /// accepted only in Started. Completed and Error accept no message.
    /// </summary>
    public bool CanProcess(WorkspaceSourceModuleAgentMessage msg) => msg.Tag switch
    {
        WorkspaceSourceModuleAgentMessage.Tags.Start => IsInitial,
        WorkspaceSourceModuleAgentMessage.Tags.Stop => IsInitial || IsStarted,
        _ => IsStarted
    };

    /// <summary>
    /// Exceptions are compared with object.Equals, which for Exception is reference equality, so
    /// two Error states are equal only when they hold the same exception.
    /// </summary>
    public bool Equals(WorkspaceSourceModuleAgentState obj) => obj is not null && Tag == obj.Tag && Equals(item, obj.item);
    public override bool Equals(object obj) => Equals(obj as WorkspaceSourceModuleAgentState);
    /// <summary>
    /// The tag alone is used; equal states share a tag, so their hashes agree with Equals.
    /// </summary>
    public override int GetHashCode() => Tag;
    public override string ToString() => Tag switch { Tags.Initial => "Initial", Tags.Started => "Started", Tags.Completed => "Completed", _ => $"Error ({item.Message})" };
}

// A module agent's messages (F# union).
[Serializable]
public abstract class WorkspaceSourceModuleAgentMessage
{
    public static class Tags { public const int Start = 0, Stop = 1, CompilationUnitParseResult = 2; }
    internal WorkspaceSourceModuleAgentMessage() { }
    public abstract int Tag { get; }
    public static WorkspaceSourceModuleAgentMessage NewStart(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) => new Start(item);
    public static WorkspaceSourceModuleAgentMessage NewStop(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) => new Stop(item);
    public static WorkspaceSourceModuleAgentMessage NewCompilationUnitParseResult(CompilationUnitFile item) => new CompilationUnitParseResult(item);

    /// <summary>
    /// A parse result is an internal event, while Start and Stop are external commands.
    /// </summary>
    public AgentMessageDescriptor Descriptor => new(GetType().Name, Tag == Tags.CompilationUnitParseResult ? AgentMessageType.Event : AgentMessageType.Command,
        Tag == Tags.CompilationUnitParseResult ? AgentMessageAccess.Internal : AgentMessageAccess.External);

    /// <summary>
    /// Only Start and Stop have a reply to send; the error names WorkspaceModuleAgent.
    /// </summary>
    public void ReplyDroppedMessage()
    {
        var error = FSharpResult<Unit, Exception>.NewError(Descriptor.DroppedError("WorkspaceModuleAgent"));
        if (this is Start start) start.Item.Reply(error);
        else if (this is Stop stop) stop.Item.Reply(error);
    }

    [Serializable] public sealed class Start(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) : WorkspaceSourceModuleAgentMessage { public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> Item => item; public override int Tag => Tags.Start; }
    [Serializable] public sealed class Stop(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> item) : WorkspaceSourceModuleAgentMessage { public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> Item => item; public override int Tag => Tags.Stop; }
    [Serializable] public sealed class CompilationUnitParseResult(CompilationUnitFile item) : WorkspaceSourceModuleAgentMessage { public CompilationUnitFile Item => item; public override int Tag => Tags.CompilationUnitParseResult; }
}

// A workspace module's agent: lists its .al files, has each parsed, reads its translation files, and completes once every file is in.
public sealed class WorkspaceSourceModuleAgent : IWorkspaceModuleAgent, IWorkspaceFileScope, IAsyncDisposable
{
    internal static Trace<WorkspaceSourceModuleAgent> trace;
    static int lastId;

    internal readonly WorkspaceSourceModuleAgentContext context;
    internal readonly string agentDescriptor;
    internal readonly Guid moduleId;
    internal WorkspaceSourceModuleAgentState state = WorkspaceSourceModuleAgentState.Initial;
    internal readonly SafeTaskCompletionSource<Unit> completion;
    internal readonly SafeTaskCompletionSource<uint> fileTally;
    internal readonly EventAgent<WorkspaceFile> fileUpdated;
    internal FSharpList<WorkspaceFile> files = FSharpList<WorkspaceFile>.Empty;
    internal ProgressIndex progress = ProgressIndex.Zero;
    internal ImmutableArray<TranslationFileMetadata> translations = [];
    internal Task translationsTask = Task.CompletedTask;
    internal readonly Vallavan.Basis.Cleanup.AtomicUsageState<WorkspaceSourceModuleAgent> usage = new();
    internal readonly FSharpMailboxProcessor<WorkspaceSourceModuleAgentMessage> agent;

    /// <summary>
    /// Forces the type initializer of Support.AgentErrorHandlers to run before this type is first
    /// used, and so before any instance builds its mailbox body.
    /// </summary>
    static WorkspaceSourceModuleAgent() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Support.AgentErrorHandlers).TypeHandle);

    public WorkspaceSourceModuleAgent(WorkspaceSourceModuleAgentContext context)
    {
        this.context = context;
        // Item requires the module source to carry a resolution; a None resolution, which is null,
        // fails here.
        var resolution = context.moduleSource.resolution.Item;
        moduleId = resolution.module.id;
        // For example, WorkspaceSourceModuleAgent#3 followed by the module name in brackets.
        agentDescriptor = $"WorkspaceSourceModuleAgent#{Interlocked.Increment(ref lastId)}[{resolution.module.name}]";
        completion = new SafeTaskCompletionSource<Unit>(context.logger, agentDescriptor + ".completion.");
        fileTally = new SafeTaskCompletionSource<uint>(context.logger, agentDescriptor + ".fileTally.");
        fileUpdated = new EventAgent<WorkspaceFile>(new EventAgentOptions(agentDescriptor + ".FileUpdated", context.logger));
        // The mailbox starts last, once every field is set. Its body gets this agent, a ref cell
        // holding it, and the resolution.
        agent = FSharpMailboxProcessor<WorkspaceSourceModuleAgentMessage>.Start(Support.AgentErrorHandlers.MailboxBodyFactory(this, new FSharpRef<WorkspaceSourceModuleAgent>(this), resolution), null);
    }

    Guid IWorkspaceModuleAgent.Id => moduleId;
    RequiredModuleStatus IWorkspaceModuleAgent.Module => context.moduleSource;
    /// <summary>
    /// Null is None: a source module has no package cache.
    /// </summary>
    FSharpOption<IPackageCacheModuleAgent> IWorkspaceModuleAgent.Cache => null;
    ImmutableArray<TranslationFileMetadata> IWorkspaceModuleAgent.TranslationFileMetadata => translations;
    void IWorkspaceModuleAgent.CompilationUnitParseResult(CompilationUnitFile file) => agent.Post(WorkspaceSourceModuleAgentMessage.NewCompilationUnitParseResult(file));
    /// <summary>
    /// The reversed list, as for the workspace's Files.
    /// </summary>
    FSharpList<WorkspaceFile> IWorkspaceFileScope.Files => ListModule.Reverse(files);
    IEventAgent<WorkspaceFile> IWorkspaceFileScope.FileUpdated => fileUpdated;
    Task<uint> IWorkspaceFileScope.FileTally => fileTally.Task;
    IFileProvider IWorkspaceFileScope.FileProvider => context.fileProvider;
    FilePath IWorkspaceFileScope.Path => context.searchPath;
    string IProcessAgent<Unit>.Descriptor => agentDescriptor;
    Task<Unit> IProcessAgent<Unit>.Completion => completion.Task;
    ProgressIndex IProcessAgent<Unit>.Progress => progress;
    FSharpAsync<Unit> IProcessAgent<Unit>.StartAsync() => Support.AgentErrorHandlers.StartAsync(this);
    FSharpAsync<Unit> IProcessAgent<Unit>.StopAsync() => Support.AgentErrorHandlers.StopAsync(this);
    /// <summary>
    /// Stops through the same handler as StopAsync, then stops the event agent whatever the stop's
    /// outcome.
    /// </summary>
    ValueTask IAsyncDisposable.DisposeAsync() => usage.DisposeAsync(FuncConvert.FromFunc<Unit, Task>(_ =>
        FSharpAsync.StartAsTask(Support.AgentErrorHandlers.StopAsync(this), null, null).ContinueWith(_ => fileUpdated.StopAsync().AsTask()).Unwrap()), null);
}

// A package module's agent's settings: the package's cache agent (packageAgent), its module (moduleSource), and the same context a workspace module's agent has.
[Serializable]
public sealed class WorkspacePackageCacheModuleAgentOptions(IPackageCacheModuleAgent packageAgent, RequiredModuleStatus moduleSource,
    ILogger logger, ICompilationUnitParserAgent parser, bool keepCompilationUnitFiles)
{
    internal readonly IPackageCacheModuleAgent packageAgent = packageAgent;
    internal readonly RequiredModuleStatus moduleSource = moduleSource;
    internal readonly ILogger logger = logger;
    internal readonly ICompilationUnitParserAgent parser = parser;
    internal readonly bool keepCompilationUnitFiles = keepCompilationUnitFiles;
}

public sealed partial class WorkspacePackageCacheModuleAgent
{
    /// <summary>
    /// Builds a package module's agent on the same state and message types as a source module's
    /// agent. It starts in Initial with no files, no translations and zero progress. The module
    /// source must carry a resolution, because its Item is read at once. The mailbox starts only
    /// after every other field is set, and InitializationLevel is set after the mailbox has
    /// started.
    /// </summary>
    internal WorkspacePackageCacheModuleAgent(WorkspacePackageCacheModuleAgentOptions options)
    {
        this.options = options;
        var module = options.moduleSource.resolution.Item.module;
        moduleId = module.id;
        // Interlocked keeps the numbers distinct across threads; the descriptor ends with the
        // module name in brackets.
        agentDescriptor = $"WorkspacePackageCacheModuleAgent#{Interlocked.Increment(ref CreationCounter)}[{module.name}]";
        usage = new Vallavan.Basis.Cleanup.AtomicUsageState<WorkspacePackageCacheModuleAgent>();
        completion = new SafeTaskCompletionSource<Unit>(options.logger, agentDescriptor + ".completion.");
        fileTally = new SafeTaskCompletionSource<uint>(options.logger, agentDescriptor + ".fileTally.");
        fileUpdated = new EventAgent<WorkspaceFile>(new EventAgentOptions(agentDescriptor + ".FileUpdated", options.logger));
        state = WorkspaceSourceModuleAgentState.Initial;
        files = FSharpList<WorkspaceFile>.Empty;
        translations = [];
        translationsTask = Task.CompletedTask;
        progress = ProgressIndex.Zero;
        agent = FSharpMailboxProcessor<WorkspaceSourceModuleAgentMessage>.Start(new Support.WorkspaceAgentSupport.MailboxBody(this), null);
        InitializationLevel = 1;
    }
}
