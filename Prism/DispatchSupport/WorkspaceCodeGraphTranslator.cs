/*
 * Static helpers for a workspace code graph translator: exception-handling functions, traced
 * asynchronous object loads, delegate factories and key/value selectors for building frozen
 * indexes. A load starts from a per-reference delegate and goes through StartTracedLoad. That
 * method opens a verbose activity, tags it with the object reference and fetches the object
 * through the workspace agent. Any failure goes to a block-specific callback, which asks the
 * options' exception handler first and otherwise runs the default handler. The default runner
 * swallows errors only for the two per-object translate blocks, and only outside the debug
 * environment. The static constructor sets the translator's shared trace before any of these
 * helpers can run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Graph;
using Vallavan.Index;
using Vallavan.Syntax;
using Vallavan.Workspace;

namespace DispatchSupport
{
    internal static partial class TranslatorHelpers
    {
        /// <summary>
        /// Runs before the first use of any TranslatorHelpers member, so the trace is already set
        /// when StartTracedLoad calls trace.Verbose.
        /// </summary>
        static TranslatorHelpers()
        {
            WorkspaceCodeGraphTranslator.trace = new Trace<WorkspaceCodeGraphTranslator>(PrismActivitySources.activitySource);
        }

        /// <summary>
        /// Returns false for every block and exception, so a handler built with it always falls
        /// through to its default runner.
        /// </summary>
        internal static readonly FSharpFunc<Tuple<WorkspaceCodeGraphTranslatorBlock, Exception>, bool> NeverHandledFilter =
            FSharpFunc<Tuple<WorkspaceCodeGraphTranslatorBlock, Exception>, bool>.FromConverter(_ => false);

        internal static readonly FSharpFunc<Tuple<WorkspaceCodeGraphTranslatorBlock, FSharpFunc<Unit, Unit>>, Unit> DefaultHandlerRunner =
            FSharpFunc<Tuple<WorkspaceCodeGraphTranslatorBlock, FSharpFunc<Unit, Unit>>, Unit>.FromConverter(RunDefaultHandler);

        /// <summary>
        /// Runs the supplied handler and lets its exception propagate unless the block is one of
        /// the tolerated translate blocks and the environment is not Debug.
        /// </summary>
        private static Unit RunDefaultHandler(Tuple<WorkspaceCodeGraphTranslatorBlock, FSharpFunc<Unit, Unit>> args)
        {
            var block = args.Item1;
            var handler = args.Item2;
            try
            {
                handler.Invoke(null);
            }
            catch (Exception) when (IsIgnoredOutsideDebug(block))
            {
            }
            // Null is how F# represents the Unit value, so this is the normal empty return.
            return null;
        }

        // Failures while translating a single object are tolerated unless running in the debug environment.
        private static bool IsIgnoredOutsideDebug(WorkspaceCodeGraphTranslatorBlock block) =>
            !PrismEnv.TargetEnvironment.Equals(PrismTargetEnvironment.Debug)
            && (block.Equals(WorkspaceCodeGraphTranslatorBlock.TranslateObjectSyntax)
                || block.Equals(WorkspaceCodeGraphTranslatorBlock.TranslateObjectNameResolution));

        /// <summary>
        /// ExceptionDispatchInfo rethrows the original exception with its original stack trace,
        /// instead of starting a new trace here.
        /// </summary>
        internal static FSharpFunc<Unit, Unit> RethrowCapturedError(Exception ex) =>
            FSharpFunc<Unit, Unit>.FromConverter(_ =>
            {
                ExceptionDispatchInfo.Capture(ex).Throw();
                // Never reached, because Throw does not return; the lambda still needs a value of
                // type Unit.
                return null;
            });

        /// <summary>
        /// If TryHandle returns true, or the default runner swallows the rethrow, the load yields a
        /// null module item instead of failing. LoadObjectForSyntax is not one of the tolerated
        /// blocks, so with DefaultHandlerRunner the original exception still escapes.
        /// </summary>
        internal static FSharpAsync<ModuleItem<AlObject>> LoadObjectForSyntaxAsync(WorkspaceCodeGraphTranslator translator, Exception ex)
        {
            var handler = translator.options.ExceptionHandler;
            var block = WorkspaceCodeGraphTranslatorBlock.LoadObjectForSyntax;
            if (!handler.TryHandle.Invoke(Tuple.Create(block, ex)))
            {
                handler.RunDefaultHandler.Invoke(Tuple.Create(block, RethrowCapturedError(ex)));
            }
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Return(default(ModuleItem<AlObject>));
        }

        /// <summary>
        /// Same flow as the syntax load, but reports the failure under the
        /// LoadObjectForNameResolution block.
        /// </summary>
        internal static FSharpAsync<ModuleItem<AlObject>> LoadObjectForNameResolutionAsync(WorkspaceCodeGraphTranslator translator, Exception ex)
        {
            var handler = translator.options.ExceptionHandler;
            var block = WorkspaceCodeGraphTranslatorBlock.LoadObjectForNameResolution;
            if (!handler.TryHandle.Invoke(Tuple.Create(block, ex)))
            {
                handler.RunDefaultHandler.Invoke(Tuple.Create(block, RethrowCapturedError(ex)));
            }
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Return(default(ModuleItem<AlObject>));
        }

        /// <summary>
        /// The lookup action is computed inside Delay, so it is worked out when the async runs, not
        /// when it is built. The Bind followed by Return passes the fetched item through unchanged.
        /// </summary>
        internal static FSharpAsync<ModuleItem<AlObject>> ObjectLookupAsync(
            WorkspaceCodeGraphTranslator translator,
            IWorkspaceAgent workspace,
            QualifiedObjectReference objectRef)
        {
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            return builder.Delay(FSharpFunc<Unit, FSharpAsync<ModuleItem<AlObject>>>.FromConverter(_ =>
            {
                var lookupAction = ObjectLookupActionExtensions.GetLookupAction(translator.options.Workspace, objectRef);
                return builder.Bind(
                    IWorkspaceAgentExtensions.GetObject(workspace, objectRef, lookupAction),
                    FSharpFunc<ModuleItem<AlObject>, FSharpAsync<ModuleItem<AlObject>>>.FromConverter(result => builder.Return(result)));
            }));
        }

        internal static Task<ModuleItem<AlObject>> StartLoadObjectForSyntaxTask(
            WorkspaceCodeGraphTranslator translator,
            ExecutionDataflowBlockOptions blockOptions,
            QualifiedObjectReference objectRef) =>
            StartTracedLoad(translator, blockOptions, objectRef, "Block.LoadObjectForSyntax", LoadObjectForSyntaxAsync);

        internal static Task<ModuleItem<AlObject>> StartLoadObjectForNameResolutionTask(
            WorkspaceCodeGraphTranslator translator,
            ExecutionDataflowBlockOptions blockOptions,
            QualifiedObjectReference objectRef) =>
            StartTracedLoad(translator, blockOptions, objectRef, "Block.LoadObjectForNameResolution", LoadObjectForNameResolutionAsync);

        /// <summary>
        /// Builds and starts one load. Using disposes the activity when the computation finishes,
        /// whether it succeeds or fails. TryWith sends any exception from the lookup to onFailure,
        /// and the task observes the cancellation token from the dataflow block options.
        /// </summary>
        private static Task<ModuleItem<AlObject>> StartTracedLoad(
            WorkspaceCodeGraphTranslator translator,
            ExecutionDataflowBlockOptions blockOptions,
            QualifiedObjectReference objectRef,
            string blockName,
            Func<WorkspaceCodeGraphTranslator, Exception, FSharpAsync<ModuleItem<AlObject>>> onFailure)
        {
            var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            var computation = builder.Delay(FSharpFunc<Unit, FSharpAsync<ModuleItem<AlObject>>>.FromConverter(_ =>
                builder.Using(
                    WorkspaceCodeGraphTranslator.trace.Verbose(blockName),
                    FSharpFunc<Activity, FSharpAsync<ModuleItem<AlObject>>>.FromConverter(blockSpan =>
                    {
                        // Tags the span with the requested reference, so a failed or slow load can
                        // be matched to its object.
                        ActivityQualifiedObjectReferenceExtension.SetAttribute(blockSpan, "object", objectRef);
                        var workspace = translator.options.Workspace.Workspace;
                        return builder.TryWith(
                            ObjectLookupAsync(translator, workspace, objectRef),
                            FSharpFunc<Exception, FSharpAsync<ModuleItem<AlObject>>>.FromConverter(ex => onFailure(translator, ex)));
                    }))));
            return FSharpAsync.StartAsTask(computation, null, FSharpOption<CancellationToken>.Some(blockOptions.CancellationToken));
        }

        /// <summary>
        /// Captures the translator and block options, so each reference only needs to be passed in
        /// to start a traced syntax load.
        /// </summary>
        internal static Func<QualifiedObjectReference, Task<ModuleItem<AlObject>>> SyntaxLoadStarter(
            WorkspaceCodeGraphTranslator translator,
            ExecutionDataflowBlockOptions blockOptions) =>
            objectRef => StartLoadObjectForSyntaxTask(translator, blockOptions, objectRef);

        internal static Func<QualifiedObjectReference, Task<ModuleItem<AlObject>>> NameResolutionStarter(
            WorkspaceCodeGraphTranslator translator,
            ExecutionDataflowBlockOptions blockOptions) =>
            objectRef => StartLoadObjectForNameResolutionTask(translator, blockOptions, objectRef);

        /// <summary>
        /// Both invokers pass the same two concurrent index dictionaries along with the object;
        /// they differ only in which translate task they start.
        /// </summary>
        internal static Func<ModuleItem<AlObject>, Task> FlowTableIndexInvoker(
            WorkspaceCodeGraphTranslator translator,
            ConcurrentDictionary<int, IReadOnlyDictionary<int, FSharpList<int>>> flowExpressionIndices,
            ConcurrentDictionary<int, IReadOnlyDictionary<int, FSharpList<TableRelation>>> tableRelationIndices) =>
            alObject => StartTranslateObjectSyntaxTask(translator, flowExpressionIndices, tableRelationIndices, alObject);

        internal static Func<ModuleItem<AlObject>, Task> FlowIndexInvoker(
            WorkspaceCodeGraphTranslator translator,
            ConcurrentDictionary<int, IReadOnlyDictionary<int, FSharpList<int>>> flowExpressionIndices,
            ConcurrentDictionary<int, IReadOnlyDictionary<int, FSharpList<TableRelation>>> tableRelationIndices) =>
            alObject => StartTranslateObjectNameResolutionTask(translator, flowExpressionIndices, tableRelationIndices, alObject);

        /// <summary>
        /// Defers startDataflow until the function is invoked, so building the function does not
        /// start the pipeline.
        /// </summary>
        internal static FSharpFunc<Unit, Task<WorkspaceCodeGraphIndex>> IndexStartTaskFunction(WorkspaceCodeGraphTranslator translator) =>
            FSharpFunc<Unit, Task<WorkspaceCodeGraphIndex>>.FromConverter(_ => translator.startDataflow());

        /// <summary>
        /// Returns a thunk that throws when invoked, which is the shape the handler runner expects.
        /// The inner stack trace text is copied into the message because the new exception's own
        /// trace starts at this throw.
        /// </summary>
        internal static FSharpFunc<Unit, Unit> SyntaxTranslateFailure(ModuleItem<AlObject> alObject, Exception ex) =>
            FSharpFunc<Unit, Unit>.FromConverter(_ => throw new Exception(
                $"Graph syntax translate failure for object {alObject.Item.NameReference} in module {alObject.ModuleId}. Inner stack trace: {ex.StackTrace}",
                ex));

        internal static FSharpFunc<Unit, Unit> NameResolutionFailure(ModuleItem<AlObject> alObject, Exception ex) =>
            FSharpFunc<Unit, Unit>.FromConverter(_ => throw new Exception(
                $"Graph name resolution translate failure for object {alObject.Item.NameReference} in module {alObject.ModuleId}. Inner stack trace: {ex.StackTrace}",
                ex));

        /// <summary>
        /// Reads currentObjectRef.Value when the thunk runs, not when it is created, so the message
        /// names whatever object reference is current at that point.
        /// </summary>
        internal static FSharpFunc<Unit, Unit> ObjectRefFailureFunction(FSharpRef<FSharpOption<int>> currentObjectRef, Exception ex) =>
            FSharpFunc<Unit, Unit>.FromConverter(_ => throw new Exception(
                $"Graph interface impl. name resolution translate failure for object {currentObjectRef.Value}. Inner stack trace: {ex.StackTrace}",
                ex));

        internal static ObjectDescriptor ObjectDescriptorSelector(ObjectSymbolIndexNode node) => node.Descriptor;

        internal static int FrozenIndexKeySelector(KeyValuePair<int, FrozenDictionary<string, int>> entry) => entry.Key;

        /// <summary>
        /// Re-freezes each inner name index with OrdinalIgnoreCase, so a lookup for "Customer" also
        /// finds an entry stored as "CUSTOMER".
        /// </summary>
        internal static FrozenDictionary<string, int> FrozenStringIndexConverter(KeyValuePair<int, FrozenDictionary<string, int>> entry) =>
            entry.Value.ToFrozenDictionary(StringComparer.OrdinalIgnoreCase);

        internal static TypeId TypeIdKeySelector(KeyValuePair<TypeId, IReadOnlyDictionary<string, int>> entry) => entry.Key;

        internal static string NameKeySelector(KeyValuePair<string, int> entry) => entry.Key;

        internal static int NameValueSelector(KeyValuePair<string, int> entry) => entry.Value;

        internal static int IntKeySelector(KeyValuePair<int, IReadOnlyDictionary<int, int>> entry) => entry.Key;

        /// <summary>
        /// Uses the default comparer for int keys, so the lookup keeps the same key matching while
        /// becoming frozen.
        /// </summary>
        internal static FrozenDictionary<int, int> FrozenIntDictionaryConverter(KeyValuePair<int, IReadOnlyDictionary<int, int>> entry) =>
            entry.Value.ToFrozenDictionary();
    }
}
