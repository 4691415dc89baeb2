/*
 * Performs the POST of given content to a URI with a cancellation token, and continues with
 * PostResponseStreamMapper, which hands the response to the client's httpResponseStreamAsync.
 * HttpPostBinder calls it once the token is known.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.Json;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using static Vallavan.Basis.IoPath;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Basis.PrismActivitySources;
using static Vallavan.Graph.RdfNamespaces;
using static Vallavan.Graph.Server.GraphServiceJsonParser;
using System.Net.Http;
using System.IO;
using System.Threading;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    [global::System.Serializable]
    internal sealed partial class HttpPostStream : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Threading.CancellationToken, FSharpAsync<global::System.IO.Stream>>
    {
        /// <summary>
        /// Client whose httpClient issues the request.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public global::Vallavan.Graph.Server.GraphHttpClient @this;

        /// <summary>
        /// Target address.
        /// </summary>
        public global::System.Uri requestUri;

        /// <summary>
        /// Body sent with the request.
        /// </summary>
        public global::System.Net.Http.HttpContent content;

        public override FSharpAsync<global::System.IO.Stream>
        Invoke(global::System.Threading.CancellationToken cancellationToken)
        {
            // PostAsync without a completion option returns only after the response content has
            // been read. The token cancels both sending and reading.
            FSharpAsync<global::System.Net.Http.HttpResponseMessage> computation = global::Microsoft.FSharp.Control.FSharpAsync.AwaitTask<global::System.Net.Http.HttpResponseMessage>(this.@this.httpClient.PostAsync(this.requestUri, this.content, cancellationToken));
            // Hands the response message to httpResponseStreamAsync.
            FSharpFunc<global::System.Net.Http.HttpResponseMessage, FSharpAsync<global::System.IO.Stream>> binder = new PostResponseStreamMapper(this.@this);

            // PostResponseBinder awaits the response, then runs the mapper.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::System.IO.Stream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::System.IO.Stream>, global::Microsoft.FSharp.Control.AsyncReturn>)new PostResponseBinder(computation, binder));
        }
    }
}
