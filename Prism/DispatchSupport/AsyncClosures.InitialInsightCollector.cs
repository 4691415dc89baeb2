/*
 * Records each initial insight from the synopsis list. It adds the insight's node to the node set
 * and stores the insight under its id, with the kind string deciding which insight case is
 * created. InitialInsightsSetup runs it for every synopsis entry before any propagated insight is
 * looked up, because PropagatedInsightCollector reads the dictionary this class fills.
 */
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Graph;
using Vallavan.Graph.Server;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Used as the body of a For loop over rawInsights.synopsis, once per entry in order.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InitialInsightCollector : global::Microsoft.FSharp.Core.FSharpFunc<RawInitialInsight, FSharpAsync<global::Microsoft.FSharp.Core.Unit>>
    {
        /// <summary>
        /// Node ids seen across synopsis and propagated entries. HashSet.Add ignores repeats.
        /// </summary>
        public global::System.Collections.Generic.HashSet<int> nodeIds;

        /// <summary>
        /// Insight id to insight. Later lookups by id depend on every referenced id being present
        /// here.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<int, ImmediateInsight> initial;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InitialInsightCollector(global::System.Collections.Generic.HashSet<int> nodeIds, global::System.Collections.Generic.Dictionary<int, ImmediateInsight> initial)
        {
            this.nodeIds = nodeIds;
            this.initial = initial;
        }

        public override FSharpAsync<global::Microsoft.FSharp.Core.Unit>
        Invoke(RawInitialInsight raw)
        {
            // The node is added before the kind is checked, so even an entry with an unknown kind
            // has already put its node in the set when the exception is thrown.
            this.nodeIds.Add(raw.nodeId);
            string a = raw.kind;
            // Kinds compare ordinally and ignore case, so "rimd", "RIMD" and "Rimd" all match the
            // second branch.
            if (string.Equals("EventPublisher", a, global::System.StringComparison.OrdinalIgnoreCase))
            {
                // Assignment by indexer: a later entry with the same id overwrites the earlier one
                // instead of failing.
                this.initial[raw.id] = ImmediateInsight.NewEventPublisher(raw.nodeId);
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }

            if (string.Equals("RIMD", a, global::System.StringComparison.OrdinalIgnoreCase))
            {
                this.initial[raw.id] = ImmediateInsight.NewRimd(raw.nodeId);
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }

            if (string.Equals("UserAction", a, global::System.StringComparison.OrdinalIgnoreCase))
            {
                this.initial[raw.id] = ImmediateInsight.NewUserAction(raw.nodeId);
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }

            // Any other kind ends the whole lookup. Example: kind "Webhook" throws with the
            // message "Unknown kind of insight: Webhook".
            string exMessage = "Unknown kind of insight: " + a;
            throw new System.Exception(exMessage);
        }
    }
}
