/*
 * Processes one package file into the local package cache as a chain of F# async steps written as
 * closure classes, each holding the agent and the values the next step needs. A trace activity
 * wraps the whole run, and a try-with sends any exception to the agent's failure handling. The
 * package stream is opened as a zip archive. An open error is logged and recorded as a Failed work
 * state, while a successful open keeps the archive open across extraction into the options' local
 * path and the commit that follows. The commit's bool result goes to a commit handler, along with
 * the code-propagation flag resolved before extraction.
 */
namespace Support;

using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Workspace;

/// <summary>
/// Workspace agent steps that process a package, extracting its contents into
/// a local package cache directory in the file system and committing the
/// cache entry.
/// </summary>
internal static partial class PackageCacheAgentSteps
{
    internal sealed partial class CommitStep : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Runs only after extraction finishes. It gathers the archive entry count, product
        /// version, package length and last write time into commit options, then binds the commit's
        /// bool result into PackageCommitHandler, which also receives the allowCode flag chosen in
        /// ExtractContentsStep.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            Serilog.ILogger logger = this.@this.options.Logger;
            logger.Debug(
                "{agent:l} writing package cache commit file for package file {package}...",
                this.@this.agentDescriptor,
                packageAccessor.Path.Name);

            // The entry count is read while the archive is still open inside the Using started in
            // OpenResultHandler.
            int entryCount = packageArchive.archive.Entries.Count;
            System.Version productVersion = PrismEnv.FullProductVersion;
            IFileProvider fileProvider = this.@this.options.FileProvider;
            FilePath cacheDirPath = specificPackageCacheDir.Path;
            long packageLength = packageAccessor.Length;

            // An F# None option is null here, so a package without file info falls back to a fixed
            // timestamp instead of throwing on Value.
            FSharpOption<Vallavan.FileSystem.FileInfo> info = packageAccessor.Info;
            System.DateTimeOffset lastWrite = info != null
                ? info.Value.lastWriteTime
                : new System.DateTimeOffset(new System.DateTime(2000, 1, 1));

            // Arguments are positional and must follow the CommitOptions constructor order; the
            // status forwarder is built from the same agent as every other step.
            var commitOptions = new PackageCache.CommitOptions(
                productVersion,
                fileProvider,
                cacheDirPath,
                packageLength,
                lastWrite,
                signature,
                entryCount,
                this.@this.options.Module,
                new CacheStatusForwarder(this.@this),
                this.@this.options.Logger);

            // Creating the async does not run it; the commit starts only when the returned bind
            // step is executed.
            FSharpAsync<bool> commit = PackageCache.commitPackageCacheAsync(commitOptions);
            FSharpFunc<bool, FSharpAsync<Unit>> onCommitted = new PackageCommitHandler(this.@this, packageAccessor, inbox, allowCode);
            return AsyncPrimitives.MakeAsync<Unit>(new BoolBindStep(commit, onCommitted));
        }
    }

    /// <summary>
    /// Activation body that runs a unit computation and then the binder; ExtractContentsStep uses
    /// it so the commit runs only after extraction.
    /// </summary>
    [System.Serializable]
    internal sealed class BindComputation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public FSharpAsync<Unit> computation;
        public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

        internal BindComputation(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        /// <summary>
        /// Passing ctxt to the runtime Bind lets cancellation and exceptions from either the
        /// computation or the binder flow through the same continuation context.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
        }
    }

    [System.Serializable]
    internal sealed partial class ExtractContentsStep : FSharpFunc<PackageArchive, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Agent whose options supply the logger, file provider, local path and module to this step
        /// and the ones it creates.
        /// </summary>
        public PackageCacheModuleAgent @this;
        public IFileAccessor packageAccessor;
        public FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox;
        public PackageSignature signature;
        /// <summary>
        /// The same archive that Using passes to Invoke, which is why the Invoke parameter is
        /// ignored.
        /// </summary>
        public PackageArchive packageArchive;

        public override FSharpAsync<Unit> Invoke(PackageArchive _)
        {
            // Resolved once and reused for both extraction and the commit handler, so both act on
            // the same allowCode value.
            bool allowCode = ModuleExtensions.ResolvePropagation(this.@this.options.Module);
            // Wraps the same local path extraction writes to, so the commit targets the directory
            // just filled.
            FileName specificPackageCacheDir = FileName.NewDirectory(this.@this.options.LocalPath);

            Serilog.ILogger logger = this.@this.options.Logger;
            logger.Debug(
                "{agent:l} extracting package contents for package file {package}.",
                this.@this.agentDescriptor,
                packageAccessor.Path.Name);

            FSharpAsync<Unit> extract = PackageCache.extractPackageArchiveAsync(
                packageArchive.archive,
                this.@this.options.FileProvider,
                this.@this.options.LocalPath,
                allowCode,
                new CacheStatusHandler(this.@this),
                this.@this.options.Logger);
            FSharpFunc<Unit, FSharpAsync<Unit>> commitStep = new CommitStep(this.@this, packageAccessor, inbox, signature, packageArchive, allowCode, specificPackageCacheDir);
            // If extraction throws, the commit step never runs and the exception reaches the outer
            // try-with.
            return AsyncPrimitives.MakeAsync<Unit>(new BindComputation(extract, commitStep));
        }
    }

    [System.Serializable]
    internal sealed partial class OpenResultHandler : FSharpFunc<FSharpResult<PackageArchive, System.Exception>, FSharpAsync<Unit>>
    {
        public PackageCacheModuleAgent @this;
        public IFileAccessor packageAccessor;
        public FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox;
        public PackageSignature signature;

        public override FSharpAsync<Unit> Invoke(FSharpResult<PackageArchive, System.Exception> openResult)
        {
            // An open failure is handled here as a value rather than thrown, so the outer try-with
            // never sees it.
            if (openResult.IsError)
            {
                System.Exception error = openResult.ErrorValue;
                ILoggerExtensions.LogErrorWithException(
                    this.@this.options.Logger,
                    error,
                    "{agent:l} failed opening package zip archive for package file {package}...",
                    new object[] { this.@this.agentDescriptor, packageAccessor.Path.Name });

                // The agent state becomes Failed with the open error attached, and the step then
                // ends through the completed continuation without extracting anything.
                FSharpAsync<Unit> update = this.@this.updateWorkStateAsync(
                    PackageCacheModuleAgentState.NewFailed(PackageCacheModuleAgentFailure.NewOpenPackageError(error)));
                return AsyncPrimitives.MakeAsync<Unit>(new BindStep(update, CompletedAsyncContinuation.Instance));
            }

            PackageArchive archive = openResult.ResultValue;
            Serilog.ILogger logger = this.@this.options.Logger;
            logger.Debug(
                "{agent:l} opened package {package}...",
                this.@this.agentDescriptor,
                packageAccessor.Path.Name);
            // Using disposes the archive once extraction and commit complete or fail, keeping it
            // open across both steps.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<PackageArchive, Unit>(
                archive,
                new ExtractContentsStep(this.@this, packageAccessor, inbox, signature, archive));
        }
    }

    /// <summary>
    /// Same bind shape as BindComputation but over the Result from opening the package, so
    /// OpenResultHandler can choose between the failure path and the extraction path.
    /// </summary>
    [System.Serializable]
    internal sealed class OpenPackageBind : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public FSharpAsync<FSharpResult<PackageArchive, System.Exception>> computation;
        public FSharpFunc<FSharpResult<PackageArchive, System.Exception>, FSharpAsync<Unit>> binder;

        internal OpenPackageBind(
            FSharpAsync<FSharpResult<PackageArchive, System.Exception>> computation,
            FSharpFunc<FSharpResult<PackageArchive, System.Exception>, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, FSharpResult<PackageArchive, System.Exception>>(ctxt, computation, binder);
        }
    }

    [System.Serializable]
    internal sealed partial class OpenArchiveStep : FSharpFunc<System.IO.Stream, FSharpAsync<Unit>>
    {
        public PackageCacheModuleAgent @this;
        public IFileAccessor packageAccessor;
        public FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox;
        public PackageSignature signature;

        /// <summary>
        /// Progress reported while opening goes through a PackageProcessingHandler built for this
        /// agent; the opened result is then routed to OpenResultHandler.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(System.IO.Stream packageStream)
        {
            Serilog.ILogger logger = this.@this.options.Logger;
            logger.Verbose(
                "{agent:l} opening package zip archive for package {package}...",
                this.@this.agentDescriptor,
                packageAccessor.Path.Name);

            FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>> onProgress = new PackageProcessingHandler(this.@this);
            FSharpAsync<FSharpResult<PackageArchive, System.Exception>> open = Package.openPackageAsync(packageStream, onProgress);
            FSharpFunc<FSharpResult<PackageArchive, System.Exception>, FSharpAsync<Unit>> onOpened = new OpenResultHandler(this.@this, packageAccessor, inbox, signature);
            return AsyncPrimitives.MakeAsync<Unit>(new OpenPackageBind(open, onOpened));
        }
    }

    /// <summary>
    /// Completes an async at once with unit; F# represents unit as null, hence the null success
    /// value.
    /// </summary>
    [System.Serializable]
    internal sealed class CompletedStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        internal CompletedStep()
        {
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncActivation<Unit>.Success(ctxt, null);
        }

        /// <summary>
        /// Holds no state, so one shared instance serves every use.
        /// </summary>
        internal static readonly CompletedStep Instance = new CompletedStep();
    }

    /// <summary>
    /// Binder that ignores its input and returns an already completed async, usable wherever a
    /// no-op continuation is needed.
    /// </summary>
    [System.Serializable]
    internal sealed class EmptyStep : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        internal EmptyStep()
        {
        }

        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            return AsyncPrimitives.MakeAsync<Unit>(CompletedStep.Instance);
        }

        internal static readonly EmptyStep Instance = new EmptyStep();
    }

    /// <summary>
    /// The same unit-to-unit bind as BindComputation, kept as its own activation type.
    /// </summary>
    [System.Serializable]
    internal sealed class BindUnitStep2 : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public FSharpAsync<Unit> computation;
        public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

        internal BindUnitStep2(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
        }
    }

    [System.Serializable]
    internal sealed partial class ExceptionRecoveryHandler : FSharpFunc<System.Exception, FSharpOption<FSharpAsync<Unit>>>
    {
        public PackageCacheModuleAgent @this;

        /// <summary>
        /// Always returns Some, so every exception caught by TryWithStep is turned into the async
        /// from HandleProcessingFailure and none is rethrown by this handler.
        /// </summary>
        public override FSharpOption<FSharpAsync<Unit>> Invoke(System.Exception exception)
        {
            return FSharpOption<FSharpAsync<Unit>>.Some(PackageCacheAgentSteps.HandleProcessingFailure(this.@this, exception));
        }
    }

    [System.Serializable]
    internal sealed partial class TryWithStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public PackageCacheModuleAgent @this;
        public FSharpAsync<Unit> computation;

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            // A new recovery handler is made per run so it captures this agent for the failure
            // handling.
            return AsyncPrimitives.TryWith<Unit>(ctxt, computation, new ExceptionRecoveryHandler(this.@this));
        }
    }

    [System.Serializable]
    internal sealed partial class ActivityStep : FSharpFunc<System.Diagnostics.Activity, FSharpAsync<Unit>>
    {
        public PackageCacheModuleAgent @this;
        public IFileAccessor packageAccessor;
        public FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox;

        /// <summary>
        /// Delay postpones building ProcessPackageBody until the async runs, so exceptions thrown
        /// while building the body are also caught by the try-with.
        /// </summary>
        public override FSharpAsync<Unit> Invoke(System.Diagnostics.Activity _)
        {
            FSharpAsync<Unit> body = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(
                new ProcessPackageBody(this.@this, packageAccessor, inbox));
            return AsyncPrimitives.MakeAsync<Unit>(new TryWithStep(this.@this, body));
        }
    }

    [System.Serializable]
    internal sealed partial class ProcessPackageStep : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public PackageCacheModuleAgent @this;
        public IFileAccessor packageAccessor;
        public FSharpMailboxProcessor<PackageCacheModuleAgentMessage> inbox;

        public override FSharpAsync<Unit> Invoke(Unit _)
        {
            FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            // The trace activity starts before the body and Using disposes it after the whole
            // body, failure handling included, has completed.
            return builder.Using<System.Diagnostics.Activity, Unit>(
                PackageCacheModuleAgent.trace.Info("processPackageAsync"),
                new ActivityStep(this.@this, packageAccessor, inbox));
        }
    }
}
