/*
 * Finds and runs the graph server command, loads a service's triples into a database folder with
 * it, and keeps track of the code graph services that run on it. `GraphServerEnv.Wrap` builds
 * every command: `load` for the bulk import and `serve` for a running server, whose start counts
 * as done once its output shows `ListeningLine`. For a restart, the supervisor looks up the
 * service's configuration, stops it, then starts it again, and keeps the id in
 * `restartingServices` until that finishes. The supervisor keeps its services in an immutable list
 * that is replaced under `lock (this)`, and it raises `servicesChanged` after each add or remove.
 * The nested `FSharpFunc` classes are the bodies of these async operations, and none of them runs
 * until it is invoked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using CliWrap;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using Vallavan.Graph.TDB2;

namespace Vallavan.Graph.Server
{
    public static partial class GraphServerEnv
    {
        /// The setting that names the graph server command: a program, or a .dll run with `dotnet`.
        public const string ServerCommandVariable = "PRISM_AL_GRAPH_SERVER";

        /// The graph server command: the setting's value, else the stand-in built beside the program.
        public static string ServerCommand =>
            Environment.GetEnvironmentVariable(ServerCommandVariable) is { Length: > 0 } command
                ? command
                : Path.Join(AppContext.BaseDirectory, "GraphServer.dll");

        /// The server command with its leading arguments, then the given ones.
        internal static Command Wrap(IEnumerable<string> arguments)
        {
            // The command is read once, so the `.dll` check and the command that runs are the same
            // value.
            var command = ServerCommand;
            // For example, a setting of `C:\srv\GraphServer.DLL` ends in `.dll` (case is ignored),
            // so it runs as `dotnet C:\srv\GraphServer.DLL serve ...`. Any other value runs as a
            // program with only the given arguments.
            return command.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)
                ? Cli.Wrap("dotnet").WithArguments(new[] { command }.Concat(arguments))
                : Cli.Wrap(command).WithArguments(arguments);
        }
    }

    /// Starts the graph server (in place of `java -jar graph-server-main.jar`) on a database and a port.
    public static class GraphServerStarter
    {
        /// <summary>
        /// The fields are set once from the primary constructor and are never changed after that.
        /// </summary>
        public sealed class Options(
            string appPath, string appDataPath, string javaExe, FSharpOption<JavaRuntimeSettings> javaRuntimeSettings,
            string datasetName, PortNumber port, Serilog.ILogger logger, IProgress<ProcessDataLine> progress,
            FSharpList<IDisposable> autoDisposables)
        {
            public readonly string appPath = appPath;
            public readonly string appDataPath = appDataPath;
            public readonly string javaExe = javaExe;
            public readonly FSharpOption<JavaRuntimeSettings> javaRuntimeSettings = javaRuntimeSettings;
            public readonly string datasetName = datasetName;
            public readonly PortNumber port = port;
            public readonly Serilog.ILogger logger = logger;
            public readonly IProgress<ProcessDataLine> progress = progress;
            public readonly FSharpList<IDisposable> autoDisposables = autoDisposables;
        }

        /// The line the server writes once it listens.
        public const string ListeningLine = "Graph server listening";

        /// <summary>
        /// The server runs `serve &lt;appPath&gt; &lt;datasetName&gt; &lt;port&gt;`. Its working
        /// directory is the app data folder, which `CreateDirectory` makes if it is missing and
        /// returns as is if it exists. A new `CancellationTokenSource` is made on each call, so
        /// every server started here can be cancelled on its own.
        /// </summary>
        public static FSharpAsync<ProcessToken> startAsync(Options options)
        {
            var command = GraphServerEnv.Wrap(["serve", options.appPath, options.datasetName, options.port.ToString()])
                .WithWorkingDirectory(Directory.CreateDirectory(options.appDataPath).FullName);
            // The detector watches the output for `ListeningLine` to mark the start as complete.
            // The output is logged at Debug under the name "GraphServer", and the auto-disposables
            // are passed on as given.
            return CliWrapEx.StartCommandProgress(new CliWrapEx.StartCommandProgressOptions(
                command,
                options.progress,
                FSharpOption<CliWrapEx.ProcessStartupDetector>.Some(
                    new CliWrapEx.ProcessStartupDetector(FSharpOption<string>.Some(ListeningLine), null)),
                new CancellationTokenSource(),
                Serilog.Events.LogEventLevel.Debug,
                options.logger,
                "GraphServer",
                options.autoDisposables));
        }
    }

    public sealed partial class GraphServerConfiguration
    {
        /// <summary>
        /// The values are stored exactly as given, with no checks. `ImportTriplesAsyncBody` passes
        /// the database folder (`&lt;appData&gt;/database`) as `appPath`.
        /// </summary>
        public GraphServerConfiguration(string triplesPath, Ulid serviceId, PortNumber port, string appDataPath, string appPath,
            string datasetBaseName, string datasetName)
        {
            this.triplesPath = triplesPath;
            this.serviceId = serviceId;
            this.port = port;
            this.appDataPath = appDataPath;
            this.appPath = appPath;
            this.datasetBaseName = datasetBaseName;
            this.datasetName = datasetName;
        }
    }

    public sealed partial class SparqlHttpClient
    {
        internal static int InitializationFlag;

        static SparqlHttpClient() => DispatchSupport.AsyncClosures.BuildStamp += 0;

        /// <summary>
        /// The client takes ownership of `http`, because `Dispose` releases it.
        /// </summary>
        public SparqlHttpClient(Uri serverQueryUri, HttpClient http)
        {
            this.serverQueryUri = serverQueryUri;
            this.http = http;
        }

        /// <summary>
        /// Disposing this client also disposes its HttpClient, so that HttpClient must not be
        /// shared with code that still uses it.
        /// </summary>
        public void Dispose() => this.http.Dispose();
    }

    public sealed partial class GraphHttpClient
    {
        internal static int InitializationFlag;

        static GraphHttpClient() => DispatchSupport.AsyncClosures.BuildStamp += 0;

        /// <summary>
        /// The client takes ownership of `httpClient`, because `Dispose` releases it.
        /// </summary>
        public GraphHttpClient(GraphServerInfo serverInfo, HttpClient httpClient, Serilog.ILogger logger)
        {
            this.serverInfo = serverInfo;
            this.httpClient = httpClient;
            this.Logger = logger;
        }

        /// <summary>
        /// Disposing this client also disposes its HttpClient.
        /// </summary>
        public void Dispose() => this.httpClient.Dispose();
    }

    public sealed partial class GraphServerCodeGraphService
    {
        internal static int InitializationFlag = 4;

        /// A service over the graph server the token runs, at the configuration's address.
        public GraphServerCodeGraphService(CodeGraphServiceConfiguration config, GraphServerConfiguration serverConfig,
            ProcessToken serverToken, Serilog.ILogger logger)
        {
            this.config = config;
            this.serverConfig = serverConfig;
            this.serverToken = serverToken;
            this.Logger = logger;
            this.Descriptor = "GraphServerCodeGraphService";
            this.stopped = new FSharpEvent<Unit>();
            // Queries go to the dataset's query URI, while the graph client gets the server's root
            // URI together with the dataset name. Each client gets its own new HttpClient, so
            // disposing one client leaves the other working.
            this.sparqlClient = new SparqlHttpClient(serverConfig.ServerDatasetQueryUri, new HttpClient());
            this.graphClient = new GraphHttpClient(new GraphServerInfo(serverConfig.ServerUri, serverConfig.DatasetName), new HttpClient(), logger);
        }
    }

    public sealed partial class GraphServerSupervisor
    {
        public GraphServerSupervisor(Serilog.ILogger logger)
        {
            this.Logger = logger;
            this.Descriptor = "GraphServerSupervisor";
            // `Enumerable.Range(start, count)` gives ten ports here: 3030 through 3039.
            this.primaryPortRange = Enumerable.Range(3030, 10);
        }

        /// The graph server's configuration for a service: its triples loaded into a database of their own.
        internal FSharpAsync<GraphServerConfiguration> ResolveServerConfigurationAsync(
            CodeGraphServiceConfiguration config, ObservableProgressInfo progressInfo, PortNumber port) =>
            this.ImportTriplesAsync(config.TriplesDataPath, port, config, progressInfo.Progress);

        /// <summary>
        /// The error is recorded on the span and logged, then rethrown with its original stack by
        /// `ExceptionDispatchInfo`. The method never returns, and the final throw only meets C#'s
        /// rule that a non-void method must end in a return or a throw.
        /// </summary>
        internal FSharpAsync<ICodeGraphService> HandleStartServiceError(Activity span, Exception ex)
        {
            OpenTelemetryExtensions.RecordSpanException(span, ex);
            this.Logger.Error(ex, "{Descriptor:l} failed to start a code graph service", this.Descriptor);
            ExceptionDispatchInfo.Capture(ex).Throw();
            throw new UnreachableException();
        }

        /// The service over the started server: listed, and unlisted once it stops.
        internal FSharpAsync<ICodeGraphService> CreateServiceAsync(CodeGraphServiceConfiguration config,
            ObservableProgressInfo progressInfo, GraphServerConfiguration graphServerConfig, ProcessToken token)
        {
            ICodeGraphService service = new GraphServerCodeGraphService(config, graphServerConfig, token, this.Logger);
            // On stop, the service is removed by reference: the filter keeps every service that is
            // not this same object. `Removed` is raised after the lock is released.
            service.Stopped += (_, _) =>
            {
                // The lock serialises add and remove, so that two updates made at the same time
                // cannot overwrite each other. The list itself is immutable and is replaced as a
                // whole.
                lock (this)
                    this.services = ListModule.Filter(FuncConvert.FromFunc<ICodeGraphService, bool>(s => s != service), this.services);
                this.servicesChanged.Trigger(CodeGraphServiceChangeKind.Removed);
            };
            // New services go at the head of the list.
            lock (this)
                this.services = FSharpList<ICodeGraphService>.Cons(service, this.services);
            progressInfo.Title = "Started service";
            this.servicesChanged.Trigger(CodeGraphServiceChangeKind.Added);
            // This async is already complete: it returns the service that was just registered,
            // without waiting for anything else.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Return(service);
        }
    }
}

namespace Vallavan.Graph.TDB2
{
    /// The progress of a bulk load: started, triples loaded so far, all loaded.
    public enum TDB2LoaderStatus
    {
        Started,
        Loading,
        Loaded,
    }

    /// <summary>
    /// `FinalizeCommandOutput` throws this when the load did not end with exit code 0. Its message
    /// carries all of the stdout and stderr lines that were collected.
    /// </summary>
    public sealed class Tbd2LoaderException(string message) : Exception(message);

    public static partial class TDB2Loader
    {
        /// The database folder the loader fills for a server's app data folder.
        public static string DatabasePath(string appDataPath) => Path.Join(appDataPath, "database");

        internal sealed partial class CancellationTokenHandler
        {
            /// Runs the graph server's bulk load of the triples folder into the database folder.
            public override FSharpAsync<Unit> Invoke(CancellationToken cancellationToken)
            {
                // This buffer collects the load's output for the failure message.
                var processOutputBuffer = new System.Text.StringBuilder();
                // Turning validation off keeps CliWrap from throwing on a nonzero exit. The exit
                // code is recorded instead, so the failure message can include the output.
                var cmd = GraphServerEnv.Wrap(["load", this.options.triplesDataPath, DatabasePath(this.options.appDataPath)])
                    .WithValidation(CommandResultValidation.None);
                // `Delay` defers the work, so nothing runs until the async is started, and each
                // start runs the command again.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
                    new RunCommandAsync(this.options, this.span, cancellationToken, cmd, processOutputBuffer));
            }
        }

        internal sealed partial class CommandEventHandler
        {
            /// Keeps the output and reports the loader's progress lines ("Add: n", "Total: n").
            public override Unit Invoke(CliWrap.EventStream.CommandEvent commandEvent)
            {
                // Any other event type is ignored.
                switch (commandEvent)
                {
                    case CliWrap.EventStream.StartedCommandEvent:
                        this.Report(TDB2LoaderStatus.Started);
                        break;
                    case CliWrap.EventStream.StandardOutputCommandEvent output:
                        this.processOutputBuffer.AppendLine(output.Text);
                        // A `Total: n` line marks the end of the load. `Add: n` lines report
                        // Loading only while the progress index is below 2, so later Add lines go
                        // only into the buffer.
                        if (DispatchSupport.LineParser.ParseIntAfterPrefix(output.Text, "Total: ") is not null)
                            this.Report(TDB2LoaderStatus.Loaded);
                        else if (DispatchSupport.LineParser.ParseIntAfterPrefix(output.Text, "Add: ") is not null
                                 && this.progressIndex.contents.Index < 2)
                            this.Report(TDB2LoaderStatus.Loading);
                        break;
                    // Error lines are kept for the failure message but are not reported as
                    // progress.
                    case CliWrap.EventStream.StandardErrorCommandEvent error:
                        this.processOutputBuffer.AppendLine(error.Text);
                        break;
                    case CliWrap.EventStream.ExitedCommandEvent exited:
                        // Success is decided only by exit code 0, and the result is read later by
                        // `FinalizeCommandOutput`.
                        this.hasCompletedSuccessfully.contents = exited.ExitCode == 0;
                        break;
                }
                // Returning null stands for F#'s unit.
                return null;
            }

            void Report(TDB2LoaderStatus status)
            {
                // The index is advanced before reporting, so each report carries the index after
                // the increment. It also advances when `progress` is null.
                this.progressIndex.contents = this.progressIndex.contents.Increment;
                this.options.progress?.Report(Tuple.Create(status, this.progressIndex.contents));
            }
        }

        internal sealed partial class FinalizeCommandOutput
        {
            public override FSharpAsync<Unit> Invoke(Unit unit)
            {
                // The message joins the prefix with the whole buffer; for example, "Database
                // import failed: " followed by each output line.
                if (!this.hasCompletedSuccessfully.contents)
                    throw new Tbd2LoaderException("Database import failed: " + this.processOutputBuffer);
                // `Zero` is an async that is already complete and returns unit.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }
    }
}

namespace Vallavan.Basis
{
    /// <summary>
    /// `Any` stops at the first entry, so a large folder is not listed in full.
    /// `EnumerateFileSystemEntries` throws `DirectoryNotFoundException` when the folder is missing.
    /// </summary>
    public static class IOExtensions
    {
        /// Whether the directory holds no entries.
        public static bool IsDirectoryEmpty(string directoryPath) =>
            !Directory.EnumerateFileSystemEntries(directoryPath).Any();
    }
}

namespace DispatchSupport
{
    internal static partial class AsyncWorkflows
    {
        internal sealed class StartServiceTraced(GraphServerSupervisor supervisor, CodeGraphServiceConfiguration config,
            IProgress<ProgressInfo> progress) : FSharpFunc<Unit, FSharpAsync<ICodeGraphService>>
        {
            /// <summary>
            /// The supervisor is only called when this function is invoked.
            /// </summary>
            public override FSharpAsync<ICodeGraphService> Invoke(Unit _) => supervisor.StartServiceAsync(config, progress);
        }

        internal sealed class StopServiceTraced(GraphServerSupervisor supervisor, Ulid serviceId, IProgress<ProgressInfo> progress)
            : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            /// <summary>
            /// The stop happens only when this function is invoked.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit _) => supervisor.StopServiceAsync(serviceId, progress);
        }

        /// Stops the service and starts it again on the same configuration.
        internal sealed class RestartServiceAsyncBody(GraphServerSupervisor supervisor, Ulid serviceId, IProgress<ProgressInfo> progress)
            : FSharpFunc<Unit, FSharpAsync<ICodeGraphService>>
        {
            public override FSharpAsync<ICodeGraphService> Invoke(Unit _)
            {
                // The configuration is read before stopping, because the Stopped handler takes the
                // service out of `services`. `ListModule.Find` throws `KeyNotFoundException` when
                // no service has this id.
                var config = ListModule.Find(FuncConvert.FromFunc<ICodeGraphService, bool>(s => s.Configuration.Id == serviceId), supervisor.services).Configuration;
                // The id stays in `restartingServices` from here until the finally step runs.
                supervisor.restartingServices = FSharpList<Ulid>.Cons(serviceId, supervisor.restartingServices);
                var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
                // The start runs only after the stop completes. The finally step removes the id
                // (every copy of it) whether the stop or the start fails or succeeds.
                return builder.TryFinally(
                    builder.Bind(supervisor.StopServiceAsync(serviceId, progress),
                        FuncConvert.FromFunc<Unit, FSharpAsync<ICodeGraphService>>(_ => supervisor.StartServiceAsync(config, progress))),
                    FuncConvert.FromAction(() => supervisor.restartingServices =
                        ListModule.Filter(FuncConvert.FromFunc<Ulid, bool>(id => id != serviceId), supervisor.restartingServices)));
            }
        }

        /// Loads the triples folder into the database of a new server configuration (the TDB2 bulk load).
        internal sealed class ImportTriplesAsyncBody(GraphServerSupervisor supervisor, string triplesDirectoryPath, PortNumber port,
            CodeGraphServiceConfiguration config, IProgress<ProgressInfo> progress) : FSharpFunc<Unit, FSharpAsync<GraphServerConfiguration>>
        {
            public override FSharpAsync<GraphServerConfiguration> Invoke(Unit _)
            {
                // Each service gets a folder of its own under the temp data path, named by its id.
                var appDataPath = Path.Join(GraphServerEnv.TempDataPath, config.Id.ToString());
                // For example, a base name of "codegraph" with id `01ARZ3NDEKTSV4RRFFQ69G5FAV`
                // gives `codegraph-01arz3ndektsv4rrffq69g5fav`.
                var datasetName = config.DatasetBaseName + "-" + config.Id.ToString().ToLowerInvariant();
                // `appPath` receives the database folder that the load fills, and a later `serve`
                // runs on that folder.
                var serverConfig = new GraphServerConfiguration(triplesDirectoryPath, config.Id, port, appDataPath,
                    TDB2Loader.DatabasePath(appDataPath), config.DatasetBaseName, datasetName);
                // Loader progress becomes a title such as "Importing triples: Loading", which uses
                // the enum member's name, together with the loader's index. `Progress<T>` sends
                // each report to the synchronisation context it captured when it was made.
                var options = new TDB2Loader.Options(triplesDirectoryPath, GraphServerEnv.ServerCommand, config.javaRuntimeSettings,
                    GraphServerEnv.GraphServerPath, appDataPath, supervisor.Logger,
                    new Progress<Tuple<TDB2LoaderStatus, ProgressIndex>>(p =>
                        progress?.Report(new ProgressInfo("Importing triples: " + p.Item1, p.Item2))));
                // `serverConfig` is returned only after the load completes. If `loadAsync` fails,
                // for example with `Tbd2LoaderException`, the configuration is never returned.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(TDB2Loader.loadAsync(options),
                    FuncConvert.FromFunc<Unit, FSharpAsync<GraphServerConfiguration>>(_ =>
                        ExtraTopLevelOperators.DefaultAsyncBuilder.Return(serverConfig)));
            }
        }

        internal sealed class ExecuteSparqlAsyncBody(GraphServerCodeGraphService service, string query, FSharpSet<SparqlResultsFormat> accept)
            : FSharpFunc<Unit, FSharpAsync<SparqlResultsStream>>
        {
            /// <summary>
            /// The query is sent with the set of result formats the caller will accept.
            /// </summary>
            public override FSharpAsync<SparqlResultsStream> Invoke(Unit _) => service.sparqlClient.ExecuteQueryAsync(query, accept);
        }

        /// The service's diagnostic settings: the [Diagnostic] properties of its server configuration, by display name.
        internal sealed class ImplementationStateSequence(GraphServerCodeGraphService service, IEnumerator<KeyValuePair<string, object>> _enumerator,
            int _pc, KeyValuePair<string, object> _current) : IEnumerable<KeyValuePair<string, object>>
        {
            /// <summary>
            /// Each enumeration reflects over `GraphServerConfiguration`'s public properties again
            /// and reads their values from this service's configuration at that moment. A property
            /// without `[DisplayName]` is keyed by its property name.
            /// </summary>
            public IEnumerator<KeyValuePair<string, object>> GetEnumerator() =>
                typeof(GraphServerConfiguration).GetProperties()
                    .Where(p => p.GetCustomAttribute<DiagnosticAttribute>() is not null)
                    .Select(p => new KeyValuePair<string, object>(
                        p.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? p.Name, p.GetValue(service.serverConfig)))
                    .GetEnumerator();

            /// <summary>
            /// The non-generic enumerator is the same sequence as the generic one.
            /// </summary>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();
        }

        internal sealed class ImplementationStateKeySelector : FSharpFunc<KeyValuePair<string, object>, string>
        {
            /// <summary>
            /// This selector holds no state, so one shared instance serves every call.
            /// </summary>
            internal static readonly ImplementationStateKeySelector Instance = new();
            public override string Invoke(KeyValuePair<string, object> entry) => entry.Key;
        }

        /// Ends the server process.
        internal sealed class CancelServerProcess(GraphServerCodeGraphService service) : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public override FSharpAsync<Unit> Invoke(Unit _)
            {
                // Cancelling the token's source returns at once; the server process is not awaited
                // here.
                service.serverToken.CancellationTokenSource.Cancel();
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        internal sealed class CancelServerStep(FSharpAsync<Unit> computation) : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
        {
            /// <summary>
            /// The given computation runs first, and then the async continues with an async that
            /// returns unit.
            /// </summary>
            public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt) =>
                AsyncPrimitives.Bind(ctxt, computation, ReturnUnitContinuation.Instance);
        }

        internal sealed class ReturnUnitContinuation : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            /// <summary>
            /// This continuation holds no state, so one shared instance serves every bind.
            /// </summary>
            internal static readonly ReturnUnitContinuation Instance = new();
            public override FSharpAsync<Unit> Invoke(Unit _) => ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }

        /// <summary>
        /// Like `HandleStartServiceError`, this records the error on the span, logs it, rethrows it
        /// with its original stack, and never returns.
        /// </summary>
        internal static FSharpAsync<Unit> HandleSpanException(GraphServerCodeGraphService service, Activity span, Exception ex)
        {
            OpenTelemetryExtensions.RecordSpanException(span, ex);
            service.Logger.Error(ex, "{Descriptor:l} failed to stop", service.Descriptor);
            ExceptionDispatchInfo.Capture(ex).Throw();
            throw new UnreachableException();
        }

        internal sealed partial class BindStep
        {
            public FSharpAsync<Unit> computation;
            public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

            internal BindStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
            {
                this.computation = computation;
                this.binder = binder;
            }
        }

        /// The context-free insights of the graph server, contextualised.
        internal sealed class ObjectSymbolInsightsBody(GraphServerCodeGraphService service, FSharpOption<int> objectSymbol, Activity span,
            ISpecializedCodeGraphService specialized) : FSharpFunc<IDisposable, FSharpAsync<ImmediateInsights>>
        {
            /// <summary>
            /// The graph client looks up the immediate insights for the optional object symbol.
            /// `ContextFreeInsightsHandler` then works on them using the span and the specialised
            /// service.
            /// </summary>
            public override FSharpAsync<ImmediateInsights> Invoke(IDisposable _) =>
                AsyncPrimitives.MakeAsync(new ContextFreeBindBuilder(
                    service.graphClient.FindImmediateInsightsAsync(objectSymbol), new ContextFreeInsightsHandler(span, specialized)));
        }
    }
}
