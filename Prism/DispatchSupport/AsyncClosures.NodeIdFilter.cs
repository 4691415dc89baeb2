/*
 * Predicate that tells whether a node id is in the requested set; GraphNodePathDeserializer passes
 * one to parseGraphNodePathsAsync.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Wraps the set from GraphNodePathsPoster, so the filter reflects the distinct requested ids.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NodeIdFilter : global::Microsoft.FSharp.Core.FSharpFunc<int, bool>
    {
        /// <summary>
        /// Set shared with the deserializer; read here, never changed.
        /// </summary>
        public global::System.Collections.Generic.HashSet<int> nodeIdSet;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NodeIdFilter(global::System.Collections.Generic.HashSet<int> nodeIdSet)
        {
            this.nodeIdSet = nodeIdSet;
        }

        public override bool
        Invoke(int item)
        {
            // Example: with the set {3, 5}, ids 3 and 5 give true and 7 gives false.
            return this.nodeIdSet.Contains(item);
        }
    }
}
