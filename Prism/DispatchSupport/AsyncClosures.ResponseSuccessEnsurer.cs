/*
 * Throws for a non-success graph-server response; GraphErrorBodyHandler runs it inside
 * GraphErrorGuard so the thrown exception can be replaced.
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
    /// Delayed, so the throw happens inside TryWith rather than while the async is built.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ResponseSuccessEnsurer : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<global::Microsoft.FSharp.Core.Unit>>
    {
        /// <summary>
        /// Response expected to carry a non-success code at this point.
        /// </summary>
        public global::System.Net.Http.HttpResponseMessage responseMessage;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ResponseSuccessEnsurer(global::System.Net.Http.HttpResponseMessage responseMessage)
        {
            this.responseMessage = responseMessage;
        }

        public override FSharpAsync<global::Microsoft.FSharp.Core.Unit>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // EnsureSuccessStatusCode throws HttpRequestException for codes outside 200 to 299;
            // that exception becomes the inner exception of GraphHttpClientException.
            _ = this.responseMessage.EnsureSuccessStatusCode();
            // Reached only when the status is a success code.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
    }
}
