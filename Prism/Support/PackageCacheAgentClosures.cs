/*
 * Steps of a package cache agent and of its per-package module agents, each written as an F#
 * function object that the agents' asyncs and mailboxes run. The cache agent's messages are built
 * here around a reply channel. Their handlers read and replace the agent's shared
 * packageAgentsByFilePath map and its state, and answer through that channel; a failure becomes an
 * Error reply after it is recorded on the handling activity and logged. AddPackageSteps finds a
 * package's signature and the directory named after it, and InitializeDependenciesStep creates a
 * module agent over a directory, starts it, registers it, announces it with a FoundPackage event
 * and only then replies. A module agent's Start replies at once, then stores a package file or
 * loads a stored directory, and reports a failure through its work state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Channels;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Workspace;

namespace Support;

// The package cache agent's closures that the surviving files call but do not hold, and the constructors of those they hold.
internal static partial class AsyncClosures
{
    internal sealed partial class UnitBinderFunc
    {
        /// <summary>
        /// Completes at once with no value, so a bind onto it goes straight on to the next step.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _) => ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }

    internal sealed partial class ManifestStreamStep
    {
        /// <summary>
        /// The manifest is read from the package stream with IgnorePackageStatus, so progress
        /// statuses are dropped. Its result goes to ManifestResultHandler, together with the module
        /// definition option this step holds.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Stream packageStream) =>
            AsyncPrimitives.MakeAsync(new BindManifestResult(Package.extractPackageManifestFromStreamAsync(packageStream, IgnorePackageStatus.Instance), new ManifestResultHandler(moduleDefinitionOpt)));
    }

    /// <summary>
    /// Builds the async that creates a cache agent from the options and starts it; nothing runs
    /// until the async is started.
    /// </summary>
    internal sealed class StartNewComputation(PackageCacheAgentOptions options) : FSharpFunc<Unit, FSharpAsync<IPackageCacheAgent>>
    {
        public override FSharpAsync<IPackageCacheAgent> Invoke(Unit _)
        {
            var agent = PackageCacheAgent.New(options);
            // The agent is handed back only after StartAsync has finished, so a caller never
            // receives an agent that has not started; if StartAsync fails, the failure propagates
            // and no agent is returned.
            return Builder.Bind(agent.StartAsync(), FuncConvert.FromFunc<Unit, FSharpAsync<IPackageCacheAgent>>(_ => Builder.Return(agent)));
        }
    }

    // Stops the agent, then its event agent.
    internal sealed class DisposeUsageCallback(PackageCacheAgent agent) : FSharpFunc<Unit, System.Threading.Tasks.Task>
    {
        /// <summary>
        /// The event agent's stop is bound after the cache agent's StopAsync, so the event agent
        /// keeps running while the cache agent stops. If StopAsync fails, the event agent is not
        /// stopped. The two None arguments start the task with default options and no cancellation
        /// token.
        /// </summary>
        public override System.Threading.Tasks.Task Invoke(Unit _) => FSharpAsync.StartAsTask(Builder.Bind(((IPackageCacheAgent)agent).StopAsync(),
            FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ => FSharpAsync.AwaitTask(agent.onEvent.StopAsync().AsTask()))), null, null);
    }

    internal sealed class StartAsyncWorkflow(PackageCacheAgent agent) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            agent.usage.Guard(FSharpOption<string>.Some(agent.agentDescriptor));
            // Start is posted only from the Initial state. A started or stopped agent returns at
            // once, so a second StartAsync does not post a second Start message; a failed Start
            // comes back as the reply's Error.
            return agent.state.Equals(PackageCacheAgentState.Initial)
                ? MailboxProcessorExtensions.ConfigurablePostAndAsyncReply(agent.agent, FuncConvert.FromFunc<FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>>, PackageCacheAgentMessage>(PackageCacheAgentMessage.NewStart), null)
                : Builder.Zero();
        }
    }

    internal sealed class StopAsyncWorkflow(PackageCacheAgent agent) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Only a Stopped state is skipped: an agent still in Initial, never started, is sent a
        /// Stop message all the same.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _) => agent.state.IsStopped
            ? Builder.Zero()
            : MailboxProcessorExtensions.ConfigurablePostAndAsyncReply(agent.agent, FuncConvert.FromFunc<FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>>, PackageCacheAgentMessage>(PackageCacheAgentMessage.NewStop), null);
    }

    /// <summary>
    /// Captures what a GetOrAdd request needs, so the message can be built once the mailbox
    /// supplies the reply channel.
    /// </summary>
    internal sealed class GetOrAddMessage(IFileAccessor package, FSharpOption<Module> moduleDefinitionOpt, FSharpOption<PackageSignature> packageSignatureOpt)
        : FSharpFunc<FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>>, PackageCacheAgentMessage>
    {
        /// <summary>
        /// The requester awaits this reply channel for either an Ok module agent or an Error.
        /// </summary>
        public override PackageCacheAgentMessage Invoke(FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>> reply) =>
            PackageCacheAgentMessage.NewGetOrAdd(package, moduleDefinitionOpt, packageSignatureOpt, reply);
    }

    /// <summary>
    /// The WipeCleanPackage message for one package path, built around the reply channel the
    /// mailbox supplies.
    /// </summary>
    internal sealed class WipeCleanPackageMessage(FilePath path) : FSharpFunc<FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>>, PackageCacheAgentMessage>
    {
        public override PackageCacheAgentMessage Invoke(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> reply) => PackageCacheAgentMessage.NewWipeCleanPackage(path, reply);
    }

    internal sealed class WipeCleanMessages : FSharpFunc<FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>>, PackageCacheAgentMessage>
    {
        /// <summary>
        /// The wipe-all message carries nothing but the reply, so one shared instance serves every
        /// request.
        /// </summary>
        internal static readonly WipeCleanMessages Instance = new();
        public override PackageCacheAgentMessage Invoke(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> reply) => PackageCacheAgentMessage.NewWipeClean(reply);
    }

    internal sealed class FoundPackageReturn : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        internal static readonly FoundPackageReturn Instance = new();
        /// <summary>
        /// Ends the async it is given successfully with a unit result.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => AsyncActivation<Unit>.Success(ctxt, null);
    }

    // A stored package whose commit cannot be read is left aside: a later request for its package stores it again.
    internal sealed class ReportScanFailure(PackageCacheAgent @this, PackageCacheScanResult result, Exception error) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            // Only a warning is logged, with the error and the directory's name, and nothing is
            // thrown. This result therefore fails nothing that awaits it.
            @this.options.Logger.Warning(error, "{agent:l} skipped package directory {path}: its commit could not be read", @this.agentDescriptor, result.PackageDirectory.Name);
            return Builder.Zero();
        }
    }

    internal sealed class BindScanFailure(PackageCacheAgent @this, PackageCacheScanResult result, FSharpAsync<Unit> computation) : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        /// <summary>
        /// Runs the given computation inside the caller's activation, then continues with the
        /// shared empty step, so the bind's result is unit.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => AsyncPrimitives.Bind(ctxt, computation, ZeroAsync.ZeroInstance);
    }

    /// <summary>
    /// Handles a failed Start. The exception is recorded on the handling span, logged, and handed
    /// to the StartAsync caller as an Error reply instead of being rethrown, so the handler itself
    /// ends normally.
    /// </summary>
    internal static FSharpAsync<Unit> HandleStartFailure(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel, Activity handleSpan, Exception x)
    {
        OpenTelemetryExtensions.RecordException(handleSpan, x);
        ILoggerExtensions.LogError(@this.options.Logger, x, "{agent:l} failed scanning the package cache", new object[] { @this.agentDescriptor });
        replyChannel.Reply(FSharpResult<Unit, Exception>.NewError(x));
        return Builder.Zero();
    }

    /// <summary>
    /// Handles a failed GetOrAdd in the same way: recorded on the span, logged with the package
    /// file's name, and answered as an Error to the requester.
    /// </summary>
    internal static FSharpAsync<Unit> ReplyAddPackageFailure(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>> replyChannel,
        IFileAccessor packageAccessor, Activity handleSpan, Exception x)
    {
        OpenTelemetryExtensions.RecordException(handleSpan, x);
        ILoggerExtensions.LogError(@this.options.Logger, x, "{agent:l} failed adding package {package}", new object[] { @this.agentDescriptor, packageAccessor.Path.Name });
        replyChannel.Reply(FSharpResult<IPackageCacheModuleAgent, Exception>.NewError(x));
        return Builder.Zero();
    }

    /// The directory a package is stored in: named after its signature, so that the same package finds its directory again.
    internal static FilePath PackageDirectoryOf(PackageSignature signature) => FilePath.New(signature.item.Replace(':', '-'));

    // Finds the package's signature (read from its header when not given) and the directory it is stored in.
    internal sealed class AddPackageSteps(PackageCacheAgent @this, FSharpRef<PackageCacheAgent> self, FSharpOption<PackageSignature> signatureOpt,
        FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>> replyChannel, IFileAccessor packageAccessor, FSharpOption<Module> moduleDefinitionOpt)
        : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// An F# None option is null, so the `?.` turns an absent signature into null, and the file
        /// header is searched instead.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            var signature = signatureOpt?.Value;
            // The read stream is disposed before the next step is built. A file without a header
            // throws PackageFileZipHeaderNotFoundException while Invoke is still running, before
            // anything is deferred.
            if (signature is null)
                using (var stream = packageAccessor.OpenRead())
                    signature = Package.findSignature(stream, true)?.Value
                        ?? throw new PackageFileZipHeaderNotFoundException($"{packageAccessor.Path.Name} is not a package: it has no NAVX header");
            // The directory is derived from the signature alone, with each ':' replaced by '-';
            // for example, a signature "a:b:c" gives "a-b-c". Equal signatures therefore always
            // map to the same directory.
            return Builder.Delay(new GetOrCreatePackageAgent(@this, self, replyChannel, packageAccessor, signature, PackageDirectoryOf(signature), moduleDefinitionOpt));
        }
    }

    internal sealed partial class GetOrCreatePackageAgent
    {
        public PackageCacheAgent @this;
        public FSharpRef<PackageCacheAgent> self;
        public FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>> replyChannel;
        public IFileAccessor packageAccessor;
        public PackageSignature signature;
        /// <summary>
        /// The directory the package is stored in, as PackageDirectoryOf gives it.
        /// InitializeDependenciesStep keys packageAgentsByFilePath by the last name of such a path.
        /// </summary>
        public FilePath pathToPackageDirectory;
        public FSharpOption<Module> moduleDefinitionOpt;

        /// <summary>
        /// Holds what AddPackageSteps found, for the step it defers with Builder.Delay.
        /// </summary>
        internal GetOrCreatePackageAgent(PackageCacheAgent @this, FSharpRef<PackageCacheAgent> self, FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>> replyChannel,
            IFileAccessor packageAccessor, PackageSignature signature, FilePath pathToPackageDirectory, FSharpOption<Module> moduleDefinitionOpt) =>
            (this.@this, this.self, this.replyChannel, this.packageAccessor, this.signature, this.pathToPackageDirectory, this.moduleDefinitionOpt) =
            (@this, self, replyChannel, packageAccessor, signature, pathToPackageDirectory, moduleDefinitionOpt);
    }

    internal sealed class BindDependenciesStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder) : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        /// <summary>
        /// Runs the computation, then the binder, in the same activation, so the binder starts only
        /// after the computation succeeds.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => AsyncPrimitives.Bind(ctxt, computation, binder);
    }

    internal sealed class ReturnDependenciesComputation(FSharpAsync<Unit> computation2) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Ignores its argument and gives back the stored computation, so a computation built
        /// earlier can run as the next step of a bind.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _) => computation2;
    }

    // Creates the package's module agent over its directory, starts it (it stores the package) and hands it on.
    internal sealed class InitializeDependenciesStep(PackageCacheAgent @this, FSharpRef<PackageCacheAgent> self, FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>> replyChannel,
        IFileAccessor packageAccessor, PackageSignature signature, FilePath pathToPackageDirectory, IFileProvider desc, FSharpRef<FSharpOption<Module>> moduleDefinitionRef)
        : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            // The module definition is read from the ref cell when this step runs, not when the
            // step is built. The cell must hold Some by then. The module agent gets the cache's
            // logger and reactor.
            var moduleAgent = @this.options.ModuleConstructor.Invoke(InitialPackageCacheModuleState.NewPackage(new InitialPackageOptions(desc, pathToPackageDirectory, packageAccessor,
                signature, moduleDefinitionRef.contents.Value, @this.options.Logger, @this.options.Reactor)));
            // The agent is started before anything else sees it. If StartAsync fails, the agent is
            // neither registered nor announced, and no Ok reply is sent.
            return Builder.Bind(moduleAgent.StartAsync(), FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ =>
            {
                // packageAgentsByFilePath is an immutable map and is replaced here; SetItem
                // overwrites an agent already under the same directory name.
                @this.packageAgentsByFilePath = @this.packageAgentsByFilePath.SetItem(pathToPackageDirectory.LastNameAsPath, moduleAgent);
                // The FoundPackage event is awaited before the reply. Event handlers have seen the
                // new agent, and the map holds it, by the time the requester receives it.
                return Builder.Bind(@this.onEvent.TriggerAsync(PackageCacheAgentEvent.NewFoundPackage(moduleAgent), null), FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ =>
                {
                    // Answers GetOrAdd with the started, registered agent.
                    replyChannel.Reply(FSharpResult<IPackageCacheModuleAgent, Exception>.NewOk(moduleAgent));
                    return Builder.Zero();
                }));
            }));
        }
    }

    // TryFindPackages: hands on, as each becomes ready, the stored packages whose commit names the module.
    internal sealed class TryFindPackagesSpanHandler(PackageCacheAgent @this, CancellationToken cancellationToken, Channel<IPackageCacheModuleAgent> found, ModuleRef moduleRef) : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Activity _)
        {
            // A module reference that is not a module id stands for the application module's id.
            var moduleId = moduleRef is ModuleRef.ModuleId m ? m.item : Modules.Application.Id;
            // The map is immutable, so this snapshot of agents stays fixed. Agents added after
            // this message are not searched.
            var agents = @this.packageAgentsByFilePath.Values;
            // The search runs on a background task, and the handler returns at once, so the
            // mailbox is not held up while agents finish storing; the caller reads results from
            // the channel.
            System.Threading.Tasks.Task.Run(async () =>
            {
                // Agents are awaited one after another, in the snapshot's order, so a slow agent
                // holds back every match after it.
                foreach (var agent in agents)
                {
                    try
                    {
                        // An agent's Completion carries its stored module's id, and only a match
                        // is written to the channel. Both the wait and the write stop on
                        // cancellation.
                        if ((await agent.Completion.WaitAsync(cancellationToken)).moduleId == moduleId)
                            await found.Writer.WriteAsync(agent, cancellationToken);
                    }
                    catch (Exception) when (!agent.Completion.IsCompletedSuccessfully)
                    {
                        // a package that could not be stored is not found
                    }
                }
                // Completing the writer tells the reader that no more agents are coming, so
                // reading the channel to its end finishes.
                found.Writer.TryComplete();
            }, cancellationToken);
            // Returns before the background search is done.
            return Builder.Zero();
        }
    }

    // TryGetPackage
    internal sealed class TryGetPackageSpanHandler(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpOption<IPackageCacheModuleAgent>> replyChannel, FilePath path) : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Activity _)
        {
            // Answered inside the mailbox from the agent's own TryGetPackage, so the reply
            // reflects the map as it stands between messages.
            replyChannel.Reply(((IPackageCacheAgent)@this).TryGetPackage(path));
            return Builder.Zero();
        }
    }

    // Stop: stops every package's agent, then the cache agent.
    internal sealed class StopSpanHandler(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel) : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Every module agent in the map is stopped in parallel, and their results are ignored. The
        /// whole stop is passed to AsyncReply.DoAsync with the reply channel.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Activity _) => AsyncReply.DoAsync(replyChannel, Builder.Bind(
            FSharpAsync.Ignore(FSharpAsync.Parallel(Microsoft.FSharp.Collections.SeqModule.Map(FuncConvert.FromFunc<IPackageCacheModuleAgent, FSharpAsync<Unit>>(a => a.StopAsync()), @this.packageAgentsByFilePath.Values))),
            FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ =>
            {
                // Set only after every module agent has stopped. If any stop fails, Parallel
                // raises and the state is not set to Stopped, so StopAsyncWorkflow will send Stop
                // again.
                @this.state = PackageCacheAgentState.Stopped;
                @this.options.Logger.Information("{agent:l} stopped", @this.agentDescriptor);
                return Builder.Zero();
            })));
    }

    // WipeCleanPackage
    internal sealed class WipeCleanPackageSpanHandler(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel, FilePath packagePath) : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Delay builds WipePackagePath's computation only inside the TryWith. An exception thrown
        /// while that computation is built is therefore caught too, recorded on the span and
        /// answered as an Error.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Activity handleSpan) => Builder.TryWith(Builder.Delay(new WipePackagePath(@this, replyChannel, packagePath)),
            FuncConvert.FromFunc<Exception, FSharpAsync<Unit>>(x =>
            {
                OpenTelemetryExtensions.RecordException(handleSpan, x);
                replyChannel.Reply(FSharpResult<Unit, Exception>.NewError(x));
                return Builder.Zero();
            }));
    }

    // WipeClean: stops and removes every package, one after the other; the errors are gathered.
    internal sealed class WipeAllPackagesStep(PackageCacheAgent @this, List<Exception> errors) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            // The wipe starts from an empty step, and each package's steps are bound onto the
            // chain so far, so the packages are wiped strictly one after another. With packages A
            // and B, the chain runs A's steps and then B's.
            var wipe = Builder.Zero();
            // The loop walks the map as it was when Invoke ran, while the chain runs later. Each
            // lambda captures its own entry, because a foreach variable is fresh on each pass.
            foreach (var entry in @this.packageAgentsByFilePath)
                wipe = Builder.Bind(wipe, FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ => Builder.TryWith(Builder.Delay(FuncConvert.FromFunc(() =>
                {
                    // The commit file goes first, then the agent is stopped. If the stop fails,
                    // the commit file is already gone but the entry stays in the map.
                    @this.removeAgentCommitFile(entry.Key);
                    return Builder.Bind(entry.Value.StopAsync(), FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ =>
                    {
                        // The entry leaves the immutable map only after its agent has stopped, and
                        // its directory is removed last.
                        @this.packageAgentsByFilePath = @this.packageAgentsByFilePath.Remove(entry.Key);
                        return @this.removeAgentDirectory(entry.Key);
                    }));
                })), FuncConvert.FromFunc<Exception, FSharpAsync<Unit>>(x => { errors.Add(x); return Builder.Zero(); }))));
            // Each package's steps sit in their own TryWith, so a failure adds to errors and the
            // next package is still tried; the caller receives the gathered errors.
            return wipe;
        }
    }

    internal sealed class TryWipeAllWrapper(PackageCacheAgent @this, Activity handleSpan, List<Exception> errors, FSharpAsync<Unit> computation) : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        /// <summary>
        /// Catches whatever escapes the whole chain. Returning Some marks the exception as handled,
        /// so after it is recorded and added to errors, the wipe ends with an empty step instead of
        /// failing.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => AsyncPrimitives.TryWith(ctxt, computation, FuncConvert.FromFunc<Exception, FSharpOption<FSharpAsync<Unit>>>(x =>
        {
            OpenTelemetryExtensions.RecordException(handleSpan, x);
            errors.Add(x);
            return FSharpOption<FSharpAsync<Unit>>.Some(Builder.Zero());
        }));
    }

    /// <summary>
    /// Shorthand for the default F# async builder that these steps are built with.
    /// </summary>
    static FSharpAsyncBuilder Builder => ExtraTopLevelOperators.DefaultAsyncBuilder;

    internal sealed partial class MessageLoopStep { internal MessageLoopStep(PackageCacheAgent @this, FSharpRef<PackageCacheAgent> self, CancellationToken cancellationToken) { this.@this = @this; this.self = self; this.cancellationToken = cancellationToken; } }
    internal sealed partial class ProcessScanResult { internal ProcessScanResult(PackageCacheAgent @this, FSharpRef<int> packageCount, PackageCacheScanResult result) { this.@this = @this; this.packageCount = packageCount; this.result = result; } }
    internal sealed partial class ScanResultEntry { internal ScanResultEntry(PackageCacheAgent @this, FSharpRef<int> packageCount) { this.@this = @this; this.packageCount = packageCount; } }
    internal sealed partial class MarkStartedAndReply { internal MarkStartedAndReply(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel, FSharpRef<int> packageCount) { this.@this = @this; this.replyChannel = replyChannel; this.packageCount = packageCount; } }
    internal sealed partial class ExceptionToAsyncHandler { internal ExceptionToAsyncHandler(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel, Activity handleSpan) { this.@this = @this; this.replyChannel = replyChannel; this.handleSpan = handleSpan; } }
    internal sealed partial class ScanPackagesStep { internal ScanPackagesStep(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel) { this.@this = @this; this.replyChannel = replyChannel; } }
    internal sealed partial class TryScanWrapper { internal TryScanWrapper(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel, Activity handleSpan, FSharpAsync<Unit> computation) { this.@this = @this; this.replyChannel = replyChannel; this.handleSpan = handleSpan; this.computation = computation; } }
    internal sealed partial class RegisterFoundPackage { internal RegisterFoundPackage(PackageCacheAgent @this, PackageCacheScanResult result, IPackageCacheModuleAgent newInstance) { this.@this = @this; this.result = result; this.newInstance = newInstance; } }
    internal sealed partial class WipedCleanNotifier { internal WipedCleanNotifier(PackageCacheAgent @this) { this.@this = @this; } }
    internal sealed partial class ReplyWithErrors { internal ReplyWithErrors(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel, List<Exception> errors) { this.@this = @this; this.replyChannel = replyChannel; this.errors = errors; } }
    internal sealed partial class ScanWithActivity { internal ScanWithActivity(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel) { this.@this = @this; this.replyChannel = replyChannel; } }
    internal sealed partial class AddPackageBody { internal AddPackageBody(PackageCacheAgent @this, FSharpRef<PackageCacheAgent> self, FSharpOption<PackageSignature> signatureOpt, FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>> replyChannel, IFileAccessor packageAccessor, FSharpOption<Module> moduleDefinitionOpt) { this.@this = @this; this.self = self; this.signatureOpt = signatureOpt; this.replyChannel = replyChannel; this.packageAccessor = packageAccessor; this.moduleDefinitionOpt = moduleDefinitionOpt; } }
    internal sealed partial class WipeCleanSpanHandler { internal WipeCleanSpanHandler(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel) { this.@this = @this; this.replyChannel = replyChannel; } }
    internal sealed partial class HandleMessageAsync { internal HandleMessageAsync(PackageCacheAgent @this, FSharpRef<PackageCacheAgent> self, CancellationToken cancellationToken, PackageCacheAgentMessage msg, bool canProcessMessage) { this.@this = @this; this.self = self; this.cancellationToken = cancellationToken; this.msg = msg; this.canProcessMessage = canProcessMessage; } }
    internal sealed partial class TryAddPackage { internal TryAddPackage(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>> replyChannel, IFileAccessor packageAccessor, Activity handleSpan, FSharpAsync<Unit> computation) { this.@this = @this; this.replyChannel = replyChannel; this.packageAccessor = packageAccessor; this.handleSpan = handleSpan; this.computation = computation; } }
    internal sealed partial class WipeCleanPackageStep { internal WipeCleanPackageStep(PackageCacheAgent @this, FilePath packagePath, FilePath key) { this.@this = @this; this.packagePath = packagePath; this.key = key; } }
    internal sealed partial class RemovePackageAgentStep { internal RemovePackageAgentStep(PackageCacheAgent @this, FilePath packagePath, FilePath key) { this.@this = @this; this.packagePath = packagePath; this.key = key; } }
    internal sealed partial class HandleAddPackageError { internal HandleAddPackageError(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<IPackageCacheModuleAgent, Exception>> replyChannel, IFileAccessor packageAccessor, Activity handleSpan) { this.@this = @this; this.replyChannel = replyChannel; this.packageAccessor = packageAccessor; this.handleSpan = handleSpan; } }
    internal sealed partial class WipePackagePath { internal WipePackagePath(PackageCacheAgent @this, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel, FilePath packagePath) { this.@this = @this; this.replyChannel = replyChannel; this.packagePath = packagePath; } }

    internal sealed class IgnorePackageStatus : FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Holds no state, so a single instance serves as the status handler for every manifest
        /// read.
        /// </summary>
        internal static readonly IgnorePackageStatus Instance = new();
        /// <summary>
        /// Drops each processing status, so manifest extraction reports no progress.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(PackageProcessingStatus _) => ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }
}

internal static partial class PackageCacheAgentSteps
{
    internal sealed class StartMessageFactory : FSharpFunc<FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>>, PackageCacheModuleAgentMessage>
    {
        internal static readonly StartMessageFactory Instance = new();
        /// <summary>
        /// Builds a module agent's Start message once the mailbox supplies the reply channel.
        /// </summary>
        public override PackageCacheModuleAgentMessage Invoke(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> reply) => PackageCacheModuleAgentMessage.NewStart(reply);
    }

    internal sealed class StartSuccessReturnAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        internal static readonly StartSuccessReturnAsync Instance = new();
        /// <summary>
        /// Ends the async it is given successfully with a unit result.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => AsyncActivation<Unit>.Success(ctxt, null);
    }

    // Start: a package file is stored (opened, extracted, committed), a stored package's commit is loaded.
    internal sealed class StartMessageActivity(PackageCacheModuleAgent @this, CancellationTokenSource packageCancellationTokenSource,
        FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel) : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Activity _)
        {
            // The reply is sent before any work, so the module agent's StartAsync returns before
            // the package is stored or loaded. A later failure shows up in the work state, not in
            // this reply.
            replyChannel.Reply(FSharpResult<Unit, Exception>.NewOk(null));
            // The state becomes Started before storing or loading begins.
            return Builder.Bind(@this.updateWorkStateAsync(PackageCacheModuleAgentState.Started), FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ =>
            {
                // When the options name a package file, it is stored here, inside this message's
                // handling.
                if (@this.options.Package is { } package)
                    return new ProcessPackageStep(@this, package.Value, inbox).Invoke(null);
                // Otherwise the stored directory is loaded through a separate ProcessDirectory
                // message posted to the agent's own inbox, which runs after this handler returns.
                inbox.Post(PackageCacheModuleAgentMessage.ProcessDirectory);
                return Builder.Zero();
            }));
        }
    }

    internal static FSharpAsync<Unit> PostErrorAndContinue(PackageCacheModuleAgent @this, Exception x)
    {
        // The error is logged and stored as a Failed state with a commit error; it is not
        // rethrown, so the message handling goes on.
        ILoggerExtensions.LogError(@this.options.Logger, x, "{agent:l} failed loading the stored package", new object[] { @this.agentDescriptor });
        return @this.updateWorkStateAsync(PackageCacheModuleAgentState.NewFailed(PackageCacheModuleAgentFailure.NewPackageCommitError(x)));
    }

    internal static FSharpAsync<Unit> HandleProcessingFailure(PackageCacheModuleAgent @this, Exception exception)
    {
        // Logs the failure with the package's local file name and stores a Failed state with an
        // open-package error instead of rethrowing.
        ILoggerExtensions.LogError(@this.options.Logger, exception, "{agent:l} failed storing package {package}", new object[] { @this.agentDescriptor, @this.options.LocalPath.Name });
        return @this.updateWorkStateAsync(PackageCacheModuleAgentState.NewFailed(PackageCacheModuleAgentFailure.NewOpenPackageError(exception)));
    }

    internal sealed class ProcessPackageBody(PackageCacheModuleAgent @this, IFileAccessor packageAccessor, FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Using disposes the package's read stream once the archive step's computation has
        /// finished or failed. The signature comes from the agent's options.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _) => Builder.Using(packageAccessor.OpenRead(), new OpenArchiveStep(@this, packageAccessor, inbox, @this.options.Signature));
    }

    internal sealed class ProgressNotificationStep(PackageCacheModuleAgent @this, PackageCacheProcessingStatus status) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            // Status updates are logged only at Verbose, under the agent's descriptor.
            @this.options.Logger.Verbose("{agent:l} {status:l}", @this.agentDescriptor, PackageCachingStatusExtensions.DescribeCacheStatus(status));
            return Builder.Zero();
        }
    }

    internal sealed class DelayedComputationReturner(FSharpAsync<Unit> computation) : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Ignores its argument and gives back the stored computation, as the next step of a bind.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _) => computation;
    }

    internal sealed class SequentialProgressBind(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder) : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        /// <summary>
        /// Runs the computation, then the binder, in the same activation, so the progress steps
        /// happen in order.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => AsyncPrimitives.Bind(ctxt, computation, binder);
    }

    internal sealed class FailedUnitAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        internal static readonly FailedUnitAsync FailedUnitInstance = new();
        /// <summary>
        /// An empty step, kept as one shared instance.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _) => Builder.Zero();
    }

    internal sealed class ReadyUnitAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        internal static readonly ReadyUnitAsync ReadyUnitInstance = new();
        /// <summary>
        /// An empty step, kept as one shared instance.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _) => Builder.Zero();
    }

    internal sealed class BindFailedStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder) : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        /// <summary>
        /// Runs the computation, then the binder, in the same activation.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => AsyncPrimitives.Bind(ctxt, computation, binder);
    }

    internal sealed class BindReadyStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder) : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        /// <summary>
        /// Runs the computation, then the binder, in the same activation.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) => AsyncPrimitives.Bind(ctxt, computation, binder);
    }

    internal sealed partial class CommitFileReadContinuation
    {
        public PackageCacheModuleAgent @this;
        /// <summary>
        /// Holds the module agent that the continuation after reading the commit file works on.
        /// </summary>
        internal CommitFileReadContinuation(PackageCacheModuleAgent @this) => this.@this = @this;
    }

    internal sealed partial class PackageProgressUpdater
    {
        public PackageCacheModuleAgent @this;
        public PackageCacheProcessingStatus status;
        /// <summary>
        /// Holds the agent and the status that this update reports.
        /// </summary>
        internal PackageProgressUpdater(PackageCacheModuleAgent @this, PackageCacheProcessingStatus status) => (this.@this, this.status) = (@this, status);
    }

    /// <summary>
    /// Shorthand for the default F# async builder that these steps are built with.
    /// </summary>
    static FSharpAsyncBuilder Builder => ExtraTopLevelOperators.DefaultAsyncBuilder;

    internal sealed partial class HandleAgentException { internal HandleAgentException(PackageCacheModuleAgent @this) { this.@this = @this; } }
    internal sealed partial class ProcessDirectoryStep { internal ProcessDirectoryStep(PackageCacheModuleAgent @this) { this.@this = @this; } }
    internal sealed partial class TryWithUnitAsync { internal TryWithUnitAsync(PackageCacheModuleAgent @this, FSharpAsync<Unit> computation) { this.@this = @this; this.computation = computation; } }
    internal sealed partial class StopAgentStep { internal StopAgentStep(PackageCacheModuleAgent @this, CancellationTokenSource packageCancellationTokenSource) { this.@this = @this; this.packageCancellationTokenSource = packageCancellationTokenSource; } }
    internal sealed partial class ProcessDiscoveryActivity { internal ProcessDiscoveryActivity(PackageCacheModuleAgent @this) { this.@this = @this; } }
    internal sealed partial class StopMessageActivity { internal StopMessageActivity(PackageCacheModuleAgent @this, CancellationTokenSource packageCancellationTokenSource, FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel) { this.@this = @this; this.packageCancellationTokenSource = packageCancellationTokenSource; this.replyChannel = replyChannel; } }
    internal sealed partial class LoadCommitFromStream { internal LoadCommitFromStream(PackageCacheModuleAgent @this) { this.@this = @this; } }
    internal sealed partial class HandleMessageStep { internal HandleMessageStep(PackageCacheModuleAgent @this, CancellationTokenSource packageCancellationTokenSource, FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox, PackageCacheModuleAgentMessage msg, bool canProcessMessage) { this.@this = @this; this.packageCancellationTokenSource = packageCancellationTokenSource; this.inbox = inbox; this.msg = msg; this.canProcessMessage = canProcessMessage; } }
    internal sealed partial class CompleteWithCommitThunk { internal CompleteWithCommitThunk(PackageCacheModuleAgent @this) { this.@this = @this; } }
    internal sealed partial class FailCompletionThunk { internal FailCompletionThunk(PackageCacheModuleAgent @this, PackageCacheModuleAgentFailure err) { this.@this = @this; this.err = err; } }
    internal sealed partial class CancelCompletionThunk { internal CancelCompletionThunk(PackageCacheModuleAgent @this) { this.@this = @this; } }
    internal sealed partial class PackageProcessingStep { internal PackageProcessingStep(PackageCacheModuleAgent @this, PackageProcessingStatus status) { this.@this = @this; this.status = status; } }
    internal sealed partial class CommitStep { internal CommitStep(PackageCacheModuleAgent @this, IFileAccessor packageAccessor, FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox, PackageSignature signature, PackageArchive packageArchive, bool allowCode, FileName specificPackageCacheDir) { this.@this = @this; this.packageAccessor = packageAccessor; this.inbox = inbox; this.signature = signature; this.packageArchive = packageArchive; this.allowCode = allowCode; this.specificPackageCacheDir = specificPackageCacheDir; } }
    internal sealed partial class ExtractContentsStep { internal ExtractContentsStep(PackageCacheModuleAgent @this, IFileAccessor packageAccessor, FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox, PackageSignature signature, PackageArchive packageArchive) { this.@this = @this; this.packageAccessor = packageAccessor; this.inbox = inbox; this.signature = signature; this.packageArchive = packageArchive; } }
    internal sealed partial class PackageProcessingHandler { internal PackageProcessingHandler(PackageCacheModuleAgent @this) { this.@this = @this; } }
    internal sealed partial class OpenResultHandler { internal OpenResultHandler(PackageCacheModuleAgent @this, IFileAccessor packageAccessor, FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox, PackageSignature signature) { this.@this = @this; this.packageAccessor = packageAccessor; this.inbox = inbox; this.signature = signature; } }
    internal sealed partial class ExceptionRecoveryHandler { internal ExceptionRecoveryHandler(PackageCacheModuleAgent @this) { this.@this = @this; } }
    internal sealed partial class TryWithStep { internal TryWithStep(PackageCacheModuleAgent @this, FSharpAsync<Unit> computation) { this.@this = @this; this.computation = computation; } }
    internal sealed partial class ActivityStep { internal ActivityStep(PackageCacheModuleAgent @this, IFileAccessor packageAccessor, FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox) { this.@this = @this; this.packageAccessor = packageAccessor; this.inbox = inbox; } }
    internal sealed partial class CacheStatusForwarder { internal CacheStatusForwarder(PackageCacheModuleAgent @this) { this.@this = @this; } }
    internal sealed partial class PackageCommitHandler { internal PackageCommitHandler(PackageCacheModuleAgent @this, IFileAccessor packageAccessor, FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox, bool allowCode) { this.@this = @this; this.packageAccessor = packageAccessor; this.inbox = inbox; this.allowCode = allowCode; } }
    internal sealed partial class CacheStatusHandler { internal CacheStatusHandler(PackageCacheModuleAgent @this) { this.@this = @this; } }
    internal sealed partial class PendingStateHolder { internal PendingStateHolder(PackageCacheModuleAgent @this, PackageCacheModuleAgentState newState) { this.@this = @this; this.newState = newState; } }

    internal sealed partial class ProcessPackageStep { internal ProcessPackageStep(PackageCacheModuleAgent @this, IFileAccessor packageAccessor, FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox) { this.@this = @this; this.packageAccessor = packageAccessor; this.inbox = inbox; } }
    internal sealed partial class OpenArchiveStep { internal OpenArchiveStep(PackageCacheModuleAgent @this, IFileAccessor packageAccessor, FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox, PackageSignature signature) { this.@this = @this; this.packageAccessor = packageAccessor; this.inbox = inbox; this.signature = signature; } }

    internal sealed partial class PendingStateHolder
    {
        /// <summary>
        /// The state change happens when this step runs, not when it is built, so it keeps its
        /// place among the steps it is bound between.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _) => @this.updateWorkStateAsync(newState);
    }
}
