/*
 * Holds shared node and edge counts, plus three writer decorators that wrap an inner
 * ICodeGraphWriter. One decorator counts what passes through it, one records node IDs under their
 * label, and one adds implied edges before passing an edge on. Counts are changed with Interlocked
 * and read with Volatile, so several writers can share one CodeGraphCounter across threads.
 * CountingCodeGraphWriter increments the counter's fields directly instead of calling AddNode and
 * AddEdge, with the same effect.
 */
namespace Vallavan.Graph;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Microsoft.FSharp.Core;

/// <summary>
/// Counts the number of nodes and edges of a Code Graph.
/// </summary>
[Sealed]
[CompilationMapping(SourceConstructFlags.ObjectType)]
[Serializable]
public sealed class CodeGraphCounter
{
    /// <summary>
    /// Changed only through Interlocked.Increment, both here and in CountingCodeGraphWriter, so
    /// concurrent increments are not lost.
    /// </summary>
    internal int nodeCount;

    internal int edgeCount;

    /// <summary>
    /// Volatile.Read gives a snapshot, and writers that are still running can move past it at once.
    /// </summary>
    public int NodeCount
    {
        get
        {
            return Volatile.Read(in this.nodeCount);
        }
    }

    public int EdgeCount
    {
        get
        {
            return Volatile.Read(in this.edgeCount);
        }
    }

    public void AddNode()
    {
        int value = Interlocked.Increment(ref this.nodeCount);
    }

    public void AddEdge()
    {
        int value = Interlocked.Increment(ref this.edgeCount);
    }
}

/// <summary>
/// Forwards to an inner Code Graph writer and counts the nodes and edges written.
/// </summary>
[Sealed]
[CompilationMapping(SourceConstructFlags.ObjectType)]
[Serializable]
public sealed partial class CountingCodeGraphWriter : IOuterCodeGraphWriter, ICodeGraphWriter
{
    internal ICodeGraphWriter inner;

    internal CodeGraphCounter counter;

    /// <summary>
    /// Counts when a node starts, not when it stops, and only after the inner call returns. A node
    /// whose start throws is therefore not counted.
    /// </summary>
    void ICodeGraphWriter.StartWriteNode(NodeLabel label)
    {
        this.inner.StartWriteNode(label);
        int value = Interlocked.Increment(ref this.counter.nodeCount);
    }

    void ICodeGraphWriter.StartWriteEdge(int sourceId, EdgeLabel label, int targetId)
    {
        this.inner.StartWriteEdge(sourceId, label, targetId);
        int value = Interlocked.Increment(ref this.counter.edgeCount);
    }
}

/// <summary>
/// Tracks the IDs of the nodes with a given label.
/// </summary>
[Sealed]
[CompilationMapping(SourceConstructFlags.ObjectType)]
[Serializable]
public sealed partial class TrackingCodeGraphWriter : IOuterCodeGraphWriter, ICodeGraphWriter
{
    internal CodeGraphTracker tracker;

    internal ICodeGraphWriter inner;

    internal FSharpValueOption<NodeLabel> nodeLabel;

    /// <summary>
    /// Takes the ID from the inner writer, which is the one that assigns IDs, and files it under
    /// the label in nodeLabel. nodeLabel must hold a value here, because reading Value of ValueNone
    /// throws.
    /// </summary>
    int ICodeGraphWriter.StopWriteNode()
    {
        int num = this.inner.StopWriteNode();
        this.tracker.AddNode(this.nodeLabel.Value, num);
        // Cleared so that a later StopWriteNode cannot reuse this node's label.
        this.nodeLabel = FSharpValueOption<NodeLabel>.ValueNone;
        return num;
    }
}

/// <summary>
/// Materializes inferred edges, such as implied containment and flow edges, into the graph.
/// </summary>
[Sealed]
[CompilationMapping(SourceConstructFlags.ObjectType)]
[Serializable]
public sealed partial class MaterializedInferenceWriter : IOuterCodeGraphWriter, ICodeGraphWriter
{
    internal ICodeGraphWriter inner;

    /// <summary>
    /// Only the last edge started here is left open, so the caller's properties and StopWriteEdge
    /// apply to that edge. Any extra edge written before it is closed at once and gets no
    /// properties.
    /// </summary>
    void ICodeGraphWriter.StartWriteEdge(int sourceId, EdgeLabel label, int targetId)
    {
        SuperEdge label2 = SemanticMeta.edgeLabels.SuperEdge(label);
        switch (label)
        {
            default:
                // For a label whose super edge includes Contains, an explicit Contains edge
                // between the same two nodes is written first. Contains itself is excluded so that
                // it is not written twice.
                if (label2.HasFlag(SuperEdge.Contains) && label != EdgeLabel.Contains)
                {
                    this.inner.StartWriteEdge(sourceId, EdgeLabel.Contains, targetId);
                    this.inner.StopWriteEdge();
                }

                this.inner.StartWriteEdge(sourceId, label, targetId);
                break;
            // PossiblyCommittingFlow is never written under its own label. It becomes a closed
            // Flow edge plus an open PossiblyCommittingProceduralFlow edge with the same
            // endpoints.
            case EdgeLabel.PossiblyCommittingFlow:
                this.inner.StartWriteEdge(sourceId, EdgeLabel.Flow, targetId);
                this.inner.StopWriteEdge();
                this.inner.StartWriteEdge(sourceId, EdgeLabel.PossiblyCommittingProceduralFlow, targetId);
                break;
        }
    }
}
