/*
 * Entry body of an immediate-insights lookup. It opens a span named FindImmediateInsightsAsync and
 * runs InsightsTracer under it. That chain requests the insights resource, deserializes the raw
 * synopsis and propagated lists, and freezes them into a ContextFreeImmediateInsights.
 */
using System.Collections.Frozen;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Graph.Server.GraphServiceJsonParser;
using static System.Collections.Frozen.FrozenSet;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Delayed body, so the span opens only when the async starts.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FindImmediateInsightsAsyncBody : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>
    {
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// Optional object node. When present it adds an alObjectId filter to the request and is
        /// tagged on the span.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpOption<int> objectNodeId;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal FindImmediateInsightsAsyncBody(Vallavan.Graph.Server.GraphHttpClient client, global::Microsoft.FSharp.Core.FSharpOption<int> objectNodeId)
        {
            this.Client = client;
            this.objectNodeId = objectNodeId;
        }

        public override FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            global::Microsoft.FSharp.Control.FSharpAsyncBuilder obj = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;

            // The static constructor of AsyncClosures raises InitializationFlag to 3 right after
            // assigning GraphHttpClient.trace. A value below 3 means trace is still unset, so
            // FailStaticInit throws first.
            if (Vallavan.Graph.Server.GraphHttpClient.InitializationFlag < 3) global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            global::System.Diagnostics.Activity span = Vallavan.Graph.Server.GraphHttpClient.trace.Info("FindImmediateInsightsAsync");
            // Using disposes the span once the insights value is produced or the workflow fails.
            // Every step down to the freezing of the result runs inside it.
            return obj.Using<global::System.Diagnostics.Activity, global::Vallavan.Graph.ContextFreeImmediateInsights>(span, (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>)new InsightsTracer(this.Client, this.objectNodeId));
        }
    }
}
