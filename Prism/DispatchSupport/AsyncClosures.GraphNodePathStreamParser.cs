/*
 * Parses a single-node path response stream into one JSON document and continues with
 * GraphNodePathParser. GraphNodePathStreamUsing calls it with the stream it owns.
 * JsonDocumentBinder then waits for the parse to finish before building the path.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
    /// Invoked inside DefaultAsyncBuilder.Using, so the stream is disposed after the returned async
    /// completes.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GraphNodePathStreamParser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.IO.Stream, FSharpAsync<Vallavan.Graph.GraphNodePath>>
    {
        /// <summary>
        /// Predicate handed on to GraphNodePathParser.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<int, bool> isFlowNode;

        /// <summary>
        /// Passed to ParseAsync so reading the body can be cancelled.
        /// </summary>
        public global::System.Threading.CancellationToken cancellationToken;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal GraphNodePathStreamParser(global::Microsoft.FSharp.Core.FSharpFunc<int, bool> isFlowNode, global::System.Threading.CancellationToken cancellationToken)
        {
            this.isFlowNode = isFlowNode;
            this.cancellationToken = cancellationToken;
        }

        public override FSharpAsync<Vallavan.Graph.GraphNodePath>
        Invoke(global::System.IO.Stream responseStream)
        {
            // ParseAsync reads the whole stream before yielding a document, unlike the streaming
            // readers used for multi-result replies. Comments in the JSON are skipped; other
            // options stay at their defaults, so for example trailing commas still fail the parse.
            FSharpAsync<global::System.Text.Json.JsonDocument> computation = global::Microsoft.FSharp.Control.FSharpAsync.AwaitTask<global::System.Text.Json.JsonDocument>(global::System.Text.Json.JsonDocument.ParseAsync(responseStream, new global::System.Text.Json.JsonDocumentOptions()
                {
                    CommentHandling = global::System.Text.Json.JsonCommentHandling.Skip,
                }, this.cancellationToken));
            // A new parser per stream, carrying only the predicate.
            FSharpFunc<global::System.Text.Json.JsonDocument, FSharpAsync<Vallavan.Graph.GraphNodePath>> binder = new GraphNodePathParser(this.isFlowNode);
            // JsonDocumentBinder waits for the document, then lets GraphNodePathParser build the
            // path.
            return global::Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<global::Vallavan.Graph.GraphNodePath>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Control.AsyncActivation<global::Vallavan.Graph.GraphNodePath>, global::Microsoft.FSharp.Control.AsyncReturn>)new JsonDocumentBinder(computation, binder));
        }
    }
}
