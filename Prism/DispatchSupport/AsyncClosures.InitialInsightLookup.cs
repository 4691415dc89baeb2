/*
 * Looks up an initial insight by id; PropagatedInsightCollector maps each id of a propagated entry
 * through it.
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
    /// Created per propagated entry, over the dictionary filled from the synopsis.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InitialInsightLookup : global::Microsoft.FSharp.Core.FSharpFunc<int, ImmediateInsight>
    {
        public global::System.Collections.Generic.Dictionary<int, ImmediateInsight> initial;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InitialInsightLookup(global::System.Collections.Generic.Dictionary<int, ImmediateInsight> initial)
        {
            this.initial = initial;
        }

        public override ImmediateInsight
        Invoke(int idRef)
        {
            // The Dictionary indexer throws KeyNotFoundException when a propagated entry refers to
            // an id that no synopsis entry defined.
            return this.initial[idRef];
        }
    }
}
