using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Net.Http;
using System.Text.Json;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.License;
using DispatchSupport;

using HttpWorkflows = DispatchSupport.AsyncClosures;

namespace Vallavan.Graph.Server;

public sealed partial class GraphHttpClient : IDisposable
{
    internal readonly GraphServerInfo serverInfo;
    internal readonly HttpClient httpClient;

#if STATIC_INITIALISER_OF_CLASS // the static fields are initialised by AsyncClosures (DispatchSupport/AsyncClosures.cs)
    static GraphHttpClient()
    {
        trace = new Basis.Trace<GraphHttpClient>();
        jsonSerializerOptions = new JsonSerializerOptions {
            WriteIndented = false,
            Converters = {
                new GraphNodeJsonConverter(),
                new EdgeKindJsonStringEnumConverter(),
                new FlowMetadataJsonStringEnumConverter(),
            }
        };
    }
#endif

    internal static Basis.Trace<GraphHttpClient> trace;
    internal readonly Serilog.ILogger Logger;

    internal static System.Text.Json.JsonSerializerOptions jsonSerializerOptions;

    public FSharpAsync<GraphNodePath> GetNodePathAsync(int nodeId, FSharpFunc<int, bool> isFlowNode) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<GraphNodePath>(
            new HttpWorkflows.GetNodePathAsyncBody(this, nodeId, isFlowNode));

    public FSharp.Control.IAsyncEnumerable<GraphNodePath> GetNodePathsAsync(ImmutableArray<int> nodeIds) =>
        AsyncSeqExtensions.asyncSeq.Delay<GraphNodePath>(
            new HttpWorkflows.GetNodePathsAsyncBody(this, nodeIds));

    public FSharp.Control.IAsyncEnumerable<int> GetShortestPathAsync(int sourceId, int targetId, FlowDetail flowDetail) =>
        AsyncSeqExtensions.asyncSeq.Delay<int>(
            new HttpWorkflows.GetShortestPathAsyncBody(this, sourceId, targetId, flowDetail));

    public FSharp.Control.IAsyncEnumerable<ProceduralGraphSearchResult>
    FindProceduralGraphAsync(
        int originNode,
        FlowDirection direction,
        [OptionalArgument] FSharpOption<int> limit
    ) =>
        AsyncSeqExtensions.asyncSeq.Delay<ProceduralGraphSearchResult>(
            new HttpWorkflows.FindProceduralGraphAsyncBody(this, originNode, direction, limit));

    public FSharpAsync<ContextFreeImmediateInsights>
    FindImmediateInsightsAsync([OptionalArgument] FSharpOption<int> objectNodeId) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<ContextFreeImmediateInsights>(
            new HttpWorkflows.FindImmediateInsightsAsyncBody(this, objectNodeId));

    internal void addServerInfoTags(Activity activity)
    {
        activity.addTag("server.root_uri", serverInfo.RootUri);
        activity.addTag("server.dataset_name", serverInfo.DatasetName);
    }

    internal FSharpAsync<System.IO.Stream> httpResponseStreamAsync(HttpResponseMessage responseMessage) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<System.IO.Stream>(
            new HttpWorkflows.HttpResponseStreamAsyncBody(responseMessage));

    internal FSharpAsync<System.IO.Stream> httpGetAsync(Uri requestUri) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<System.IO.Stream>(
            new HttpWorkflows.HttpGetAsyncBody(this, requestUri));

    internal FSharpAsync<System.IO.Stream> httpPostAsync(Uri requestUri, HttpContent content) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<System.IO.Stream>(
            new HttpWorkflows.HttpPostAsyncBody(this, requestUri, content));
}
