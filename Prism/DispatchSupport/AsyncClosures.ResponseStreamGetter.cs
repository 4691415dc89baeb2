/*
 * Checks a graph-server response's status and then reads its content as a stream. For a
 * non-success code it reads the body and raises GraphHttpClientException through
 * GraphErrorBodyBinder and GraphErrorBodyHandler. Only when that check completes does
 * ResponseStreamReadAsync fetch the stream. HttpResponseStreamAsyncBody calls it with the
 * workflow's token.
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
using System.Net.Http;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoked by TokenStreamBinder with the token.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ResponseStreamGetter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Threading.CancellationToken, FSharpAsync<global::System.IO.Stream>>
    {
        /// <summary>
        /// Response to check and read.
        /// </summary>
        public global::System.Net.Http.HttpResponseMessage responseMessage;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ResponseStreamGetter(global::System.Net.Http.HttpResponseMessage responseMessage)
        {
            this.responseMessage = responseMessage;
        }

        public override FSharpAsync<global::System.IO.Stream>
        Invoke(global::System.Threading.CancellationToken cancellationToken)
        {
            FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation;
            // Codes 200 to 299 pass straight through to the stream read.
            if (this.responseMessage.IsSuccessStatusCode)
            {
                computation = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
            else
            {
                // Example: a 500 reply has its body read here; the exception raised next carries
                // that text as its message.
                FSharpAsync<string> computation1 = global::Microsoft.FSharp.Control.FSharpAsync.AwaitTask<string>(this.responseMessage.Content.ReadAsStringAsync(cancellationToken));
                FSharpFunc<string, FSharpAsync<Microsoft.FSharp.Core.Unit>> binder = new GraphErrorBodyHandler(this.responseMessage);
                // GraphErrorBodyBinder reads the body, then throws.
                computation = global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Microsoft.FSharp.Core.Unit>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Microsoft.FSharp.Core.Unit>, global::Microsoft.FSharp.Control.AsyncReturn>)new GraphErrorBodyBinder(computation1, binder));
            }

            // Delay stops the stream read from starting before the check has finished.
            FSharpAsync<global::System.IO.Stream> computation3 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::System.IO.Stream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<System.IO.Stream>>)new ResponseStreamReadAsync(this.responseMessage, cancellationToken));
            // Passthrough so the delayed read can follow the check.
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<global::System.IO.Stream>> part2 = new StreamPassthrough(computation3);

            // StreamContinuationBinder runs the check first; a thrown error skips the stream read.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::System.IO.Stream>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::System.IO.Stream>, global::Microsoft.FSharp.Control.AsyncReturn>)new StreamContinuationBinder(computation, part2));
        }
    }
}
