/*
 * Async continuation steps for a package cache agent, written as F# closure classes that the
 * agent's message loop runs. To add a package, the agent reuses an existing per-package agent
 * keyed by the directory's last name, or else resets the directory and builds module-definition
 * and dependency steps that run in sequence. Any exception in the add body is caught and turned
 * into a failure reply. Wiping a package stops its live agent, drops it from the immutable index,
 * deletes its directory, raises a WipedCleanPackage event and then replies Ok. Most of the small
 * sealed classes only hold one async and bind it to the next, so chained steps run in
 * constructor-argument order.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Vallavan.FileSystem;
using Vallavan.Workspace;

namespace Support
{
    internal static partial class AsyncClosures
    {
        internal sealed partial class GetOrCreatePackageAgent : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            /// <summary>
            /// Either answers at once with a cached agent or returns a deferred chain that creates
            /// one; the reply for the creation path is left to the later steps, which receive
            /// replyChannel.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // The index is keyed by the package directory's last path segment, not its full
                // path, so two directories with the same final name resolve to the same cached
                // agent.
                if (@this.packageAgentsByFilePath.ContainsKey(pathToPackageDirectory.LastNameAsPath))
                {
                    // Cache hit: the reply is sent synchronously, and Zero returns an async that
                    // completes with unit and does nothing more.
                    replyChannel.Reply(FSharpResult<global::Vallavan.Workspace.IPackageCacheModuleAgent, Exception>.NewOk(@this.packageAgentsByFilePath[pathToPackageDirectory.LastNameAsPath]));
                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }
                else
                {
                    @this.options.Logger.Debug<string>("Path to package directory to add: {path}.", pathToPackageDirectory.Name);
                    // The "temp" subdirectory inside the package directory is cleared before any
                    // new agent work starts, so files left by an earlier run do not carry over.
                    var tempDirectory = pathToPackageDirectory.Combine((new string[] { "temp" }));
                    @this.options.FileProvider.CleanDirectory(tempDirectory, ".");
                    // Wraps the shared file provider so that the steps below are handed one scoped
                    // to this package directory.
                    var desc = new PathRestrictedFileProvider(@this.options.FileProvider, pathToPackageDirectory);
                    // A ref cell, so ManifestStreamStep and InitializeDependenciesStep share one
                    // mutable slot; a null contents value is F# None, meaning no module definition
                    // was supplied by the caller.
                    var moduleDefinitionRef = new FSharpRef<FSharpOption<global::Vallavan.Workspace.Module>>(moduleDefinitionOpt);
                    // Only when no definition was supplied is the package opened and its stream
                    // passed to ManifestStreamStep; Using disposes the stream once that step's
                    // async ends, whether it succeeds or throws. With a supplied definition this
                    // part is a no-op.
                    var initializeModuleDefinition = moduleDefinitionRef.contents == null ? ExtraTopLevelOperators.DefaultAsyncBuilder.Using(packageAccessor.OpenRead(), 
                    ((FSharpFunc<System.IO.Stream, FSharpAsync<Unit>>)(new AsyncClosures.ManifestStreamStep(moduleDefinitionRef)))) : 
                    ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                    // Delay means InitializeDependenciesStep is constructed now, but its Invoke
                    // body runs only when the async is started, i.e. after whatever precedes it in
                    // the chain.
                    var initializeDependencies = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(((FSharpFunc<Unit, FSharpAsync<Unit>>)(new AsyncClosures.InitializeDependenciesStep(@this, self, replyChannel, packageAccessor, signature, pathToPackageDirectory, desc, moduleDefinitionRef))));
                    // initializeModuleDefinition is passed first and the delayed dependency step
                    // second, as the continuation wrapped in ReturnDependenciesComputation.
                    return AsyncPrimitives.MakeAsync(new BindDependenciesStep(initializeModuleDefinition, new ReturnDependenciesComputation(initializeDependencies)));
                }
            }
        }

        /// <summary>
        /// Continuation that ignores its unit input and hands back a prebuilt async, letting an
        /// already-built computation be used as the second half of a Bind.
        /// </summary>
        [Serializable]
        internal sealed class ReturnComputation : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation2;
            [DebuggerNonUserCode]
            internal ReturnComputation(FSharpAsync<Unit> computation2)
            {
                this.computation2 = computation2;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar0)
            {
                return computation2;
            }
        }

        /// <summary>
        /// Runs computation1, then calls part2 with its unit result; an exception in computation1
        /// propagates through the activation and part2 is never called.
        /// </summary>
        [Serializable]
        internal sealed class BindComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerNonUserCode]
            internal BindComputation(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
            {
                this.computation1 = computation1;
                this.part2 = part2;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> part2;
            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation1, part2);
            }
        }

        [Serializable]
        internal sealed partial class HandleAddPackageError : FSharpFunc<Exception, FSharpOption<FSharpAsync<Unit>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] public global::Vallavan.Workspace.PackageCacheAgent @this;
            public FSharpAsyncReplyChannel<FSharpResult<global::Vallavan.Workspace.IPackageCacheModuleAgent, Exception>> replyChannel;
            public IFileAccessor packageAccessor;
            public Activity handleSpan;
            /// <summary>
            /// Always returns Some, which tells TryWith that every exception is handled; the
            /// replacement async sends the failure reply via ReplyAddPackageFailure, using the span
            /// and accessor captured here.
            /// </summary>
            public override FSharpOption<FSharpAsync<Unit>> Invoke(Exception x)
            {
                return FSharpOption<FSharpAsync<Unit>>.Some(AsyncClosures.ReplyAddPackageFailure(@this, replyChannel, packageAccessor, handleSpan, x));
            }
        }

        [Serializable]
        internal sealed partial class TryAddPackage : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] public global::Vallavan.Workspace.PackageCacheAgent @this;
            public FSharpAsyncReplyChannel<FSharpResult<global::Vallavan.Workspace.IPackageCacheModuleAgent, Exception>> replyChannel;
            public IFileAccessor packageAccessor;
            public Activity handleSpan;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;
            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                // Wraps the whole add body so failures from any of its steps, including the
                // manifest read and dependency setup, reach HandleAddPackageError rather than
                // escaping the agent loop.
                return AsyncPrimitives.TryWith<Unit>(ctxt, computation, ((FSharpFunc<Exception, FSharpOption<FSharpAsync<Unit>>>)(new HandleAddPackageError(@this, replyChannel, packageAccessor, handleSpan))));
            }
        }

        [Serializable]
        internal sealed partial class AddPackageBody : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] public global::Vallavan.Workspace.PackageCacheAgent @this;
            public FSharpRef<global::Vallavan.Workspace.PackageCacheAgent> self;
            public FSharpOption<PackageSignature> signatureOpt;
            public FSharpAsyncReplyChannel<FSharpResult<global::Vallavan.Workspace.IPackageCacheModuleAgent, Exception>> replyChannel;
            public IFileAccessor packageAccessor;
            public FSharpOption<global::Vallavan.Workspace.Module> moduleDefinitionOpt;
            /// <summary>
            /// Called with the tracing activity for this request; that activity is captured only by
            /// the error handler, while the steps get the agent, reply channel and package inputs.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Activity handleSpan)
            {
                var body = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(((FSharpFunc<Unit, FSharpAsync<Unit>>)(new AddPackageSteps(@this, self, signatureOpt, replyChannel, packageAccessor, moduleDefinitionOpt))));
                return AsyncPrimitives.MakeAsync((new TryAddPackage(@this, replyChannel, packageAccessor, handleSpan, body)));
            }
        }

        /// <summary>
        /// Shared singleton step that completes immediately; F# represents the unit value as null,
        /// hence Success with null.
        /// </summary>
        [Serializable]
        internal sealed class CompletedStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerNonUserCode]
            internal CompletedStep()
            {
            }

            internal static readonly CompletedStep Instance = new CompletedStep();
            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncActivation<Unit>.Success(ctxt, null);
            }
        }

        /// <summary>
        /// Continuation that discards its input and yields the immediately-completing
        /// CompletedStep, used as the final link of a chain.
        /// </summary>
        [Serializable]
        internal sealed class CompletedUnitStep : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerNonUserCode]
            internal CompletedUnitStep()
            {
            }

            internal static readonly CompletedUnitStep Instance = new CompletedUnitStep();
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                return AsyncPrimitives.MakeAsync<Unit>(CompletedStep.Instance);
            }
        }

        /// <summary>
        /// Generic sequencing step: computation runs first, and binder receives its unit result.
        /// </summary>
        [Serializable]
        internal sealed class BindThenContinue : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerNonUserCode]
            internal BindThenContinue(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;
            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        [Serializable]
        internal sealed partial class WipeCleanPackageStep : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] public global::Vallavan.Workspace.PackageCacheAgent @this;
            public FilePath packagePath;
            public FilePath key;
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // Runs only after the agent directory removal async has finished, so the log line
                // and event describe a directory that is already gone.
                @this.options.Logger.Information<string, string>("{agent:l} wiped clean package {path}.", @this.agentDescriptor, key.Name);
                // The event notification is itself async; binding it to CompletedUnitStep makes
                // this step finish only after the trigger completes.
                var notify = @this.onEvent.TriggerAsync(PackageCacheAgentEvent.NewWipedCleanPackage(packagePath), null);
                return AsyncPrimitives.MakeAsync(new BindThenContinue(notify, CompletedUnitStep.Instance));
            }
        }

        /// <summary>
        /// Sequences the directory removal before the log-and-notify step.
        /// </summary>
        [Serializable]
        internal sealed class BindWipeStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;
            [DebuggerNonUserCode]
            internal BindWipeStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        [Serializable]
        internal sealed partial class RemovePackageAgentStep : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] public global::Vallavan.Workspace.PackageCacheAgent @this;
            public FilePath packagePath;
            public FilePath key;
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // The dictionary is immutable, so Remove returns a new map that must be stored
                // back; without the assignment the entry would stay.
                @this.packageAgentsByFilePath = @this.packageAgentsByFilePath.Remove(key);
                // Removal from the index happens before the directory delete starts, so a lookup
                // made later finds no agent for this key.
                var wipeAgentDirectory = @this.removeAgentDirectory(key);
                var onEvent = AsyncPrimitives.MakeAsync(new BindWipeStep(wipeAgentDirectory, new WipeCleanPackageStep(@this, packagePath, key)));
                return onEvent;
            }
        }

        /// <summary>
        /// Sequences the agent's StopAsync before the index removal and directory delete.
        /// </summary>
        [Serializable]
        internal sealed class BindRemoveStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;
            [DebuggerNonUserCode]
            internal BindRemoveStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        /// <summary>
        /// Final continuation of a wipe: replies success with unit (null) and finishes.
        /// </summary>
        [Serializable]
        internal sealed class ReplyWipeOk : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel;
            [DebuggerNonUserCode]
            internal ReplyWipeOk(FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel)
            {
                this.replyChannel = replyChannel;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // Sent whether or not an agent was found, because WipePackagePath binds this step
                // after both branches.
                replyChannel.Reply(FSharpResult<Unit, Exception>.NewOk(null));
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        /// <summary>
        /// Wraps the delayed reply so it can serve as the Bind continuation after the wipe work.
        /// </summary>
        [Serializable]
        internal sealed class ReturnWipeComputation : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation2;
            [DebuggerNonUserCode]
            internal ReturnWipeComputation(FSharpAsync<Unit> computation2)
            {
                this.computation2 = computation2;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar0)
            {
                return computation2;
            }
        }

        [Serializable]
        internal sealed class BindWipeResult : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpAsync<Unit> computation1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpAsync<Unit>> part2;
            [DebuggerNonUserCode]
            internal BindWipeResult(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
            {
                this.computation1 = computation1;
                this.part2 = part2;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation1, part2);
            }
        }

        [Serializable]
        internal sealed partial class WipePackagePath : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] public global::Vallavan.Workspace.PackageCacheAgent @this;
            public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel;
            public FilePath packagePath;
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // Lookup uses LastNameAsPath, the same key GetOrCreatePackageAgent stores under; a
                // miss becomes None (null).
                var agentIsLive = @this.packageAgentsByFilePath.TryGetValue(packagePath.LastNameAsPath, out var x) ? FSharpOption<global::Vallavan.Workspace.IPackageCacheModuleAgent>.Some(x) : null;
                FSharpAsync<Unit> init;
                if (agentIsLive != null)
                {
                    var agent = agentIsLive.Value;
                    var key = packagePath.LastNameAsPath;
                    // The commit file is removed synchronously, before the agent is asked to stop.
                    @this.removeAgentCommitFile(key);
                    // The agent is reached through its IProcessAgent view to stop it; the rest of
                    // the removal waits for StopAsync to complete.
                    var stopAgent = ((global::Vallavan.Workspace.IProcessAgent<PackageCommit>)agent).StopAsync();
                    var continuation = new AsyncClosures.RemovePackageAgentStep(@this, packagePath, key);
                    // Order on a hit: stop the agent, remove it from the index, delete its
                    // directory, then log and raise WipedCleanPackage.
                    init = AsyncPrimitives.MakeAsync(new BindRemoveStep(stopAgent, continuation));
                }
                else
                {
                    // On a miss only a warning is logged; nothing on disk is touched and the
                    // request still gets an Ok reply below.
                    @this.options.Logger.Warning<string, string>("{agent:l} could not wipe path for agent not part of cache agent index: {path}.", @this.agentDescriptor, packagePath.Name);
                    init = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }
                var emptyRequest = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(((FSharpFunc<Unit, FSharpAsync<Unit>>)(new ReplyWipeOk(replyChannel))));
                var nextActions = new ReturnWipeComputation(emptyRequest);
                // The reply runs only after init finishes; if any step of init throws, the
                // exception propagates through this Bind and the Ok reply is not sent.
                return AsyncPrimitives.MakeAsync(new BindWipeResult(init, nextActions));
            }
        }
    }
}
