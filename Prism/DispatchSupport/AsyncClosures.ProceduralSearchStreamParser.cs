/*
 * Streams the explore reply as JSON array elements and turns each into zero or one
 * ProceduralGraphSearchResult through ProceduralSearchResultParser. ExploreRequest binds it to the
 * response stream of its GET.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;
using Vallavan.Graph;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoked by asyncSeq.Bind once the GET has returned a stream.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProceduralSearchStreamParser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.IO.Stream, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.ProceduralGraphSearchResult>>
    {
        /// <summary>
        /// Passed to the element parser for unknown-shape events.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        /// <summary>
        /// Stops the streaming read when cancelled.
        /// </summary>
        public global::System.Threading.CancellationToken cancellationToken;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ProceduralSearchStreamParser(global::System.Diagnostics.Activity span, global::System.Threading.CancellationToken cancellationToken)
        {
            this.span = span;
            this.cancellationToken = cancellationToken;
        }

        public override global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.ProceduralGraphSearchResult>
        Invoke(global::System.IO.Stream responseStream)
        {
            // One parser per response, bound to this call's span.
            ProceduralSearchResultParser parser = new ProceduralSearchResultParser(this.span);
            // InitializationFlag reaches 5 only after the static constructor has assigned
            // jsonSerializerOptions; below 5, FailStaticInit throws first.
            if (Vallavan.Graph.Server.GraphHttpClient.InitializationFlag < 5) global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();

            // Elements are read and parsed one at a time as the sequence is enumerated. A body
            // that is not a JSON array fails when reading starts.
            return global::FSharp.Control.AsyncSeq.collect<global::System.Text.Json.JsonElement, global::Vallavan.Graph.ProceduralGraphSearchResult>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.JsonElement, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.ProceduralGraphSearchResult>>)parser, global::FSharp.Control.AsyncSeqInterop.ofAsyncEnum<global::System.Text.Json.JsonElement>(global::System.Text.Json.JsonSerializer.DeserializeAsyncEnumerable<global::System.Text.Json.JsonElement>(responseStream, Vallavan.Graph.Server.GraphHttpClient.jsonSerializerOptions, this.cancellationToken)));
        }
    }
}
