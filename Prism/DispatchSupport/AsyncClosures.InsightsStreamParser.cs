/*
 * Deserializes the insights reply stream into RawInitialInsights and continues with
 * RawInsightsHandler, which assembles the final result. It uses the client's shared serializer
 * options and the workflow's cancellation token. InsightsStreamBinder calls it with the response
 * stream.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Graph.Server.GraphServiceJsonParser;
using static System.Collections.Frozen.FrozenSet;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoked by Bind once the response stream is available.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InsightsStreamParser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.IO.Stream, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>
    {
        /// <summary>
        /// Passed to RawInsightsHandler for the count tags.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        /// <summary>
        /// Stops deserialization when cancelled.
        /// </summary>
        public global::System.Threading.CancellationToken cancellationToken;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InsightsStreamParser(global::System.Diagnostics.Activity span, global::System.Threading.CancellationToken cancellationToken)
        {
            this.span = span;
            this.cancellationToken = cancellationToken;
        }

        public override FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>
        Invoke(global::System.IO.Stream responseStream)
        {
            // InitializationFlag reaches 5 only after the static constructor of AsyncClosures has
            // assigned jsonSerializerOptions; below that, FailStaticInit throws before the options
            // are read.
            if (Vallavan.Graph.Server.GraphHttpClient.InitializationFlag < 5) global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            FSharpAsync<Vallavan.Graph.Server.RawInitialInsights> computation1;
            // Deserializes the whole body as one object, unlike the element-by-element streaming
            // used for paths and search results.
            System.Threading.Tasks.ValueTask<Vallavan.Graph.Server.RawInitialInsights> valueTask = global::System.Text.Json.JsonSerializer.DeserializeAsync<Vallavan.Graph.Server.RawInitialInsights>(responseStream, Vallavan.Graph.Server.GraphHttpClient.jsonSerializerOptions, this.cancellationToken);
            // AwaitTask accepts a Task, not a ValueTask. AsTask converts it, consuming the
            // ValueTask exactly once.
            System.Threading.Tasks.Task<Vallavan.Graph.Server.RawInitialInsights> task = valueTask.AsTask();
            computation1 = global::Microsoft.FSharp.Control.FSharpAsync.AwaitTask<Vallavan.Graph.Server.RawInitialInsights>(task);
            // Handler that receives the raw lists and the span.
            FSharpFunc<Vallavan.Graph.Server.RawInitialInsights, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> binder = new RawInsightsHandler(this.span);

            // RawInsightsBinder awaits the deserialized value, then hands it to the handler.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.ContextFreeImmediateInsights>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.ContextFreeImmediateInsights>, global::Microsoft.FSharp.Control.AsyncReturn>)new RawInsightsBinder(computation1, binder));
        }
    }
}
