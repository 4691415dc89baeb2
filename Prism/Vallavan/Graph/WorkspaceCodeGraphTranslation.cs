// Code graph: the workspace code graph translator, whose helpers survive in WorkspaceCodeGraphTranslator.cs
// (DispatchSupport.TranslatorHelpers): it turns the indexed workspace into the code graph, written as Turtle files.
using System;
using System.Collections.Concurrent;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Microsoft.Extensions.ObjectPool;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Folding;
using Vallavan.Graph;
using Vallavan.Index;
using Vallavan.Semantics;
using Vallavan.Syntax;
using Vallavan.Workspace;
using Decl = Vallavan.Semantics.SemanticAnalysis.DeclarationReference;

namespace Vallavan.Graph
{
    /// The steps of the translation whose failures the exception handler handles (F# union).
    [Serializable]
    public sealed class WorkspaceCodeGraphTranslatorBlock
    {
        /// <summary>
        /// The tag values index names, so each tag and its name must stay at the same position in
        /// both.
        /// </summary>
        public static class Tags { public const int LoadObjectForSyntax = 0; public const int LoadObjectForNameResolution = 1; public const int TranslateObjectSyntax = 2; public const int TranslateObjectNameResolution = 3; }
        static readonly string[] names = ["LoadObjectForSyntax", "LoadObjectForNameResolution", "TranslateObjectSyntax", "TranslateObjectNameResolution"];
        readonly int _tag;
        /// <summary>
        /// Private: the four static instances are the only ones, so blocks can be compared by
        /// reference or by Tag.
        /// </summary>
        WorkspaceCodeGraphTranslatorBlock(int tag) => _tag = tag;
        public int Tag => _tag;
        public static WorkspaceCodeGraphTranslatorBlock LoadObjectForSyntax { get; } = new(Tags.LoadObjectForSyntax);
        public static WorkspaceCodeGraphTranslatorBlock LoadObjectForNameResolution { get; } = new(Tags.LoadObjectForNameResolution);
        public static WorkspaceCodeGraphTranslatorBlock TranslateObjectSyntax { get; } = new(Tags.TranslateObjectSyntax);
        public static WorkspaceCodeGraphTranslatorBlock TranslateObjectNameResolution { get; } = new(Tags.TranslateObjectNameResolution);
        /// <summary>
        /// Prints the name at the tag's position, e.g. tag 2 gives "TranslateObjectSyntax".
        /// </summary>
        public override string ToString() => names[_tag];
    }

    /// What the translator does with a failure: TryHandle handles it (true: handled), else RunDefaultHandler runs, for the
    /// block it happened in, what rethrows it.
    public sealed class WorkspaceCodeGraphTranslatorExceptionHandler(
        FSharpFunc<Tuple<WorkspaceCodeGraphTranslatorBlock, Exception>, bool> tryHandle,
        FSharpFunc<Tuple<WorkspaceCodeGraphTranslatorBlock, FSharpFunc<Unit, Unit>>, Unit> runDefaultHandler)
    {
        /// <summary>
        /// Returns true when it handles the failure; TranslateObject then does nothing more with
        /// it.
        /// </summary>
        public FSharpFunc<Tuple<WorkspaceCodeGraphTranslatorBlock, Exception>, bool> TryHandle => tryHandle;
        /// <summary>
        /// Gets the block and a function that rethrows the failure; the Strict handler calls that
        /// function.
        /// </summary>
        public FSharpFunc<Tuple<WorkspaceCodeGraphTranslatorBlock, FSharpFunc<Unit, Unit>>, Unit> RunDefaultHandler => runDefaultHandler;

        /// An object whose translation fails is left out and the others are translated (but in the Debug environment); a
        /// failure to load an object ends the translation.
        public static WorkspaceCodeGraphTranslatorExceptionHandler Tolerant { get; } =
            new(DispatchSupport.TranslatorHelpers.NeverHandledFilter, DispatchSupport.TranslatorHelpers.DefaultHandlerRunner);

        /// Strict mode: the first failure ends the translation.
        public static WorkspaceCodeGraphTranslatorExceptionHandler Strict { get; } = new(DispatchSupport.TranslatorHelpers.NeverHandledFilter,
            FSharpFunc<Tuple<WorkspaceCodeGraphTranslatorBlock, FSharpFunc<Unit, Unit>>, Unit>.FromConverter(failure => failure.Item2.Invoke(null)));
    }

    /// What the translator translates: the workspace's symbol index (whose workspace holds the objects' code), the folder it
    /// writes the graph's Turtle files into (the dataset folder a graph service loads), and whether it is strict.
    public sealed class WorkspaceCodeGraphTranslatorOptions(WorkspaceSymbolIndex workspace, string triplesDataPath, bool isStrict)
    {
        public WorkspaceSymbolIndex Workspace => workspace;
        public string TriplesDataPath => triplesDataPath;
        public bool IsStrict => isStrict;
        /// <summary>
        /// Each read gives one of the two shared static handlers, chosen by IsStrict.
        /// </summary>
        public WorkspaceCodeGraphTranslatorExceptionHandler ExceptionHandler =>
            isStrict ? WorkspaceCodeGraphTranslatorExceptionHandler.Strict : WorkspaceCodeGraphTranslatorExceptionHandler.Tolerant;
    }

    /// Translates an indexed workspace into the code graph: a node per module and object; per object of AL code (its syntax)
    /// its declarations (globals, procedures and triggers with their parameters, return value and locals, fields, keys,
    /// field groups, enum values, actions) held by `Contains` edges, a table's database event publishers; then (its name
    /// resolution) a node per name of its code that refers to a declaration, held by its procedure or trigger, with a
    /// `Declaration` edge to it, `Flow` edges from the procedure or trigger to the procedures it calls, the built-in
    /// functions, the objects it runs and the dispatchers of the table manipulations it does (a dispatcher flows to the
    /// table's triggers it runs and to its event publishers), and from event publishers to their subscribers.
    public sealed class WorkspaceCodeGraphTranslator
    {
        internal static Trace<WorkspaceCodeGraphTranslator> trace;
        internal readonly WorkspaceCodeGraphTranslatorOptions options;
        internal readonly ObjectPool<ICodeGraphWriter> writers;
        readonly ConcurrentBag<Stream> streams = [];
        /// <summary>
        /// Empty until WriteModulesAndObjects runs. It and the two maps below are set once, before
        /// either pass starts, and are only read after that.
        /// </summary>
        internal FrozenDictionary<Guid, int> moduleNodes = FrozenDictionary<Guid, int>.Empty;
        /// <summary>
        /// objectSymbols is the inverse of objectNodes: it maps an object's node back to its
        /// symbol.
        /// </summary>
        internal FrozenDictionary<int, int> objectNodes = FrozenDictionary<int, int>.Empty, objectSymbols = FrozenDictionary<int, int>.Empty;
        internal readonly ConcurrentDictionary<int, IReadOnlyDictionary<int, int>> declarations = new(), identifiers = new();
        /// <summary>
        /// Keyed by object symbol. A later failure of the same object in the same pass replaces the
        /// earlier one.
        /// </summary>
        internal readonly ConcurrentDictionary<int, Exception> syntaxErrors = new(), nameResolutionErrors = new();
        internal readonly ConcurrentDictionary<TableEvent, int> tableEvents = new();
        /// <summary>
        /// DispatcherNode reads this only when it first writes a dispatcher, so a dispatcher's
        /// trigger edges go only to the triggers present at that moment.
        /// </summary>
        internal readonly ConcurrentDictionary<(int Table, TableManipulation Manipulation), ConcurrentBag<int>> tableTriggers = new();
        internal readonly ConcurrentDictionary<TableManipulationDispatch, int> dispatchers = new();
        internal readonly ConcurrentDictionary<PageEvent, int> pageEvents = new();
        internal readonly ConcurrentDictionary<int, int> pageRuns = new(), reportRuns = new(), codeunitRuns = new();
        internal readonly ConcurrentDictionary<TypeId, ConcurrentDictionary<string, int>> builtIns = new();
        /// <summary>
        /// Empty until the syntax pass ends; TranslateAsync sets it.
        /// </summary>
        internal DispatchIndex dispatchIndex = DispatchIndex.Empty;

        public WorkspaceCodeGraphTranslator(WorkspaceCodeGraphTranslatorOptions options)
        {
            this.options = options;
            // Each writer the pool creates gets its own file, opened by the function below.
            this.writers = TurtleWriterExtensions.CreateTurtleWriterPool(FSharpFunc<int, Stream>.FromConverter(n =>
            {
                // The file is graph-n.ttl in the options' folder, e.g. n = 3 gives graph-3.ttl.
                // FileMode.Create replaces a file of that name; FileShare.Read lets readers open
                // it while it is being written.
                var stream = new FileStream(Path.Combine(options.TriplesDataPath, $"graph-{n}.ttl"), FileMode.Create, FileAccess.Write, FileShare.Read);
                // Kept so TranslateAsync can dispose every file the pool opened.
                streams.Add(stream);
                return stream;
            }), superEdgeMaterialization: FSharpOption<SuperEdgeMaterialization>.Some(SuperEdgeMaterialization.GraphAsserted));
        }

        /// Translates the workspace into Turtle files in the options' folder; the index of the graph's nodes, with the objects
        /// whose translation failed, when done.
        public Task<WorkspaceCodeGraphIndex> startDataflow() => Task.Run(TranslateAsync);

        /// <summary>
        /// The order matters. The folder must exist before the pool opens a file. Module and object
        /// nodes come first, because objectNodes is looked up while objects are translated
        /// (DispatcherNode). The syntax pass ends before the name-resolution pass starts.
        /// </summary>
        async Task<WorkspaceCodeGraphIndex> TranslateAsync()
        {
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(options.TriplesDataPath);
            try
            {
                WriteModulesAndObjects();
                // Both blocks get these options, so up to one load and one translation per
                // processor run at once, e.g. 8 of each on 8 processors.
                var blockOptions = new ExecutionDataflowBlockOptions { MaxDegreeOfParallelism = Environment.ProcessorCount };
                // Both passes are given these same two index maps.
                var flowExpressionIndices = new ConcurrentDictionary<int, IReadOnlyDictionary<int, FSharpList<int>>>();
                var tableRelationIndices = new ConcurrentDictionary<int, IReadOnlyDictionary<int, FSharpList<TableRelation>>>();
                await RunAsync(DispatchSupport.TranslatorHelpers.SyntaxLoadStarter(this, blockOptions),
                    DispatchSupport.TranslatorHelpers.FlowTableIndexInvoker(this, flowExpressionIndices, tableRelationIndices), blockOptions);
                // Taken between the passes, so it holds the dispatchers and table events that the
                // syntax pass added.
                dispatchIndex = DispatchIndexOf();
                await RunAsync(DispatchSupport.TranslatorHelpers.NameResolutionStarter(this, blockOptions),
                    DispatchSupport.TranslatorHelpers.FlowIndexInvoker(this, flowExpressionIndices, tableRelationIndices), blockOptions);
                // Taken again so the returned index also holds what the name-resolution pass
                // added.
                dispatchIndex = DispatchIndexOf();
                // Built-in names are looked up ignoring case, the same way BuiltInNode keys them.
                return new WorkspaceCodeGraphIndex(moduleNodes, objectNodes, objectSymbols, FrozenDictionary<TypeId, int>.Empty, dispatchIndex,
                    builtIns.ToFrozenDictionary(kv => kv.Key, kv => kv.Value.ToFrozenDictionary(DispatchSupport.TranslatorHelpers.NameKeySelector,
                        DispatchSupport.TranslatorHelpers.NameValueSelector, StringComparer.OrdinalIgnoreCase)),
                    identifiers.ToFrozenDictionary(DispatchSupport.TranslatorHelpers.IntKeySelector, DispatchSupport.TranslatorHelpers.FrozenIntDictionaryConverter),
                    declarations.ToFrozenDictionary(DispatchSupport.TranslatorHelpers.IntKeySelector, DispatchSupport.TranslatorHelpers.FrozenIntDictionaryConverter),
                    FrozenDictionary<int, FrozenDictionary<string, int>>.Empty, syntaxErrors.ToFrozenDictionary(), nameResolutionErrors.ToFrozenDictionary());
            }
            finally
            {
                // Runs on failure too, so no file stays open; the files are complete only once
                // this has run.
                foreach (var stream in streams) stream.Dispose();
            }
        }

        /// Loads each object of AL code and translates it, several at once.
        async Task RunAsync(Func<QualifiedObjectReference, Task<ModuleItem<AlObject>>> load, Func<ModuleItem<AlObject>, Task> translate, ExecutionDataflowBlockOptions blockOptions)
        {
            var loader = new TransformBlock<QualifiedObjectReference, ModuleItem<AlObject>>(load, blockOptions);
            var translator = new ActionBlock<ModuleItem<AlObject>>(translate, blockOptions);
            // Only loaded objects go to the translator. PropagateCompletion completes or faults
            // the translator together with the loader.
            loader.LinkTo(translator, new DataflowLinkOptions { PropagateCompletion = true }, loaded => loaded is not null);
            // A null result (an object that was not loaded) is dropped here. With no block to take
            // it, it would stay in the loader's output and the loader would never complete.
            loader.LinkTo(DataflowBlock.NullTarget<ModuleItem<AlObject>>());
            // Post always accepts here, because the options set no bounded capacity.
            foreach (var objectRef in CodeObjects()) loader.Post(objectRef);
            loader.Complete();
            // Ends when every posted object is translated; a failure in either block faults this
            // and ends the pass.
            await translator.Completion;
        }

        /// The objects of the workspace declared once in their module, in an .al file, or in a package's symbol file that gives their
        /// procedures (whose calls from the workspace then reach them).
        IEnumerable<QualifiedObjectReference> CodeObjects()
        {
            var symbols = options.Workspace;
            // Lazy: each object is checked only as RunAsync posts it.
            foreach (var descriptor in symbols.objects.Select(DispatchSupport.TranslatorHelpers.ObjectDescriptorSelector))
            {
                var objectRef = new QualifiedObjectReference(descriptor.moduleId, descriptor.idReference);
                // Yielded only when the module declares the object once (its unique symbol is this
                // descriptor's), its compilation unit is found, and it is either an .al file or
                // its symbol file's object index has results.
                if (symbols.TryObjectSymbol(objectRef) is { IsSome: true } unique && unique.Value == descriptor.symbol
                    && symbols.Workspace.TryGetCompilationUnit(objectRef) is { } unit
                    && (unit.Value.Type.Equals(CompilationUnitType.Al) || !symbols.objects[descriptor.symbol].objectIndex.results.IsEmpty))
                    yield return objectRef;
            }
        }

        /// The symbol of a loaded object (none when its module declares it more than once).
        internal FSharpValueOption<int> SymbolOf(ModuleItem<AlObject> alObject) =>
            options.Workspace.TryObjectSymbol(new QualifiedObjectReference(alObject.ModuleId, alObject.Item.IdReference));

        /// <summary>
        /// Runs before any object is translated. It uses one writer, which is returned to the pool
        /// even when this fails.
        /// </summary>
        void WriteModulesAndObjects()
        {
            var symbols = options.Workspace;
            var writer = writers.Get();
            try
            {
                var modules = new Dictionary<Guid, int>();
                foreach (var module in symbols.modules.Values)
                {
                    writer.StartWriteNode(NodeLabel.module);
                    writer.WriteProperty(NodePropertyName.Name, module.Name);
                    // The module's id is also stored, as a string value.
                    writer.WriteProperty(NodePropertyName.StringValue, module.Id.ToString());
                    modules[module.Id] = writer.StopWriteNode();
                }
                var objects = new Dictionary<int, int>();
                foreach (var descriptor in symbols.objects.Select(DispatchSupport.TranslatorHelpers.ObjectDescriptorSelector))
                {
                    // Implicit and Record objects get no node and no entry in objectNodes or
                    // objectSymbols.
                    if (descriptor.ObjectType is ObjectType.Implicit or ObjectType.Record) continue;
                    // An object referred to by number keeps that number on its node; an object
                    // referred to otherwise gets none.
                    var node = writer.WriteObjectTypeNode(descriptor.ObjectType, descriptor.Name, descriptor.idReference.Reference is Reference.Id id
                        ? FSharpValueOption<int>.NewValueSome(id.Item) : FSharpValueOption<int>.ValueNone);
                    // An object whose module has no node still gets its own node, just without a
                    // Contains edge.
                    if (modules.TryGetValue(descriptor.moduleId, out var module)) Edge(writer, module, EdgeLabel.Contains, node);
                    objects[descriptor.symbol] = node;
                }
                moduleNodes = modules.ToFrozenDictionary();
                objectNodes = objects.ToFrozenDictionary();
                // Built from the same pairs, so each node maps back to the symbol it was written
                // for.
                objectSymbols = objects.ToFrozenDictionary(kv => kv.Value, kv => kv.Key);
            }
            finally
            {
                writers.Return(writer);
            }
        }

        /// <summary>
        /// Writes an edge with no properties; the start and stop calls must pair.
        /// </summary>
        internal static void Edge(ICodeGraphWriter writer, int source, EdgeLabel label, int target)
        {
            writer.StartWriteEdge(source, label, target);
            writer.StopWriteEdge();
        }

        /// Translates one object (its syntax or its name resolution) with a writer of the pool; a failure is kept for the
        /// object and goes to the exception handler.
        internal void TranslateObject(WorkspaceCodeGraphTranslatorBlock block, ModuleItem<AlObject> alObject, ConcurrentDictionary<int, Exception> errors,
            Func<ModuleItem<AlObject>, Exception, FSharpFunc<Unit, Unit>> failure, Action<ObjectTranslation> translate)
        {
            // An object without a unique symbol is skipped, and no error is recorded for it.
            if (SymbolOf(alObject) is not { IsSome: true } symbol) return;
            var writer = writers.Get();
            try
            {
                // Each call takes its own writer from the pool, so translations running at once
                // never share one.
                translate(new ObjectTranslation(this, writer, symbol.Value, alObject.Item));
            }
            catch (Exception ex)
            {
                // Recorded before the handler runs, because the handler may rethrow and end the
                // translation.
                errors[symbol.Value] = ex;
                var handler = options.ExceptionHandler;
                // The default handler runs only when TryHandle returns false; it gets the caller's
                // failure function for this object.
                if (!handler.TryHandle.Invoke(Tuple.Create(block, ex))) handler.RunDefaultHandler.Invoke(Tuple.Create(block, failure(alObject, ex)));
            }
            finally
            {
                writers.Return(writer);
            }
        }

        /// The dispatch index of what is translated so far.
        DispatchIndex DispatchIndexOf()
        {
            // The lookups the translator never fills stay empty.
            FrozenDictionary<K, V> Empty<K, V>() => DispatchIndex.EmptyLookup<K, V>();
            // These are copies of the current maps: anything added after this call is not in the
            // index.
            return new DispatchIndex(objectNodes,
                new TableDispatchIndex(Empty<int, int>(), Empty<int, int>(), Empty<int, int>(), dispatchers.ToFrozenDictionary(), Empty<TableFieldDispatch, int>(),
                    tableEvents.ToFrozenDictionary(), Empty<TableFieldEvent, int>()),
                new PageDispatchIndex(pageRuns.ToFrozenDictionary(), Empty<int, int>(), Empty<int, int>(), Empty<int, int>(), Empty<int, int>(), Empty<int, int>(), Empty<int, int>(),
                    Empty<DeclarationNameDispatchKey, int>(), Empty<DeclarationNameDispatchKey, int>(), Empty<DeclarationNameDispatchKey, int>(), Empty<DeclarationNameDispatchKey, int>(),
                    pageEvents.ToFrozenDictionary(), Empty<PageFieldEvent, int>()),
                new ReportDispatchIndex(reportRuns.ToFrozenDictionary(), Empty<int, int>(), Empty<int, int>(), Empty<DeclarationNameDispatchKey, int>()),
                new XmlPortDispatchIndex(Empty<int, int>(), Empty<int, int>(), Empty<int, int>(), Empty<int, int>(), Empty<DeclarationIdDispatchKey, int>()),
                new QueryDispatchIndex(Empty<int, int>(), Empty<int, int>(), Empty<int, int>(), Empty<int, int>()),
                new CodeunitDispatchIndex(codeunitRuns.ToFrozenDictionary()));
        }

        /// The node of a built-in function, written the first time code calls it.
        internal int BuiltInNode(ICodeGraphWriter writer, BuiltInFunctionDefinition function)
        {
            // One name map per type, made on first use. Names ignore case, so "Message" and
            // "MESSAGE" share one node.
            var byName = builtIns.GetOrAdd(function.TypeId, _ => new ConcurrentDictionary<string, int>(StringComparer.OrdinalIgnoreCase));
            // The lock makes the check and the write a single step, so two objects calling the
            // same function at once still write only one node.
            lock (byName)
            {
                if (byName.TryGetValue(function.Name, out var node)) return node;
                writer.StartWriteNode(NodeLabel.BuiltInFunction);
                writer.WriteProperty(NodePropertyName.Name, function.Name);
                writer.WriteProperty(NodePropertyName.Type, TypeIdModule.typeName(function.TypeId));
                // The node goes into the file of whichever writer first needed it.
                return byName[function.Name] = writer.StopWriteNode();
            }
        }

        /// The dispatcher of a manipulation of a table's records, written the first time code does it: it flows to the
        /// table's triggers of the manipulation when they run, and to its publishers of the events before and after it.
        internal int DispatcherNode(ICodeGraphWriter writer, int table, TableManipulation manipulation, ThreeValuedLogic runTrigger)
        {
            var key = new TableManipulationDispatch(table, manipulation, runTrigger);
            // Locks the whole map so a dispatcher is written once per table, manipulation and
            // runTrigger. The same manipulation with a different runTrigger value gets its own
            // node.
            lock (dispatchers)
            {
                if (dispatchers.TryGetValue(key, out var node)) return node;
                // The table must have an object node; a table with none throws here.
                node = writer.WriteDispatcherNode(manipulation, runTrigger, objectNodes[table]);
                // Trigger edges are left out only when runTrigger is false; unknown and true both
                // get them.
                if (!runTrigger.IsFalse && tableTriggers.TryGetValue((table, manipulation), out var triggers))
                    foreach (var trigger in triggers) Edge(writer, node, EdgeLabel.Flow, trigger);
                // Publisher edges don't depend on runTrigger: there is one per timing whose table
                // event is known at this point.
                foreach (var timing in EventPublisherTiming.All)
                    if (tableEvents.TryGetValue(new TableEvent(table, DatabaseTriggerEventExtensions.ToDatabaseTriggerEvent(manipulation, timing)), out var publisher))
                        Edge(writer, node, EdgeLabel.Flow, publisher);
                return dispatchers[key] = node;
            }
        }
    }
}

namespace DispatchSupport
{
    internal static partial class TranslatorHelpers
    {
        /// <summary>
        /// Failures are kept in syntaxErrors and handled as TranslateObjectSyntax failures.
        /// </summary>
        internal static Task StartTranslateObjectSyntaxTask(
            WorkspaceCodeGraphTranslator translator,
            ConcurrentDictionary<int, IReadOnlyDictionary<int, FSharpList<int>>> flowExpressionIndices,
            ConcurrentDictionary<int, IReadOnlyDictionary<int, FSharpList<TableRelation>>> tableRelationIndices,
            ModuleItem<AlObject> alObject) =>
            Task.Run(() => translator.TranslateObject(WorkspaceCodeGraphTranslatorBlock.TranslateObjectSyntax, alObject, translator.syntaxErrors,
                SyntaxTranslateFailure, translation => translation.TranslateSyntax(flowExpressionIndices, tableRelationIndices)));

        /// <summary>
        /// Name resolution gets only the flow expression indices; its failures go to
        /// nameResolutionErrors.
        /// </summary>
        internal static Task StartTranslateObjectNameResolutionTask(
            WorkspaceCodeGraphTranslator translator,
            ConcurrentDictionary<int, IReadOnlyDictionary<int, FSharpList<int>>> flowExpressionIndices,
            ConcurrentDictionary<int, IReadOnlyDictionary<int, FSharpList<TableRelation>>> tableRelationIndices,
            ModuleItem<AlObject> alObject) =>
            Task.Run(() => translator.TranslateObject(WorkspaceCodeGraphTranslatorBlock.TranslateObjectNameResolution, alObject, translator.nameResolutionErrors,
                NameResolutionFailure, translation => translation.TranslateNameResolution(flowExpressionIndices)));
    }
}
