/*
 * Final step of an insights lookup. It freezes the collected node set and the propagated-insight
 * dictionary, tags their sizes on the span, and completes with a ContextFreeImmediateInsights
 * built from them. InsightsSetup runs it through InsightsBinder once every propagated entry has
 * been collected.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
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
    /// Delayed, so it freezes whatever the collectors left at the moment it runs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InsightsBuilder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>>
    {
        public global::System.Diagnostics.Activity span;

        /// <summary>
        /// All node ids from synopsis and propagated entries.
        /// </summary>
        public global::System.Collections.Generic.HashSet<int> nodeIds;

        /// <summary>
        /// Node id to the set of insights that reach it.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<int, global::System.Collections.Frozen.FrozenSet<Vallavan.Graph.ImmediateInsight>> propagated;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InsightsBuilder(global::System.Diagnostics.Activity span, global::System.Collections.Generic.HashSet<int> nodeIds, global::System.Collections.Generic.Dictionary<int, global::System.Collections.Frozen.FrozenSet<Vallavan.Graph.ImmediateInsight>> propagated)
        {
            this.span = span;
            this.nodeIds = nodeIds;
            this.propagated = propagated;
        }

        public override FSharpAsync<Vallavan.Graph.ContextFreeImmediateInsights>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // Freezing copies the entries, so the result does not change if the mutable dictionary
            // is touched afterwards. A null comparer means the default one for int.
            global::System.Collections.Frozen.FrozenDictionary<int, global::System.Collections.Frozen.FrozenSet<Vallavan.Graph.ImmediateInsight>> frozenDictionary = global::System.Collections.Frozen.FrozenDictionary.ToFrozenDictionary<int, global::System.Collections.Frozen.FrozenSet<Vallavan.Graph.ImmediateInsight>>((global::System.Collections.Generic.IEnumerable<global::System.Collections.Generic.KeyValuePair<int, global::System.Collections.Frozen.FrozenSet<Vallavan.Graph.ImmediateInsight>>>)this.propagated, (global::System.Collections.Generic.IEqualityComparer<int>)null);
            // Same copy-on-freeze for the node set.
            global::System.Collections.Frozen.FrozenSet<int> frozenSet = global::System.Collections.Frozen.FrozenSet.ToFrozenSet<int>((global::System.Collections.Generic.IEnumerable<int>)this.nodeIds, (global::System.Collections.Generic.IEqualityComparer<int>)null);
            // Example: synopsis on nodes 1 and 2 and propagated entries on nodes 3 and 1 give
            // total_node_count = 3 and procedural_node_count = 2.
            OpenTelemetryExtensions.SetSpanTag(this.span, "total_node_count", frozenSet.Count);
            OpenTelemetryExtensions.SetSpanTag(this.span, "procedural_node_count", frozenDictionary.Count);

            // The frozen dictionary holds only nodes that had propagated entries; the frozen set
            // holds every node seen.
            global::Vallavan.Graph.ContextFreeImmediateInsights result = new global::Vallavan.Graph.ContextFreeImmediateInsights(frozenDictionary, frozenSet);
            // InsightsReturn completes the async with this value.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.ContextFreeImmediateInsights>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.ContextFreeImmediateInsights>, global::Microsoft.FSharp.Control.AsyncReturn>)new InsightsReturn(result));
        }
    }
}
