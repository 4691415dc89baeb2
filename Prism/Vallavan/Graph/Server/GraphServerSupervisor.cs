/*
 * Supervises graph server services. It holds the current service list and the ids of services
 * being restarted in mutable fields, and it reports changes through the servicesChanged event.
 * Import, start, stop and restart each wrap an AsyncWorkflows body in a delayed async that gets
 * this instance, so nothing runs until the async is started.
 */
using System;
using System.Collections.Generic;
using Serilog;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using DispatchSupport;

namespace Vallavan.Graph.Server;

public sealed partial class GraphServerSupervisor
    : ICodeGraphServiceSupervisor
{
    internal static readonly Basis.Trace<GraphServerSupervisor> trace = new Basis.Trace<GraphServerSupervisor>();

    internal readonly Serilog.ILogger Logger;

    /// <summary>
    /// Returns the supervisor typed as the interface, so only ImportTriplesAsync needs the concrete
    /// type.
    /// </summary>
    public static ICodeGraphServiceSupervisor New(Serilog.ILogger logger) => new GraphServerSupervisor(logger);

    /// <summary>
    /// F# lists are immutable, so callers get the list as it was when they read it.
    /// </summary>
    FSharpList<ICodeGraphService> ICodeGraphServiceSupervisor.Services => services;

    /// <summary>
    /// Subscribers attach to the Publish of servicesChanged and receive a change kind each time it
    /// is triggered.
    /// </summary>
    event FSharpHandler<CodeGraphServiceChangeKind> ICodeGraphServiceSupervisor.OnCodeGraphServiceChange {
        add => servicesChanged.Publish.AddHandler(value);
        remove => servicesChanged.Publish.RemoveHandler(value);
    }

    internal readonly string Descriptor;
    internal readonly IEnumerable<int> primaryPortRange;
    internal readonly FSharpEvent<CodeGraphServiceChangeKind> servicesChanged = new FSharpEvent<CodeGraphServiceChangeKind>();

    /// <summary>
    /// Starts empty. Updates must assign a new list, since the list itself cannot change.
    /// </summary>
    internal FSharpList<ICodeGraphService> services = FSharpList<ICodeGraphService>.Empty;
    /// <summary>
    /// Ids, not services, so a restart can be tracked while the old service object is gone.
    /// </summary>
    internal FSharpList<Ulid> restartingServices = FSharpList<Ulid>.Empty;

    /// <summary>
    /// Public but outside the supervisor interface. It yields the configuration of the server that
    /// gets the triples, built from the given directory and port.
    /// </summary>
    public FSharpAsync<GraphServerConfiguration>
    ImportTriplesAsync(
        string triplesDirectoryPath,
        PortNumber portNumber,
        CodeGraphServiceConfiguration config,
        IProgress<ProgressInfo> progress
    ) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<GraphServerConfiguration>(
            new AsyncWorkflows.ImportTriplesAsyncBody(this, triplesDirectoryPath, portNumber, config, progress));

    FSharpAsync<ICodeGraphService>
    ICodeGraphServiceSupervisor.StartServiceAsync(CodeGraphServiceConfiguration config, IProgress<ProgressInfo> progress) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<ICodeGraphService>(
            new AsyncWorkflows.StartServiceTraced(this, config, progress));

    FSharpAsync<Unit> ICodeGraphServiceSupervisor.StopServiceAsync(Ulid serviceId, IProgress<ProgressInfo> progress) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(
            new AsyncWorkflows.StopServiceTraced(this, serviceId, progress));

    /// <summary>
    /// Restart takes only the id; the body finds the service by that id.
    /// </summary>
    FSharpAsync<ICodeGraphService>
    ICodeGraphServiceSupervisor.RestartServiceAsync(
        Ulid serviceId,
        IProgress<ProgressInfo> progress
    ) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<ICodeGraphService>(
            new AsyncWorkflows.RestartServiceAsyncBody(this, serviceId, progress));
}
