/*
 * Performs the GET for a URI with a given cancellation token and continues with
 * ResponseStreamMapper, which hands the response message to the client's httpResponseStreamAsync.
 * HttpGetBinder calls it once the token is known.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using static Vallavan.Basis.IoPath;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Basis.PrismActivitySources;
using static Vallavan.Graph.RdfNamespaces;
using static Vallavan.Graph.Server.GraphServiceJsonParser;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    [global::System.Serializable]
    internal sealed partial class HttpGetStream : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Threading.CancellationToken, FSharpAsync<global::System.IO.Stream>>
    {
        /// <summary>
        /// Client whose httpClient issues the request.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public global::Vallavan.Graph.Server.GraphHttpClient @this;

        /// <summary>
        /// Address requested.
        /// </summary>
        public global::System.Uri requestUri;

        public override FSharpAsync<global::System.IO.Stream>
        Invoke(global::System.Threading.CancellationToken cancellationToken)
        {
            // GetAsync without a completion option reads the whole response content before the
            // message is returned. The token cancels both the send and that read.
            FSharpAsync<global::System.Net.Http.HttpResponseMessage> computation = global::Microsoft.FSharp.Control.FSharpAsync.AwaitTask<global::System.Net.Http.HttpResponseMessage>(this.@this.httpClient.GetAsync(this.requestUri, cancellationToken));
            // Passes the response message on to httpResponseStreamAsync.
            FSharpFunc<global::System.Net.Http.HttpResponseMessage, FSharpAsync<global::System.IO.Stream>> binder = new ResponseStreamMapper(this.@this);

            // ResponseStreamBinderA awaits the response, then runs the mapper on it.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::System.IO.Stream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::System.IO.Stream>, global::Microsoft.FSharp.Control.AsyncReturn>)new ResponseStreamBinderA(computation, binder));
        }
    }
}
