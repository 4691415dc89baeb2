/*
 * First assembly step for a deserialized insights reply. It tags the span with the sizes of both
 * raw lists, then creates the shared node set and insight dictionary. It fills them from the
 * synopsis through InitialInsightCollector and only afterwards runs InsightsSetup for the
 * propagated entries. InsightsSequencer enforces that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.Json;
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
    /// Delayed by RawInsightsHandler, so the tags and collections are created when the async runs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InitialInsightsSetup : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>
    {
        /// <summary>
        /// Span of the FindImmediateInsightsAsync call.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        /// <summary>
        /// Deserialized reply holding the synopsis and syntheticRimds arrays.
        /// </summary>
        public Vallavan.Graph.Server.RawInitialInsights rawInsights;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InitialInsightsSetup(global::System.Diagnostics.Activity span, Vallavan.Graph.Server.RawInitialInsights rawInsights)
        {
            this.span = span;
            this.rawInsights = rawInsights;
        }

        public override FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // Raw counts before any deduplication. Example: three synopsis entries and two
            // propagated entries give initial_insights = 3 and propagated_insights = 2.
            OpenTelemetryExtensions.SetSpanTag(this.span, "initial_insights", this.rawInsights.synopsis.Length);
            OpenTelemetryExtensions.SetSpanTag(this.span, "propagated_insights", this.rawInsights.syntheticRimds.Length);

            // Shared with InitialInsightCollector, PropagatedInsightCollector and InsightsBuilder;
            // together they fill it and then freeze it.
            global::System.Collections.Generic.HashSet<int> nodeIds = new global::System.Collections.Generic.HashSet<int>();
            // Insight id to insight, filled only from the synopsis.
            global::System.Collections.Generic.Dictionary<int, Vallavan.Graph.ImmediateInsight> initial = new global::System.Collections.Generic.Dictionary<int, Vallavan.Graph.ImmediateInsight>();

            // For runs the collector for each synopsis entry in order; an unknown kind fails the
            // loop with its exception.
            FSharpAsync<global::Microsoft.FSharp.Core.Unit> computation1 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.For<Vallavan.Graph.Server.RawInitialInsight>((global::System.Collections.Generic.IEnumerable<Vallavan.Graph.Server.RawInitialInsight>)this.rawInsights.synopsis, (global::Microsoft.FSharp.Core.FSharpFunc<Vallavan.Graph.Server.RawInitialInsight, FSharpAsync<Microsoft.FSharp.Core.Unit>>)new InitialInsightCollector(nodeIds, initial));

            // Delay keeps InsightsSetup from reading the dictionary before the loop above has
            // filled it.
            FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights> computation2 = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Vallavan.Graph.ContextFreeImmediateInsights>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>)new InsightsSetup(this.span, this.rawInsights, nodeIds, initial));
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>> part2 = new InsightsDelayPassthrough(computation2);
            // InsightsSequencer finishes the synopsis loop before starting the propagated step;
            // running them in the other order would make id lookups fail.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.ContextFreeImmediateInsights>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.ContextFreeImmediateInsights>, global::Microsoft.FSharp.Control.AsyncReturn>)new InsightsSequencer(computation1, part2));
        }
    }
}
