/*
 * Turns JSON arrays of graph node paths into GraphNodePath values, either as a lazy sequence or as
 * an async stream. Each path element is either a full node object, which is parsed and recorded in
 * a cache keyed by nodeId, or a bare number that refers back to a node created earlier. The cache
 * is shared by all paths of one parse, so a later path can reference nodes defined by an earlier
 * one, and paths must be parsed in input order. The isFlowNode callback is consulted only for
 * syntax nodes, to set their flow flag.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Reactive.Linq;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System;
using NodeLabel = Vallavan.Graph.NodeLabel;
using System.Text.Json;
using System.Text.Json.Serialization;
using static Vallavan.Graph.NodeLabelActivePatterns;
using static Vallavan.Graph.Server.JsonExtensions;
using Vallavan.Graph;
using static Vallavan.Basis.BlockBuilder;

namespace Vallavan.Graph.Server {
  [RequireQualifiedAccess, CompilationMapping(SourceConstructFlags.Module)]
  public static class GraphServiceJsonParser {
    /// <summary>
    /// A bare number is a reference: a cache hit gives ReferenceFound and a miss gives
    /// ReferenceNotFound. The cache is only read here; storing newly created nodes is left to the
    /// caller.
    /// </summary>
    public static GraphNodeParseResult parseGraphNode(JsonElement elem, FSharpFunc<int, bool> isFlowNode, Dictionary<int, GraphNode> cache) {
      if (elem.ValueKind == JsonValueKind.Number) {
        var nodeId = elem.GetInt32();
        FSharpOption<GraphNode> nodeOpt =
            cache.TryGetValue(nodeId, out GraphNode node)
              ? FSharpOption<GraphNode>.Some(node)
              : null;
        if (nodeOpt == null) {
          return GraphNodeParseResult.NewReferenceNotFound(nodeId);
        } else {
          return GraphNodeParseResult.NewReferenceFound(nodeOpt.Value);
        }
      }
      var parsedNodeId = elem.GetProperty("nodeId").GetInt32();
      // Enum.Parse throws if rdfType is absent or is not a NodeLabel name, so an unknown label
      // aborts the whole parse.
      var label = Enum.Parse<NodeLabel>(elem.GetProperty("rdfType").GetString());
      switch (label) {
        case NodeLabel.module:
          return GraphNodeParseResult.NewCreated(GraphNode.NewModule(parsedNodeId, elem.GetProperty("id").GetGuid()));
        default:
          // Labels that TryObjectType maps to an object type become Object nodes with a required
          // name. Every other label becomes a Syntax node whose name, localKey and isPublisher may
          // each be missing.
          if (TryObjectType(label) is var objectTypeMatch && objectTypeMatch.IsSome) {
            var objectType = objectTypeMatch.Value;
            return GraphNodeParseResult.NewCreated(GraphNode.NewObject(parsedNodeId, objectType, elem.GetProperty("name").GetString()));
          } else {
            var nameProperty = elem.TryGetOptionalProperty("name");
            var name = nameProperty.IsSome
              ? FSharpValueOption<string>.NewValueSome(nameProperty.Item.GetString())
              : FSharpValueOption<string>.ValueNone;
            var localKeyProperty = elem.TryGetOptionalProperty("localKey");
            var localKey = localKeyProperty.IsSome
              ? FSharpValueOption<int>.NewValueSome(localKeyProperty.Item.GetInt32())
              : FSharpValueOption<int>.ValueNone;
            var isPublisherProperty = elem.TryGetOptionalProperty("isPublisher");
            var isPublisher = isPublisherProperty.IsSome
              ? FSharpValueOption<bool>.NewValueSome(isPublisherProperty.Item.GetBoolean())
              : FSharpValueOption<bool>.ValueNone;
            return GraphNodeParseResult.NewCreated(GraphNode.NewSyntax(parsedNodeId, label, name, localKey, isFlowNode.Invoke(parsedNodeId), isPublisher));
          }
      }
    }

    public static GraphNodePath parseGraphNodePath(JsonElement elem, FSharpFunc<int, bool> isFlowNode, Dictionary<int, GraphNode> cache) {
      // Capacity is preset to the element count, since each element adds at most one node.
      var path = ImmutableArray.CreateBuilder<GraphNode>(elem.GetArrayLength());
      // A reference to an existing node ends the path, and any element after it throws. For
      // example, [{nodeId 6…}, 5] parses, while [5, {nodeId 6…}] throws on its second item.
      bool mentionedSpecialNodeType = false;
      foreach (var item in elem.EnumerateArray()) {
        if (mentionedSpecialNodeType) {
          throw new Exception("Unexpected graph node after exhausted node path");
        }
        switch (parseGraphNode(item, isFlowNode, cache)) {
          case GraphNodeParseResult.ReferenceFound refFound:
            path.Add(refFound.item);
            mentionedSpecialNodeType = true;
            break;
          case GraphNodeParseResult.ReferenceNotFound refNotFound:
            // A reference to a node not yet seen in this parse is fatal, whether it is in the same
            // path or in an earlier one.
            throw new Exception($"Unknown node mentioned: {refNotFound.item}");
          case GraphNodeParseResult.Created created:
            // TryAdd keeps the first node stored for a nodeId, so a repeated definition does not
            // replace the cached node. The new object is still added to this path.
            cache.TryAdd(created.item.Id, created.item);
            path.Add(created.item);
            break;
        }
      }
      // The elements are kept in array order and wrapped as a BottomUp path.
      return GraphNodePath.NewBottomUp(moveOrCopyToImmutable(path));
    }

    public static IEnumerable<GraphNodePath> parseGraphNodePaths(JsonElement elem, FSharpFunc<int, bool> isFlowNode) {
      var cache = new Dictionary<int, GraphNode>();
      // Map is lazy, so each path is parsed only when the result is enumerated. A reference can
      // resolve only against paths enumerated before it.
      return SeqModule.Map<JsonElement, GraphNodePath>(new GraphNodePathMapper(isFlowNode, cache), elem.EnumerateArray());
    }

    public static FSharp.Control.IAsyncEnumerable<GraphNodePath> parseGraphNodePathsAsync(FSharp.Control.IAsyncEnumerable<JsonElement> elems, FSharpFunc<int, bool> isFlowNode) {
      // Delay runs the factory each time the stream is enumerated, so every enumeration starts
      // with an empty cache.
      return AsyncSeqExtensions.asyncSeq.Delay<GraphNodePath>(new GraphNodePathStreamFactory(elems, isFlowNode));
    }

    [Serializable]
    internal sealed class GraphNodePathMapper : FSharpFunc<JsonElement, GraphNodePath> {
      private readonly FSharpFunc<int, bool> isFlowNode;
      private readonly Dictionary<int, GraphNode> cache;

      internal GraphNodePathMapper(FSharpFunc<int, bool> isFlowNode, Dictionary<int, GraphNode> cache) {
        this.isFlowNode = isFlowNode;
        this.cache = cache;
      }

      public override GraphNodePath Invoke(JsonElement elem) {
        return parseGraphNodePath(elem, isFlowNode, cache);
      }
    }

    [Serializable]
    internal sealed class GraphNodePathSingletonMapper : FSharpFunc<JsonElement, FSharp.Control.IAsyncEnumerable<GraphNodePath>> {
      private readonly FSharpFunc<int, bool> isFlowNode;
      private readonly Dictionary<int, GraphNode> cache;

      internal GraphNodePathSingletonMapper(FSharpFunc<int, bool> isFlowNode, Dictionary<int, GraphNode> cache) {
        this.isFlowNode = isFlowNode;
        this.cache = cache;
      }

      public override FSharp.Control.IAsyncEnumerable<GraphNodePath> Invoke(JsonElement elem) {
        return AsyncSeq.singleton<GraphNodePath>(parseGraphNodePath(elem, isFlowNode, cache));
      }
    }

    [Serializable]
    internal sealed class GraphNodePathStreamFactory : FSharpFunc<Unit, FSharp.Control.IAsyncEnumerable<GraphNodePath>> {
      private readonly FSharp.Control.IAsyncEnumerable<JsonElement> elems;
      private readonly FSharpFunc<int, bool> isFlowNode;

      internal GraphNodePathStreamFactory(FSharp.Control.IAsyncEnumerable<JsonElement> elems, FSharpFunc<int, bool> isFlowNode) {
        this.elems = elems;
        this.isFlowNode = isFlowNode;
      }

      public override FSharp.Control.IAsyncEnumerable<GraphNodePath> Invoke(Unit unitVar) {
        // The cache is created here, at the start of enumeration, rather than in
        // parseGraphNodePathsAsync.
        Dictionary<int, GraphNode> cache = new Dictionary<int, GraphNode>();
        return AsyncSeq.collect<JsonElement, GraphNodePath>(new GraphNodePathSingletonMapper(isFlowNode, cache), elems);
      }
    }
  }
  
  [AutoOpen]
  [CompilationMapping(SourceConstructFlags.Module)]
  internal static class JsonExtensions {
    /// <summary>
    /// Parses by enum member name. It throws if the element is not a string or the name is unknown.
    /// </summary>
    internal static T ParseEnum<T>(this JsonElement elem) where T : struct =>
        Enum.Parse<T>(elem.GetString());
    /// <summary>
    /// Returns ValueNone when the property is absent. TryGetProperty throws if the element is not a
    /// JSON object.
    /// </summary>
    internal static FSharpValueOption<JsonElement> TryGetOptionalProperty(this JsonElement @this, string propertyName) {
      if (@this.TryGetProperty(propertyName, out var retval)) {
        return FSharpValueOption<JsonElement>.NewValueSome(retval);
      } else {
        return FSharpValueOption<JsonElement>.ValueNone;
      }
    }
  }
}
