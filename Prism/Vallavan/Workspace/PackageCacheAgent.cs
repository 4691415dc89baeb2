/*
 * Keeps a cache of per-package module agents keyed by file path and runs it through an F# mailbox
 * processor. The options record carries what the cache needs: a file provider, predicates over
 * modules keyed by Guid, a factory that builds each module agent, a logger and a reactor for
 * events. Reads such as TryGetPackage and Packages go straight to the immutable dictionary field.
 * Adds and wipes are posted to the mailbox agent, which handles messages one at a time, and the
 * caller awaits its reply. Start, stop and disposal are deferred async workflows built from
 * closure classes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Immutable;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Serilog.Events;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Support;

namespace Vallavan.Workspace;

/// <summary>
/// The CompilationMapping attributes make F# code see this as a record whose fields come in the
/// order 0 to 4, matching the constructor parameters.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PackageCacheAgentOptions(
    IFileProvider fileProvider, 
    FSharpMap<Guid, FSharpFunc<Module, bool>> memoryMirror,
    FSharpFunc<InitialPackageCacheModuleState, IPackageCacheModuleAgent> moduleConstructor,
    Serilog.ILogger logger,
    FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> reactor
)
{
    internal IFileProvider fileProvider = fileProvider;
    internal FSharpMap<Guid, FSharpFunc<Module, bool>> memoryMirror = memoryMirror;
    internal FSharpFunc<InitialPackageCacheModuleState, IPackageCacheModuleAgent> moduleConstructor = moduleConstructor;
    internal Serilog.ILogger logger = logger;
    internal FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> reactor = reactor;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public IFileProvider FileProvider => fileProvider;
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpMap<Guid, FSharpFunc<Module, bool>> MemoryMirror => memoryMirror;
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpFunc<InitialPackageCacheModuleState, IPackageCacheModuleAgent> ModuleConstructor => moduleConstructor;
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public Serilog.ILogger Logger => logger;
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpFunc<Operation<PrismEvent>, FSharpAsync<Unit>> Reactor => reactor;
    /// <summary>
    /// Formats the record with F#'s structured %+A printer rather than the default type name.
    /// </summary>
    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PackageCacheAgentOptions, string>, Unit, string, string, PackageCacheAgentOptions>("%+A")).Invoke(this);
}

[Serializable]
public sealed partial class PackageCacheAgent: IPackageCacheAgent, IAsyncDisposable
{
    internal PackageCacheAgentOptions options;
    internal static Trace<PackageCacheAgent> trace;
    internal string agentDescriptor;
    internal Vallavan.Basis.Cleanup.AtomicUsageState<PackageCacheAgent> usage;
    internal EventAgent<PackageCacheAgentEvent> onEvent;
    internal PackageCacheAgentState state;
    /// <summary>
    /// This field is what reads consult. Because the dictionary is immutable, readers always see a
    /// complete snapshot without locking.
    /// </summary>
    internal ImmutableDictionary<FilePath, IPackageCacheModuleAgent> packageAgentsByFilePath;
    internal FSharpMailboxProcessor<PackageCacheAgentMessage> agent;
    public static IPackageCacheAgent New(PackageCacheAgentOptions options) => new PackageCacheAgent(options);
    /// <summary>
    /// Delay means nothing runs until the returned async is started, so calling this alone creates
    /// no agent.
    /// </summary>
    public static FSharpAsync<IPackageCacheAgent> StartNewAsync(PackageCacheAgentOptions options) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<IPackageCacheAgent>(new AsyncClosures.StartNewComputation(options));
    /// <summary>
    /// Disposal goes through the usage state, which receives the callback that does the actual
    /// teardown.
    /// </summary>
    ValueTask IAsyncDisposable.DisposeAsync() =>
        usage.DisposeAsync(new AsyncClosures.DisposeUsageCallback(this), null);

    IFileProvider IPackageCacheAgent.FileProvider => options.FileProvider;

    IEventAgent<PackageCacheAgentEvent> IPackageCacheAgent.OnEvent => onEvent;

    FSharpOption<IPackageCacheModuleAgent> IPackageCacheAgent.TryGetPackage(FilePath path)
    {
        // The key is reduced with LastNameAsPath before lookup, so the dictionary's keys must be
        // stored in that same reduced form for a lookup to hit.
        var filePath = path.LastNameAsPath;
        if (packageAgentsByFilePath.TryGetValue(filePath, out IPackageCacheModuleAgent packageAgent))
        {
            return FSharpOption<IPackageCacheModuleAgent>.Some(packageAgent);
        }
        else
        {
            // A null FSharpOption is F#'s None, so a missing package yields None, not an
            // exception.
            return null;
        }
    }
    /// <summary>
    /// Copies the current values into an F# list. The order follows the dictionary's enumeration,
    /// not the order in which packages were added.
    /// </summary>
    FSharpList<IPackageCacheModuleAgent> IPackageCacheAgent.Packages => SeqModule.ToList(packageAgentsByFilePath.Values);
    FSharpAsync<Unit> IPackageCacheAgent.StartAsync() =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new AsyncClosures.StartAsyncWorkflow(this));
    FSharpAsync<Unit> IPackageCacheAgent.StopAsync() =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new AsyncClosures.StopAsyncWorkflow(this));
    /// <summary>
    /// The optional module definition and signature arrive as None when the caller omits them. The
    /// returned async completes only once the mailbox agent has handled the message and replied.
    /// </summary>
    FSharpAsync<IPackageCacheModuleAgent> IPackageCacheAgent.GetOrAddAsync(IFileAccessor package, [OptionalArgument] FSharpOption<Module> moduleDefinitionOpt, [OptionalArgument] FSharpOption<PackageSignature> packageSignatureOpt) => 
        MailboxProcessorExtensions.ConfigurablePostAndAsyncReply<PackageCacheAgentMessage, IPackageCacheModuleAgent>(agent, new AsyncClosures.GetOrAddMessage(package, moduleDefinitionOpt, packageSignatureOpt), null);
    FSharpAsync<Unit> IPackageCacheAgent.WipeCleanPackageAsync(FilePath path) =>
        MailboxProcessorExtensions.ConfigurablePostAndAsyncReply<PackageCacheAgentMessage, Unit>(agent, new AsyncClosures.WipeCleanPackageMessage(path), null);
    /// <summary>
    /// One shared message instance is posted, since this wipe carries no arguments.
    /// </summary>
    FSharpAsync<Unit> IPackageCacheAgent.WipeCleanAsync() => 
        MailboxProcessorExtensions.ConfigurablePostAndAsyncReply<PackageCacheAgentMessage, Unit>(agent, AsyncClosures.WipeCleanMessages.Instance, null);
}
