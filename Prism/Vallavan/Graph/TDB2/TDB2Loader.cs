/*
 * Builds a lazily started F# async workflow that checks a triples data directory before loading
 * triple files, tracing the run as an OpenTelemetry span. loadAsync defers to LoadWithTrace, which
 * opens the "LoadAsync" span and hands it to TraceLoadSetup; that tags the span, registers a
 * cancel handler and enters a chain of nested steps that each run the next only after the previous
 * one finishes. The directory must exist, then it must not be empty, and only then is loading
 * logged and the current cancellation token passed on. The span and the cancel registration are
 * both held in Using scopes, so they are disposed when the chain finishes or throws.
 * RunCommandAsync streams a command's events through CommandEventHandler and then
 * FinalizeCommandOutput, with both sharing mutable progress and success refs.
 */
using CliWrap;
using CliWrap.EventStream;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Threading;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace Vallavan.Graph.TDB2;

[RequireQualifiedAccess]
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class TDB2Loader
{
    /// <summary>
    /// Passed as the Descriptor property of the debug log in LogLoadingTriples; the ":l" format
    /// there makes Serilog render it without quotes.
    /// </summary>
    internal const string Descriptor = "TDB2Loader";

    /// <summary>
    /// Immutable record holding every input the loader needs: paths, the Java executable and
    /// optional runtime settings, a logger and a progress sink. Equality and hashing cover all
    /// seven fields, so two Options with the same strings but different logger or progress objects
    /// compare equal only if those objects do.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Options : IEquatable<Options>, IStructuralEquatable
    {
        /// <summary>
        /// DynamicDependency keeps every field and property of Options when the app is trimmed, so
        /// reflection-based printing such as ToString still finds them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields
            | DynamicallyAccessedMemberTypes.NonPublicFields
            | DynamicallyAccessedMemberTypes.PublicProperties
            | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Options))]
        public Options(string triplesDataPath, string javaExe, FSharpOption<JavaRuntimeSettings> javaRuntimeSettings,
            string graphServerPath, string appDataPath, ILogger logger, IProgress<Tuple<TDB2LoaderStatus, ProgressIndex>> progress)
        {
            this.triplesDataPath = triplesDataPath;
            this.javaExe = javaExe;
            this.javaRuntimeSettings = javaRuntimeSettings;
            this.graphServerPath = graphServerPath;
            this.appDataPath = appDataPath;
            this.logger = logger;
            this.progress = progress;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string TriplesDataPath
        {
            [DebuggerNonUserCode]
            get { return triplesDataPath; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string JavaExe
        {
            [DebuggerNonUserCode]
            get { return javaExe; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<JavaRuntimeSettings> JavaRuntimeSettings
        {
            [DebuggerNonUserCode]
            get { return javaRuntimeSettings; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string GraphServerPath
        {
            [DebuggerNonUserCode]
            get { return graphServerPath; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string AppDataPath
        {
            [DebuggerNonUserCode]
            get { return appDataPath; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public ILogger Logger
        {
            [DebuggerNonUserCode]
            get { return logger; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public IProgress<Tuple<TDB2LoaderStatus, ProgressIndex>> Progress
        {
            [DebuggerNonUserCode]
            get { return progress; }
        }

        public override string ToString()
        {
            // "%+A" prints the record structurally with field names; the formatter is built on
            // every call rather than cached.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Options, string>>(
                new PrintfFormat<FSharpFunc<Options, string>, Unit, string, string, Options>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Structural hash used by F# structural comparers; it delegates to ComputeOptionsHash with
        /// the given comparer, so the comparer only affects the three non-string fields.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return ComputeOptionsHash(comp, this, null);
        }

        public override int GetHashCode()
        {
            // Uses F#'s generic equality comparer, so the hash agrees with Equals(Options) for
            // ordinary values.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Comparer-aware equality: a null argument gives false, and the fields are compared in
        /// declaration order, stopping at the first mismatch.
        /// </summary>
        public bool Equals(Options obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // Strings use ordinal string.Equals, where two nulls count as equal; the option,
            // logger and progress fields go through the supplied comparer, which for objects
            // without their own equality usually means reference equality.
            return string.Equals(triplesDataPath, obj.triplesDataPath)
                && string.Equals(javaExe, obj.javaExe)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<JavaRuntimeSettings>>(comp, javaRuntimeSettings, obj.javaRuntimeSettings)
                && string.Equals(graphServerPath, obj.graphServerPath)
                && string.Equals(appDataPath, obj.appDataPath)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ILogger>(comp, logger, obj.logger)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IProgress<Tuple<TDB2LoaderStatus, ProgressIndex>>>(comp, progress, obj.progress);
        }

        /// <summary>
        /// Returns false for null or for any object that is not an Options, and otherwise defers to
        /// the typed overload.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            Options other = obj as Options;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Same field order as the comparer overload, but the non-string fields use F#'s ER
        /// equality intrinsic instead of a caller-supplied comparer.
        /// </summary>
        public bool Equals(Options obj)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(triplesDataPath, obj.triplesDataPath)
                && string.Equals(javaExe, obj.javaExe)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<JavaRuntimeSettings>>(javaRuntimeSettings, obj.javaRuntimeSettings)
                && string.Equals(graphServerPath, obj.graphServerPath)
                && string.Equals(appDataPath, obj.appDataPath)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ILogger>(logger, obj.logger)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<IProgress<Tuple<TDB2LoaderStatus, ProgressIndex>>>(progress, obj.progress);
        }

        /// <summary>
        /// Any non-Options argument, null included, gives false; otherwise the typed Equals
        /// decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            Options other = obj as Options;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string triplesDataPath;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string javaExe;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<JavaRuntimeSettings> javaRuntimeSettings;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string graphServerPath;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string appDataPath;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ILogger logger;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly IProgress<Tuple<TDB2LoaderStatus, ProgressIndex>> progress;
    }

    /// <summary>
    /// Folds the seven field hashes in reverse declaration order, progress first and
    /// triplesDataPath last; each step computes hash = -1640531527 + (fieldHash + (hash &lt;&lt; 6)
    /// + (hash &gt;&gt; 2)).
    /// </summary>
    [DebuggerNonUserCode]
    internal static int ComputeOptionsHash(IEqualityComparer comp, Options @this, Unit unit)
    {
        // The unit parameter is ignored; the fold starts from zero, so the first step gives
        // -1640531527 + progressHash.
        int hash = 0;
        // Overflow wraps silently in unchecked int arithmetic, and >> on a negative int shifts in
        // sign bits; both are part of the result, so changing either changes every stored hash.
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<IProgress<Tuple<TDB2LoaderStatus, ProgressIndex>>>(comp, @this.progress)
             + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ILogger>(comp, @this.logger)
             + ((hash << 6) + (hash >> 2)));
        // Null strings add 0 instead of throwing; string.GetHashCode is randomized per process, so
        // this hash must not be persisted.
        string appDataPath = @this.appDataPath;
        hash = -1640531527 + ((appDataPath == null ? 0 : appDataPath.GetHashCode())
             + ((hash << 6) + (hash >> 2)));
        string graphServerPath = @this.graphServerPath;
        hash = -1640531527 + ((graphServerPath == null ? 0 : graphServerPath.GetHashCode())
             + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<JavaRuntimeSettings>>(comp, @this.javaRuntimeSettings)
             + ((hash << 6) + (hash >> 2)));
        string javaExe = @this.javaExe;
        hash = -1640531527 + ((javaExe == null ? 0 : javaExe.GetHashCode())
             + ((hash << 6) + (hash >> 2)));
        string triplesDataPath = @this.triplesDataPath;
        hash = -1640531527 + ((triplesDataPath == null ? 0 : triplesDataPath.GetHashCode())
             + ((hash << 6) + (hash >> 2)));
        // Field order is significant: swapping two fields with different hashes generally gives a
        // different result.
        return hash;
    }

    /// <summary>
    /// Read on every access rather than stored; LoadWithTrace uses it to open the "LoadAsync" span.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    [DebuggerNonUserCode]
    internal static ATrace trace => DispatchSupport.LineParser.Tracer;

    /// <summary>
    /// Function object that turns Windows-style separators into forward slashes.
    /// </summary>
    [Serializable]
    internal sealed class PathNormalizer : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal PathNormalizer()
        {
        }

        public override string Invoke(string path)
        {
            // Backslashes are replaced first, so "a\\b" becomes "a//b" and then "a/b". Replace
            // makes a single left-to-right pass, so "///" becomes "//", not "/". A null path
            // throws.
            return path.Replace("\\", "/").Replace("//", "/");
        }

        /// <summary>
        /// Shared singleton; it holds no state, so one instance serves every caller.
        /// </summary>
        internal static readonly PathNormalizer Instance = new PathNormalizer();
    }

    /// <summary>
    /// Cancel callback registered through FSharpAsync.OnCancel in TraceLoadSetup; it captures the
    /// span it reports to.
    /// </summary>
    [Serializable]
    internal sealed class CancelSpanHandler : FSharpFunc<Unit, Unit>
    {
        [DebuggerNonUserCode]
        internal CancelSpanHandler(Activity span)
        {
            this.span = span;
        }

        public override Unit Invoke(Unit unit)
        {
            // Marks the span so a cancelled run shows up in traces as its own event, apart from
            // recorded exceptions.
            OpenTelemetryExtensions.AddSpanEvent(span, "Canceled");
            // F# represents the unit value as null, so this return is the normal result and not a
            // failure.
            return null;
        }

        public Activity span;
    }

    [Serializable]
    internal sealed partial class CommandEventHandler : FSharpFunc<CommandEvent, Unit>
    {
        /// <summary>
        /// Per-event handler for the command's event stream. It shares the output buffer and the
        /// two refs with RunCommandAsync and FinalizeCommandOutput, so updates it makes are visible
        /// to the finalizer.
        /// </summary>
        [DebuggerNonUserCode]
        internal CommandEventHandler(Options options, Activity span, StringBuilder processOutputBuffer,
            FSharpRef<ProgressIndex> progressIndex, FSharpRef<bool> hasCompletedSuccessfully)
        {
            this.options = options;
            this.span = span;
            this.processOutputBuffer = processOutputBuffer;
            this.progressIndex = progressIndex;
            this.hasCompletedSuccessfully = hasCompletedSuccessfully;
        }

        public Options options;
        public Activity span;
        public StringBuilder processOutputBuffer;
        public FSharpRef<ProgressIndex> progressIndex;
        public FSharpRef<bool> hasCompletedSuccessfully;
    }

    [Serializable]
    internal sealed partial class FinalizeCommandOutput : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Continuation run once the event stream is exhausted; it receives the same buffer and
        /// success ref the event handler filled.
        /// </summary>
        [DebuggerNonUserCode]
        internal FinalizeCommandOutput(StringBuilder processOutputBuffer, FSharpRef<bool> hasCompletedSuccessfully)
        {
            this.processOutputBuffer = processOutputBuffer;
            this.hasCompletedSuccessfully = hasCompletedSuccessfully;
        }

        public StringBuilder processOutputBuffer;
        public FSharpRef<bool> hasCompletedSuccessfully;
    }

    /// <summary>
    /// Async step that runs the command event iteration and then continues with the finalizer bound
    /// to it.
    /// </summary>
    [Serializable]
    internal sealed class BindCommandStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerNonUserCode]
        internal BindCommandStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            // Bind starts the computation in the given activation context and passes its unit
            // result to the binder; a failure or cancellation skips the binder.
            return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<Unit>> binder;
    }

    /// <summary>
    /// Runs a prepared CliWrap command as an event stream, feeding each event to
    /// CommandEventHandler and then running FinalizeCommandOutput once the stream ends.
    /// </summary>
    [Serializable]
    internal sealed class RunCommandAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal RunCommandAsync(Options options, Activity span, CancellationToken cancellationToken, Command cmd, StringBuilder processOutputBuffer)
        {
            this.options = options;
            this.span = span;
            this.cancellationToken = cancellationToken;
            this.cmd = cmd;
            this.processOutputBuffer = processOutputBuffer;
        }

        public override FSharpAsync<Unit> Invoke(Unit unit)
        {
            // Fresh progress state for each invocation, starting from ProgressIndex(0, ValueSome
            // 3); it is boxed in a ref so the handler can replace it between events.
            FSharpRef<ProgressIndex> progressIndex = new FSharpRef<ProgressIndex>(new ProgressIndex(0U, FSharpValueOption<uint>.NewValueSome(3U)));
            // Starts false; only the event handler can set it, and the finalizer reads it after
            // every event has been handled.
            FSharpRef<bool> hasCompletedSuccessfully = new FSharpRef<bool>(false);
            // ListenAsync is given the captured cancellation token, so cancelling it stops the
            // process listening; iter handles events strictly one at a time and in order.
            FSharpAsync<Unit> computation = AsyncSeq.iter<CommandEvent>(
                new CommandEventHandler(options, span, processOutputBuffer, progressIndex, hasCompletedSuccessfully),
                AsyncSeqInterop.ofAsyncEnum<CommandEvent>(EventStreamCommandExtensions.ListenAsync(cmd, cancellationToken)));
            // Built here but invoked only after the whole iteration succeeds, so the finalizer
            // never sees a half-filled buffer.
            FSharpFunc<Unit, FSharpAsync<Unit>> binder = new FinalizeCommandOutput(processOutputBuffer, hasCompletedSuccessfully);
            // MakeAsync wraps the step without starting it; nothing runs until the returned async
            // is started.
            return AsyncPrimitives.MakeAsync<Unit>(new BindCommandStep(computation, binder));
        }

        public Options options;
        public Activity span;
        public CancellationToken cancellationToken;
        public Command cmd;
        public StringBuilder processOutputBuffer;
    }

    /// <summary>
    /// Continuation that ignores its unit argument and returns a computation captured earlier, used
    /// as the second half of a sequence.
    /// </summary>
    [Serializable]
    internal sealed class ReturnComputation : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal ReturnComputation(FSharpAsync<Unit> computation2)
        {
            this.computation2 = computation2;
        }

        public override FSharpAsync<Unit> Invoke(Unit unit)
        {
            return computation2;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation2;
    }

    /// <summary>
    /// Runs computation1 and then the async produced by part2; if the first throws, the second
    /// never starts.
    /// </summary>
    [Serializable]
    internal sealed class SequenceStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerNonUserCode]
        internal SequenceStep(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation1, part2);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<Unit>> part2;
    }

    [Serializable]
    internal sealed partial class CancellationTokenHandler : FSharpFunc<CancellationToken, FSharpAsync<Unit>>
    {
        /// <summary>
        /// Receives the workflow's cancellation token once LogLoadingTriples has bound it, along
        /// with the options and span.
        /// </summary>
        [DebuggerNonUserCode]
        internal CancellationTokenHandler(Options options, Activity span)
        {
            this.options = options;
            this.span = span;
        }

        public Options options;
        public Activity span;
    }

    /// <summary>
    /// Reads a cancellation token from an async and passes it to the handler that continues the
    /// load.
    /// </summary>
    [Serializable]
    internal sealed class BindCancellationToken : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerNonUserCode]
        internal BindCancellationToken(FSharpAsync<CancellationToken> computation, FSharpFunc<CancellationToken, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, CancellationToken>(ctxt, computation, binder);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<CancellationToken> computation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<CancellationToken, FSharpAsync<Unit>> binder;
    }

    /// <summary>
    /// Final stage of the checks: it logs that loading starts and then fetches the workflow's own
    /// cancellation token.
    /// </summary>
    [Serializable]
    internal sealed class LogLoadingTriples : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal LogLoadingTriples(Options options, Activity span)
        {
            this.options = options;
            this.span = span;
        }

        public override FSharpAsync<Unit> Invoke(Unit unit)
        {
            // Written only after both directory checks have passed, so its presence in logs shows
            // that validation succeeded.
            options.logger.Debug<string>("{Descriptor:l} loading triple files", Descriptor);
            // FSharpAsync.CancellationToken yields the token of whoever started the workflow, so
            // later steps can be cancelled together with the load.
            FSharpAsync<CancellationToken> cancellationToken = FSharpAsync.CancellationToken;
            FSharpFunc<CancellationToken, FSharpAsync<Unit>> binder = new CancellationTokenHandler(options, span);
            // Nothing after this point runs until the token is bound, which happens inside the
            // caller's async context.
            return AsyncPrimitives.MakeAsync<Unit>(new BindCancellationToken(cancellationToken, binder));
        }

        public Options options;
        public Activity span;
    }

    /// <summary>
    /// Continuation that returns the deferred LogLoadingTriples computation, so logging starts only
    /// after the empty-directory check.
    /// </summary>
    [Serializable]
    internal sealed class ReturnLoggedComputation : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal ReturnLoggedComputation(FSharpAsync<Unit> computation2)
        {
            this.computation2 = computation2;
        }

        public override FSharpAsync<Unit> Invoke(Unit unit)
        {
            return computation2;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation2;
    }

    /// <summary>
    /// Sequences the empty-directory check result ahead of the logging stage.
    /// </summary>
    [Serializable]
    internal sealed class SequenceCheckedStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerNonUserCode]
        internal SequenceCheckedStep(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation1, part2);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<Unit>> part2;
    }

    /// <summary>
    /// Second check: it fails when the triples directory has no entries. It runs only after
    /// ValidateDirectoryExists has confirmed that the directory exists.
    /// </summary>
    [Serializable]
    internal sealed class ValidateTriplesDirectory : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal ValidateTriplesDirectory(Options options, Activity span)
        {
            this.options = options;
            this.span = span;
        }

        public override FSharpAsync<Unit> Invoke(Unit unit)
        {
            FSharpAsync<Unit> computation1;
            // The check and the throw happen synchronously when this step is invoked inside the
            // workflow, so the exception fails the async and the enclosing Using scopes still
            // dispose the cancel registration and the span.
            if (IOExtensions.IsDirectoryEmpty(options.triplesDataPath))
            {
                // The exception is recorded on the span before it is thrown, so traces carry the
                // failure even if a caller later catches it.
                Tbd2LoaderException tbd2LoaderException = new Tbd2LoaderException("Database import triples directory is empty");
                OpenTelemetryExtensions.RecordSpanException(span, tbd2LoaderException);
                throw tbd2LoaderException;
            }
            else
            {
                // Zero is a completed no-op, used so that both branches yield a first computation
                // to sequence.
                computation1 = DefaultAsyncBuilder.Zero();
            }
            // Delay keeps the log and token step from running until the sequence reaches it.
            FSharpAsync<Unit> computation = DefaultAsyncBuilder.Delay<Unit>(new LogLoadingTriples(options, span));
            FSharpFunc<Unit, FSharpAsync<Unit>> computation2 = new ReturnLoggedComputation(computation);
            // The checked first half always runs before the deferred logging stage.
            return AsyncPrimitives.MakeAsync<Unit>(new SequenceCheckedStep(computation1, computation2));
        }

        public Options options;
        public Activity span;
    }

    /// <summary>
    /// Continuation that returns the deferred empty-directory check for SequenceDirectoryStep.
    /// </summary>
    [Serializable]
    internal sealed class ReturnSequencedComputation : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal ReturnSequencedComputation(FSharpAsync<Unit> computation2)
        {
            this.computation2 = computation2;
        }

        public override FSharpAsync<Unit> Invoke(Unit unit)
        {
            return computation2;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation2;
    }

    /// <summary>
    /// Sequences the existence check ahead of the empty-directory check.
    /// </summary>
    [Serializable]
    internal sealed class SequenceDirectoryStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerNonUserCode]
        internal SequenceDirectoryStep(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation1, part2);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<Unit>> part2;
    }

    /// <summary>
    /// Body of the Using scope over the cancel registration; its argument is that registration,
    /// which this step does not use directly.
    /// </summary>
    [Serializable]
    internal sealed class ValidateDirectoryExists : FSharpFunc<IDisposable, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal ValidateDirectoryExists(Options options, Activity span)
        {
            this.options = options;
            this.span = span;
        }

        public override FSharpAsync<Unit> Invoke(IDisposable cancelRegistration)
        {
            FSharpAsync<Unit> computation1;
            // Existence is tested before emptiness, so a missing path gives "not found" and not
            // the emptiness error.
            if (!Directory.Exists(options.triplesDataPath))
            {
                Tbd2LoaderException tbd2LoaderException = new Tbd2LoaderException("Database import directory not found");
                OpenTelemetryExtensions.RecordSpanException(span, tbd2LoaderException);
                throw tbd2LoaderException;
            }
            else
            {
                // The existence check passed; the no-op lets the workflow go on to the emptiness
                // check.
                computation1 = DefaultAsyncBuilder.Zero();
            }
            // Delay ensures the empty-directory check runs only after this existence check
            // completes.
            FSharpAsync<Unit> computation = DefaultAsyncBuilder.Delay<Unit>(new ValidateTriplesDirectory(options, span));
            FSharpFunc<Unit, FSharpAsync<Unit>> computation2 = new ReturnSequencedComputation(computation);
            return AsyncPrimitives.MakeAsync<Unit>(new SequenceDirectoryStep(computation1, computation2));
        }

        public Options options;
        public Activity span;
    }

    /// <summary>
    /// Takes the cancel registration from OnCancel and holds it for the rest of the load.
    /// </summary>
    [Serializable]
    internal sealed class DisposeScope : FSharpFunc<IDisposable, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal DisposeScope(Options options, Activity span)
        {
            this.options = options;
            this.span = span;
        }

        public override FSharpAsync<Unit> Invoke(IDisposable cancelRegistration)
        {
            // Using disposes the registration when the body finishes or throws, so a cancellation
            // that arrives after the load has ended no longer adds a "Canceled" event.
            return DefaultAsyncBuilder.Using<IDisposable, Unit>(cancelRegistration, new ValidateDirectoryExists(options, span));
        }

        public Options options;
        public Activity span;
    }

    /// <summary>
    /// Awaits the OnCancel registration and passes it to DisposeScope.
    /// </summary>
    [Serializable]
    internal sealed class BindDisposable : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerNonUserCode]
        internal BindDisposable(FSharpAsync<IDisposable> computation, FSharpFunc<IDisposable, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, IDisposable>(ctxt, computation, binder);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<IDisposable> computation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<IDisposable, FSharpAsync<Unit>> binder;
    }

    /// <summary>
    /// Receives the open span, tags it with the four configured paths and registers the cancel
    /// handler before any check runs.
    /// </summary>
    [Serializable]
    internal sealed class TraceLoadSetup : FSharpFunc<Activity, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal TraceLoadSetup(Options options)
        {
            this.options = options;
        }

        public override FSharpAsync<Unit> Invoke(Activity span)
        {
            // The tags are set before validation, so even a run that fails at once shows which
            // paths it was given.
            OpenTelemetryExtensions.SetSpanTag(span, "java.exe", options.javaExe);
            OpenTelemetryExtensions.SetSpanTag(span, "app_data.path", options.appDataPath);
            OpenTelemetryExtensions.SetSpanTag(span, "graph_server.path", options.graphServerPath);
            OpenTelemetryExtensions.SetSpanTag(span, "triples_data.path", options.triplesDataPath);
            // OnCancel only registers the handler here; the handler runs if the workflow is
            // cancelled while the registration is still live.
            FSharpAsync<IDisposable> computation = FSharpAsync.OnCancel(new CancelSpanHandler(span));
            // DisposeScope is bound so that the registration is inside a Using before any step
            // that could throw.
            FSharpFunc<IDisposable, FSharpAsync<Unit>> binder = new DisposeScope(options, span);
            return AsyncPrimitives.MakeAsync<Unit>(new BindDisposable(computation, binder));
        }

        public Options options;
    }

    /// <summary>
    /// Entry step of the workflow: it opens the trace span and scopes it over the whole load.
    /// </summary>
    [Serializable]
    internal sealed class LoadWithTrace : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerNonUserCode]
        internal LoadWithTrace(Options options)
        {
            this.options = options;
        }

        public override FSharpAsync<Unit> Invoke(Unit unit)
        {
            FSharpAsyncBuilder asyncBuilder = DefaultAsyncBuilder;
            ATrace trace = TDB2Loader.trace;
            // trace.Info starts the "LoadAsync" span when this step is invoked, and Using ends it
            // after the nested chain completes, fails or is cancelled.
            return asyncBuilder.Using<Activity, Unit>(trace.Info("LoadAsync"), new TraceLoadSetup(options));
        }

        public Options options;
    }

    /// <summary>
    /// Returns a cold async: nothing is traced, checked or logged until the caller starts it, and
    /// each start opens a new span and repeats every check.
    /// </summary>
    public static FSharpAsync<Unit> loadAsync(Options options)
    {
        return DefaultAsyncBuilder.Delay<Unit>(new LoadWithTrace(options));
    }
}
