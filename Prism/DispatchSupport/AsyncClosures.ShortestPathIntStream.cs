/*
 * Streams the JSON array of a shortest-path reply and yields each element as an Int32 node id, in
 * server order. ShortestPathRequest binds it to the GET's response stream.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime;
using System.Runtime.CompilerServices;
using FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoked by asyncSeq.Bind once the GET has returned a stream.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ShortestPathIntStream : global::Microsoft.FSharp.Core.FSharpFunc<global::System.IO.Stream, global::FSharp.Control.IAsyncEnumerable<int>>
    {
        /// <summary>
        /// Stops the streaming read when cancelled.
        /// </summary>
        public global::System.Threading.CancellationToken cancellationToken;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ShortestPathIntStream(global::System.Threading.CancellationToken cancellationToken)
        {
            this.cancellationToken = cancellationToken;
        }

        public override global::FSharp.Control.IAsyncEnumerable<int>
        Invoke(global::System.IO.Stream responseStream)
        {
            // Shared stateless mapper from JSON element to a one-item sequence.
            JsonIntSingleton mapper = JsonIntSingleton.JsonIntSingletonInstance;
            // InitializationFlag reaches 5 only after the static constructor has assigned
            // jsonSerializerOptions; below that, FailStaticInit throws.
            if (Vallavan.Graph.Server.GraphHttpClient.InitializationFlag < 5) global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();

            // Example: the body [4, 9, 12] yields 4, 9, 12; [] yields an empty sequence. A
            // non-integer element fails the sequence at that element.
            return global::FSharp.Control.AsyncSeq.collect<global::System.Text.Json.JsonElement, int>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.JsonElement, global::FSharp.Control.IAsyncEnumerable<int>>)mapper, global::FSharp.Control.AsyncSeqInterop.ofAsyncEnum<global::System.Text.Json.JsonElement>(global::System.Text.Json.JsonSerializer.DeserializeAsyncEnumerable<global::System.Text.Json.JsonElement>(responseStream, Vallavan.Graph.Server.GraphHttpClient.jsonSerializerOptions, this.cancellationToken)));
        }
    }
}
