/*
 * Writes the number of paths yielded from one multi-node path reply to the span, as the last step
 * of the sequence; it adds no results of its own.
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
using Vallavan.Basis;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// GraphNodePathDeserializer delays it behind every filtered path, so it runs only after the
    /// path sequence is exhausted.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ResultsPathCountRecorder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>>
    {
        /// <summary>
        /// Span of the GetNodePathsAsync call.
        /// </summary>
        public global::System.Diagnostics.Activity span;

        /// <summary>
        /// Counter incremented once per yielded path by GraphNodePathSingleton.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<int> counter;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ResultsPathCountRecorder(global::System.Diagnostics.Activity span, global::Microsoft.FSharp.Core.FSharpRef<int> counter)
        {
            this.span = span;
            this.counter = counter;
        }

        public override global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>
        Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // Reads the final count. Example: two paths yielded give results.path.count = 2; a
            // reply with no accepted paths gives 0.
            OpenTelemetryExtensions.SetSpanTag(this.span, "results.path.count", this.counter.contents);
            // Empty, so the recorder adds nothing to the output.
            return global::FSharp.Control.AsyncSeq.empty<Vallavan.Graph.GraphNodePath>();
        }
    }
}
