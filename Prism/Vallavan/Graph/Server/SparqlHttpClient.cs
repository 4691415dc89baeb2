using System;
using System.Net.Http;
using Serilog;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Workspace;
using DispatchSupport;

using HttpWorkflows = DispatchSupport.AsyncClosures;

namespace Vallavan.Graph.Server;

public sealed partial class SparqlHttpClient : IDisposable
{
    internal readonly Uri serverQueryUri;
    internal readonly HttpClient http;

#if STATIC_INITIALISER_OF_CLASS // the static fields are initialised by AsyncClosures (DispatchSupport/AsyncClosures.cs)
    static SparqlHttpClient()
    {
        trace = new Basis.Trace<SparqlHttpClient>("Graph.Server");
    }
#endif

    internal static Basis.Trace<SparqlHttpClient> trace;

    public FSharpAsync<SparqlResultsStream> ExecuteQueryAsync(string query, FSharpSet<SparqlResultsFormat> accepts) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<SparqlResultsStream>(
            new HttpWorkflows.ExecuteQueryAsyncBody(this, query, accepts));
}
