/*
 * Runs external commands through CliWrap and turns each command event into a ProcessDataLine,
 * either as a lazy F# async sequence or as a background job that logs every line and reports it to
 * an IProgress. StartCommandProgress waits only until a ProcessStartupDetector accepts the event
 * stream, meaning a PID has been seen and, if a pattern was given, the pattern has been matched.
 * It then returns a ProcessToken holding the PID, the still-running job task and the options'
 * cancellation source. A CleanupQueue seeded with the options' AutoDisposables is shared between
 * the startup path and the job, which dispose it on startup failure, on process exit and when the
 * job ends. StartCommandProgressOptions is a record with structural equality and hashing built
 * from the helpers here.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using App.SuspendableEvents;
using CliWrap;
using CliWrap.EventStream;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;
using Vallavan.Basis.Cleanup;

namespace Vallavan.Basis
{
    public static partial class CliWrapEx
    {
        /// <summary>
        /// Expression-bodied, so each access reads StartupTracing.ProcessTrace again rather than
        /// caching it.
        /// </summary>
        internal static ATrace atrace => StartupTracing.ProcessTrace;

        /// <summary>
        /// Maps the four CliWrap event kinds one-to-one: started becomes Enter with the PID, output
        /// and error become text lines, and exited becomes Exit with the exit code.
        /// </summary>
        public static ProcessDataLine ToProcessDataLine(CommandEvent cmdEvent)
        {
            switch (cmdEvent)
            {
                case StartedCommandEvent e:
                    return ProcessDataLine.NewEnter(e.ProcessId);
                case StandardOutputCommandEvent e:
                    return ProcessDataLine.NewStandardOutput(e.Text);
                case StandardErrorCommandEvent e:
                    return ProcessDataLine.NewStandardError(e.Text);
                case ExitedCommandEvent e:
                    return ProcessDataLine.NewExit(e.ExitCode);
                default:
                    // Inside RunJobAsync this throw ends the listening loop and goes to
                    // HandleProcessException.
                    throw new Exception("Unexpected discriminator");
            }
        }

        /// <summary>
        /// Nothing runs until the sequence is enumerated, and Delay makes each enumeration create
        /// its own trace span and start its own process.
        /// </summary>
        public static FSharp.Control.IAsyncEnumerable<ProcessDataLine> StartCommandAsyncSeq(Command command)
        {
            var asyncSeq = AsyncSeqExtensions.asyncSeq;
            return asyncSeq.Delay(FuncConvert.FromFunc<Unit, FSharp.Control.IAsyncEnumerable<ProcessDataLine>>(_ =>
                asyncSeq.Using(atrace.Info("StartCommandAsyncSeq"), FuncConvert.FromFunc<Activity, FSharp.Control.IAsyncEnumerable<ProcessDataLine>>(job =>
                    asyncSeq.Bind(FSharpAsync.CancellationToken, FuncConvert.FromFunc<CancellationToken, FSharp.Control.IAsyncEnumerable<ProcessDataLine>>(cancellationToken =>
                        AsyncSeq.collect(
                            FuncConvert.FromFunc<CommandEvent, FSharp.Control.IAsyncEnumerable<ProcessDataLine>>(ev => AsyncSeq.singleton(ToProcessDataLine(ev))),
                            AsyncSeqInterop.ofAsyncEnum(command.ListenAsync(cancellationToken)))))))));
        }

        /// <summary>
        /// Hashes fields from last to first (AutoDisposables first, Command last). Fields
        /// implementing IStructuralEquatable use the given comparer, as AreEqual does, so two
        /// records equal under one comparer hash alike under it.
        /// </summary>
        internal static int ComputeHash(IEqualityComparer comp, StartCommandProgressOptions options)
        {
            // Seed is 0, and each step folds the next field into the running value.
            int hash = 0;
            hash = CombineHash(hash, HashOf(options.AutoDisposables, comp));
            hash = CombineHash(hash, options.Descriptor == null ? 0 : options.Descriptor.GetHashCode());
            hash = CombineHash(hash, HashOf(options.Logger, comp));
            hash = CombineHash(hash, (int)options.DefaultLogLevel);
            hash = CombineHash(hash, HashOf(options.CancellationTokenSource, comp));
            hash = CombineHash(hash, HashOf(options.StartupDetector, comp));
            hash = CombineHash(hash, HashOf(options.Progress, comp));
            hash = CombineHash(hash, HashOf(options.Command, comp));
            return hash;
        }

        /// <summary>
        /// Short-circuits on the first differing field, checking Command first. Descriptor uses
        /// ordinal string equality, and two null descriptors are equal.
        /// </summary>
        internal static bool AreEqual(StartCommandProgressOptions options, StartCommandProgressOptions obj, IEqualityComparer comp)
        {
            return ValuesEqual(options.Command, obj.Command, comp)
                && ValuesEqual(options.Progress, obj.Progress, comp)
                && ValuesEqual(options.StartupDetector, obj.StartupDetector, comp)
                && ValuesEqual(options.CancellationTokenSource, obj.CancellationTokenSource, comp)
                && options.DefaultLogLevel == obj.DefaultLogLevel
                && ValuesEqual(options.Logger, obj.Logger, comp)
                && string.Equals(options.Descriptor, obj.Descriptor)
                && ValuesEqual(options.AutoDisposables, obj.AutoDisposables, comp);
        }

        /// <summary>
        /// Example: with hash 0 and value 5 this gives -1640531527 + 5 = -1640531522. In the
        /// default unchecked context it wraps on overflow rather than throwing, and hash &gt;&gt; 2
        /// keeps the sign.
        /// </summary>
        private static int CombineHash(int hash, int value) =>
            -1640531527 + (value + ((hash << 6) + (hash >> 2)));

        /// <summary>
        /// Null contributes 0. Structural values such as F# lists and options hash through the
        /// comparer, and other values use their own GetHashCode.
        /// </summary>
        private static int HashOf(object value, IEqualityComparer comp) =>
            value == null ? 0 : value is IStructuralEquatable structural ? structural.GetHashCode(comp) : value.GetHashCode();

        /// <summary>
        /// Null equals only null. Only x is tested for IStructuralEquatable, so the comparer is
        /// used whenever the left value supports it.
        /// </summary>
        private static bool ValuesEqual(object x, object y, IEqualityComparer comp) =>
            x == null ? y == null : x is IStructuralEquatable structural ? structural.Equals(y, comp) : x.Equals(y);

        /// <summary>
        /// The using block disposes the cleanup queue even if logging throws, so the
        /// AutoDisposables are released after a failed start.
        /// </summary>
        internal static void HandleStartupFailure(StartCommandProgressOptions options, Activity span, CleanupQueue<Unit> cleanup, Exception ex)
        {
            using (cleanup)
            {
                OpenTelemetryExtensions.RecordException(span, ex);
                ILoggerExtensions.LogError(options.Logger, ex, "{Descriptor:l} process startup failed", new object[] { options.Descriptor });
            }
        }

        /// <summary>
        /// The token of the running async workflow only governs the startup wait. The process
        /// itself listens on options.CancellationTokenSource.
        /// </summary>
        public static FSharpAsync<ProcessToken> StartCommandProgress(StartCommandProgressOptions options)
        {
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            return builder.Bind(FSharpAsync.CancellationToken, FuncConvert.FromFunc<CancellationToken, FSharpAsync<ProcessToken>>(cancellationToken =>
                FSharpAsync.AwaitTask(StartCommandProgressAsync(options, cancellationToken))));
        }

        /// <summary>
        /// Awaits startup only, not exit, and the job keeps running after this method returns.
        /// </summary>
        private static async Task<ProcessToken> StartCommandProgressAsync(StartCommandProgressOptions options, CancellationToken cancellationToken)
        {
            using var span = atrace.Info("StartCommandProgress");

            var cleanup = new CleanupQueue<Unit>(options.Logger, null, null, null);
            // Registers every AutoDisposables entry under a null tag so the shared queue owns them
            // from the start.
            CleanupQueueExtensions.Add(cleanup.WithTag(null), options.AutoDisposables);

            // RunContinuationsAsynchronously stops completing startup inside the job's event loop
            // from running this method's continuation inline on that thread, which would stall
            // event processing.
            var startupCompletion = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            var startupDetector = options.StartupDetectorOrDefault;

            // The registration is disposed when this method returns, so later caller cancellation
            // no longer reaches CancelJobSpan.
            using var cancelRegistration = cancellationToken.Register(() => CancelJobSpan(span, cleanup));

            try
            {
                options.Logger.Debug("{Descriptor:l} starting process", options.Descriptor);

                // If the options token is already cancelled, Task.Run never invokes RunJobAsync
                // and the task ends up cancelled.
                var processTask = Task.Run(() => RunJobAsync(options, cleanup, startupCompletion, startupDetector), options.CancellationTokenSource.Token);
                // In that case nothing else would complete startupCompletion, so it is cancelled
                // here. The await then throws and reaches the catch. Faults are handled inside
                // RunJobAsync instead.
                _ = processTask.ContinueWith(_ => startupCompletion.TrySetCanceled(), CancellationToken.None, TaskContinuationOptions.OnlyOnCanceled, TaskScheduler.Default);

                options.Logger.Write(options.DefaultLogLevel, "{Descriptor:l} awaiting process start", options.Descriptor);

                // Yields the PID once the detector accepts. It faults if the process exits first,
                // and it is cancelled if the job never ran.
                var processId = await startupCompletion.Task;

                OpenTelemetryExtensions.AddEventWithTags(span, "Startup.Completed");
                options.Logger.Write(options.DefaultLogLevel, "{Descriptor:l} process started with PID={PID}", options.Descriptor, processId);

                // The token carries the running task so callers can await exit, and the source so
                // they can stop the process.
                var token = new ProcessToken(processId, processTask, options.CancellationTokenSource);
                return token;
            }
            catch (Exception ex)
            {
                HandleStartupFailure(options, span, cleanup, ex);
                // A bare throw rethrows the original exception with its stack trace.
                throw;
            }
        }

        /// <summary>
        /// Returns null, which is how F# unit is represented at run time.
        /// </summary>
        private static async Task<Unit> RunJobAsync(StartCommandProgressOptions options, CleanupQueue<Unit> cleanup, TaskCompletionSource<int> startupCompletion, ProcessStartupDetector startupDetector)
        {
            using var jobSpan = atrace.Info("StartCommandProgress.Job");
            try
            {
                // The queue is disposed when the loop ends normally or throws. The Exit case
                // disposes it earlier through DisposeAsync.
                using (cleanup)
                {
                    // Uses the options' own token, not the caller's startup token.
                    await foreach (var ev in options.Command.ListenAsync(options.CancellationTokenSource.Token))
                    {
                        await ProcessEventAsync(options, cleanup, startupCompletion, startupDetector, ev);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including cancellation, go to HandleProcessException with the
                // startup completion and job span. The job task then completes normally unless
                // that handler throws.
                await FSharpAsync.StartImmediateAsTask(HandleProcessException(options, startupCompletion, jobSpan, ex), FSharpOption<CancellationToken>.None);
            }
            return null;
        }

        /// <summary>
        /// The detector runs before logging and reporting, so startup can complete on the same line
        /// that satisfies it.
        /// </summary>
        private static async Task ProcessEventAsync(StartCommandProgressOptions options, CleanupQueue<Unit> cleanup, TaskCompletionSource<int> startupCompletion, ProcessStartupDetector startupDetector, CommandEvent ev)
        {
            var dataLine = ToProcessDataLine(ev);

            // Check also updates the detector's state. Every later line still passes, so the
            // result is set with TrySetResult.
            if (startupDetector.Check(dataLine))
            {
                // Value is present because Check returns true only once ProcessId is Some.
                startupCompletion.TrySetResult(startupDetector.ProcessId.Value);
            }

            switch (dataLine)
            {
                case ProcessDataLine.Enter enter:
                    options.Logger.Write(options.DefaultLogLevel, "{Descriptor:l} process started (PID={PID})", options.Descriptor, enter.processId);
                    break;
                case ProcessDataLine.StandardOutput output:
                    options.Logger.Write(options.DefaultLogLevel, "{Descriptor:l} process output: {Output}", options.Descriptor, output.Item);
                    break;
                case ProcessDataLine.StandardError error:
                    options.Logger.Write(options.DefaultLogLevel, "{Descriptor:l} process diagnostic: {Output}", options.Descriptor, error.Item);
                    break;
                case ProcessDataLine.Exit exit:
                    // Has no effect if startup already completed. Otherwise any exit before
                    // detection, even with code 0, faults the startup wait.
                    startupCompletion.TrySetException(new Exception($"Process failed with exit code {exit.Item}"));
                    options.Logger.Write(options.DefaultLogLevel, "{Descriptor:l} process exit (exitCode={exitCode})", options.Descriptor, exit.Item);
                    // Releases the AutoDisposables as soon as the process exits, before the Exit
                    // line reaches Progress.
                    await FSharpAsync.StartImmediateAsTask(cleanup.DisposeAsync(), FSharpOption<CancellationToken>.None);
                    break;
            }

            // Every line, Exit included, is reported after it is logged.
            options.Progress.Report(dataLine);
        }

        [Serializable]
        public sealed partial class ProcessStartupDetector
        {
            /// <summary>
            /// None means a PID alone marks startup.
            /// </summary>
            internal FSharpOption<string> pattern;
            /// <summary>
            /// Holds the first PID seen, and later Enter lines are ignored.
            /// </summary>
            internal FSharpValueOption<int> processId;
            /// <summary>
            /// Latches: once true, DetectPattern stops searching.
            /// </summary>
            internal bool isPatternDetected;
            internal StringComparison comparison;

            public FSharpValueOption<int> ProcessId => processId;

            public bool IsPatternDetected => isPatternDetected;

            /// <summary>
            /// Exit lines change nothing here.
            /// </summary>
            public void Process(ProcessDataLine line)
            {
                switch (line)
                {
                    case ProcessDataLine.Enter enter:
                        if (processId.IsNone)
                        {
                            processId = FSharpValueOption<int>.NewValueSome(enter.processId);
                        }
                        break;
                    case ProcessDataLine.StandardOutput output:
                        DetectPattern(output.Item);
                        break;
                    case ProcessDataLine.StandardError error:
                        DetectPattern(error.Item);
                        break;
                }
            }

            /// <summary>
            /// Each line is searched on its own, so a pattern split across two lines is not found.
            /// </summary>
            private void DetectPattern(string chars)
            {
                if (pattern != null && !isPatternDetected)
                {
                    isPatternDetected = chars.Contains(pattern.Value, comparison);
                }
            }

            /// <summary>
            /// Example with pattern "ready": Enter(42) returns false, then output "server ready"
            /// returns true. If the pattern appears before Enter, the latch holds it and Enter
            /// returns true.
            /// </summary>
            public bool Check(ProcessDataLine line)
            {
                Process(line);
                if (processId.IsSome)
                {
                    return pattern == null || isPatternDetected;
                }
                return false;
            }
        }

        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class StartCommandProgressOptions : IEquatable<StartCommandProgressOptions>, IStructuralEquatable
        {
            public StartCommandProgressOptions(
                Command command,
                IProgress<ProcessDataLine> progress,
                FSharpOption<ProcessStartupDetector> startupDetector,
                CancellationTokenSource cancellationTokenSource,
                LogEventLevel defaultLogLevel,
                Serilog.ILogger logger,
                string descriptor,
                FSharpList<IDisposable> autoDisposables)
            {
                Command = command;
                Progress = progress;
                StartupDetector = startupDetector;
                CancellationTokenSource = cancellationTokenSource;
                DefaultLogLevel = defaultLogLevel;
                Logger = logger;
                Descriptor = descriptor;
                AutoDisposables = autoDisposables;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public Command Command { get; }
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public IProgress<ProcessDataLine> Progress { get; }
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public FSharpOption<ProcessStartupDetector> StartupDetector { get; }
            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public CancellationTokenSource CancellationTokenSource { get; }
            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public LogEventLevel DefaultLogLevel { get; }
            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public Serilog.ILogger Logger { get; }
            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public string Descriptor { get; }
            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public FSharpList<IDisposable> AutoDisposables { get; }

            /// <summary>
            /// Builds a new detector on every access when none is given, so callers should read it
            /// once.
            /// </summary>
            public ProcessStartupDetector StartupDetectorOrDefault =>
                StartupDetector != null ? StartupDetector.Value : new ProcessStartupDetector(null, null);

            /// <summary>
            /// Formats the record with F# %+A.
            /// </summary>
            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<StartCommandProgressOptions, string>>(
                    new PrintfFormat<FSharpFunc<StartCommandProgressOptions, string>, Unit, string, string, StartCommandProgressOptions>("%+A")).Invoke(this);

            public int GetHashCode(IEqualityComparer comp) => ComputeHash(comp, this);

            /// <summary>
            /// Uses the F# generic equality comparer, so it matches GetHashCode(IEqualityComparer)
            /// under that comparer.
            /// </summary>
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            public bool Equals(StartCommandProgressOptions obj, IEqualityComparer comp) =>
                obj != null && AreEqual(this, obj, comp);

            public bool Equals(object obj, IEqualityComparer comp) =>
                obj is StartCommandProgressOptions other && Equals(other, comp);

            /// <summary>
            /// Plain equality: each field uses object.Equals, so lists and options compare through
            /// their own Equals rather than a supplied comparer.
            /// </summary>
            public bool Equals(StartCommandProgressOptions obj)
            {
                if (obj == null)
                {
                    return false;
                }
                return object.Equals(Command, obj.Command)
                    && object.Equals(Progress, obj.Progress)
                    && object.Equals(StartupDetector, obj.StartupDetector)
                    && object.Equals(CancellationTokenSource, obj.CancellationTokenSource)
                    && DefaultLogLevel == obj.DefaultLogLevel
                    && object.Equals(Logger, obj.Logger)
                    && string.Equals(Descriptor, obj.Descriptor)
                    && object.Equals(AutoDisposables, obj.AutoDisposables);
            }

            public override bool Equals(object obj) =>
                obj is StartCommandProgressOptions other && Equals(other);
        }
    }
}
