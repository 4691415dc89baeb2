/*
 * Presents one graph server as a code graph service. Every interface member wraps an
 * AsyncWorkflows body in a delayed F# async or async sequence, so no request is made until the
 * caller starts or enumerates the result. Those bodies get this instance and reach the shared
 * state through its fields: the two configurations, the SPARQL and graph HTTP clients, the logger
 * and the stopped event. Web page and ping URIs are reported as absent.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Serilog;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.License;
using DispatchSupport;

using static Microsoft.FSharp.Core.FSharpOption<System.Uri>;

namespace Vallavan.Graph.Server;

public sealed partial class GraphServerCodeGraphService
    : ISpecializedCodeGraphService, ICodeGraphService
{
    internal readonly ProcessToken serverToken;

    /// <summary>
    /// Returns the same object as serverConfig, which also supplies AppDataPath below.
    /// </summary>
    public GraphServerConfiguration ServerConfiguration => serverConfig;
    internal readonly GraphServerConfiguration serverConfig;

    /// <summary>
    /// Service-level settings handed out as ICodeGraphService.Configuration; kept apart from the
    /// server-specific serverConfig.
    /// </summary>
    internal readonly CodeGraphServiceConfiguration config;

    /// <summary>
    /// Static, so every instance writes to the same trace.
    /// </summary>
    internal static readonly Basis.Trace<GraphServerCodeGraphService> trace = new Basis.Trace<GraphServerCodeGraphService>();

    internal readonly Serilog.ILogger Logger;

    internal readonly string Descriptor;
    /// <summary>
    /// Handlers added through ICodeGraphService.Stopped are attached to this event's Publish, so
    /// they run whenever it is triggered.
    /// </summary>
    internal readonly FSharpEvent<Unit> stopped;
    internal readonly SparqlHttpClient sparqlClient;
    internal readonly GraphHttpClient graphClient;

    event FSharpHandler<Unit> ICodeGraphService.Stopped {
        add => stopped.Publish.AddHandler(value);
        remove => stopped.Publish.RemoveHandler(value);
    }

    CodeGraphServiceConfiguration ICodeGraphService.Configuration => this.config;

    /// <summary>
    /// This service has no web page, so callers always get None.
    /// </summary>
    FSharpOption<Uri> ICodeGraphService.WebPage => None;

    /// <summary>
    /// No ping URI is offered; callers always get None.
    /// </summary>
    FSharpOption<Uri> ICodeGraphService.PingUri => None;

    string ICodeGraphService.AppDataPath => serverConfig.AppDataPath;

    /// <summary>
    /// Each read builds a new state sequence from this instance and sorts it by the string key that
    /// ImplementationStateKeySelector picks, so all entries are produced before the first sorted
    /// one is returned.
    /// </summary>
    IEnumerable<KeyValuePair<string, object>> ICodeGraphService.ImplementationState =>
        SeqModule.SortBy<KeyValuePair<string, object>, string>(
            AsyncWorkflows.ImplementationStateKeySelector.Instance,
            new AsyncWorkflows.ImplementationStateSequence(this, null, 0, default(KeyValuePair<string, object>)));

    /// <summary>
    /// The query text and the set of acceptable result formats are passed unchanged to the body,
    /// which runs only when the async is started.
    /// </summary>
    FSharpAsync<SparqlResultsStream> ICodeGraphService.ExecuteSparqlAsync(
        string query,
        FSharpSet<SparqlResultsFormat> accept
    ) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<SparqlResultsStream>(
            new AsyncWorkflows.ExecuteSparqlAsyncBody(this, query, accept));

    /// <summary>
    /// Stopping runs only when the returned async is started; progress goes to the body for
    /// reporting.
    /// </summary>
    FSharpAsync<Unit> ICodeGraphService.StopAsync(IProgress<ProgressInfo> progress) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(
            new AsyncWorkflows.StopAsyncBody(this, progress));

    /// <summary>
    /// An absent limit is passed through as None.
    /// </summary>
    FSharpAsync<FindFlowsResultSet> ISpecializedCodeGraphService.ToFindFlowsResultSetAsync(
        ImmutableArray<int> flowNodeIds,
        FSharpOption<int> limit
    ) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FindFlowsResultSet>(
            new AsyncWorkflows.ToFindFlowsResultSetTraced(this, flowNodeIds, limit));

    FSharpAsync<FindFlowsResultSet> ISpecializedCodeGraphService.FindFlowsAsync(
        FindFlowsOptions options
    ) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FindFlowsResultSet>(
            new AsyncWorkflows.FindFlowsAsyncEntry(this, options));

    FSharpAsync<Forest<int, GraphNode>>
    ISpecializedCodeGraphService.ContextualizeNodesAsync(IEnumerable<int> nodes) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Forest<int, GraphNode>>(
            new AsyncWorkflows.ContextualizeNodesWorkflow(this, nodes));

    /// <summary>
    /// Yields node ids, unlike the path overload below, which yields GraphNodePath values and takes
    /// a progress reporter.
    /// </summary>
    FSharp.Control.IAsyncEnumerable<int>
    ISpecializedCodeGraphService.FindContextFreeShortestPathToDeclarationAsync(
        int fromNode,
        int toNode,
        FlowDetail flowDetail
    ) =>
        AsyncSeqExtensions.asyncSeq.Delay<int>(
            new AsyncWorkflows.FindContextFreeShortestPathWorkflow(this, fromNode, toNode, flowDetail));

    FSharp.Control.IAsyncEnumerable<GraphNodePath>
    ISpecializedCodeGraphService.FindShortestPathToDeclarationAsync(
        int fromNode,
        int toNode,
        FlowDetail flowDetail,
        IProgress<ProgressInfo> progress
    ) =>
        AsyncSeqExtensions.asyncSeq.Delay<GraphNodePath>(
            new AsyncWorkflows.FindShortestPathWorkflow(this, fromNode, toNode, flowDetail, progress));

    /// <summary>
    /// The limit option is passed to the search body unchanged.
    /// </summary>
    FSharp.Control.IAsyncEnumerable<ProceduralGraphSearchResult>
    ISpecializedCodeGraphService.FindProceduralGraphAsync(
        int originNode,
        FlowDirection direction,
        FSharpOption<int> limit
    ) =>
        AsyncSeqExtensions.asyncSeq.Delay<ProceduralGraphSearchResult>(
            new AsyncWorkflows.SearchUsingSpanBinder(this, originNode, direction, limit));

    FSharpAsync<ImmediateInsights>
    ISpecializedCodeGraphService.FindImmediateInsightsAsync(FSharpOption<int> objectSymbol) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<ImmediateInsights>(
            new AsyncWorkflows.FindImmediateInsightsWorkflow(this, objectSymbol));
}
