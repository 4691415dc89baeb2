/*
 * Second assembly step for an insights reply. It creates the propagated dictionary and fills it
 * from syntheticRimds through PropagatedInsightCollector, resolving ids against the initial
 * insights, then runs InsightsBuilder to freeze everything. InsightsBinder keeps that order.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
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
using static System.Collections.Frozen.FrozenSet;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Delayed by InitialInsightsSetup, so it starts only after the synopsis loop has filled
    /// initial.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InsightsSetup : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>
    {
        /// <summary>
        /// Span passed on to InsightsBuilder for the final count tags.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        /// <summary>
        /// Reply whose syntheticRimds are iterated here.
        /// </summary>
        public Vallavan.Graph.Server.RawInitialInsights rawInsights;

        /// <summary>
        /// Node set also filled from the synopsis; this step adds the propagated nodes.
        /// </summary>
        public global::System.Collections.Generic.HashSet<int> nodeIds;

        /// <summary>
        /// Filled and no longer changed by the time this step runs; only read here.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<int, Vallavan.Graph.ImmediateInsight> initial;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InsightsSetup(global::System.Diagnostics.Activity span, Vallavan.Graph.Server.RawInitialInsights rawInsights, global::System.Collections.Generic.HashSet<int> nodeIds, global::System.Collections.Generic.Dictionary<int, Vallavan.Graph.ImmediateInsight> initial)
        {
            this.span = span;
            this.rawInsights = rawInsights;
            this.nodeIds = nodeIds;
            this.initial = initial;
        }

        public override FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // Node id to the frozen set of insights that reach it; one entry per distinct node in
            // syntheticRimds.
            global::System.Collections.Generic.Dictionary<int, global::System.Collections.Frozen.FrozenSet<Vallavan.Graph.ImmediateInsight>> propagated = new global::System.Collections.Generic.Dictionary<int, global::System.Collections.Frozen.FrozenSet<Vallavan.Graph.ImmediateInsight>>();
            // For runs the collector for each propagated entry in order. A missing insight id
            // fails the loop with KeyNotFoundException.
            FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.For<Vallavan.Graph.Server.RawPropagatedInsight>((global::System.Collections.Generic.IEnumerable<Vallavan.Graph.Server.RawPropagatedInsight>)this.rawInsights.syntheticRimds, (global::Microsoft.FSharp.Core.FSharpFunc<Vallavan.Graph.Server.RawPropagatedInsight, FSharpAsync<Microsoft.FSharp.Core.Unit>>)new PropagatedInsightCollector(this.nodeIds, this.initial, propagated));

            // Delay stops InsightsBuilder from freezing before the loop above completes.
            FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights> computation2 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Vallavan.Graph.ContextFreeImmediateInsights>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>)new InsightsBuilder(this.span, this.nodeIds, propagated));
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> part2 = new InsightsPassthrough(computation2);
            // InsightsBinder runs the loop, then the freeze.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.ContextFreeImmediateInsights>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.ContextFreeImmediateInsights>, global::Microsoft.FSharp.Control.AsyncReturn>)new InsightsBinder(computation1, part2));
        }
    }
}
