/*
 * Maps an edge label to a predicate URI for shortest-path requests by appending the label's
 * literal to the core namespace.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Text.Json;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;
using Vallavan.Graph;

namespace DispatchSupport;

internal static partial class AsyncClosures
{
    /// <summary>
    /// Stateless, so one instance is shared through ShortestPathPredicateMapperInstance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ShortestPathPredicateMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Graph.EdgeLabel, global::System.Uri>
    {
        /// <summary>
        /// Applied by ShortestPathRequest to the labels of the caller's flow detail.
        /// </summary>
        internal static readonly ShortestPathPredicateMapper ShortestPathPredicateMapperInstance = new ShortestPathPredicateMapper();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ShortestPathPredicateMapper()
        {
        }

        public override System.Uri
        Invoke(global::Vallavan.Graph.EdgeLabel label)
        {
            // The strings are joined with no separator added. The result must be an absolute URI,
            // or the Uri constructor throws UriFormatException.
            return new System.Uri(Vallavan.Graph.RdfNamespaces.Core.uri + Vallavan.Graph.SemanticMeta.edgeLabels.Literal(label));
        }
    }
}
