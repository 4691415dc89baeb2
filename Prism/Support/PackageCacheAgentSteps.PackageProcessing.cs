/*
 * Builds the F# async steps that a package cache module agent runs to track package progress and
 * to finish a package commit. PackageProgressUpdater records extraction and symbol partition
 * progress on the agent and then runs a notification step. PackageProcessingHandler and the two
 * cache status classes pass statuses on to the agent's handlePackageProgressAsync.
 * PackageCommitHandler turns a commit result into either a log line plus a ProcessDirectory post
 * to the agent's mailbox, or a Failed work state. The remaining classes are small reusable pieces
 * that complete with unit, return a stored computation, or bind one async to the next, and several
 * pairs behave identically.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks.Dataflow;
using System.Xml.XPath;
using K4os.Compression.LZ4;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Workspace;
using Unit = Microsoft.FSharp.Core.Unit;

#pragma warning disable warnings

namespace Support;

internal static partial class PackageCacheAgentSteps {
    
    internal sealed partial class PackageProgressUpdater : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>>
    {
        /// <summary>
        /// Updates the agent's progress fields from the status first, then returns an async that,
        /// when started, runs an empty step followed by the delayed ProgressNotificationStep for
        /// the same status. The field writes happen as soon as Invoke is called, not when the
        /// returned async is started.
        /// </summary>
        public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> Invoke(
          Microsoft.FSharp.Core.Unit unitVar)
        {
            Microsoft.FSharp.Control.FSharpAsync<Unit> progressAsync;
            
            // Tag is the union case index of the status. Only cases 3, 4 and 5 touch the agent's
            // fields, and every branch leaves progressAsync as the empty async.
            switch (status.Tag)
            {
                case 3:
                    // Case 3 is the extraction status, and its second item carries the current
                    // extraction progress.
                    PackageCacheProcessingStatus.ExtractingPackageFile extracting = (PackageCacheProcessingStatus.ExtractingPackageFile) status;
                    ProgressIndex extractionProgress = extracting.item2;
                    // Overwrites the previous extraction progress, so the field always holds the
                    // latest value reported.
                    this.@this.packageExtractionProgress = extractionProgress;
                    
                    progressAsync = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                    break;
                
                case 4:
                    Vallavan.Workspace.PackageCacheProcessingStatus.PartitioningSymbolFile partitioning = (Vallavan.Workspace.PackageCacheProcessingStatus.PartitioningSymbolFile) status;
                    ProgressIndex progress = partitioning.item2;
                    // Symbol partition progress is optional on the agent, so it is wrapped in
                    // ValueSome. A status with no partitioning never sets it.
                    this.@this.symbolPartitionProgress = FSharpValueOption<ProgressIndex>.NewValueSome(progress);
                    
                    progressAsync = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                    break;
                
                case 5:
                    // Case 5 marks extraction as finished by replacing the stored progress with
                    // its Completed form.
                    this.@this.packageExtractionProgress = this.@this.packageExtractionProgress.Completed;
                    
                    FSharpValueOption<ProgressIndex> partitionProgress = this.@this.symbolPartitionProgress;
                    
                    FSharpValueOption<ProgressIndex> completedPartitionProgress;
                    
                    // ValueOption tag 1 is ValueSome. Only progress that was already recorded is
                    // marked Completed, and none is made up when partitioning never reported any.
                    if (!(partitionProgress is { Tag: 1 }))
                    {
                        completedPartitionProgress = FSharpValueOption<ProgressIndex>.ValueNone;
                    }
                    else
                    {
                        ProgressIndex current = partitionProgress.Item;
                        
                        completedPartitionProgress = FSharpValueOption<ProgressIndex>.NewValueSome(current.Completed);
                    }

                    // Writes back ValueNone or the completed progress, so after case 5 the
                    // partition field is either absent or finished, never still partly done.
                    this.@this.symbolPartitionProgress = completedPartitionProgress;
                    
                    progressAsync = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                    break;
                
                default:
                    progressAsync = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                    break;
            }
            
            // Built after the switch so the notification sees the fields already updated. Delay
            // defers creating the ProgressNotificationStep body until the async runs.
            FSharpAsync<Unit> notifyAsync = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new PackageCacheAgentSteps.ProgressNotificationStep(this.@this, status));
            
            FSharpFunc<Unit, FSharpAsync<Microsoft.FSharp.Core.Unit>> continuation = new PackageCacheAgentSteps.DelayedComputationReturner(notifyAsync);
            
            // Binds progressAsync to the continuation, so the notification always runs after the
            // empty progress step and only if that step succeeds.
            return AsyncPrimitives.MakeAsync<Microsoft.FSharp.Core.Unit>(new PackageCacheAgentSteps.SequentialProgressBind(progressAsync, continuation));
        }
    }

    /// <summary>
    /// Continuation that completes the activation at once with unit, which is represented as null.
    /// </summary>
    internal sealed class UnitSuccessContinuation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        internal UnitSuccessContinuation()
        {
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncActivation<Unit>.Success(ctxt, null);
        }

        internal static readonly UnitSuccessContinuation Instance = new UnitSuccessContinuation();
    }

    /// <summary>
    /// Produces an async that succeeds immediately with unit. It is used as the trailing binder
    /// after a step whose result is ignored.
    /// </summary>
    internal sealed class UnitAsyncContinuation : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        internal UnitAsyncContinuation()
        {
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            return AsyncPrimitives.MakeAsync<Unit>(UnitSuccessContinuation.Instance);
        }

        internal static readonly UnitAsyncContinuation Instance = new UnitAsyncContinuation();
    }

    /// <summary>
    /// Runs computation inside the given activation and then passes its unit result to binder.
    /// </summary>
    internal sealed class BindContinuation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public FSharpAsync<Unit> computation;

        public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

        internal BindContinuation(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
        }
    }

    internal sealed partial class PackageProcessingStep : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public PackageCacheModuleAgent @this;

        public PackageProcessingStatus status;

        /// <summary>
        /// Wraps the plain processing status in the PackageProcessing case so it goes through the
        /// same handlePackageProgressAsync path as every other cache status, then ends with a unit
        /// return.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            PackageCacheProcessingStatus pcps = PackageCacheProcessingStatus.NewPackageProcessing(this.status);
            
            FSharpAsync<Unit> progressAsync = this.@this.handlePackageProgressAsync(pcps);

            FSharpFunc<Unit, FSharpAsync<Unit>> continuation = PackageCacheAgentSteps.UnitAsyncContinuation.Instance;

            return AsyncPrimitives.MakeAsync<Unit>(new PackageCacheAgentSteps.BindContinuation(progressAsync, continuation));
        }
    }

    internal sealed partial class PackageProcessingHandler : FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>>
    {
        public PackageCacheModuleAgent @this;

        public override FSharpAsync<Unit> Invoke(PackageProcessingStatus status)
        {
            // Delay means nothing runs, and handlePackageProgressAsync is not called, until the
            // returned async is started.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new PackageCacheAgentSteps.PackageProcessingStep(@this, status));
        }
    }

    /// <summary>
    /// Same behavior as UnitSuccessContinuation: completes the activation with unit.
    /// </summary>
    internal sealed class CompletedContinuation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        internal CompletedContinuation()
        {
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncActivation<Unit>.Success(ctxt, null);
        }

        internal static readonly CompletedContinuation Instance = new CompletedContinuation();
    }

    /// <summary>
    /// Same behavior as UnitAsyncContinuation: an async that succeeds at once with unit.
    /// </summary>
    internal sealed class CompletedAsyncContinuation : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        internal CompletedAsyncContinuation()
        {
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            return AsyncPrimitives.MakeAsync<Unit>(CompletedContinuation.Instance);
        }

        internal static readonly CompletedAsyncContinuation Instance = new CompletedAsyncContinuation();
    }

    /// <summary>
    /// Same behavior as BindContinuation: runs computation, then binder.
    /// </summary>
    internal sealed class BindStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public FSharpAsync<Unit> computation;

        public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

        internal BindStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
        }
    }

    internal sealed partial class CacheStatusHandler : FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>>
    {
        public PackageCacheModuleAgent @this;

        /// <summary>
        /// Passes the status through unchanged, and its result is the agent's async itself.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(PackageCacheProcessingStatus status)
        {
            return @this.handlePackageProgressAsync(status);
        }
    }

    internal sealed partial class CacheStatusForwarder : FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>>
    {
        public PackageCacheModuleAgent @this;

        /// <summary>
        /// Same forwarding as CacheStatusHandler.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(PackageCacheProcessingStatus status)
        {
            return @this.handlePackageProgressAsync(status);
        }
    }

    internal sealed class UnitSuccessCompletion : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        internal UnitSuccessCompletion()
        {
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncActivation<Unit>.Success(ctxt, null);
        }

        internal static readonly UnitSuccessCompletion Instance = new UnitSuccessCompletion();
    }

    internal sealed class UnitCompletionAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        internal UnitCompletionAsync()
        {
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            return AsyncPrimitives.MakeAsync<Unit>(UnitSuccessCompletion.Instance);
        }

        internal static readonly UnitCompletionAsync Instance = new UnitCompletionAsync();
    }

    /// <summary>
    /// Used by PackageCommitHandler to run the failed-state update and then complete with unit.
    /// </summary>
    internal sealed class BindAsyncStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public FSharpAsync<Unit> computation;

        public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

        internal BindAsyncStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
        }
    }

    internal sealed class PostDirectoryMessage : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox;

        internal PostDirectoryMessage(FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox)
        {
            this.inbox = inbox;
        }

        /// <summary>
        /// MailboxProcessor.Post only enqueues and does not wait, so this step finishes before the
        /// agent handles ProcessDirectory.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            inbox.Post(PackageCacheModuleAgentMessage.ProcessDirectory);
            
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
    }

    /// <summary>
    /// Ignores its unit input and returns the stored computation, letting a ready-made async serve
    /// as the second half of a bind.
    /// </summary>
    internal sealed class ComputationReturner : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public FSharpAsync<Unit> computation2;

        internal ComputationReturner(FSharpAsync<Unit> computation2)
        {
            this.computation2 = computation2;
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            return computation2;
        }
    }

    internal sealed class SequentialBindStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public FSharpAsync<Unit> computation1;

        public FSharpFunc<Unit, FSharpAsync<Unit>> part2;

        internal SequentialBindStep(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation1, part2);
        }
    }

    internal sealed partial class PackageCommitHandler : FSharpFunc<bool, FSharpAsync<Unit>>
    {
        public PackageCacheModuleAgent @this;

        public IFileAccessor packageAccessor;

        public FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox;

        public bool allowCode;

        /// <summary>
        /// On success the debug line is written during Invoke, and the ProcessDirectory post waits
        /// until the returned async runs. On failure the agent moves to Failed, and no further
        /// directory processing is requested here.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(bool commitOk)
        {
            if (commitOk)
            {
                FSharpAsync<Unit> loggedAsync;
                
                // When allowCode is false, the log line carries the ShowMyCode=false marker so
                // that caching under that setting can be told apart in the logs.
                if (allowCode)
                {
                    this.@this.options.Logger.Debug<string, string>(
                        "{agent:l} cached package file {package}.", this.@this.agentDescriptor, packageAccessor.Path.Name);
                    
                    loggedAsync = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }
                else
                {
                    this.@this.options.Logger.Debug<string, string>(
                        "{agent:l} cached package file (with ShowMyCode=false) {package}.", this.@this.agentDescriptor,
                        packageAccessor.Path.Name);
                    
                    loggedAsync = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }
                
                // Wrapped in Delay so the post happens only after the logging step has run in
                // sequence, not while the async is being built.
                FSharpAsync<Unit> postAsync = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(
                    new PackageCacheAgentSteps.PostDirectoryMessage(inbox));
                
                FSharpFunc<Unit, FSharpAsync<Unit>> next = new PackageCacheAgentSteps.ComputationReturner(postAsync);
                
                return AsyncPrimitives.MakeAsync<Unit>(new PackageCacheAgentSteps.SequentialBindStep(loggedAsync, next));
            }
            
            // The failure wraps a fixed exception message, so the cause of a false commit result
            // is not carried into the failed state.
            PackageCacheModuleAgentFailure failure = PackageCacheModuleAgentFailure.NewPackageCommitError(
                new Exception("Package commit error."));
            
            FSharpAsync<Unit> failedAsync = this.@this.updateWorkStateAsync(
                PackageCacheModuleAgentState.NewFailed(failure));

            FSharpFunc<Unit, FSharpAsync<Unit>> part2 = PackageCacheAgentSteps.UnitCompletionAsync.Instance;

            return AsyncPrimitives.MakeAsync<Unit>(new PackageCacheAgentSteps.BindAsyncStep(failedAsync, part2));
        }
    }

    /// <summary>
    /// Binds an async bool to a binder that turns the bool into an async unit, the shape
    /// PackageCommitHandler.Invoke takes.
    /// </summary>
    internal sealed class BoolBindStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public FSharpAsync<bool> computation;

        public FSharpFunc<bool, FSharpAsync<Unit>> binder;

        internal BoolBindStep(FSharpAsync<bool> computation, FSharpFunc<bool, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, bool>(ctxt, computation, binder);
        }
    }

    [Serializable]
    internal sealed partial class CommitStep : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public PackageCacheModuleAgent @this;

        public IFileAccessor packageAccessor;

        public FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox;

        public PackageSignature signature;

        public PackageArchive packageArchive;

        /// <summary>
        /// Has the same name as PackageCommitHandler.allowCode, where false selects the
        /// ShowMyCode=false log message.
        /// </summary>
        public bool allowCode;

        public FileName specificPackageCacheDir;
    }
}
