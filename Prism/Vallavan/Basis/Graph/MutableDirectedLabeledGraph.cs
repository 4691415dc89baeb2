using System;
using System.Collections.Generic;

namespace Vallavan.Basis.Graph
{
  /// An edge of a directed labeled graph as a search reaches it: the node it leads to (item1), its label (item2) and the
  /// node it leaves (item3). F# record.
  [Serializable]
  public sealed class Triple<TNode, TLabel> : IEquatable<Triple<TNode, TLabel>>
  {
    /// <summary>
    /// item1 holds the target and item3 the source, so ToString reads source -label-&gt; target.
    /// </summary>
    internal readonly TNode item1;
    internal readonly TLabel item2;
    internal readonly TNode item3;

    public Triple(TNode item1, TLabel item2, TNode item3) => (this.item1, this.item2, this.item3) = (item1, item2, item3);

    public bool Equals(Triple<TNode, TLabel> o) => o is not null && EqualityComparer<TNode>.Default.Equals(item1, o.item1)
      && EqualityComparer<TLabel>.Default.Equals(item2, o.item2) && EqualityComparer<TNode>.Default.Equals(item3, o.item3);
    public override bool Equals(object obj) => Equals(obj as Triple<TNode, TLabel>);
    public override int GetHashCode() => HashCode.Combine(item1, item2, item3);
    public override string ToString() => $"{item3} -{item2}-> {item1}";
  }

  /// A directed graph whose edges carry labels; nodes are added with their first edge.
  [Serializable]
  public sealed class MutableDirectedLabeledGraph<TNode, TLabel>
  {
    readonly Dictionary<TNode, HashSet<Triple<TNode, TLabel>>> outgoing;

    public MutableDirectedLabeledGraph(IEqualityComparer<TNode> comparer) => outgoing = new(comparer);

    public MutableDirectedLabeledGraph() : this(EqualityComparer<TNode>.Default) { }

    /// Adds the edge source -label-> target; false when the graph has it already.
    public bool AddEdge(TNode source, TLabel label, TNode target)
    {
      // A node becomes a key only once it has an outgoing edge; a node that is only ever a target
      // is not a key.
      if (!outgoing.TryGetValue(source, out var edges)) outgoing.Add(source, edges = []);
      // Returns false for an edge equal in target, label and source to one already held.
      return edges.Add(new Triple<TNode, TLabel>(target, label, source));
    }

    /// The edges that leave a node.
    public IReadOnlySet<Triple<TNode, TLabel>> Successors(TNode node) =>
      outgoing.TryGetValue(node, out var edges) ? edges : new HashSet<Triple<TNode, TLabel>>();

    /// Every edge reachable from a node, each once (the graph may have cycles).
    public IReadOnlySet<Triple<TNode, TLabel>> SearchFrom(TNode node)
    {
      var reached = new HashSet<Triple<TNode, TLabel>>();
      // The start is marked visited, so a cycle back to it still adds the closing edge to reached
      // but never expands the start again.
      var visited = new HashSet<TNode>(outgoing.Comparer) { node };
      var pending = new Stack<TNode>([node]);
      while (pending.Count > 0)
        foreach (var edge in Successors(pending.Pop()))
        {
          reached.Add(edge);
          // Each node is expanded at most once, which keeps the search finite on cyclic graphs.
          if (visited.Add(edge.item1)) pending.Push(edge.item1);
        }
      return reached;
    }
  }
}
