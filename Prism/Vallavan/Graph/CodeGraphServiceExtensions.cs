/*
 * Extension methods on ICodeGraphService that run SPARQL queries against the code graph and stream
 * typed results as F# asynchronous sequences, plus two synchronous lookups of per-symbol errors in
 * the configured symbol table index. QueryStream is the shared path: it executes a query,
 * deserializes each JSON element as it arrives and disposes the result stream when enumeration
 * ends. Each Find...Async method builds a query and opens a tracing activity that lasts as long as
 * the enumeration. It parses each raw row into RDF node ids and labels, keeps rows that parse and
 * records a span event for the rest. Several translate parsed keys through the index's
 * ReverseObjectLookup, so that index must describe the same graph the queries read. None of the
 * sequence methods does any work until a caller starts enumerating the returned sequence.
 */
using System;
using System.Threading;
using FSharp.Control;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System.Text.Json;
using DispatchSupport;
using Vallavan.Basis;
using Vallavan.Graph.Sparql;
using Vallavan.License;
using Vallavan.Semantics;
using Vallavan.Index;
using System.Runtime.ExceptionServices;
using System.Diagnostics;

namespace Vallavan.Graph;

public static partial class CodeGraphServiceExtensions
{
    /// <summary>
    /// Every Find method here passes these options to QueryStream explicitly. QueryStream uses
    /// System.Text.Json defaults only when a caller passes None.
    /// </summary>
    internal static JsonSerializerOptions DefaultJsonSerializerOptions =>
        SerializerDefaults.Options;

    /// <summary>
    /// Looks the symbol up in the syntax-error table of the configured symbol table index and wraps
    /// the stored exception in Some. An unknown symbol yields None, which F# represents as null, so
    /// callers must test the option rather than dereference it.
    /// </summary>
    public static FSharpOption<Exception> FindSymbolError(this ICodeGraphService @this, int symbol)
    {
        var index = @this.Configuration._InternalSymbolTableIndex;

        if (index.SyntaxErrorLookup.TryGetValue(symbol, out var result))
        {
            return FSharpOption<Exception>.Some(result);
        }
        else
        {
            // Returning null is how FSharpOption None is written from C#; it means "no entry", not
            // failure.
            return null;
        }
    }

    /// <summary>
    /// Same shape as FindSymbolError but reads the name-resolution error table. A symbol can have
    /// an entry in either table, both or neither, and each method answers only for its own table.
    /// </summary>
    public static FSharpOption<Exception> FindSymbolFailure(this ICodeGraphService @this, int symbol)
    {
        var index = @this.Configuration._InternalSymbolTableIndex;

        if (index.NameResolutionErrorLookup.TryGetValue(symbol, out var result))
        {
            return FSharpOption<Exception>.Some(result);
        }
        else
        {
            return null;
        }
    }

    public static FSharp.Control.IAsyncEnumerable<TResult> QueryStream<TResult>(
        this ICodeGraphService @this,
        string query,
        FSharpOption<JsonSerializerOptions> serializerSettings = default)
    {
        // Delay defers ExecuteSparql until enumeration starts. Binding
        // FSharpAsync.CancellationToken picks up the token of the workflow that enumerates the
        // sequence, so cancelling the consumer also cancels the deserializer below.
        return AsyncSeqExtensions.asyncSeq.Delay(FuncConvert.FromFunc((Unit _) =>
            AsyncSeqExtensions.asyncSeq.Bind(FSharpAsync.CancellationToken, FuncConvert.FromFunc((CancellationToken ct) =>
                AsyncSeqExtensions.asyncSeq.Bind(ExecuteSparql(@this, query),
                    FuncConvert.FromFunc((SparqlResultsStream sparqlStream) =>
                        AsyncSeqExtensions.asyncSeq.Using(sparqlStream,
                            FuncConvert.FromFunc((SparqlResultsStream sparqlStream) =>
                            {
                                // Using ties the result stream's lifetime to this inner sequence.
                                // The stream is disposed when deserialization finishes or throws,
                                // or when the consumer stops early, so callers never dispose it
                                // themselves.
                                System.Collections.Generic.IAsyncEnumerable<TResult> enumerable;

                                // Some supplies explicit options, while None passes null, which
                                // System.Text.Json treats as its default options.
                                // DeserializeAsyncEnumerable expects a JSON array at the root and
                                // yields one TResult per element as bytes arrive, without
                                // buffering the whole result.
                                if (serializerSettings is not null)
                                {
                                    var options = serializerSettings.Value;

                                    enumerable = JsonSerializer.DeserializeAsyncEnumerable<TResult>(sparqlStream.Json, options,
                                        ct);
                                }
                                else
                                {
                                    enumerable = JsonSerializer.DeserializeAsyncEnumerable<TResult>(sparqlStream.Json, (JsonSerializerOptions)null,
                                        ct);
                                }

                                // Converts the .NET async enumerable into the F# AsyncSeq type
                                // that the rest of this class composes with collect and Using.
                                return AsyncSeqInterop.ofAsyncEnum(enumerable);
                            }))))))));
    }

    /// <summary>
    /// Resolves the key's object reference to an object symbol id without surrounding context, then
    /// hands the local part of the key to the int-based FindNavigationSymbol overload. If the
    /// object reference is not found, the result is ValueNone and the overload is never called.
    /// </summary>
    public static FSharpValueOption<int> FindNavigationSymbol(
        this ICodeGraphService @this,
        NavigationKey key,
        WorkspaceSymbolIndex symbols)
    {
        var objectSymbol = symbols.TryContextFreeObjectSymbol(key.ObjectReference);

        if (objectSymbol.IsSome)
        {
            var objectSymbolId = objectSymbol.Value;

            return FindNavigationSymbol(@this, objectSymbolId, key.LocalKey);
        }
        else
        {
            return FSharpValueOption<int>.ValueNone;
        }
    }

    /// <summary>
    /// Immutable pair of a graph node id and an optional label, produced by
    /// FindContextFreeFlowsAsync. Equality, ordering and hashing all include the label, so the same
    /// id with and without a label gives two distinct values.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ContextFreeGraphNode : IEquatable<ContextFreeGraphNode>, IComparable<ContextFreeGraphNode>, IComparable
    {
        /// <summary>
        /// The fields are internal so the comparison members can read another instance's values
        /// directly; nothing in this class reassigns them after construction.
        /// </summary>
        internal int nodeId;
        internal FSharpValueOption<NodeLabel> nodeLabel;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int Id => nodeId;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpValueOption<NodeLabel> Label => nodeLabel;

        public ContextFreeGraphNode(int id, FSharpValueOption<NodeLabel> label)
        {
            nodeId = id;
            nodeLabel = label;
        }

        /// <summary>
        /// %+A prints the record in F# structured form with field names, so the text follows the F#
        /// formatter rather than a hand-written layout.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<ContextFreeGraphNode, string>, Unit, string, string, ContextFreeGraphNode>("%+A"))
                .Invoke(this);
        }

        /// <summary>
        /// Orders by id first, then by label under F# generic comparison, where ValueNone sorts
        /// before any ValueSome. For example, (3, some label) precedes (5, ValueNone) because 3
        /// &lt; 5 decides alone, while (5, ValueNone) precedes (5, ValueSome x) on the label. A
        /// null other sorts before this instance, hence 1.
        /// </summary>
        public int CompareTo(ContextFreeGraphNode other)
        {
            if (other is null)
            {
                return 1;
            }

            var result = nodeId.CompareTo(other.nodeId);

            if (result != 0)
            {
                return result;
            }

            return ((System.Collections.IStructuralComparable)nodeLabel).CompareTo(other.nodeLabel, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is another type. A null obj casts to null
        /// and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((ContextFreeGraphNode)obj);
        }

        /// <summary>
        /// Ids must match and labels must be equal under F# equality, with ValueNone equal only to
        /// ValueNone.
        /// </summary>
        public bool Equals(ContextFreeGraphNode other)
        {
            return other is not null
                && nodeId == other.nodeId
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(nodeLabel, other.nodeLabel);
        }

        public override bool Equals(object obj)
        {
            return obj is ContextFreeGraphNode other && Equals(other);
        }

        /// <summary>
        /// Folds the label hash and then the id into an accumulator. Each step adds a fixed
        /// constant plus the accumulator shifted left by 6 and right by 2, so the result depends on
        /// field order. It stays consistent with Equals because both use the same two fields with
        /// F# generic comparers.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = 0;
            hash = -1640531527 + (((System.Collections.IStructuralEquatable)nodeLabel).GetHashCode(LanguagePrimitives.GenericEqualityComparer) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (nodeId + ((hash << 6) + (hash >> 2)));
            return hash;
        }
    }

    /// <summary>
    /// Streams the nodes reached from originNodeId along flows in the given direction. The limit
    /// and the chosen detail level go into the query text, and the optional logger is used only to
    /// note cancellation.
    /// </summary>
    public static FSharp.Control.IAsyncEnumerable<ContextFreeGraphNode> FindContextFreeFlowsAsync(
        this ICodeGraphService @this,
        int originNodeId,
        FlowDirection direction,
        FSharpOption<int> limit = default,
        FSharpOption<FlowDetail> detail = default,
        FSharpOption<Serilog.ILogger> logger = default)
    {
        return AsyncSeqExtensions.asyncSeq.Delay(FuncConvert.FromFunc((Unit _) =>
        {
            // The trace and its activity are created inside Delay, so each enumeration gets its
            // own span. Using ends the span when that enumeration stops, including on error or
            // early exit.
            var trace = new Trace<ICodeGraphService>(PrismActivitySources.activitySource);

            return AsyncSeqExtensions.asyncSeq.Using(trace.Info("FindContextFreeFlowsAsync"),
                FuncConvert.FromFunc((System.Diagnostics.Activity span) =>
                {
                    // Tags are set before the query is built, so they are on the span even if
                    // execution later fails.
                    span.Tag("service.id", @this.Configuration.ServiceId);
                    span.Tag("node.id", originNodeId);
                    span.Tag("direction", direction);

                    // The limit is tagged only when given, so a missing limit tag means no limit
                    // was passed.
                    if (limit is not null)
                    {
                        var limitValue = limit.Value;

                        span.Tag("limit", limitValue);
                    }

                    // Putting an empty sequence in front adds no elements; every result comes from
                    // the delayed sequence that follows.
                    return AsyncSeqExtensions.asyncSeq.Combine(AsyncSeq.empty<ContextFreeGraphNode>(), AsyncSeqExtensions.asyncSeq.Delay(
                        FuncConvert.FromFunc((Unit _) =>
                            AsyncSeqExtensions.asyncSeq.Bind(FSharpAsync.OnCancel(FuncConvert.FromAction(() =>
                            {
                                // OnCancel registers this handler on the current workflow's token
                                // and returns a registration, which Using disposes when
                                // enumeration ends. The debug line is therefore written only if
                                // cancellation arrives while rows are still streaming, and only
                                // when a logger was passed.
                                if (logger is not null)
                                {
                                    var log = logger.Value;

                                    log.Debug("ICodeGraphService FindContextFreeFlowsAsync cancelled");
                                }
                            })),
                            FuncConvert.FromFunc((System.IDisposable onCancel) =>
                                AsyncSeqExtensions.asyncSeq.Using(onCancel, FuncConvert.FromFunc((System.IDisposable _) =>
                                {
                                    // A requested detail is used only when the configured default
                                    // reports that it contains it; otherwise, or when none is
                                    // requested, the configured default is queried. For example,
                                    // with no detail argument the configured value is used
                                    // unchanged, and a requested value outside it silently falls
                                    // back; the flow_detail tag shows which one was used.
                                    var flowDetailConfigured = @this.Configuration._DefaultFlowDetail;

                                    var flowDetailQueried = detail is null
                                        ? flowDetailConfigured
                                        : flowDetailConfigured.Contains(detail.Value)
                                            ? detail.Value
                                            : flowDetailConfigured;

                                    span.Tag("flow_detail", flowDetailQueried);

                                    var query = SparqlQueries.getFlowsSparql(originNodeId, direction, limit, flowDetailQueried);

                                    // Maps one raw row to zero or one node. A parsable id with a
                                    // parsable label gives a labelled node, and a parsable id
                                    // whose label text does not parse gives an unlabelled node. A
                                    // row whose key is not a node id is dropped after a span
                                    // event. The id is parsed again for the unlabelled case
                                    // because the first match is scoped to its own if block.
                                    FSharp.Control.IAsyncEnumerable<ContextFreeGraphNode> ChooseResult(JsonShapes.Flow tempResult)
                                    {
                                        string key = tempResult.key;
                                        string value = tempResult.value;

                                        if (RdfUriActivePatterns.TryParseNodeId(key) is { IsSome: true } nodeKey)
                                        {
                                            if (RdfUriActivePatterns.TryParseNodeLabel(value) is { IsSome: true } nodeLabel)
                                            {
                                                return AsyncSeq.singleton(new ContextFreeGraphNode(nodeKey.Value, FSharpValueOption<NodeLabel>.NewValueSome(nodeLabel.Value)));
                                            }
                                        }

                                        // However, it's valid to have a node with no label.
                                        if (RdfUriActivePatterns.TryParseNodeId(key) is { IsSome: true } nodeKey1)
                                        {
                                            return AsyncSeq.singleton(new ContextFreeGraphNode(nodeKey1.Value, FSharpValueOption<NodeLabel>.ValueNone));
                                        }

                                        // Reached only when the key itself failed to parse; label
                                        // failures never get here.
                                        span.Event("UnknownSparqlResultShape");

                                        // This isn't a node so drop it.
                                        return AsyncSeq.empty<ContextFreeGraphNode>();
                                    }

                                    // collect flattens the zero-or-one sequences in row order, so
                                    // output follows the JSON result order and rows are read
                                    // lazily as the consumer pulls.
                                    return AsyncSeq.collect(
                                        FuncConvert.FromFunc((JsonShapes.Flow tempResult) => ChooseResult(tempResult)),
                                        @this.QueryStream<JsonShapes.Flow>(query, FSharpOption<JsonSerializerOptions>.Some(DefaultJsonSerializerOptions)));
                                })))))));
                }));
        }));
    }

    /// <summary>
    /// Streams commit analysis results for the whole workspace from a fixed query. Unlike the other
    /// Find methods it takes no node argument and logs cancellation through the configured internal
    /// logger.
    /// </summary>
    public static FSharp.Control.IAsyncEnumerable<CommitAnalysisResult> FindProceduralCommitsAsync(this ICodeGraphService @this)
    {
        return AsyncSeqExtensions.asyncSeq.Delay(FuncConvert.FromFunc((Unit _) =>
        {
            var trace = new Trace<ICodeGraphService>(PrismActivitySources.activitySource);

            return AsyncSeqExtensions.asyncSeq.Using(trace.Info("FindProceduralCommitsAsync"),
                FuncConvert.FromFunc((System.Diagnostics.Activity span) =>
                    AsyncSeqExtensions.asyncSeq.Bind(FSharpAsync.OnCancel(FuncConvert.FromAction(() =>
                        {
                            @this.Configuration._InternalLogger.Debug("Workspace commit analysis canceled");
                        })),
                        FuncConvert.FromFunc((System.IDisposable onCancel) =>
                            AsyncSeqExtensions.asyncSeq.Using(onCancel, FuncConvert.FromFunc((System.IDisposable _) =>
                            {
                                // The service id is the only tag because the query has no
                                // parameters.
                                span.Tag("service.id", @this.Configuration.ServiceId);

                                // TryWith catches exceptions raised while building or streaming
                                // the rows, records them on the span and rethrows.
                                // Capture(...).Throw() keeps the original stack trace; the throw
                                // after it is never reached and only satisfies the lambda's
                                // declared return type.
                                return AsyncSeqExtensions.asyncSeq.TryWith(AsyncSeqExtensions.asyncSeq.Delay(FuncConvert.FromFunc((Unit _) =>
                                    {
                                        // The index is read when enumeration starts, so each run
                                        // uses whichever index the configuration holds at that
                                        // moment.
                                        var index = @this.Configuration._InternalSymbolTableIndex;
                                        var revObjectIndex = index.ReverseObjectLookup;

                                        var query = SparqlQueries.proceduralCommitsQuery.QueryString;

                                        return AsyncSeq.collect(
                                            FuncConvert.FromFunc((JsonShapes.Commit tempResult) =>
                                            {
                                                // Each row carries three node URIs, a file path and
                                                // an effect kind text. Every field except the path
                                                // must parse, or the row is dropped as an unknown
                                                // shape.
                                                var authorityGrantingSymbol = tempResult.AuthorityGranting;
                                                var databaseEffectingSymbol = tempResult.DatabaseEffecting;
                                                var objectEffectingSymbol = tempResult.ObjectEffecting;
                                                var filePath = tempResult.FilePath;
                                                var effectKindText = tempResult.EffectKind;

                                                if (RdfUriActivePatterns.TryParseNodeId(authorityGrantingSymbol) is { IsSome: true } authorityGrantingNode)
                                                {
                                                    var authorityGrantingKey = authorityGrantingNode.Value;

                                                    if (RdfUriActivePatterns.TryParseNodeId(databaseEffectingSymbol) is { IsSome: true } databaseEffectingNode)
                                                    {
                                                        var databaseEffectingKey = databaseEffectingNode.Value;

                                                        if (RdfUriActivePatterns.TryParseNodeId(objectEffectingSymbol) is { IsSome: true } objectEffectingNode)
                                                        {
                                                            var objectEffectingKey = objectEffectingNode.Value;

                                                            if (RdfUri.TryEffectKindTagged(effectKindText) is { IsSome: true } effectKindTagged)
                                                            {
                                                                var effectKindTag = effectKindTagged.Value;
                                                                var effectKind = ProceduralEffectKinds.OfString(effectKindTag);

                                                                // Authority-granting and object-effecting keys are
                                                                // translated to ids through ReverseObjectLookup,
                                                                // while the database-effecting key goes into the
                                                                // result as parsed. A fully parsed row can still be
                                                                // dropped, with an event naming the missing key. The
                                                                // authority key is checked first, so when both are
                                                                // missing only its event is recorded.
                                                                if (revObjectIndex.TryGetValue(authorityGrantingKey, out var authorityGrantingId))
                                                                {
                                                                    if (revObjectIndex.TryGetValue(objectEffectingKey, out var objectEffectingId))
                                                                    {
                                                                        var commit = new CommitAnalysisResult(authorityGrantingId, databaseEffectingKey, objectEffectingId, filePath, effectKind);

                                                                        return AsyncSeq.singleton(commit);
                                                                    }
                                                                    else
                                                                    {
                                                                        span.Event<object>("ObjectEffectingNotInGraphIndex", [new Tuple<string, object>("object_effecting", objectEffectingKey)]);

                                                                        return AsyncSeq.empty<CommitAnalysisResult>();
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    span.Event<object>("AuthorityGrantingNotInGraphIndex", [new Tuple<string, object>("authority_granting", authorityGrantingKey)]);

                                                                    return AsyncSeq.empty<CommitAnalysisResult>();
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // Unknown format, swallow
                                                span.Event("UnknownSparqlResultShape");

                                                // Only parse failures fall through to here; lookup
                                                // misses have already returned with their own
                                                // events.
                                                return AsyncSeq.empty<CommitAnalysisResult>();
                                            }),
                                            @this.QueryStream<JsonShapes.Commit>(query, FSharpOption<JsonSerializerOptions>.Some(DefaultJsonSerializerOptions)));
                                    })),
                                    FuncConvert.FromFunc<Exception, FSharp.Control.IAsyncEnumerable<CommitAnalysisResult>>(ex =>
                                    {
                                        span.TagException(ex);

                                        ExceptionDispatchInfo.Capture(ex).Throw();

                                        throw new Exception("Unreachable code detected.");
                                    }));
                            }))))));
        }));
    }

    /// <summary>
    /// Streams the node ids from a query built for originNodeId. Each id is the parsed object term
    /// of a row and is yielded without going through ReverseObjectLookup.
    /// </summary>
    public static FSharp.Control.IAsyncEnumerable<int> FindProceduralCommitsOutAsync(this ICodeGraphService @this, int originNodeId)
    {
        return AsyncSeqExtensions.asyncSeq.Delay(FuncConvert.FromFunc((Unit _) =>
        {
            var trace = new Trace<ICodeGraphService>(PrismActivitySources.activitySource);

            return AsyncSeqExtensions.asyncSeq.Using(trace.Info("FindProceduralCommitsOutAsync"),
                FuncConvert.FromFunc((System.Diagnostics.Activity span) =>
                {
                    span.Tag("service.id", @this.Configuration.ServiceId);
                    span.Tag("node.id", originNodeId);

                    // Same error pattern as FindProceduralCommitsAsync: the exception is tagged on
                    // the span and rethrown with its stack trace intact.
                    return AsyncSeqExtensions.asyncSeq.TryWith(AsyncSeqExtensions.asyncSeq.Delay(FuncConvert.FromFunc((Unit _) =>
                        {
                            var query = SparqlQueries.getProceduralCommittingSparql(originNodeId);

                            return AsyncSeq.collect(
                                FuncConvert.FromFunc((JsonShapes.Node tempResult) =>
                                {
                                    var objectTermText = tempResult.ObjectTerm;

                                    // A row whose object term is not a node URI is dropped after
                                    // an event, so fewer ids than rows can come out.
                                    if (RdfUriActivePatterns.TryParseNodeId(objectTermText) is { IsSome: true } objectKey)
                                    {
                                        return AsyncSeq.singleton(objectKey.Value);
                                    }
                                    else
                                    {
                                        // Unknown format, swallow
                                        span.Event("UnknownSparqlResultShape");

                                        return AsyncSeq.empty<int>();
                                    }
                                }),
                                @this.QueryStream<JsonShapes.Node>(query, FSharpOption<JsonSerializerOptions>.Some(DefaultJsonSerializerOptions)));
                        })),
                        FuncConvert.FromFunc<Exception, FSharp.Control.IAsyncEnumerable<int>>(ex =>
                        {
                            span.TagException(ex);

                            ExceptionDispatchInfo.Capture(ex).Throw();

                            throw new Exception("Unreachable code detected.");
                        }));
                }));
        }));
    }

    /// <summary>
    /// Streams the results whose base table resolves to baseObjectSymbol. The query text is the
    /// same for every call, so the filtering happens here row by row, after each base table key is
    /// translated through ReverseObjectLookup.
    /// </summary>
    public static FSharp.Control.IAsyncEnumerable<RimdAnalysisResult> FindProceduralRimdAsync(this ICodeGraphService @this, int baseObjectSymbol)
    {
        return AsyncSeqExtensions.asyncSeq.Delay(FuncConvert.FromFunc((Unit _) =>
        {
            var trace = new Trace<ICodeGraphService>(PrismActivitySources.activitySource);

            return AsyncSeqExtensions.asyncSeq.Using(trace.Info("FindProceduralRimdAsync"),
                FuncConvert.FromFunc((System.Diagnostics.Activity span) =>
                {
                    span.Tag("service.id", @this.Configuration.ServiceId);
                    span.Tag("base_object.symbol", baseObjectSymbol);

                    return AsyncSeqExtensions.asyncSeq.TryWith(AsyncSeqExtensions.asyncSeq.Delay(FuncConvert.FromFunc((Unit _) =>
                        {
                            // The index is captured once per enumeration, and ReverseObjectLookup
                            // is read for a row only after its three fields have parsed.
                            var index = @this.Configuration._InternalSymbolTableIndex;

                            var query = SparqlQueries.proceduralRimdQuery.QueryString;

                            return AsyncSeq.collect(
                                FuncConvert.FromFunc((JsonShapes.Rimd tempResult) =>
                                {
                                    // The base table and declaring owner must parse as node ids
                                    // and the implementation root as a node label; any failure
                                    // drops the row as an unknown shape.
                                    if (RdfUriActivePatterns.TryParseNodeId(tempResult.BaseTable) is { IsSome: true } baseTableKey)
                                    {
                                        if (RdfUriActivePatterns.TryParseNodeId(tempResult.DeclOwner) is { IsSome: true } declOwnerKey)
                                        {
                                            if (RdfUriActivePatterns.TryParseNodeLabel(tempResult.ImplRoot) is { IsSome: true } implRootLabel)
                                            {
                                                var revObjectIndex = index.ReverseObjectLookup;

                                                var baseTable = baseTableKey.Value;
                                                var declOwner = declOwnerKey.Value;

                                                // Order matters for diagnostics. A base table
                                                // missing from the index records
                                                // TableObjectNotInGraphIndex even for rows of some
                                                // other base object, because the filter on
                                                // baseObjectSymbol can run only after translation.
                                                if (revObjectIndex.TryGetValue(baseTable, out var baseTableId))
                                                {
                                                    // Rows for other base objects are expected from this
                                                    // shared query and are dropped without an event. For
                                                    // example, with baseObjectSymbol 7 a row whose base
                                                    // table maps to 9 yields nothing, while one mapping
                                                    // to 7 goes on to the owner lookup.
                                                    if (baseTableId != baseObjectSymbol)
                                                    {
                                                        return AsyncSeq.empty<RimdAnalysisResult>();
                                                    }

                                                    if (revObjectIndex.TryGetValue(declOwner, out var declOwnerId))
                                                    {
                                                        // Both ids in the result come from the index, and
                                                        // the path is copied from the row.
                                                        var rimd = new RimdAnalysisResult(declOwnerId, tempResult.Path, baseTableId, implRootLabel.Value);

                                                        return AsyncSeq.singleton(rimd);
                                                    }
                                                    else
                                                    {
                                                        span.Event<object>("DeclOwnerNotInGraphIndex", [new Tuple<string, object>("declOwner", declOwner)]);

                                                        return AsyncSeq.empty<RimdAnalysisResult>();
                                                    }
                                                }
                                                else
                                                {
                                                    span.Event<object>("TableObjectNotInGraphIndex", [new Tuple<string, object>("table", baseTable)]);

                                                    return AsyncSeq.empty<RimdAnalysisResult>();
                                                }
                                            }
                                        }
                                    }

                                    // Unknown format, swallow
                                    span.Event("UnknownSparqlResultShape");

                                    return AsyncSeq.empty<RimdAnalysisResult>();
                                }),
                                @this.QueryStream<JsonShapes.Rimd>(query, FSharpOption<JsonSerializerOptions>.Some(DefaultJsonSerializerOptions)));
                        })),
                        FuncConvert.FromFunc<Exception, FSharp.Control.IAsyncEnumerable<RimdAnalysisResult>>(ex =>
                        {
                            span.TagException(ex);

                            ExceptionDispatchInfo.Capture(ex).Throw();

                            throw new Exception("Unreachable code detected.");
                        }));
                }));
        }));
    }

    /// <summary>
    /// Streams object-and-label pairs from a query built for both originNodeId and tableId, so no
    /// filtering happens here. Unlike the commit and Rimd methods, the object key is not translated
    /// through ReverseObjectLookup; the parsed node id goes straight into the result.
    /// </summary>
    public static FSharp.Control.IAsyncEnumerable<RimdingAnalysisResult> FindProceduralRimdingAsync(this ICodeGraphService @this, int originNodeId, int tableId)
    {
        return AsyncSeqExtensions.asyncSeq.Delay(FuncConvert.FromFunc((Unit _) =>
        {
            var trace = new Trace<ICodeGraphService>(PrismActivitySources.activitySource);

            return AsyncSeqExtensions.asyncSeq.Using(trace.Info("FindProceduralRimdingAsync"),
                FuncConvert.FromFunc((System.Diagnostics.Activity span) =>
                {
                    span.Tag("service.id", @this.Configuration.ServiceId);
                    span.Tag("node.id", originNodeId);
                    span.Tag("table.id", tableId);

                    return AsyncSeqExtensions.asyncSeq.TryWith(AsyncSeqExtensions.asyncSeq.Delay(FuncConvert.FromFunc((Unit _) =>
                        {
                            var query = SparqlQueries.getProceduralRimdingSparql(originNodeId, tableId);

                            return AsyncSeq.collect(
                                FuncConvert.FromFunc((JsonShapes.Rimding tempResult) =>
                                    {
                                        var objectSymbolText = tempResult.RimdingObject;
                                        var objectLabelText = tempResult.RimdingLabel;

                                        // Both the object and its label must parse. A row with a
                                        // valid object but an unparsable label is dropped, whereas
                                        // FindContextFreeFlowsAsync keeps unlabelled nodes.
                                        if (RdfUriActivePatterns.TryParseNodeId(objectSymbolText) is { IsSome: true } objectSymbolKey)
                                        {
                                            if (RdfUriActivePatterns.TryParseNodeLabel(objectLabelText) is { IsSome: true } objectLabel)
                                            {
                                                var rimding = new RimdingAnalysisResult(objectSymbolKey.Value, objectLabel.Value);

                                                return AsyncSeq.singleton(rimding);
                                            }
                                        }

                                        // Unknown format, swallow
                                        span.Event("UnknownSparqlResultShape");

                                        return AsyncSeq.empty<RimdingAnalysisResult>();
                                    }),
                                @this.QueryStream<JsonShapes.Rimding>(query, FSharpOption<JsonSerializerOptions>.Some(DefaultJsonSerializerOptions)));
                        })),
                        FuncConvert.FromFunc<Exception, FSharp.Control.IAsyncEnumerable<RimdingAnalysisResult>>(ex =>
                        {
                            // As in the other methods, the failure is recorded on the span and
                            // rethrown unchanged, and the span ends when Using disposes it during
                            // unwinding.
                            span.TagException(ex);

                            ExceptionDispatchInfo.Capture(ex).Throw();

                            throw new Exception("Unreachable code detected.");
                        }));
                }));
        }));
    }
}
