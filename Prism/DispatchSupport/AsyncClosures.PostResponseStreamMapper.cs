/*
 * Hands a POST response message to the graph client's httpResponseStreamAsync, which turns it into
 * a stream.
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
    [global::System.Serializable]
    internal sealed partial class PostResponseStreamMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Net.Http.HttpResponseMessage, FSharpAsync<global::System.IO.Stream>>
    {
        /// <summary>
        /// Client whose httpResponseStreamAsync is called.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public global::Vallavan.Graph.Server.GraphHttpClient @this;

        public override FSharpAsync<global::System.IO.Stream>
        Invoke(global::System.Net.Http.HttpResponseMessage responseMessage)
        {
            // All response handling, such as the status check and the stream read, happens in
            // httpResponseStreamAsync; this class only forwards the message.
            return this.@this.httpResponseStreamAsync(responseMessage);
        }
    }
}
