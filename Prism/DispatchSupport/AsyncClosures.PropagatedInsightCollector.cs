/*
 * Records one propagated insight entry. It adds the entry's node to the node set and stores, under
 * that node, the frozen set of initial insights its ids refer to. InsightsSetup runs it for every
 * syntheticRimds entry after the synopsis has filled the initial dictionary.
 */
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Graph;
using Vallavan.Graph.Server;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Body of the For loop over rawInsights.syntheticRimds.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PropagatedInsightCollector : global::Microsoft.FSharp.Core.FSharpFunc<RawPropagatedInsight, FSharpAsync<global::Microsoft.FSharp.Core.Unit>>
    {
        /// <summary>
        /// Shared node set; a node already added from the synopsis is ignored by Add.
        /// </summary>
        public global::System.Collections.Generic.HashSet<int> nodeIds;

        /// <summary>
        /// Initial insights by id, only read here.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<int, ImmediateInsight> initial;

        /// <summary>
        /// Node id to the insights reaching it; filled here and frozen later by InsightsBuilder.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<int, global::System.Collections.Frozen.FrozenSet<ImmediateInsight>> propagated;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PropagatedInsightCollector(global::System.Collections.Generic.HashSet<int> nodeIds, global::System.Collections.Generic.Dictionary<int, ImmediateInsight> initial, global::System.Collections.Generic.Dictionary<int, global::System.Collections.Frozen.FrozenSet<ImmediateInsight>> propagated)
        {
            this.nodeIds = nodeIds;
            this.initial = initial;
            this.propagated = propagated;
        }

        public override FSharpAsync<global::Microsoft.FSharp.Core.Unit>
        Invoke(RawPropagatedInsight raw)
        {
            this.nodeIds.Add(raw.nodeId);
            int nodeId = raw.nodeId;
            int[] insightIds = raw.insightIds;
            // ToFrozenSet enumerates the mapped ids at once, so every lookup happens here and an
            // unknown id fails this step. Equal insights collapse: ids [10, 10] give a one-element
            // set. A node that appears twice keeps only its last entry.
            this.propagated[nodeId] = global::System.Collections.Frozen.FrozenSet.ToFrozenSet<ImmediateInsight>(global::Microsoft.FSharp.Collections.SeqModule.Map<int, ImmediateInsight>((global::Microsoft.FSharp.Core.FSharpFunc<int, ImmediateInsight>)new InitialInsightLookup(this.initial), (global::System.Collections.Generic.IEnumerable<int>)insightIds));
            // Zero lets the For loop continue with the next entry.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
    }
}
