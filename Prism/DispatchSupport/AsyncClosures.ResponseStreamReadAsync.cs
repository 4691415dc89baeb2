/*
 * Reads a response's content as a stream, cancellable by the given token. ResponseStreamGetter
 * delays it until the status check has passed.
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
    /// <summary>
    /// Delayed; the read starts when this async runs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ResponseStreamReadAsync : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<global::System.IO.Stream>>
    {
        /// <summary>
        /// Response whose content is read.
        /// </summary>
        public global::System.Net.Http.HttpResponseMessage responseMessage;

        /// <summary>
        /// Cancels the stream read.
        /// </summary>
        public global::System.Threading.CancellationToken cancellationToken;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ResponseStreamReadAsync(global::System.Net.Http.HttpResponseMessage responseMessage, global::System.Threading.CancellationToken cancellationToken)
        {
            this.responseMessage = responseMessage;
            this.cancellationToken = cancellationToken;
        }

        public override FSharpAsync<global::System.IO.Stream>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // ReadAsStreamAsync returns a stream over the content; ownership of that stream passes
            // to the caller of the resulting async.
            return global::Microsoft.FSharp.Control.FSharpAsync.AwaitTask<global::System.IO.Stream>(this.responseMessage.Content.ReadAsStreamAsync(this.cancellationToken));
        }
    }
}
