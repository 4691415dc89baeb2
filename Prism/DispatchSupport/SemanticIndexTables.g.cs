using System.Collections.Frozen;
using System.Collections.Generic;
using System.Diagnostics;
using Vallavan.Graph;
namespace DispatchSupport
{
    internal static class SemanticIndexTables
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Vallavan.Graph.IndexedSemanticMetadata<Vallavan.Graph.NodeLabel> NodeLabelIndex = Vallavan.Graph.SemanticLiteralEnumeration.index<Vallavan.Graph.NodeLabel>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Vallavan.Graph.IndexedSemanticMetadata<Vallavan.Graph.NodePropertyName> NodePropertyNameIndex = Vallavan.Graph.SemanticLiteralEnumeration.index<Vallavan.Graph.NodePropertyName>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Vallavan.Graph.IndexedSemanticMetadata<Vallavan.Graph.EdgeLabel> EdgeLabelIndex = Vallavan.Graph.SemanticLiteralEnumeration.index<Vallavan.Graph.EdgeLabel>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Vallavan.Graph.IndexedSemanticMetadata<Vallavan.Graph.EdgePropertyName> EdgePropertyNameIndex = Vallavan.Graph.SemanticLiteralEnumeration.index<Vallavan.Graph.EdgePropertyName>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FrozenSet<Vallavan.Graph.EdgeLabel> PrimaryEdgeLabelSet = Microsoft.FSharp.Collections.SeqModule.Filter<Vallavan.Graph.EdgeLabel>(Vallavan.Graph.SemanticMeta.EdgeLabelFilters.IsContainsSubtype, Vallavan.Graph.SemanticMeta.allEdgeLabels).ToFrozenSet<Vallavan.Graph.EdgeLabel>((IEqualityComparer<Vallavan.Graph.EdgeLabel>)null);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Vallavan.Graph.EdgeLabel[] EdgeLabelValues = System.Enum.GetValues<Vallavan.Graph.EdgeLabel>();
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly FrozenSet<Vallavan.Graph.EdgeLabel> SecondaryEdgeLabelSet = Microsoft.FSharp.Collections.SeqModule.Filter<Vallavan.Graph.EdgeLabel>(Vallavan.Graph.SemanticMeta.EdgeLabelFilterSet.IsProceduralFlowSubtype, Vallavan.Graph.SemanticMeta.allEdgeLabelsForFlows).ToFrozenSet<Vallavan.Graph.EdgeLabel>((IEqualityComparer<Vallavan.Graph.EdgeLabel>)null);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Vallavan.Graph.EdgeLabel[] AllEdgeLabels = System.Enum.GetValues<Vallavan.Graph.EdgeLabel>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int CachedIndexCount;
    }
}
