/*
 * Tags the FindImmediateInsightsAsync span with the object node when one is given, then runs
 * InsightsTracerSetup, which tags server info and starts the request. InsightsExecutionBinder
 * makes the setup run after the tagging step.
 */
using System.Collections.Frozen;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using Vallavan.Basis;
using static Vallavan.Basis.IoPath;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Basis.PrismActivitySources;
using static Vallavan.Graph.RdfNamespaces;
using static Vallavan.Graph.Server.GraphServiceJsonParser;
using static System.Collections.Frozen.FrozenSet;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoked by DefaultAsyncBuilder.Using with the span it will dispose at the end.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InsightsTracer : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Diagnostics.Activity, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>
    {
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// Optional object node, forwarded to the request unchanged.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpOption<int> objectNodeId;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InsightsTracer(Vallavan.Graph.Server.GraphHttpClient client, global::Microsoft.FSharp.Core.FSharpOption<int> objectNodeId)
        {
            this.Client = client;
            this.objectNodeId = objectNodeId;
        }

        public override FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>
        Invoke(global::System.Diagnostics.Activity span)
        {
            FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation;
            // Only Some gets a tag; None leaves object.node_id off the span. Both branches then
            // continue with an empty unit step.
            if (this.objectNodeId != null)
            {
                int objectNodeId_1 = this.objectNodeId.Value;
                OpenTelemetryExtensions.SetSpanTag(span, "object.node_id", objectNodeId_1);
                computation = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
            else computation = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();

            // Delay defers the server-info tags and the request until the binder below starts it.
            FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights> computation2 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Vallavan.Graph.ContextFreeImmediateInsights>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>)new InsightsTracerSetup(this.Client, this.objectNodeId, span));
            // Passthrough so the delayed setup can follow the unit step.
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> part2 = new InsightsExecutionPassthrough(computation2);
            // InsightsExecutionBinder runs the unit step, then the setup.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.ContextFreeImmediateInsights>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.ContextFreeImmediateInsights>, global::Microsoft.FSharp.Control.AsyncReturn>)new InsightsExecutionBinder(computation, part2));
        }
    }
}
