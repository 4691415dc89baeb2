/*
 * Turns a graph-server response message into its content stream, failing first when the status is
 * not a success. It reads the workflow's cancellation token and continues with
 * ResponseStreamGetter, which does the status check and the stream read.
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

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Delayed so the token is read when the async starts.
    /// </summary>
    [global::System.Serializable]
    internal sealed class HttpResponseStreamAsyncBody : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<global::System.IO.Stream>>
    {
        /// <summary>
        /// Response to check and read.
        /// </summary>
        public global::System.Net.Http.HttpResponseMessage responseMessage;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal HttpResponseStreamAsyncBody(global::System.Net.Http.HttpResponseMessage responseMessage)
        {
            this.responseMessage = responseMessage;
        }

        public override FSharpAsync<global::System.IO.Stream>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // Token of the running workflow, later used to read both the error body and the
            // stream.
            FSharpAsync<global::System.Threading.CancellationToken> computation = global::Microsoft.FSharp.Control.FSharpAsync.CancellationToken;
            // Receives the token together with the response.
            FSharpFunc<global::System.Threading.CancellationToken, FSharpAsync<global::System.IO.Stream>> binder = new ResponseStreamGetter(this.responseMessage);
            // TokenStreamBinder reads the token, then runs ResponseStreamGetter with it.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::System.IO.Stream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::System.IO.Stream>, global::Microsoft.FSharp.Control.AsyncReturn>)new TokenStreamBinder(computation, binder));
        }
    }
}
