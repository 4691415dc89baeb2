/*
 * Exception handler for GraphErrorGuard. It wraps the caught exception in
 * GraphHttpClientException, with the response body as the message.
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
    /// Capturing the body text lets the handler build a useful message from an exception that does
    /// not contain it.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GraphErrorHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Microsoft.FSharp.Core.FSharpOption<FSharpAsync<global::Microsoft.FSharp.Core.Unit>>>
    {
        /// <summary>
        /// Text read from the failed response.
        /// </summary>
        public string responseMessageString;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphErrorHandler(string responseMessageString)
        {
            this.responseMessageString = responseMessageString;
        }

        public override global::Microsoft.FSharp.Core.FSharpOption<FSharpAsync<global::Microsoft.FSharp.Core.Unit>>
        Invoke(global::System.Exception x)
        {
            // FailGraphRequest never returns; it always throws. Some is therefore never produced,
            // and the workflow fails with GraphHttpClientException whose inner exception is x.
            return global::Microsoft.FSharp.Core.FSharpOption<FSharpAsync<global::Microsoft.FSharp.Core.Unit>>.Some(AsyncClosures.FailGraphRequest(this.responseMessageString, x));
        }
    }
}
