/*
 * Starts and stops code-graph services, with each operation wrapped in a tracing span. Starting
 * flows through three async stages: StartServiceAsync opens the span and catches failures,
 * StartService picks a free port and resolves the server configuration, and StartWithConfiguration
 * launches the server process and hands its token to CreateServiceAsync. A single
 * ObservableProgressInfo reports progress across all of these stages. Stopping looks up a running
 * service by its Id in the services list and awaits its own StopAsync.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Net;

namespace Vallavan.Graph.Server;

public partial class GraphServerSupervisor
{
  public FSharpAsync<ICodeGraphService> StartServiceAsync(
    CodeGraphServiceConfiguration config,
    IProgress<ProgressInfo> progress)
  {
    var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;

    // Delay defers the span and StartService until the async actually runs, so a synchronous throw
    // inside StartService, such as the no-free-port exception, is caught by the TryWith handler
    // instead of escaping this call.
    return builder.Delay(FuncConvert.FromFunc(() =>
      builder.Using(
        trace.Info("StartServiceAsync"),
        FuncConvert.FromFunc<Activity, FSharpAsync<ICodeGraphService>>(span =>
          builder.TryWith(
            builder.Delay(FuncConvert.FromFunc(() => StartService(config, progress, span))),
            FuncConvert.FromFunc<Exception, FSharpAsync<ICodeGraphService>>(ex =>
              HandleStartServiceError(span, ex)))))));
  }


  private FSharpAsync<ICodeGraphService> StartService(
    CodeGraphServiceConfiguration config,
    IProgress<ProgressInfo> progress,
    Activity span)
  {
    OpenTelemetryExtensions.setTag(span, "config", config);

    var progressInfo = new ObservableProgressInfo { Progress = progress };
    // AssertIncomplete stays true while the server configuration is resolved and is cleared only
    // just before the process is launched.
    progressInfo.AssertIncomplete = true;

    // The primary range is tried first, and a random free port is tried only when that search
    // returns null.
    var freePort =
      Network.tryFindFreePortInRange(primaryPortRange, null)
      ?? Network.tryFindRandomFreePort(Random.Shared);

    // Startup fails only when both the range search and the random search come up empty.
    if (freePort == null)
      throw new InvalidOperationException("No free port numbers found in range");

    var port = PortNumber.NewPortNumber((uint)freePort.Value);

    OpenTelemetryExtensions.setTag(span, "port", port);

    var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;

    return builder.Bind(
      builder.Delay(FuncConvert.FromFunc(() => ResolveServerConfigurationAsync(config, progressInfo, port))),
      FuncConvert.FromFunc<GraphServerConfiguration, FSharpAsync<ICodeGraphService>>(graphServerConfig =>
        StartWithConfiguration(config, span, progressInfo, graphServerConfig)));
  }


  private FSharpAsync<ICodeGraphService> StartWithConfiguration(
    CodeGraphServiceConfiguration config,
    Activity span,
    ObservableProgressInfo progressInfo,
    GraphServerConfiguration graphServerConfig)
  {
    progressInfo.ProgressIndex = new ProgressIndex(0u, FSharpValueOption<uint>.ValueNone);
    progressInfo.Title = "Starting service";

    // Process output lines are written into the same progressInfo, so server output appears in the
    // caller's progress.
    var opts = new GraphServerStarter.Options(
      graphServerConfig.AppPath,
      graphServerConfig.AppDataPath,
      PrismEnv.JavaExe,
      config.javaRuntimeSettings,
      graphServerConfig.DatasetName,
      graphServerConfig.Port,
      Logger,
      new Progress<ProcessDataLine>(line =>
        ProcessDataLine.writeProcessDataToIProgress_Programming(progressInfo, line)),
      FSharpList<IDisposable>.Empty);

    OpenTelemetryExtensions.setTag(span, "app.path", opts.appPath);
    OpenTelemetryExtensions.setTag(span, "appdata.path", opts.appDataPath);
    OpenTelemetryExtensions.setTag(span, "dataset.name", opts.datasetName);

    progressInfo.AssertIncomplete = false;

    // The token from the launched process is what CreateServiceAsync builds the returned service
    // from.
    return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(
      GraphServerStarter.startAsync(opts),
      FuncConvert.FromFunc<ProcessToken, FSharpAsync<ICodeGraphService>>(token =>
        CreateServiceAsync(config, progressInfo, graphServerConfig, token)));
  }


  public FSharpAsync<Unit> StopServiceAsync(Ulid serviceId, IProgress<ProgressInfo> progress)
  {
    var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;

    return builder.Delay(FuncConvert.FromFunc(() =>
      builder.Using(
        trace.Info("StopServiceAsync"),
        FuncConvert.FromFunc<Activity, FSharpAsync<Unit>>(span =>
        {
          OpenTelemetryExtensions.setTag(span, "service.id", serviceId);

          // Find throws KeyNotFoundException when no service has this Id, so an unknown id fails
          // inside the span before anything is stopped.
          var service = ListModule.Find(
            FuncConvert.FromFunc<ICodeGraphService, bool>(s => s.Configuration.Id == serviceId),
            services);

          return builder.Bind(
            service.StopAsync(progress),
            FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ => builder.Return<Unit>(null)));
        }))));
  }
}
