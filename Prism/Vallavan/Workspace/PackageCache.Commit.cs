/*
 * Builds the asynchronous workflows that read a package commit manifest from a stream and write
 * one through the target file provider, plus the steps for rolling a failed commit back. Each
 * class holds its inputs in fields and does its work only when Invoke runs. Reading runs inside a
 * trace activity: the manifest is parsed, the loaded commit is passed to LogManifestLoaded, and
 * any exception goes to LogCommitLoadError with that activity. Writing builds a PackageCommit
 * stamped with the current time, saves it to a freshly opened stream, reports it to the progress
 * handler and then yields true. Rollback deletes the commit file and passes any deletion failure,
 * together with the exception that caused the rollback, to LogRollbackError.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using ILogger = Serilog.ILogger;

namespace Vallavan.Workspace;

public static partial class PackageCache
{
    /// <summary>
    /// Runs computation and feeds the PackageCommit it produces into binder, so the binder's result
    /// becomes the result of the whole step.
    /// </summary>
    [Serializable]
    internal sealed class CommitBindContinuation :
        FSharpFunc<AsyncActivation<FSharpResult<PackageCommit, Exception>>, AsyncReturn>
    {
        /// <summary>
        /// The manifest-loading async whose value is handed to binder; hidden from the debugger's
        /// variable view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<PackageCommit> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<PackageCommit, FSharpAsync<FSharpResult<PackageCommit, Exception>>> binder;

        [DebuggerNonUserCode]
        internal CommitBindContinuation(FSharpAsync<PackageCommit> computation,
            FSharpFunc<PackageCommit, FSharpAsync<FSharpResult<PackageCommit, Exception>>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        /// <summary>
        /// Exceptions from computation or binder reach ctxt's exception path rather than being
        /// caught here, which is what lets the surrounding TryWith see them.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<FSharpResult<PackageCommit, Exception>> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Body of the load step that Delay invokes, so the log line and the start of parsing happen
    /// only when the async runs, not when it is built.
    /// </summary>
    [Serializable]
    internal sealed class LoadManifestThunk :
        FSharpFunc<Unit, FSharpAsync<FSharpResult<PackageCommit, Exception>>>
    {
        public Stream stream;

        public ILogger logger;

        [DebuggerNonUserCode]
        internal LoadManifestThunk(Stream stream, ILogger logger)
        {
            this.stream = stream;
            this.logger = logger;
        }

        public override FSharpAsync<FSharpResult<PackageCommit, Exception>> Invoke(Unit unitVar)
        {
            logger.Verbose("Loading manifest");
            // The stream is read but not opened or disposed here; whoever built TracedLoadCommit
            // owns its lifetime.
            FSharpAsync<PackageCommit> computation = loadCommitFromStreamAsync(stream, logger);
            // LogManifestLoaded receives the parsed commit and produces the final result value of
            // the load.
            FSharpFunc<PackageCommit, FSharpAsync<FSharpResult<PackageCommit, Exception>>> binder =
                new PackageCache.LogManifestLoaded(logger);
            // Wraps the bind in an async so this thunk returns a description of the work rather
            // than running it.
            return AsyncPrimitives.MakeAsync<FSharpResult<PackageCommit, Exception>>(
                new PackageCache.CommitBindContinuation(computation, binder));
        }
    }

    [Serializable]
    internal sealed partial class CompletedResult :
        FSharpFunc<AsyncActivation<FSharpResult<PackageCommit, Exception>>, AsyncReturn>
    {
        /// <summary>
        /// The result this object carries into the async pipeline.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpResult<PackageCommit, Exception> value;

        [DebuggerNonUserCode]
        internal CompletedResult(FSharpResult<PackageCommit, Exception> value)
        {
            this.value = value;
        }
    }

    /// <summary>
    /// Catch handler for the load: it returns Some for every exception, so no failure type is let
    /// through unhandled.
    /// </summary>
    [Serializable]
    internal sealed class LoadFailureHandler :
        FSharpFunc<Exception, FSharpOption<FSharpAsync<FSharpResult<PackageCommit, Exception>>>>
    {
        public ILogger logger;

        public Activity span;

        [DebuggerNonUserCode]
        internal LoadFailureHandler(ILogger logger, Activity span)
        {
            this.logger = logger;
            this.span = span;
        }

        /// <summary>
        /// The span is passed along so the error can be recorded against the same trace activity
        /// that encloses the load.
        /// </summary>
        public override FSharpOption<FSharpAsync<FSharpResult<PackageCommit, Exception>>> Invoke(Exception x)
        {
            return FSharpOption<FSharpAsync<FSharpResult<PackageCommit, Exception>>>.Some(
                PackageCache.LogCommitLoadError(logger, span, x));
        }
    }

    /// <summary>
    /// Wraps the delayed load in a try/with, so failures while parsing or in LogManifestLoaded are
    /// both routed to LoadFailureHandler.
    /// </summary>
    [Serializable]
    internal sealed class LoadCommitWithHandler :
        FSharpFunc<AsyncActivation<FSharpResult<PackageCommit, Exception>>, AsyncReturn>
    {
        public ILogger logger;

        public Activity span;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<FSharpResult<PackageCommit, Exception>> computation;

        [DebuggerNonUserCode]
        internal LoadCommitWithHandler(ILogger logger, Activity span,
            FSharpAsync<FSharpResult<PackageCommit, Exception>> computation)
        {
            this.logger = logger;
            this.span = span;
            this.computation = computation;
        }

        /// <summary>
        /// TryWith catches exceptions raised while computation runs, not ones raised while it was
        /// being built.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<FSharpResult<PackageCommit, Exception>> ctxt)
        {
            return AsyncPrimitives.TryWith(ctxt, computation,
                new PackageCache.LoadFailureHandler(logger, span));
        }
    }

    /// <summary>
    /// Receives the trace activity opened by TracedLoadCommit and builds the guarded load that runs
    /// inside it.
    /// </summary>
    [Serializable]
    internal sealed class LoadCommitWithSpan :
        FSharpFunc<Activity, FSharpAsync<FSharpResult<PackageCommit, Exception>>>
    {
        public Stream stream;

        public ILogger logger;

        [DebuggerNonUserCode]
        internal LoadCommitWithSpan(Stream stream, ILogger logger)
        {
            this.stream = stream;
            this.logger = logger;
        }

        public override FSharpAsync<FSharpResult<PackageCommit, Exception>> Invoke(Activity span)
        {
            // Delay keeps LoadManifestThunk from running now; if it ran eagerly, a throw from
            // loadCommitFromStreamAsync would escape the try/with built on the next line.
            FSharpAsync<FSharpResult<PackageCommit, Exception>> computation =
                DefaultAsyncBuilder.Delay(new PackageCache.LoadManifestThunk(stream, logger));
            return AsyncPrimitives.MakeAsync<FSharpResult<PackageCommit, Exception>>(
                new PackageCache.LoadCommitWithHandler(logger, span, computation));
        }
    }

    /// <summary>
    /// Entry point of the load chain: opens a trace activity named after the load and keeps it
    /// alive for the whole async.
    /// </summary>
    [Serializable]
    internal sealed class TracedLoadCommit :
        FSharpFunc<Unit, FSharpAsync<FSharpResult<PackageCommit, Exception>>>
    {
        public Stream stream;

        public ILogger logger;

        [DebuggerNonUserCode]
        internal TracedLoadCommit(Stream stream, ILogger logger)
        {
            this.stream = stream;
            this.logger = logger;
        }

        /// <summary>
        /// Each call to Invoke starts a new activity, so running the returned async twice produces
        /// two spans.
        /// </summary>
        public override FSharpAsync<FSharpResult<PackageCommit, Exception>> Invoke(Unit unitVar)
        {
            FSharpAsyncBuilder builder = DefaultAsyncBuilder;
            ATrace tracer = PackageCache.trace;
            // Using disposes the activity once the inner async finishes, whether it succeeded,
            // failed or was cancelled, which ends the span at the right moment.
            return builder.Using<Activity, FSharpResult<PackageCommit, Exception>>(
                tracer.Info("tryLoadCommitFromStreamAsync"),
                new PackageCache.LoadCommitWithSpan(stream, logger));
        }
    }

    /// <summary>
    /// Continuation that completes its activation with true; it captures nothing, so one shared
    /// Instance serves every call.
    /// </summary>
    [Serializable]
    internal sealed class AlwaysTrueContinuation : FSharpFunc<AsyncActivation<bool>, AsyncReturn>
    {
        [DebuggerNonUserCode]
        internal AlwaysTrueContinuation()
        {
        }

        public override AsyncReturn Invoke(AsyncActivation<bool> ctxt)
        {
            return AsyncActivation<bool>.Success(ctxt, true);
        }

        internal static readonly PackageCache.AlwaysTrueContinuation Instance = new PackageCache.AlwaysTrueContinuation();
    }

    /// <summary>
    /// Produces the async that yields true; used as the final step after a successful save and
    /// notification.
    /// </summary>
    [Serializable]
    internal sealed class AlwaysTrueAsyncFactory : FSharpFunc<Unit, FSharpAsync<bool>>
    {
        [DebuggerNonUserCode]
        internal AlwaysTrueAsyncFactory()
        {
        }

        public override FSharpAsync<bool> Invoke(Unit unitVar)
        {
            return AsyncPrimitives.MakeAsync<bool>(AlwaysTrueContinuation.Instance);
        }

        internal static readonly PackageCache.AlwaysTrueAsyncFactory Instance = new PackageCache.AlwaysTrueAsyncFactory();
    }

    /// <summary>
    /// Runs a unit-returning async and then the bool-producing binder, giving the binder's value as
    /// the overall result.
    /// </summary>
    [Serializable]
    internal sealed class UnitThenBoolBind : FSharpFunc<AsyncActivation<bool>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<bool>> binder;

        [DebuggerNonUserCode]
        internal UnitThenBoolBind(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<bool>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<bool> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Tells the progress handler about a finished commit, then yields true.
    /// </summary>
    [Serializable]
    internal sealed class NotifyCommitProcessed : FSharpFunc<Unit, FSharpAsync<bool>>
    {
        public PackageCache.CommitOptions options;

        public PackageCommit commit;

        [DebuggerNonUserCode]
        internal NotifyCommitProcessed(PackageCache.CommitOptions options, PackageCommit commit)
        {
            this.options = options;
            this.commit = commit;
        }

        public override FSharpAsync<bool> Invoke(Unit unitVar)
        {
            // The status is always wrapped as Ok with the commit just saved; this step is reached
            // only after saveCommitToStreamAsync completes without throwing.
            FSharpAsync<Unit> computation = options.progressHandler.Invoke(
                PackageCacheProcessingStatus.NewPackageTransactionCommit(
                    FSharpResult<PackageCommit, Exception>.NewOk(commit)));
            // The result does not depend on the progress handler beyond its completing; if the
            // handler throws, true is never produced.
            FSharpFunc<Unit, FSharpAsync<bool>> binder = PackageCache.AlwaysTrueAsyncFactory.Instance;
            return AsyncPrimitives.MakeAsync<bool>(new PackageCache.UnitThenBoolBind(computation, binder));
        }
    }

    /// <summary>
    /// Same shape as UnitThenBoolBind; this one sequences the save before the notification.
    /// </summary>
    [Serializable]
    internal sealed class BoolBindStep : FSharpFunc<AsyncActivation<bool>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<bool>> binder;

        [DebuggerNonUserCode]
        internal BoolBindStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<bool>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<bool> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Called by Using with the opened target stream; the save and the notification both run before
    /// the stream is disposed.
    /// </summary>
    [Serializable]
    internal sealed class SaveCommitToStream : FSharpFunc<Stream, FSharpAsync<bool>>
    {
        public PackageCache.CommitOptions options;

        public PackageCommit commit;

        [DebuggerNonUserCode]
        internal SaveCommitToStream(PackageCache.CommitOptions options, PackageCommit commit)
        {
            this.options = options;
            this.commit = commit;
        }

        public override FSharpAsync<bool> Invoke(Stream stream)
        {
            // Order matters: the commit must be fully written before the handler is told it
            // exists.
            FSharpAsync<Unit> computation = PackageCache.saveCommitToStreamAsync(commit, stream);
            FSharpFunc<Unit, FSharpAsync<bool>> binder = new PackageCache.NotifyCommitProcessed(options, commit);
            return AsyncPrimitives.MakeAsync<bool>(new PackageCache.BoolBindStep(computation, binder));
        }
    }

    /// <summary>
    /// Builds the commit record and writes it to commitFileName through the target provider.
    /// </summary>
    [Serializable]
    internal sealed class CommitFileBody : FSharpFunc<Unit, FSharpAsync<bool>>
    {
        public PackageCache.CommitOptions options;

        public FileName commitFileName;

        [DebuggerNonUserCode]
        internal CommitFileBody(PackageCache.CommitOptions options, FileName commitFileName)
        {
            this.options = options;
            this.commitFileName = commitFileName;
        }

        public override FSharpAsync<bool> Invoke(Unit unitVar)
        {
            // Only the commit time comes from the clock; length, last-write time, signature,
            // entries and manifest id and version all come from options, and only the file's Name,
            // not a full path, is stored.
            PackageCommit commit = new PackageCommit(options.prismVersion, options.fileLength, DateTimeOffset.Now,
                options.fileLastWrite, options.fileSignature, commitFileName.Name, options.entries,
                options.manifestModule.id, options.manifestModule.version);
            // OpenWriteCreatingFolder creates missing parent folders, so the first commit into an
            // empty target can still be written; Using then disposes the stream after
            // SaveCommitToStream's whole async ends.
            return DefaultAsyncBuilder.Using<Stream, bool>(
                IFileProviderExtensions.OpenWriteCreatingFolder(options.targetProvider, commitFileName),
                new PackageCache.SaveCommitToStream(options, commit));
        }
    }

    /// <summary>
    /// Rollback body: deletes the commit file, logging before and after, and finishes with Zero.
    /// </summary>
    [Serializable]
    internal sealed class CommitBodyFactory : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public PackageCache.CommitOptions options;

        public FileName commitFileName;

        [DebuggerNonUserCode]
        internal CommitBodyFactory(PackageCache.CommitOptions options, FileName commitFileName)
        {
            this.options = options;
            this.commitFileName = commitFileName;
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            // Logged before the delete, so a failing delete still leaves a record of which file
            // was meant to go.
            options.logger2.Information("Rolling back package cache commit; deleting commit file: {directory}.",
                commitFileName);
            // The delete runs synchronously inside Invoke; an exception here surfaces as a failure
            // of this async, which CommitActivationFactory's handler catches.
            options.targetProvider.Delete(commitFileName, PathRecursionDepth.Bottom);
            // Reached only if the delete returned normally.
            options.logger2.Information("Package cache commit rolled back.");
            return DefaultAsyncBuilder.Zero();
        }
    }

    /// <summary>
    /// Handles a failure of the rollback itself, keeping both the exception that triggered rollback
    /// and the one raised while rolling back.
    /// </summary>
    [Serializable]
    internal sealed class RollbackFailureHandler : FSharpFunc<Exception, FSharpOption<FSharpAsync<Unit>>>
    {
        public PackageCache.CommitOptions options;

        public FileName commitFileName;

        public Exception ex;

        [DebuggerNonUserCode]
        internal RollbackFailureHandler(PackageCache.CommitOptions options, FileName commitFileName, Exception ex)
        {
            this.options = options;
            this.commitFileName = commitFileName;
            this.ex = ex;
        }

        /// <summary>
        /// Always returns Some, so every rollback failure is handed to LogRollbackError, with ex as
        /// the triggering error and x as the rollback error.
        /// </summary>
        public override FSharpOption<FSharpAsync<Unit>> Invoke(Exception x)
        {
            return FSharpOption<FSharpAsync<Unit>>.Some(PackageCache.LogRollbackError(options, commitFileName, ex, x));
        }
    }

    /// <summary>
    /// Runs the rollback computation under a try/with whose handler is RollbackFailureHandler.
    /// </summary>
    [Serializable]
    internal sealed class CommitActivationFactory : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public PackageCache.CommitOptions options;

        public FileName commitFileName;

        public Exception ex;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation;

        [DebuggerNonUserCode]
        internal CommitActivationFactory(PackageCache.CommitOptions options, FileName commitFileName, Exception ex,
            FSharpAsync<Unit> computation)
        {
            this.options = options;
            this.commitFileName = commitFileName;
            this.ex = ex;
            this.computation = computation;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.TryWith(ctxt, computation,
                new PackageCache.RollbackFailureHandler(options, commitFileName, ex));
        }
    }

    /// <summary>
    /// Continuation that completes its activation with false; stateless, so a single Instance is
    /// reused.
    /// </summary>
    [Serializable]
    internal sealed class AlwaysFalseContinuation : FSharpFunc<AsyncActivation<bool>, AsyncReturn>
    {
        [DebuggerNonUserCode]
        internal AlwaysFalseContinuation()
        {
        }

        public override AsyncReturn Invoke(AsyncActivation<bool> ctxt)
        {
            return AsyncActivation<bool>.Success(ctxt, false);
        }

        internal static readonly PackageCache.AlwaysFalseContinuation Instance = new PackageCache.AlwaysFalseContinuation();
    }

    /// <summary>
    /// Produces the async that yields false, the counterpart to AlwaysTrueAsyncFactory.
    /// </summary>
    [Serializable]
    internal sealed class AlwaysFalseAsyncFactory : FSharpFunc<Unit, FSharpAsync<bool>>
    {
        [DebuggerNonUserCode]
        internal AlwaysFalseAsyncFactory()
        {
        }

        public override FSharpAsync<bool> Invoke(Unit unitVar)
        {
            return AsyncPrimitives.MakeAsync<bool>(PackageCache.AlwaysFalseContinuation.Instance);
        }

        internal static readonly PackageCache.AlwaysFalseAsyncFactory Instance = new PackageCache.AlwaysFalseAsyncFactory();
    }

    /// <summary>
    /// Ignores its unit argument and returns the same prebuilt async each time, so computation2
    /// runs again on each start of the returned value.
    /// </summary>
    [Serializable]
    internal sealed class ConstantBoolAsync : FSharpFunc<Unit, FSharpAsync<bool>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<bool> computation2;

        [DebuggerNonUserCode]
        internal ConstantBoolAsync(FSharpAsync<bool> computation2)
        {
            this.computation2 = computation2;
        }

        public override FSharpAsync<bool> Invoke(Unit unitVar0)
        {
            return computation2;
        }
    }

    /// <summary>
    /// Runs computation1 and then part2, whose bool becomes the result; an exception in
    /// computation1 skips part2.
    /// </summary>
    [Serializable]
    internal sealed class CommitAsyncWrapper : FSharpFunc<AsyncActivation<bool>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<bool>> part2;

        [DebuggerNonUserCode]
        internal CommitAsyncWrapper(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<bool>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn Invoke(AsyncActivation<bool> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, computation1, part2);
        }
    }

    [Serializable]
    internal sealed partial class CommitWithRecovery : FSharpFunc<Unit, FSharpAsync<bool>>
    {
        /// <summary>
        /// Settings and data for the commit, also used for the rollback's target provider and
        /// loggers.
        /// </summary>
        public PackageCache.CommitOptions options;

        public FileName commitFileName;

        /// <summary>
        /// The exception this object holds, of the same kind that RollbackFailureHandler passes to
        /// LogRollbackError.
        /// </summary>
        public Exception ex;

        [DebuggerNonUserCode]
        internal CommitWithRecovery(PackageCache.CommitOptions options, FileName commitFileName, Exception ex)
        {
            this.options = options;
            this.commitFileName = commitFileName;
            this.ex = ex;
        }
    }
}
