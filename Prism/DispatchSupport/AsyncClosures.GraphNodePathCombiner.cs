/*
 * Per-result step of the multi-node path stream. It optionally logs that a path was produced, then
 * yields that path once while counting it. GraphNodePathDeserializer applies it through
 * AsyncSeq.collect to every filtered path and shares the counter with ResultsPathCountRecorder.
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
    /// collect calls Invoke once per incoming path and splices the returned sequence into the
    /// output.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GraphNodePathCombiner : global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Graph.GraphNodePath, global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>>
    {
        /// <summary>
        /// Provides the Logger checked before each verbose message.
        /// </summary>
        public Vallavan.Graph.Server.GraphHttpClient Client;

        /// <summary>
        /// Counter shared with ResultsPathCountRecorder for one response; incremented once per path
        /// that is yielded.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<int> counter;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphNodePathCombiner(Vallavan.Graph.Server.GraphHttpClient client, global::Microsoft.FSharp.Core.FSharpRef<int> counter)
        {
            this.Client = client;
            this.counter = counter;
        }

        public override global::FSharp.Control.IAsyncEnumerable<global::Vallavan.Graph.GraphNodePath>
        Invoke(global::Vallavan.Graph.GraphNodePath result)
        {
            global::FSharp.Control.AsyncSeq.AsyncSeqBuilder obj = global::FSharp.Control.AsyncSeqExtensions.asyncSeq;
            global::FSharp.Control.IAsyncEnumerable<Vallavan.Graph.GraphNodePath> obj2;
            // IsEnabled is checked first so the log call is skipped when verbose logging is off.
            // Either way the prefix sequence is empty, so logging never adds results.
            if (this.Client.Logger.IsEnabled(LogEventLevel.Verbose))
            {
                this.Client.Logger.Verbose<string>("{Descriptor:l} produced result", "GraphHttpClient");
                obj2 = global::FSharp.Control.AsyncSeq.empty<Vallavan.Graph.GraphNodePath>();
            }
            else obj2 = global::FSharp.Control.AsyncSeq.empty<Vallavan.Graph.GraphNodePath>();

            // The increment sits inside Delay, in GraphNodePathSingleton, so it happens only as
            // the consumer reaches this path. A consumer that stops early leaves later paths
            // uncounted.
            return obj.Combine<global::Vallavan.Graph.GraphNodePath>(obj2, global::FSharp.Control.AsyncSeqExtensions.asyncSeq.Delay<global::Vallavan.Graph.GraphNodePath>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::FSharp.Control.IAsyncEnumerable<Vallavan.Graph.GraphNodePath>>)new GraphNodePathSingleton(this.counter, result)));
        }
    }
}
