/*
 * Exception handler for SparqlErrorGuard. It records the caught exception on the span and rethrows
 * it wrapped in SparqlHttpClientException, with the response body as the message.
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
    /// Holds the span and the body text, which the caught exception itself does not carry.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SparqlErrorHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Microsoft.FSharp.Core.FSharpOption<FSharpAsync<Microsoft.FSharp.Core.Unit>>>
    {
        /// <summary>
        /// Span passed to FailSparqlRequest.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        /// <summary>
        /// Text of the failed response.
        /// </summary>
        public string responseMessageString;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SparqlErrorHandler(global::System.Diagnostics.Activity span, string responseMessageString)
        {
            this.span = span;
            this.responseMessageString = responseMessageString;
        }

        public override global::Microsoft.FSharp.Core.FSharpOption<FSharpAsync<Microsoft.FSharp.Core.Unit>>
        Invoke(global::System.Exception x)
        {
            // FailSparqlRequest always throws, so Some is never actually returned. The workflow
            // fails with SparqlHttpClientException whose inner exception is x.
            return global::Microsoft.FSharp.Core.FSharpOption<FSharpAsync<Microsoft.FSharp.Core.Unit>>.Some(AsyncClosures.FailSparqlRequest(span, responseMessageString, x));
        }
    }
}
