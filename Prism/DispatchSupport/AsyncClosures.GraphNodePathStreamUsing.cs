/*
 * Makes sure the response stream of a single-node path request is disposed once parsing finishes,
 * then hands the stream to GraphNodePathStreamParser. GraphNodePathStreamBinder calls it with the
 * stream returned by the GET.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;
using Vallavan.Basis;
using static Vallavan.Basis.IoPath;
using static Vallavan.Basis.OpenTelemetryExtensions;
using static Vallavan.Basis.PrismActivitySources;
using static Vallavan.Graph.RdfNamespaces;
using static Vallavan.Graph.Server.GraphServiceJsonParser;
using PredicateWithin_ = System.Func<int, bool>;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Invoked by Bind with the response stream.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GraphNodePathStreamUsing : global::Microsoft.FSharp.Core.FSharpFunc<global::System.IO.Stream, FSharpAsync<Vallavan.Graph.GraphNodePath>>
    {
        /// <summary>
        /// Forwarded to the parser unchanged.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<int, bool> isFlowNode;

        /// <summary>
        /// Forwarded so the JSON parse honours cancellation.
        /// </summary>
        public global::System.Threading.CancellationToken cancellationToken;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphNodePathStreamUsing(global::Microsoft.FSharp.Core.FSharpFunc<int, bool> isFlowNode, global::System.Threading.CancellationToken cancellationToken)
        {
            this.isFlowNode = isFlowNode;
            this.cancellationToken = cancellationToken;
        }

        public override FSharpAsync<Vallavan.Graph.GraphNodePath>
        Invoke(global::System.IO.Stream responseStream)
        {
            // Using disposes responseStream after the parser's async completes or fails, so the
            // stream is released even when the JSON is invalid.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Using<global::System.IO.Stream, global::Vallavan.Graph.GraphNodePath>(responseStream, (global::Microsoft.FSharp.Core.FSharpFunc<global::System.IO.Stream, FSharpAsync<Vallavan.Graph.GraphNodePath>>)new GraphNodePathStreamParser(this.isFlowNode, this.cancellationToken));
        }
    }
}
