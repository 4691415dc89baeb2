/*
 * Yields one GraphNodePath and counts it in the shared counter. GraphNodePathCombiner creates one
 * inside Delay for each filtered path.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    [global::System.Serializable]
    internal sealed class GraphNodePathSingleton : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>>
    {
        /// <summary>
        /// Counter shared with GraphNodePathCombiner and ResultsPathCountRecorder for a single
        /// response.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<int> counter;

        /// <summary>
        /// The path to yield.
        /// </summary>
        public global::Vallavan.Graph.GraphNodePath result;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphNodePathSingleton(global::Microsoft.FSharp.Core.FSharpRef<int> counter, global::Vallavan.Graph.GraphNodePath result)
        {
            this.counter = counter;
            this.result = result;
        }

        public override global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // The increment happens when this delayed body runs, as the path is enumerated. For
            // three paths the cell goes 0, 1, 2, 3.
            this.counter.contents = this.counter.contents + 1;
            // singleton produces a one-element sequence containing the path.
            return global::FSharp.Control.AsyncSeq.singleton<global::Vallavan.Graph.GraphNodePath>(this.result);
        }
    }
}
