/*
 * Builds F# async workflows that turn a code-graph node id, step by step, into richer references:
 * first a node context taken from a one-node forest, then an optional semantic reference, then an
 * optional declaration reference. Each method wraps its work in the default async builder's Delay,
 * so nothing runs until the returned workflow is started. Each later step binds on the result of
 * the earlier one. A navigation key can enter this chain by first being mapped to a node id.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Index;
using Vallavan.Semantics;
using DeclarationReference = Vallavan.Semantics.SemanticAnalysis.DeclarationReference;

namespace Vallavan.Graph
{
    public static class ISpecializedCodeGraphServiceExtensions
    {
        public static FSharpAsync<NodeContext> GetNodeContextAsync(ISpecializedCodeGraphService @this, int nodeId)
        {
            FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            // Delay postpones the ContextualizeNodesAsync call until the workflow runs. The
            // one-element array asks for the forest around nodeId alone, and FromForest then picks
            // that node's context out of it.
            return builder.Delay(FSharpFunc<Unit, FSharpAsync<NodeContext>>.FromConverter(_ =>
                builder.Bind(
                    @this.ContextualizeNodesAsync((IEnumerable<int>)ImmutableArray.Create<int>(nodeId)),
                    FSharpFunc<Forest<int, GraphNode>, FSharpAsync<NodeContext>>.FromConverter(forest =>
                        builder.Return(NodeContext.FromForest(nodeId, forest))))));
        }

        public static FSharpAsync<FSharpOption<SemanticReference>> GetSemanticReferenceAsync(ISpecializedCodeGraphService @this, int nodeId, WorkspaceSymbolIndex symbols)
        {
            FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            return builder.Delay(FSharpFunc<Unit, FSharpAsync<FSharpOption<SemanticReference>>>.FromConverter(_ =>
                builder.Bind(
                    GetNodeContextAsync(@this, nodeId),
                    FSharpFunc<NodeContext, FSharpAsync<FSharpOption<SemanticReference>>>.FromConverter(ctx =>
                        ctx.TrySemanticReferenceAsync(symbols)))));
        }

        public static FSharpAsync<FSharpOption<DeclarationReference>> GetDeclarationReferenceAsync(ISpecializedCodeGraphService @this, int nodeId, WorkspaceSymbolIndex symbols)
        {
            FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            return builder.Delay(FSharpFunc<Unit, FSharpAsync<FSharpOption<DeclarationReference>>>.FromConverter(_ =>
                builder.Bind(
                    GetSemanticReferenceAsync(@this, nodeId, symbols),
                    FSharpFunc<FSharpOption<SemanticReference>, FSharpAsync<FSharpOption<DeclarationReference>>>.FromConverter(reference =>
                    {
                        // An F# None option appears as null in C#, so a missing semantic reference
                        // ends the chain as None without calling TryDeclarationReference.
                        if (reference == null)
                            return builder.Return<FSharpOption<DeclarationReference>>(null);
                        return builder.Return(reference.Value.TryDeclarationReference(symbols));
                    }))));
        }

        public static FSharpAsync<FSharpOption<DeclarationReference>> GetDeclarationReferenceByKeyAsync(
          ISpecializedCodeGraphService @this,
          NavigationKey key,
          WorkspaceSymbolIndex symbols)
        {
            FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            return builder.Delay(FSharpFunc<Unit, FSharpAsync<FSharpOption<DeclarationReference>>>.FromConverter(_ =>
            {
                // This lookup runs inside the delayed body, so it happens when the workflow
                // starts, not when this method is called.
                FSharpValueOption<int> fsharpValueOption = CodeGraphServiceExtensions.FindNavigationSymbol(@this, key, symbols);
                if (fsharpValueOption.IsValueSome)
                    return GetDeclarationReferenceAsync(@this, fsharpValueOption.Item, symbols);
                // A key that maps to no node gives None rather than an error.
                return builder.Return<FSharpOption<DeclarationReference>>(null);
            }));
        }
    }
}
