using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.License;
using Vallavan.Syntax;

namespace Vallavan.Graph
{
    /// The results of a SPARQL query as the server sent them, in the format it chose.
    public sealed class SparqlResultsStream : IDisposable
    {
        internal readonly Stream stream;
        internal readonly FSharpOption<SparqlResultsFormat> format;

        public SparqlResultsStream(Stream stream, FSharpOption<SparqlResultsFormat> format)
        {
            this.stream = stream;
            this.format = format;
        }

        public Stream Stream => this.stream;

        public FSharpOption<SparqlResultsFormat> Format => this.format;

        /// The JSON results as an array of rows, each an object of the bound variables' values
        /// (`[{"key": "urn:...:1", "value": "urn:...#Procedure"}]`).
        public Stream Json
        {
            get
            {
                // Reads the whole source stream, which is not rewound, so this property can be
                // read only once per result. It expects the SPARQL JSON results shape. A missing
                // "results", "bindings" or "value" property throws KeyNotFoundException.
                using var document = JsonDocument.Parse(this.stream);
                var output = new MemoryStream();
                using (var writer = new Utf8JsonWriter(output))
                {
                    writer.WriteStartArray();
                    foreach (var binding in document.RootElement.GetProperty("results").GetProperty("bindings").EnumerateArray())
                    {
                        writer.WriteStartObject();
                        // Only each term's "value" is kept; its type and datatype are dropped.
                        // Variables unbound in a row are absent from that row's object.
                        foreach (var variable in binding.EnumerateObject())
                            writer.WriteString(variable.Name, variable.Value.GetProperty("value").GetString());
                        writer.WriteEndObject();
                    }
                    writer.WriteEndArray();
                }
                // Rewinds so the caller reads the array from the start. The caller owns and
                // disposes the returned stream.
                output.Position = 0;
                return output;
            }
        }

        /// <summary>
        /// Disposes only the source stream, not streams returned by Json.
        /// </summary>
        public void Dispose() => this.stream.Dispose();
    }

    /// How much of the flow graph a flow query follows.
    public enum FlowDetail
    {
        /// Calls between procedures and triggers.
        Procedural,
    }

    public static class FlowDetailExtensions
    {
        /// The edge labels followed at a detail level.
        public static FSharpList<EdgeLabel> FollowedEdgeLabels(FlowDetail detail) => ListModule.OfArray(new[] { EdgeLabel.Flow });

        /// The detail asked for, no more than this one.
        public static FlowDetail Limit(this FlowDetail max, FlowDetail detail) => detail <= max ? detail : max;

        /// <summary>
        /// True when detail is at or below max.
        /// </summary>
        public static bool Contains(this FlowDetail max, FlowDetail detail) => detail <= max;
    }

    /// The five SPARQL queries of the graph analyses (`CodeGraphServiceExtensions`).
    public static class SparqlQueries
    {
        /// <summary>
        /// The followed labels as SPARQL path alternatives joined by "|" in parentheses. A single
        /// label gives "(:X)".
        /// </summary>
        static string Path(FlowDetail detail) =>
            "(" + string.Join("|", FlowDetailExtensions.FollowedEdgeLabels(detail).Select(l => ":" + SemanticMeta.edgeLabels.Literal(l))) + ")";

        /// The nodes a node flows to (Out) or that flow to it (In), with their labels.
        public static string getFlowsSparql(int nodeId, FlowDirection direction, FSharpOption<int> limit, FlowDetail detail) =>
            RdfNamespaces.SparqlPrologue +
            "SELECT DISTINCT ?key ?value WHERE {\n" +
            (direction == FlowDirection.Out
                ? $"  aln:{nodeId} {Path(detail)}+ ?key .\n"
                : $"  ?key {Path(detail)}+ aln:{nodeId} .\n") +
            "  OPTIONAL { ?key rdf:type ?value }\n}" +
            (limit is null ? "" : $"\nLIMIT {limit.Value}");

        /// The procedures reached from a node that possibly commit.
        public static string getProceduralCommittingSparql(int nodeId) =>
            RdfNamespaces.SparqlPrologue +
            "SELECT DISTINCT ?ObjectTerm WHERE {\n" +
            $"  aln:{nodeId} :Flow* ?ObjectTerm .\n" +
            "  ?ObjectTerm :PossiblyCommittingProceduralFlow ?committed .\n}";

        /// The record reads and changes of the code reached from a node that refer to a table.
        public static string getProceduralRimdingSparql(int nodeId, int tableId) =>
            RdfNamespaces.SparqlPrologue +
            "SELECT DISTINCT ?RimdingObject ?RimdingLabel WHERE {\n" +
            $"  aln:{nodeId} :Flow* ?code .\n" +
            "  ?code :Contains ?RimdingObject .\n" +
            $"  ?RimdingObject rdf:type ?RimdingLabel ; ?refersTo aln:{tableId} .\n" +
            "  FILTER(STRSTARTS(STR(?RimdingLabel), STR(:Rimd_)))\n}";

        /// Every code node that possibly commits, the object that holds it, the objects whose code reaches it, and the
        /// effect (the name of what it calls that commits).
        public static readonly SparqlQuery proceduralCommitsQuery = new(
            RdfNamespaces.SparqlPrologue +
            "SELECT DISTINCT ?AuthorityGranting ?DatabaseEffecting ?ObjectEffecting ?EffectKind WHERE {\n" +
            "  ?DatabaseEffecting :PossiblyCommittingProceduralFlow ?effect .\n" +
            "  ?effect :Name ?EffectKind .\n" +
            "  ?ObjectEffecting :Contains+ ?DatabaseEffecting .\n" +
            "  ?start :Flow* ?DatabaseEffecting .\n" +
            "  ?AuthorityGranting :Contains+ ?start .\n}");

        /// Every record read or change (its label), the table it refers to, the object whose code holds it and the name of that code.
        public static readonly SparqlQuery proceduralRimdQuery = new(
            RdfNamespaces.SparqlPrologue +
            "SELECT DISTINCT ?BaseTable ?DeclOwner ?ImplRoot ?Path WHERE {\n" +
            "  ?rimd rdf:type ?ImplRoot ; ?refersTo ?BaseTable .\n" +
            "  FILTER(STRSTARTS(STR(?ImplRoot), STR(:Rimd_)))\n" +
            "  ?code :Contains ?rimd ; :Name ?Path .\n" +
            "  ?DeclOwner :Contains+ ?code .\n}");
    }

    /// A SPARQL query of the analyses.
    public sealed record SparqlQuery(string QueryString);

    /// The rows of the analyses' queries, by the names of their variables.
    public static class JsonShapes
    {
        /// <summary>
        /// Property names must match the query's variable names exactly, because the General
        /// defaults match names case-sensitively.
        /// </summary>
        public sealed record Flow(string key, string value);
        public sealed record Node(string ObjectTerm);
        public sealed record Rimding(string RimdingObject, string RimdingLabel);
        public sealed record Commit(string AuthorityGranting, string DatabaseEffecting, string ObjectEffecting, string FilePath, string EffectKind);
        public sealed record Rimd(string BaseTable, string DeclOwner, string ImplRoot, string Path);
    }

    public static class SerializerDefaults
    {
        public static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.General);
    }

    /// An object whose code reads or changes records, by its node and label.
    public sealed record RimdingAnalysisResult(int ObjectSymbol, NodeLabel Label);

    /// What code does that commits the database.
    public enum ProceduralEffectKind { Commit }

    public static class ProceduralEffectKinds
    {
        /// <summary>
        /// Case-insensitive. An unknown tag throws ArgumentException, and numeric strings such as
        /// "0" also parse.
        /// </summary>
        public static ProceduralEffectKind OfString(string tag) => Enum.Parse<ProceduralEffectKind>(tag, true);
    }

    public static class RdfUri
    {
        /// The effect kind a commit query names (the name of what commits), if it is one.
        public static FSharpValueOption<string> TryEffectKindTagged(string text) =>
            Enum.TryParse<ProceduralEffectKind>(text, true, out _) ? FSharpValueOption<string>.NewValueSome(text) : FSharpValueOption<string>.ValueNone;
    }

    /// A commit: the object whose code reaches it (its symbol), the node that commits, the object that holds that node (its
    /// symbol), its file and the effect.
    public sealed record CommitAnalysisResult(int AuthorityGranting, int DatabaseEffecting, int ObjectEffecting, string FilePath, ProceduralEffectKind EffectKind);

    /// A record read or change: the object whose code does it (its symbol), the name of that code, the table (its symbol) and the label.
    public sealed record RimdAnalysisResult(int DeclOwner, string Path, int BaseTable, NodeLabel ImplRoot);

    public static partial class CodeGraphServiceExtensions
    {
        /// <summary>
        /// Asks the server for JSON results only.
        /// </summary>
        internal static FSharpAsync<SparqlResultsStream> ExecuteSparql(ICodeGraphService service, string query) =>
            service.ExecuteSparqlAsync(query, SetModule.Singleton(SparqlResultsFormat.Json));
    }

    /// A node of the graph as the graph server describes it.
    [Serializable]
    public abstract class GraphNode : IEquatable<GraphNode>
    {
        public static class Tags
        {
            public const int Module = 0;
            public const int Object = 1;
            public const int Syntax = 2;
        }

        internal readonly int id;

        /// <summary>
        /// Private, so only the nested Module, Object and Syntax classes derive. Tag values follow
        /// that closed set.
        /// </summary>
        GraphNode(int id) => this.id = id;

        public int Id => this.id;

        public abstract int Tag { get; }

        public static GraphNode NewModule(int id, Guid moduleId) => new Module(id, moduleId);

        public static GraphNode NewObject(int id, ObjectType objectType, string name) => new Object(id, objectType, name);

        public static GraphNode NewSyntax(int id, NodeLabel label, FSharpValueOption<string> name, FSharpValueOption<int> localKey,
            bool isFlowNode, FSharpValueOption<bool> isPublisher) =>
            new Syntax(id, label, name, localKey, isFlowNode, isPublisher);

        /// <summary>
        /// Equality and hashing both use ToString. Two Syntax nodes that differ only in LocalKey or
        /// IsPublisher are therefore equal, and changing any ToString changes equality.
        /// </summary>
        public bool Equals(GraphNode other) => other is not null && this.ToString() == other.ToString();
        public override bool Equals(object obj) => obj is GraphNode other && this.Equals(other);
        public override int GetHashCode() => this.ToString().GetHashCode();

        public sealed class Module(int id, Guid moduleId) : GraphNode(id)
        {
            public Guid ModuleId => moduleId;
            public override int Tag => Tags.Module;
            public override string ToString() => $"Module {this.Id} {moduleId}";
        }

        public sealed class Object(int id, ObjectType objectType, string name) : GraphNode(id)
        {
            public ObjectType ObjectType => objectType;
            public string Name => name;
            public override int Tag => Tags.Object;
            public override string ToString() => $"{objectType} {this.Id} {name}";
        }

        public sealed class Syntax(int id, NodeLabel label, FSharpValueOption<string> name, FSharpValueOption<int> localKey,
            bool isFlowNode, FSharpValueOption<bool> isPublisher) : GraphNode(id)
        {
            public NodeLabel Label => label;
            public FSharpValueOption<string> Name => name;
            public FSharpValueOption<int> LocalKey => localKey;
            public bool IsFlowNode => isFlowNode;
            public FSharpValueOption<bool> IsPublisher => isPublisher;
            public override int Tag => Tags.Syntax;
            public override string ToString() =>
                $"{label} {this.Id}{(name.IsSome ? " " + name.Value : "")}{(isFlowNode ? " (flow)" : "")}";
        }
    }

    /// The nodes from one node up to its module (bottom-up).
    [Serializable]
    public sealed class GraphNodePath
    {
        internal readonly ImmutableArray<GraphNode> item;

        /// <summary>
        /// Index 0 is the node itself, and each later entry is the parent of the one before it.
        /// </summary>
        GraphNodePath(ImmutableArray<GraphNode> item) => this.item = item;

        public static GraphNodePath NewBottomUp(ImmutableArray<GraphNode> item) => new(item);

        public ImmutableArray<GraphNode> Item => this.item;
    }

    /// A node of a path as read: a reference to a node already read (or to none), or a new node.
    public abstract class GraphNodeParseResult
    {
        public static GraphNodeParseResult NewReferenceFound(GraphNode item) => new ReferenceFound(item);
        public static GraphNodeParseResult NewReferenceNotFound(int item) => new ReferenceNotFound(item);
        public static GraphNodeParseResult NewCreated(GraphNode item) => new Created(item);

        /// <summary>
        /// ReferenceNotFound keeps only the id, since no node was read for it.
        /// </summary>
        public sealed class ReferenceFound(GraphNode item) : GraphNodeParseResult { public readonly GraphNode item = item; }
        public sealed class ReferenceNotFound(int item) : GraphNodeParseResult { public readonly int item = item; }
        public sealed class Created(GraphNode item) : GraphNodeParseResult { public readonly GraphNode item = item; }
    }

    /// Trees of nodes: each node by key, each node's parent, and the roots.
    public sealed class ForestTopology<TKey>
    {
        internal readonly FrozenDictionary<TKey, TKey> parents;
        internal readonly TKey[] trees;

        public ForestTopology(FrozenDictionary<TKey, TKey> parents, TKey[] trees)
        {
            this.parents = parents;
            this.trees = trees;
        }

        public FrozenDictionary<TKey, TKey> Parents => this.parents;

        /// The roots.
        public TKey[] Trees => this.trees;

        /// The children of a node, in key order.
        public IEnumerable<TKey> Children(TKey key) => this.parents.Where(p => EqualityComparer<TKey>.Default.Equals(p.Value, key)).Select(p => p.Key).Order();
    }

    public sealed class Forest<TKey, TNode>
    {
        internal readonly FrozenDictionary<TKey, TNode> nodes;
        internal readonly ForestTopology<TKey> topology;

        public Forest(FrozenDictionary<TKey, TNode> nodes, ForestTopology<TKey> topology)
        {
            this.nodes = nodes;
            this.topology = topology;
        }

        public FrozenDictionary<TKey, TNode> Nodes => this.nodes;

        public ForestTopology<TKey> Topology => this.topology;
    }

    public static class Forest
    {
        public static FSharpOption<TNode> tryFindParent<TNode, TKey>(TNode node, Forest<TKey, TNode> forest) where TNode : GraphNode
        {
            // TKey must be int, or the cast throws InvalidCastException. A parent key that has no
            // node also gives None (null).
            var key = (TKey)(object)node.Id;
            return forest.topology.parents.TryGetValue(key, out var parent) && forest.nodes.TryGetValue(parent, out var parentNode)
                ? FSharpOption<TNode>.Some(parentNode)
                : null;
        }
    }

    public static partial class GraphNodeForestTranslation
    {
        /// The forest of bottom-up paths: each node under the next one of its path, the modules as roots.
        public static Forest<int, GraphNode> graphNodePathsToForest(List<GraphNodePath> paths)
        {
            var nodes = new Dictionary<int, GraphNode>();
            var parents = new Dictionary<int, int>();
            foreach (var path in paths)
            {
                var steps = path.Item;
                for (var i = 0; i < steps.Length; i++)
                {
                    // TryAdd keeps the first path's node and parent. For paths [5, 3, 1] and [5,
                    // 4, 1], node 5 keeps parent 3.
                    nodes.TryAdd(steps[i].Id, steps[i]);
                    if (i + 1 < steps.Length)
                        parents.TryAdd(steps[i].Id, steps[i + 1].Id);
                }
            }
            // Nodes without a parent, in ascending id: the last node of each path. An empty path
            // list gives no roots.
            var roots = nodes.Keys.Where(id => !parents.ContainsKey(id)).Order().ToArray();
            return new Forest<int, GraphNode>(nodes.ToFrozenDictionary(), new ForestTopology<int>(parents.ToFrozenDictionary(), roots));
        }
    }

    /// The flows of a node and their context.
    public sealed class FindFlowsResultSet(Forest<int, GraphNode> forest, ImmutableArray<int> flowNodeIds, int unlimitedTotal)
    {
        public Forest<int, GraphNode> Forest => forest;
        public ImmutableArray<int> FlowNodeIds => flowNodeIds;
        /// How many flow nodes there are without the limit.
        public int UnlimitedTotal => unlimitedTotal;
    }

    public sealed class FindFlowsOptions(int nodeId, FlowDirection direction, FSharpOption<int> limit, IProgress<ProgressInfo> progress)
    {
        public int NodeId => nodeId;
        public FlowDirection Direction => direction;
        public FSharpOption<int> Limit => limit;
        public IProgress<ProgressInfo> Progress => progress;
    }

    /// The insights of the nodes and the context of those nodes.
    public sealed class ImmediateInsights(FrozenDictionary<int, FrozenSet<ImmediateInsight>> propagatedInsights, Forest<int, GraphNode> context)
    {
        public FrozenDictionary<int, FrozenSet<ImmediateInsight>> PropagatedInsights => propagatedInsights;
        public Forest<int, GraphNode> Context => context;
    }

    public enum CodeGraphServiceChangeKind
    {
        Added,
        Removed,
    }

    /// A code graph service: a graph that answers queries.
    public interface ICodeGraphService
    {
        event FSharpHandler<Unit> Stopped;
        CodeGraphServiceConfiguration Configuration { get; }
        FSharpOption<Uri> WebPage { get; }
        FSharpOption<Uri> PingUri { get; }
        string AppDataPath { get; }
        IEnumerable<KeyValuePair<string, object>> ImplementationState { get; }
        FSharpAsync<SparqlResultsStream> ExecuteSparqlAsync(string query, FSharpSet<SparqlResultsFormat> accept);
        FSharpAsync<Unit> StopAsync(IProgress<ProgressInfo> progress);
    }

    /// The queries a graph server answers beside SPARQL.
    public interface ISpecializedCodeGraphService : ICodeGraphService
    {
        FSharpAsync<FindFlowsResultSet> ToFindFlowsResultSetAsync(ImmutableArray<int> flowNodeIds, FSharpOption<int> limit);
        FSharpAsync<FindFlowsResultSet> FindFlowsAsync(FindFlowsOptions options);
        FSharpAsync<Forest<int, GraphNode>> ContextualizeNodesAsync(IEnumerable<int> nodes);
        FSharp.Control.IAsyncEnumerable<int> FindContextFreeShortestPathToDeclarationAsync(int fromNode, int toNode, FlowDetail flowDetail);
        FSharp.Control.IAsyncEnumerable<GraphNodePath> FindShortestPathToDeclarationAsync(int fromNode, int toNode, FlowDetail flowDetail, IProgress<ProgressInfo> progress);
        FSharp.Control.IAsyncEnumerable<ProceduralGraphSearchResult> FindProceduralGraphAsync(int originNode, FlowDirection direction, FSharpOption<int> limit);
        FSharpAsync<ImmediateInsights> FindImmediateInsightsAsync(FSharpOption<int> objectSymbol);
    }

    /// Starts, restarts and stops code graph services.
    public interface ICodeGraphServiceSupervisor
    {
        FSharpList<ICodeGraphService> Services { get; }
        event FSharpHandler<CodeGraphServiceChangeKind> OnCodeGraphServiceChange;
        FSharpAsync<ICodeGraphService> StartServiceAsync(CodeGraphServiceConfiguration config, IProgress<ProgressInfo> progress);
        FSharpAsync<Unit> StopServiceAsync(Ulid serviceId, IProgress<ProgressInfo> progress);
        FSharpAsync<ICodeGraphService> RestartServiceAsync(Ulid serviceId, IProgress<ProgressInfo> progress);
    }

    /// What a code graph service serves: the Turtle files of a graph, and how much of it queries follow.
    public sealed class CodeGraphServiceConfiguration
    {
        public CodeGraphServiceConfiguration(Ulid id, string triplesDataPath, string datasetBaseName, FlowDetail maxFlowDetail,
            FlowDetail defaultFlowDetail, FSharpOption<JavaRuntimeSettings> javaRuntimeSettings, Serilog.ILogger logger, WorkspaceCodeGraphIndex symbolTableIndex = null)
        {
            // A null index becomes WorkspaceCodeGraphIndex.Empty, so the property is never null.
            this._InternalSymbolTableIndex = symbolTableIndex ?? WorkspaceCodeGraphIndex.Empty;
            this.Id = id;
            this.TriplesDataPath = triplesDataPath;
            this.DatasetBaseName = datasetBaseName;
            this.MaxFlowDetail = maxFlowDetail;
            this._DefaultFlowDetail = defaultFlowDetail;
            this.javaRuntimeSettings = javaRuntimeSettings;
            this._InternalLogger = logger;
        }

        public Ulid Id { get; }

        /// <summary>
        /// The same value as Id.
        /// </summary>
        public Ulid ServiceId => this.Id;

        /// The folder of the graph's Turtle files.
        public string TriplesDataPath { get; }

        public string DatasetBaseName { get; }

        public FlowDetail MaxFlowDetail { get; }

        public FlowDetail _DefaultFlowDetail { get; }

        public FSharpOption<JavaRuntimeSettings> javaRuntimeSettings { get; }

        public Serilog.ILogger _InternalLogger { get; }

        /// The index of the translated graph: its nodes of modules, objects, declarations and names, and the translation errors.
        public WorkspaceCodeGraphIndex _InternalSymbolTableIndex { get; }

        /// <summary>
        /// Dataset name, then the id, separated by a space.
        /// </summary>
        public string Descriptor => $"{this.DatasetBaseName} {this.Id}";

        public override string ToString() => this.Descriptor;
    }

    /// The JVM options of the graph server and its loader (heap size).
    public sealed class JavaRuntimeSettings(FSharpOption<string> maxHeap)
    {
        public FSharpOption<string> MaxHeap => maxHeap;
    }
}

namespace Vallavan.Graph.Server
{
    /// Where the graph server answers: its root, and the path of the graph calls under it.
    public sealed class GraphServerInfo
    {
        internal readonly Uri baseUri;
        internal readonly string serverGraphUri;

        public GraphServerInfo(Uri baseUri, string datasetName)
        {
            this.baseUri = baseUri;
            this.DatasetName = datasetName;
            // Relative to the dataset: "ds" gives "ds/graph/", with no leading slash.
            this.serverGraphUri = datasetName + "/graph/";
        }

        public Uri RootUri => this.baseUri;

        public string DatasetName { get; }
    }

    public sealed class RawInitialInsight
    {
        /// <summary>
        /// Lower-case names match the server's JSON under case-sensitive deserialization.
        /// </summary>
        public int id { get; set; }
        public int nodeId { get; set; }
        public string kind { get; set; }
    }

    public sealed class RawPropagatedInsight
    {
        public int nodeId { get; set; }
        public int[] insightIds { get; set; }
    }

    /// The graph server's answer to `insights`.
    public sealed class RawInitialInsights
    {
        /// <summary>
        /// Either array is null when the server's JSON omits it.
        /// </summary>
        public RawInitialInsight[] synopsis { get; set; }
        public RawPropagatedInsight[] syntheticRimds { get; set; }
    }

    public sealed class SparqlHttpClientException(string message, Exception inner) : Exception(message, inner);

    public sealed class GraphHttpClientException(string message, Exception inner) : Exception(message, inner);

    public sealed class GraphServerEnvException(string message) : Exception(message);
}
