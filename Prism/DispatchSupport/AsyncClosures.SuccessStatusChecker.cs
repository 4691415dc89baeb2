/*
 * Throws for a non-success SPARQL response. ErrorBodyHandler runs it inside SparqlErrorGuard so
 * the exception can be recorded and replaced.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.Json;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;
using Vallavan.Basis;
using static Vallavan.Basis.IoPath;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Basis.PrismActivitySources;
using static Vallavan.Graph.RdfNamespaces;
using static Vallavan.Graph.Server.GraphServiceJsonParser;
using PredicateWithin_ = System.Func<int, bool>;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Delayed, so the throw happens inside TryWith rather than while the async is built.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SuccessStatusChecker : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Microsoft.FSharp.Core.Unit>>
    {
        /// <summary>
        /// Response that reaches here only with a non-success code.
        /// </summary>
        public global::System.Net.Http.HttpResponseMessage responseMessage;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SuccessStatusChecker(global::System.Net.Http.HttpResponseMessage responseMessage)
        {
            this.responseMessage = responseMessage;
        }

        public override FSharpAsync<Microsoft.FSharp.Core.Unit>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // EnsureSuccessStatusCode throws HttpRequestException for codes outside 200 to 299;
            // that exception becomes the inner exception of SparqlHttpClientException.
            _ = this.responseMessage.EnsureSuccessStatusCode();
            // Reached only when the status is a success code.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
    }
}
