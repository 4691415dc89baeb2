/*
 * Writes code-graph debug text into a caller-supplied StringBuilder. One part lists context-free
 * nodes; the other writes a header and then one printGraphNode call per root tree of a forest.
 * printToTempTextFileAsync packs the same inputs into a PrintTempFileState function and wraps it
 * in a delayed F# async, so no work happens until that async is run. The small FSharpFunc classes
 * are async building blocks: a continuation returning unit, a function that starts such an async,
 * and a bind that chains two unit computations.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Index;

namespace Vallavan.Graph;

/// <summary>
/// This printer prints "Code Graph" structures in a way that is helpful
/// for debugging, amongst other things.
/// </summary>
[RequireQualifiedAccess]
public static partial class CodeGraphPrinter
{
    public static void printContextFreeGraphNodes(
        StringBuilder sb,
        FSharpList<CodeGraphServiceExtensions.ContextFreeGraphNode> graphNodes)
    {
        // The header shows the node count, but the underline beneath it stays a fixed width
        // whatever the count's digits.
        StringBuilderOperators.op_PlusDivideEquals(sb, $"Context-Free Graph Nodes ({graphNodes.Length})");
        StringBuilderOperators.op_PlusDivideEquals(sb, "========================");
        StringBuilderOperators.op_PlusDivideEquals(sb, "");

        foreach (var node in graphNodes)
        {
            // A node without a label prints "?" in its place; for example, id 7 with no label
            // gives "7: ?".
            if (node.nodeLabel.IsSome)
                StringBuilderOperators.op_PlusDivideEquals(sb, $"{node.nodeId}: {node.nodeLabel.Value}");
            else
                StringBuilderOperators.op_PlusDivideEquals(sb, $"{node.nodeId}: ?");
        }
    }

    public static void printFlowTrees(
        StringBuilder sb,
        Forest<int, GraphNode> forest,
        WorkspaceSymbolIndex workspaceSymbolIndex,
        bool includePos)
    {
        // Counts only the forest topology's root trees, not every node.
        StringBuilderOperators.op_PlusDivideEquals(sb, $"Node Trees ({forest.Topology.Trees.Length})");
        StringBuilderOperators.op_PlusDivideEquals(sb, "==========");
        StringBuilderOperators.op_PlusDivideEquals(sb, "");

        foreach (var topTreeId in forest.Topology.Trees)
        {
            // Each root id goes to printGraphNode along with 0 and the includePos flag; because
            // the StringBuilder is shared, trees appear in topology order.
            printGraphNode(workspaceSymbolIndex, sb, includePos, forest, 0, topTreeId);
        }
    }

    public static FSharpAsync<Unit> printToTempTextFileAsync(
        StringBuilder stringBuilder,
        WorkspaceSymbolIndex workspaceSymbolIndex,
        FSharpList<CodeGraphServiceExtensions.ContextFreeGraphNode> contextFreeNodes,
        Forest<int, GraphNode> nodeForest,
        bool includePos)
    {
        // Delay defers the work, so nothing is printed when this method returns. The captured
        // PrintTempFileState is invoked afresh each time the returned async is run.
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(
            new PrintTempFileState(stringBuilder, workspaceSymbolIndex, contextFreeNodes, nodeForest, includePos));
    }

    /// <summary>
    /// Immutable record that bundles the five printing inputs behind public read-only properties
    /// backed by internal fields.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Options
    {
        internal StringBuilder outputBuilder;

        internal WorkspaceSymbolIndex symbolIndex;

        internal FSharpList<CodeGraphServiceExtensions.ContextFreeGraphNode> contextFreeNodes2;

        internal Forest<int, GraphNode> contextualizedForest;

        internal bool includePosition;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public StringBuilder StringBuilder => outputBuilder;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public WorkspaceSymbolIndex WorkspaceSymbolIndex => symbolIndex;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpList<CodeGraphServiceExtensions.ContextFreeGraphNode> ContextFreeNodes => contextFreeNodes2;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public Forest<int, GraphNode> ContextualizedNodes => contextualizedForest;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public bool IncludePos => includePosition;

        /// <summary>
        /// Keeps all fields and properties from being trimmed, since the %+A formatting in ToString
        /// reaches them through reflection.
        /// </summary>
        [DynamicDependency(
            DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
            DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(Options))]
        public Options(
            StringBuilder stringBuilder,
            WorkspaceSymbolIndex workspaceSymbolIndex,
            FSharpList<CodeGraphServiceExtensions.ContextFreeGraphNode> contextFreeNodes,
            Forest<int, GraphNode> contextualizedNodes,
            bool includePos)
        {
            this.outputBuilder = stringBuilder;
            this.symbolIndex = workspaceSymbolIndex;
            this.contextFreeNodes2 = contextFreeNodes;
            this.contextualizedForest = contextualizedNodes;
            this.includePosition = includePos;
        }

        public override string ToString()
        {
            // Formats the whole record with %+A, which lists its fields by name.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Options, string>, Unit, string, string, Options>("%+A")).Invoke(this);
        }
    }

    /// <summary>
    /// Continuation that completes an async activation at once with unit, which F# represents as
    /// null.
    /// </summary>
    [Serializable]
    internal sealed class AsyncUnitReturn : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        internal AsyncUnitReturn()
        {
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncActivation<Unit>.Success(ctxt, null);
        }

        /// <summary>
        /// The class holds no state, so one shared instance serves every use.
        /// </summary>
        internal static readonly AsyncUnitReturn Singleton = new AsyncUnitReturn();
    }

    /// <summary>
    /// Function from unit to an async that finishes immediately with unit, built on
    /// AsyncUnitReturn.
    /// </summary>
    [Serializable]
    internal sealed class AsyncUnitStart : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        internal AsyncUnitStart()
        {
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            return AsyncPrimitives.MakeAsync<Unit>(AsyncUnitReturn.Singleton);
        }

        internal static readonly AsyncUnitStart Singleton = new AsyncUnitStart();
    }

    /// <summary>
    /// Runs computation, then passes its unit result to binder and continues with the async that
    /// binder returns.
    /// </summary>
    [Serializable]
    internal sealed class AsyncBindUnit : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public FSharpAsync<Unit> computation;

        public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

        internal AsyncBindUnit(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            return AsyncPrimitives.Bind<Unit, Unit>(ctxt, computation, binder);
        }
    }

    [Serializable]
    internal sealed partial class PrintTempFileState : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        /// <summary>
        /// These fields mirror the arguments of printToTempTextFileAsync; they are public and
        /// mutable and are set once at construction.
        /// </summary>
        public StringBuilder stringBuilder;

        public WorkspaceSymbolIndex workspaceSymbolIndex;

        public FSharpList<CodeGraphServiceExtensions.ContextFreeGraphNode> contextFreeNodes;

        public Forest<int, GraphNode> nodeForest;

        public bool includePos;

        internal PrintTempFileState(
            StringBuilder stringBuilder,
            WorkspaceSymbolIndex workspaceSymbolIndex,
            FSharpList<CodeGraphServiceExtensions.ContextFreeGraphNode> contextFreeNodes,
            Forest<int, GraphNode> nodeForest,
            bool includePos)
        {
            this.stringBuilder = stringBuilder;
            this.workspaceSymbolIndex = workspaceSymbolIndex;
            this.contextFreeNodes = contextFreeNodes;
            this.nodeForest = nodeForest;
            this.includePos = includePos;
        }
    }
}
