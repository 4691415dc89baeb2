/*
 * Implements, as explicit FSharpFunc classes, the async steps that start a package cache agent:
 * scan the package cache, start one module agent for each scan result whose commit succeeded,
 * register and announce it, then mark the agent started and reply to the caller. ScanWithActivity
 * wraps the delayed scan in a try-with, so an exception goes to HandleStartFailure along with the
 * caller's reply channel and activity span. ScanPackagesStep feeds each scan result through
 * ScanResultEntry and ProcessScanResult, and MarkStartedAndReply runs only after the whole
 * sequence has been consumed. One FSharpRef counter is created per scan and shared by these steps,
 * so the final log reports how many packages were started. The remaining small classes are
 * reusable bind, unit and zero steps, plus a handler that copies a module definition from a
 * manifest result into a shared reference cell.
 */
using System;
using System.Diagnostics;
using System.IO;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Workspace;

namespace Support
{
    internal static partial class AsyncClosures
    {
        /// <summary>
        /// Continuation run after a found package is registered. Each call wraps the shared
        /// FoundPackageReturn.Instance activation function in a new async.
        /// </summary>
        internal sealed class AsyncUnitFactory : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public override FSharpAsync<Unit> Invoke(Unit _)
            {
                return AsyncPrimitives.MakeAsync<Unit>(FoundPackageReturn.Instance);
            }

            /// <summary>
            /// The class has no state, so this one instance serves every RegisterFoundPackage.
            /// </summary>
            internal static readonly AsyncUnitFactory SharedInstance = new AsyncUnitFactory();
        }

        /// <summary>
        /// Runs computation, then passes its unit result to binder on the same activation, so
        /// binder starts only after computation completes. BindAgentStart, BindScanThenReply and
        /// BindUnitChain have the same shape and differ only in where they are used.
        /// </summary>
        internal sealed class BindUnitStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<Unit> computation;
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            internal BindUnitStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        internal sealed partial class RegisterFoundPackage : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public PackageCacheAgent @this;
            public PackageCacheScanResult result;
            public IPackageCacheModuleAgent newInstance;

            public override FSharpAsync<Unit> Invoke(Unit _)
            {
                // Keyed by the package directory's LastNameAsPath, and the field is reassigned to
                // the value Add returns. This happens before the event is raised, so FoundPackage
                // handlers already find the new agent in packageAgentsByFilePath.
                @this.packageAgentsByFilePath = @this.packageAgentsByFilePath.Add(result.PackageDirectory.LastNameAsPath, newInstance);
                // Raising the event is itself async. The bind below makes this step finish only
                // after that computation completes.
                FSharpAsync<Unit> triggerFound = @this.onEvent.TriggerAsync(PackageCacheAgentEvent.NewFoundPackage(newInstance), null);
                FSharpFunc<Unit, FSharpAsync<Unit>> next = AsyncUnitFactory.SharedInstance;
                return AsyncPrimitives.MakeAsync<Unit>(new BindUnitStep(triggerFound, next));
            }
        }

        /// <summary>
        /// Binds the module agent's StartAsync to RegisterFoundPackage, so a package is registered
        /// and announced only after its agent has started.
        /// </summary>
        internal sealed class BindAgentStart : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<Unit> computation;
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            internal BindAgentStart(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        internal sealed partial class ProcessScanResult : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public PackageCacheAgent @this;
            public FSharpRef<int> packageCount;
            public PackageCacheScanResult result;

            public override FSharpAsync<Unit> Invoke(Unit _)
            {
                FSharpResult<PackageCommit, Exception> commit = result.Commit;
                FSharpAsync<Unit> step;
                // A failed commit starts no agent and does not increment packageCount. The error
                // goes to ReportScanFailure, and Delay holds it back until the returned async
                // runs.
                if (commit.IsError)
                {
                    Exception error = commit.ErrorValue;
                    step = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new ReportScanFailure(@this, result, error));
                    return AsyncPrimitives.MakeAsync<Unit>(new BindScanFailure(@this, result, step));
                }
                // The count goes up before the agent is built or started. A package whose agent
                // then fails to start is still counted, but its exception reaches TryScanWrapper's
                // handler and MarkStartedAndReply never runs.
                packageCount.contents = packageCount.contents + 1;
                // The scanned package directory is passed as both directory arguments. The file
                // provider, logger and reactor come from the owning agent's options.
                InitialPackageCacheModuleState initialState = InitialPackageCacheModuleState.NewDirectory(
                    new InitialPackageDirectoryOptions(
                        @this.options.FileProvider,
                        result.PackageDirectory,
                        result.PackageDirectory,
                        @this.options.Logger,
                        @this.options.Reactor));
                IPackageCacheModuleAgent moduleAgent = @this.options.ModuleConstructor.Invoke(initialState);
                // The cast reaches StartAsync through the IProcessAgent<PackageCommit> interface,
                // and the start is bound to registration below.
                step = ((IProcessAgent<PackageCommit>)moduleAgent).StartAsync();
                FSharpFunc<Unit, FSharpAsync<Unit>> register = new RegisterFoundPackage(@this, result, moduleAgent);
                return AsyncPrimitives.MakeAsync<Unit>(new BindAgentStart(step, register));
            }
        }

        internal sealed partial class ScanResultEntry : FSharpFunc<PackageCacheScanResult, FSharpAsync<Unit>>
        {
            public PackageCacheAgent @this;
            public FSharpRef<int> packageCount;

            /// <summary>
            /// AsyncSeq.iterAsync calls this once per scan result, one after another. Delay keeps
            /// ProcessScanResult from running until iterAsync runs the returned async.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(PackageCacheScanResult result)
            {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new ProcessScanResult(@this, packageCount, result));
            }
        }

        internal sealed partial class MarkStartedAndReply : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public PackageCacheAgent @this;
            public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel;
            public FSharpRef<int> packageCount;

            public override FSharpAsync<Unit> Invoke(Unit _)
            {
                // Runs only after every scan result has been processed. Because the state changes
                // before the reply, a caller that receives Ok already sees the agent as Started.
                @this.state = PackageCacheAgentState.Started;
                @this.options.Logger.Information<string, int>("{agent:l} found {count} packages and is now started", @this.agentDescriptor, packageCount.contents);
                // Null is the unit value here, so the reply is Ok with no payload.
                replyChannel.Reply(FSharpResult<Unit, Exception>.NewOk(null));
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        internal sealed class BindScanThenReply : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<Unit> computation;
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            internal BindScanThenReply(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
            }
        }

        internal sealed partial class ScanPackagesStep : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public PackageCacheAgent @this;
            public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel;

            public override FSharpAsync<Unit> Invoke(Unit _)
            {
                @this.options.Logger.Information<string>("{agent:l} scanning for packages", @this.agentDescriptor);
                FSharp.Control.IAsyncEnumerable<PackageCacheScanResult> scanResults = PackageCache.scanPackageCacheAsync(@this.options.FileProvider, @this.options.Logger);
                // A fresh counter for each scan, shared by reference with every ProcessScanResult
                // and with MarkStartedAndReply. For example, three committed results and one
                // failed result log a count of 3.
                FSharpRef<int> packageCount = new FSharpRef<int>(0);
                FSharpAsync<Unit> scanAll = AsyncSeq.iterAsync<PackageCacheScanResult>(new ScanResultEntry(@this, packageCount), scanResults);
                FSharpFunc<Unit, FSharpAsync<Unit>> reply = new MarkStartedAndReply(@this, replyChannel, packageCount);
                // The reply is bound after the whole iteration, so the caller gets no answer while
                // packages are still being processed.
                return AsyncPrimitives.MakeAsync<Unit>(new BindScanThenReply(scanAll, reply));
            }
        }

        internal sealed partial class ExceptionToAsyncHandler : FSharpFunc<Exception, FSharpOption<FSharpAsync<Unit>>>
        {
            public PackageCacheAgent @this;
            public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel;
            public Activity handleSpan;

            /// <summary>
            /// Always returns Some, so HandleStartFailure handles every exception with the same
            /// reply channel and span. None is rethrown here.
            /// </summary>
            public override FSharpOption<FSharpAsync<Unit>> Invoke(Exception x)
            {
                return FSharpOption<FSharpAsync<Unit>>.Some(HandleStartFailure(@this, replyChannel, handleSpan, x));
            }
        }

        internal sealed partial class TryScanWrapper : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public PackageCacheAgent @this;
            public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel;
            public Activity handleSpan;
            public FSharpAsync<Unit> computation;

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                // Guards all of the delayed scan: scanning, starting module agents, raising events
                // and replying. An exception from any of these reaches the handler.
                return AsyncPrimitives.TryWith<Unit>(ctxt, computation, new ExceptionToAsyncHandler(@this, replyChannel, handleSpan));
            }
        }

        internal sealed partial class ScanWithActivity : FSharpFunc<Activity, FSharpAsync<Unit>>
        {
            public PackageCacheAgent @this;
            public FSharpAsyncReplyChannel<FSharpResult<Unit, Exception>> replyChannel;

            public override FSharpAsync<Unit> Invoke(Activity handleSpan)
            {
                // Delay means the scan is built only when the try-with runs it, so exceptions
                // thrown while building it are caught too.
                FSharpAsync<Unit> scan = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new ScanPackagesStep(@this, replyChannel));
                return AsyncPrimitives.MakeAsync<Unit>(new TryScanWrapper(@this, replyChannel, handleSpan, scan));
            }
        }

        /// <summary>
        /// Completes the activation at once with unit (null), awaiting nothing.
        /// </summary>
        internal sealed class UnitSuccessReturn : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            internal UnitSuccessReturn()
            {
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                return AsyncActivation<Unit>.Success(ctxt, null);
            }

            /// <summary>
            /// The class has no state, so one shared instance is enough.
            /// </summary>
            internal static readonly UnitSuccessReturn ReturnUnitInstance = new UnitSuccessReturn();
        }

        internal sealed class ReturnUnitAsyncFactory : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            internal ReturnUnitAsyncFactory()
            {
            }

            public override FSharpAsync<Unit> Invoke(Unit _)
            {
                // Produces an async that just returns unit, reusing the shared activation
                // function.
                return AsyncPrimitives.MakeAsync<Unit>(UnitSuccessReturn.ReturnUnitInstance);
            }

            internal static readonly ReturnUnitAsyncFactory ReturnUnitFactoryInstance = new ReturnUnitAsyncFactory();
        }

        internal sealed class BindUnitChain : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            public FSharpAsync<Unit> computation;
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            internal BindUnitChain(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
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
        /// Continuation that finishes with the builder's Zero, doing no work.
        /// </summary>
        internal sealed class ZeroAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            internal ZeroAsync()
            {
            }

            public override FSharpAsync<Unit> Invoke(Unit _)
            {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }

            internal static readonly ZeroAsync ZeroInstance = new ZeroAsync();
        }

        internal sealed class IgnoreArgAsync<T> : FSharpFunc<T, FSharpAsync<Unit>>
        {
            internal IgnoreArgAsync()
            {
            }

            public override FSharpAsync<Unit> Invoke(T _)
            {
                // The argument is discarded. Delay defers building the Zero until the async runs.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(ZeroAsync.ZeroInstance);
            }

            /// <summary>
            /// One instance per type argument T, since a static field of a generic class exists
            /// once per constructed type.
            /// </summary>
            internal static readonly IgnoreArgAsync<T> IgnoreInstance = new IgnoreArgAsync<T>();
        }

        internal sealed class ManifestResultHandler : FSharpFunc<FSharpResult<Tuple<Module, string>, Exception>, FSharpAsync<Unit>>
        {
            public FSharpRef<FSharpOption<Module>> moduleDefinitionOpt;

            internal ManifestResultHandler(FSharpRef<FSharpOption<Module>> moduleDefinitionOpt)
            {
                this.moduleDefinitionOpt = moduleDefinitionOpt;
            }

            public override FSharpAsync<Unit> Invoke(FSharpResult<Tuple<Module, string>, Exception> result)
            {
                // An error result becomes a thrown exception that carries the original as
                // InnerException. It therefore propagates out of the async instead of being
                // returned.
                if (result.IsError)
                {
                    var x = result.ErrorValue;

                    throw new Exception("Unable to extract package manifest.", x);
                }

                // Only the Module half of the tuple is kept; the string is discarded.
                var moduleDefinition = result.ResultValue.Item1;

                // Written into the shared reference cell, which holds Some only after a successful
                // result. An error throws before this point, so the cell is left untouched.
                moduleDefinitionOpt.contents = FSharpOption<Module>.Some(moduleDefinition);

                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        internal sealed class BindManifestResult : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            /// <summary>
            /// Async that produces the manifest result. Its value is handed to binder, for example
            /// a ManifestResultHandler.
            /// </summary>
            public FSharpAsync<FSharpResult<Tuple<Module, string>, Exception>> computation;
            public FSharpFunc<FSharpResult<Tuple<Module, string>, Exception>, FSharpAsync<Unit>> binder;

            internal BindManifestResult(
                FSharpAsync<FSharpResult<Tuple<Module, string>, Exception>> computation,
                FSharpFunc<FSharpResult<Tuple<Module, string>, Exception>, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }

            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
            {
                // The first type argument is this step's unit result. The second is the manifest
                // result type that computation yields and binder consumes.
                return AsyncPrimitives.Bind<Unit, FSharpResult<Tuple<Module, string>, Exception>>(ctxt, computation, binder);
            }
        }

        internal sealed partial class ManifestStreamStep : FSharpFunc<Stream, FSharpAsync<Unit>>
        {
            /// <summary>
            /// A reference cell rather than a value, so a module written into it is visible to
            /// every holder of the same cell.
            /// </summary>
            public FSharpRef<FSharpOption<Module>> moduleDefinitionOpt;

            internal ManifestStreamStep(FSharpRef<FSharpOption<Module>> moduleDefinitionOpt)
            {
                this.moduleDefinitionOpt = moduleDefinitionOpt;
            }
        }
    }
}
