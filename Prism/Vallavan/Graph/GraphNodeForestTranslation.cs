/*
 * Traces a graph node together with its ancestry through a tree tracer, root first, and supplies
 * small selector functions that map a node to its integer Id, either plain or as a value option.
 */
using System;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Basis.TreeTrace;

namespace Vallavan.Graph;

[RequireQualifiedAccess]
public static partial class GraphNodeForestTranslation
{
    internal static void printTree(TopologyTreeTracer<GraphNode, int> tracer, Forest<int, GraphNode> source, FSharpRef<FSharpOption<GraphNode>> parentStep, GraphNode step)
    {
        // Recurses up to the root before tracing anything. For a chain A->B->C called on C, A is
        // traced with the initial parentStep, then B with A, then C with B, and the recursion
        // depth equals the node's depth.
        switch (Forest.tryFindParent<GraphNode, int>(step, source))
        {
            case { Value: var parent }:
                printTree(tracer, source, parentStep, parent);
                break;
        }

        tracer.TraceStep(parentStep.contents, step);
        parentStep.contents = FSharpOption<GraphNode>.Some(step);
    }

    [Serializable]
    internal sealed class NodeIdOptionSelector : FSharpFunc<GraphNode, FSharpValueOption<int>>
    {
        internal NodeIdOptionSelector()
        {
        }

        public override FSharpValueOption<int> Invoke(GraphNode node)
        {
            return FSharpValueOption<int>.NewValueSome(node.Id);
        }

        internal static readonly NodeIdOptionSelector Singleton = new NodeIdOptionSelector();
    }

    [Serializable]
    internal sealed class NodeIdSelector : FSharpFunc<GraphNode, int>
    {
        internal NodeIdSelector()
        {
        }

        public override int Invoke(GraphNode x)
        {
            return x.Id;
        }

        internal static readonly NodeIdSelector Singleton = new NodeIdSelector();
    }
}
