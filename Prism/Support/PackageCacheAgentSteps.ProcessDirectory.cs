/*
 * Handles the package cache agent's mailbox messages as chains of F# async steps, each an
 * FSharpFunc whose Invoke builds the next part of the chain. HandleMessageStep picks a handler by
 * message case and keeps a trace Activity open around it. For the directory message,
 * ProcessDiscoveryActivity runs ProcessDirectoryStep under a try-with. That step opens the commit
 * file, LoadCommitFromStream parses it, and CommitFileReadContinuation moves the agent's work
 * state to Ready or to Failed. The stop path cancels the shared package CancellationTokenSource
 * and sets the state to Stopped. Steps that touch agent state do so through the agent instance
 * held as @this.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Basis;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Workspace;
using static Vallavan.Workspace.PackageCacheModuleAgentState;

namespace Support
{
    internal static partial class PackageCacheAgentSteps
    {
        internal sealed partial class CommitFileReadContinuation : FSharpFunc<FSharpResult<PackageCommit, Exception>, FSharpAsync<Unit>>
        {
            /// <summary>
            /// Receives the outcome of parsing the commit file. Each branch awaits a work-state
            /// update and then a fixed follow-up async, bound by BindFailedStep or BindReadyStep.
            /// The async returned here therefore completes only after the new state has been
            /// recorded.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(FSharpResult<PackageCommit, Exception> commitResult)
            {
                if (commitResult.IsError)
                {
                    var err = commitResult.ErrorValue;
                    // The exception is logged with the agent descriptor and is also wrapped as
                    // PackageCommitError, so the Failed state carries the cause.
                    @this.options.Logger.LogErrorWithException(err, "{agent:l} error reading package commit file", @this.agentDescriptor);

                    var failure = PackageCacheModuleAgentFailure.NewPackageCommitError(err);
                    var computation2 = @this.updateWorkStateAsync(NewFailed(failure));
                    var binder2 = FailedUnitAsync.FailedUnitInstance;
                    return AsyncPrimitives.MakeAsync<Unit>(new BindFailedStep(computation2, binder2));
                }
                else
                {
                    var commit = commitResult.ResultValue;
                    @this.options.Logger.Debug("{agent:l} package commit file is ok", @this.agentDescriptor);
                    // The commit is stored before the Ready update below, so it is already in
                    // place when the state reports Ready.
                    @this.commit = FSharpOption<PackageCommit>.Some(commit);

                    var computation = @this.updateWorkStateAsync(Ready);
                    var binder = ReadyUnitAsync.ReadyUnitInstance;
                    return AsyncPrimitives.MakeAsync<Unit>(new BindReadyStep(computation, binder));
                }
            }
        }


        /// <summary>
        /// Sequences the commit-file parse with its continuation. AsyncPrimitives.Bind runs
        /// computation under the caller's activation and passes its Result to binder, whose async
        /// then completes that same activation.
        /// </summary>
        internal sealed class BindCommitReadAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<FSharpResult<PackageCommit, Exception>> computation;
            public FSharpFunc<FSharpResult<PackageCommit, Exception>, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal BindCommitReadAsync(FSharpAsync<FSharpResult<PackageCommit, Exception>> computation, FSharpFunc<FSharpResult<PackageCommit, Exception>, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind(ctxt, computation, binder);
            }
        }


        internal sealed partial class LoadCommitFromStream : FSharpFunc<Stream, FSharpAsync<Unit>>
        {
            public PackageCacheModuleAgent @this;

            /// <summary>
            /// The stream is owned by the enclosing Using, which disposes it once the async
            /// returned here completes or fails. Nothing in this chain closes it.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Stream commitStream)
            {
                var computation = PackageCache.tryLoadCommitFromStreamAsync(commitStream,
                    @this.options.Logger);

                var binder = new CommitFileReadContinuation(@this);

                return AsyncPrimitives.MakeAsync<Unit>(new BindCommitReadAsync(computation, binder));
            }
        }


        internal sealed partial class ProcessDirectoryStep : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public PackageCacheModuleAgent @this;

            /// <summary>
            /// This runs only when the delayed computation starts, which is inside the try-with
            /// built by ProcessDiscoveryActivity. A failure from OpenRead, such as an absent or
            /// unreadable commit file, therefore goes to HandleAgentException instead of reaching
            /// whoever awaits this async.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                @this.options.Logger.Debug("{agent:l} processing directory", @this.agentDescriptor);

                // The commit file is the fixed name .prism-commit directly under the configured
                // LocalPath. It is read through the options' file provider.
                var commitPath = @this.options.LocalPath.Combine(new string[] { ".prism-commit" });
                var commitFile = (IFileAccessor)new FileProviderFileAccessor(@this.options.FileProvider, commitPath);

                @this.options.Logger.Debug("{agent:l} loading package commit file", @this.agentDescriptor);

                // OpenRead is evaluated before Using takes ownership of the stream. The stream is
                // then disposed when LoadCommitFromStream's async ends, whether that async
                // succeeds or throws.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Stream, Unit>(commitFile.OpenRead(), new LoadCommitFromStream(@this));
            }
        }


        /// <summary>
        /// Completes an activation with the unit result (null) without doing any work. One shared
        /// instance is enough because the class holds no state.
        /// </summary>
        internal sealed class ReturnUnitActivation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncActivation<Unit>.Success(ctxt, null);
            }

            internal static readonly ReturnUnitActivation ActivationSuccessInstance = new ReturnUnitActivation();
        }


        /// <summary>
        /// Wraps the shared ReturnUnitActivation as an async, giving a reusable continuation that
        /// ends a chain with unit.
        /// </summary>
        internal sealed class ReturnUnitAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                return AsyncPrimitives.MakeAsync<Unit>(ReturnUnitActivation.ActivationSuccessInstance);
            }

            internal static readonly ReturnUnitAsync ReturnUnitInstance = new ReturnUnitAsync();
        }


        /// <summary>
        /// Binds one unit async to a unit continuation, in the same way as BindCommitReadAsync does
        /// for the commit result.
        /// </summary>
        internal sealed class BindUnitAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<Unit> computation;
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal BindUnitAsync(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind(ctxt, computation, binder);
            }
        }


        internal sealed partial class HandleAgentException : FSharpFunc<Exception, FSharpOption<FSharpAsync<Unit>>>
        {
            public PackageCacheModuleAgent @this;
            /// <summary>
            /// Always returns Some, so the try-with treats every exception as handled and continues
            /// with the async from PostErrorAndContinue. No exception is rethrown from this point.
            /// </summary>
            public override FSharpOption<FSharpAsync<Unit>> Invoke(Exception x)
            {
                return FSharpOption<FSharpAsync<Unit>>.Some(PostErrorAndContinue(@this, x));
            }
        }


        internal sealed partial class TryWithUnitAsync : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public PackageCacheModuleAgent @this;
            public FSharpAsync<Unit> computation;

            /// <summary>
            /// TryWith runs computation and, if it throws, asks HandleAgentException for the async
            /// to run in its place.
            /// </summary>
            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.TryWith<Unit>(ctxt, computation, new HandleAgentException(@this));
            }
        }


        internal sealed partial class ProcessDiscoveryActivity : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            public PackageCacheModuleAgent @this;
            /// <summary>
            /// The trace activity stays open through the enclosing Using until the async returned
            /// here finishes.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Activity activity)
            {
                // Delay defers ProcessDirectoryStep so that its synchronous work, including
                // opening the file, happens inside the try-with rather than while the try-with is
                // being built.
                var computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new ProcessDirectoryStep(@this));

                var guarded = AsyncPrimitives.MakeAsync<Unit>(new TryWithUnitAsync(@this, computation));
                return guarded;
            }
        }


        /// <summary>
        /// A no-op success activation with its own shared instance. UnitSuccessAsync uses it to
        /// finish the chain after the Stopped update.
        /// </summary>
        internal sealed class UnitSuccessActivation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncActivation<Unit>.Success(ctxt, null);
            }

            internal static readonly UnitSuccessActivation UnitActivationInstance = new UnitSuccessActivation();
        }


        internal sealed class UnitSuccessAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                return AsyncPrimitives.MakeAsync<Unit>(UnitSuccessActivation.UnitActivationInstance);
            }

            internal static readonly UnitSuccessAsync UnitAsyncInstance = new UnitSuccessAsync();
        }


        /// <summary>
        /// Runs the Stopped state update first, then UnitSuccessAsync, so the stop step completes
        /// only after the state is recorded.
        /// </summary>
        internal sealed class BindUnitStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<Unit> computation;
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal BindUnitStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind(ctxt, computation, binder);
            }
        }


        internal sealed partial class StopAgentStep : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public PackageCacheModuleAgent @this;
            public CancellationTokenSource packageCancellationTokenSource;

            /// <summary>
            /// Cancels before the state reports Stopped, so work tied to the package token is
            /// signalled first. Cancelling a source that is already cancelled has no effect, so a
            /// repeated Stop does not fail at this line.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                packageCancellationTokenSource.Cancel();

                var computation = @this.updateWorkStateAsync(Stopped);
                var binder = UnitSuccessAsync.UnitAsyncInstance;

                return AsyncPrimitives.MakeAsync<Unit>(new BindUnitStep(computation, binder));
            }
        }


        /// <summary>
        /// The trailing no-op of the stop handler. BindStoppedStep binds it to the DoAsync result
        /// so that the handler ends with unit.
        /// </summary>
        internal sealed class StoppedUnitActivation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncActivation<Unit>.Success(ctxt, null);
            }

            internal static readonly StoppedUnitActivation StoppedActivationInstance = new StoppedUnitActivation();
        }


        internal sealed class StoppedUnitAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                return AsyncPrimitives.MakeAsync<Unit>(StoppedUnitActivation.StoppedActivationInstance);
            }

            internal static readonly StoppedUnitAsync StoppedAsyncInstance = new StoppedUnitAsync();
        }


        internal sealed class BindStoppedStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<Unit> computation;
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            [DebuggerNonUserCode]
            internal BindStoppedStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind(ctxt, computation, binder);
            }
        }


        internal sealed partial class StopMessageActivity : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            public PackageCacheModuleAgent @this;
            public CancellationTokenSource packageCancellationTokenSource;
            public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel;
            public override FSharpAsync<Unit> Invoke(Activity activity)
            {
                // The stop step is delayed and handed to AsyncReply.DoAsync together with the
                // caller's reply channel. StoppedUnitAsync then ends the chain.
                var computation = Vallavan.Basis.AsyncReply.DoAsync<Unit>(replyChannel, ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new StopAgentStep(@this, packageCancellationTokenSource)));

                var binder = StoppedUnitAsync.StoppedAsyncInstance;

                return AsyncPrimitives.MakeAsync<Unit>(new BindStoppedStep(computation, binder));
            }
        }


        internal sealed partial class HandleMessageStep : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public PackageCacheModuleAgent @this;
            public CancellationTokenSource packageCancellationTokenSource;
            public FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox;
            public PackageCacheModuleAgentMessage msg;
            public bool canProcessMessage;

            /// <summary>
            /// Dispatch tests Start first, then _ProcessDirectory, and takes every remaining
            /// message as Stop.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // When canProcessMessage is false, the message is ignored. No handler runs and no
                // reply is sent on any reply channel the message carries.
                if (canProcessMessage)
                {
                    {
                        if (msg is PackageCacheModuleAgentMessage.Start start_)
                        {
                            // Start carries its reply channel in item. The channel goes to
                            // StartMessageActivity together with the token source and the inbox.
                            var replyChannel = start_.item;
                            // The Activity from trace.Info is the Using resource. Its trace span
                            // therefore covers the whole handler and ends even when the handler
                            // fails.
                            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Activity, Unit>(PackageCacheModuleAgent.trace.Info("HandleMessage.Start"), new StartMessageActivity(@this,
                            packageCancellationTokenSource,
                            inbox, replyChannel));
                        }
                    }
                    {
                       // _ProcessDirectory carries no data; its handler reads everything it needs
                       // from the agent.
                       if (msg is PackageCacheModuleAgentMessage._ProcessDirectory)
                       {
                            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Activity, Unit>(PackageCacheModuleAgent.trace.Info("HandleMessage.ProcessDiscovery"), new ProcessDiscoveryActivity(
                            @this
                            ));
                       }
                    }

                    {
                        // A message that is neither Start nor _ProcessDirectory is taken to be
                        // Stop. The cast throws InvalidCastException for any other case.
                        var stop_ = (PackageCacheModuleAgentMessage.Stop)msg;
                        var replyChannel = stop_.item;
                        return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<Activity, Unit>(PackageCacheModuleAgent.trace.Info("HandleMessage.Stop"), new StopMessageActivity(
                        @this,
                        packageCancellationTokenSource,
                        replyChannel));
                    }
                }
                else
                {
                    // Zero completes at once with unit, which leaves the message dropped.
                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }
            }
        }

    }
}
