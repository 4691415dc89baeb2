// Stand-in for the graph server, which can't be had here (a Java program, graph-server-main.jar, over a
// TDB2 database, with Jena's bulk loader). It is a small program over dotNetRdf:
//   GraphServer load <triples folder> <database folder>
//     reads every Turtle file of the folder (RDF-star), prints "Add: <n> triples" after each and
//     "Total: <n> triples" at the end, and keeps the files it read in the database folder;
//   GraphServer serve <database folder> <dataset> <port>
//     loads the database folder and answers on http://localhost:<port>/: SPARQL at <dataset>/query
//     (POST application/sparql-query; results as JSON, XML, CSV or TSV by the Accept header) and the
//     graph calls graphNodePath, shortestPath, explore and insights under <dataset>/graph/.
// The graph's namespaces are read from the prefixes of its Turtle files: `:` the vocabulary, `aln:` the nodes.
using System.Net;
using System.Text;
using System.Text.Json;
using VDS.RDF;
using VDS.RDF.Parsing;
using VDS.RDF.Query;
using VDS.RDF.Query.Datasets;
using VDS.RDF.Writing;

namespace GraphServer;

public static class Program
{
    public static int Main(string[] args)
    {
        try
        {
            switch (args)
            {
                case ["load", var triples, var database]:
                    GraphStandIn.Load(triples, database, Console.Out);
                    return 0;
                case ["serve", var database, var dataset, var port]:
                    using (var server = new GraphStandIn(GraphStandIn.Read(database), dataset, int.Parse(port)))
                    {
                        server.Start();
                        Console.WriteLine($"Graph server listening on http://localhost:{port}/{dataset}/");
                        Thread.Sleep(Timeout.Infinite);
                    }
                    return 0;
                default:
                    Console.Error.WriteLine("usage: GraphServer load <triples folder> <database folder> | serve <database folder> <dataset> <port>");
                    return 2;
            }
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
            return 1;
        }
    }
}

public sealed class GraphStandIn : IDisposable
{
    static readonly TurtleParser turtle = new(TurtleSyntax.Rdf11Star, false);

    readonly HttpListener listener = new();
    readonly IGraph graph;
    readonly string dataset;
    readonly string core;
    readonly string node;
    readonly ISparqlQueryProcessor processor;

    public GraphStandIn(IGraph graph, string dataset, int port)
    {
        this.graph = graph;
        this.dataset = dataset;
        this.core = graph.NamespaceMap.GetNamespaceUri("").AbsoluteUri;
        this.node = graph.NamespaceMap.GetNamespaceUri("aln").AbsoluteUri;
        this.processor = new LeviathanQueryProcessor(new InMemoryDataset(graph));
        this.listener.Prefixes.Add($"http://localhost:{port}/");
    }

    /// Reads the Turtle files of a folder into the graph; tells how many triples each added.
    public static IGraph Read(string folder, TextWriter progress = null)
    {
        var graph = new Graph();
        foreach (var file in Directory.GetFiles(folder, "*.ttl").Order())
        {
            var before = graph.Triples.Count;
            turtle.Load(graph, file);
            progress?.WriteLine($"Add: {graph.Triples.Count - before} triples ({Path.GetFileName(file)})");
        }
        return graph;
    }

    /// The bulk load: the triples read (and so checked) and kept in the database folder.
    public static void Load(string triplesFolder, string databaseFolder, TextWriter progress)
    {
        var graph = Read(triplesFolder, progress);
        Directory.CreateDirectory(databaseFolder);
        foreach (var file in Directory.GetFiles(triplesFolder, "*.ttl"))
            File.Copy(file, Path.Combine(databaseFolder, Path.GetFileName(file)), true);
        progress.WriteLine($"Total: {graph.Triples.Count} triples");
    }

    public void Start()
    {
        this.listener.Start();
        _ = Task.Run(this.ServeAsync);
    }

    public void Dispose() => this.listener.Close();

    async Task ServeAsync()
    {
        while (this.listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await this.listener.GetContextAsync();
            }
            catch (Exception) when (!this.listener.IsListening)
            {
                return;
            }
            _ = Task.Run(() => this.Answer(context));
        }
    }

    void Answer(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            var path = context.Request.Url.AbsolutePath.Trim('/');
            var query = context.Request.QueryString;
            if (path == $"{this.dataset}/query" && context.Request.HttpMethod == "POST")
                this.Sparql(context);
            else if (path.StartsWith($"{this.dataset}/graph/"))
            {
                var predicates = (query.GetValues("predicateUri") ?? []).ToHashSet();
                object answer = path[$"{this.dataset}/graph/".Length..] switch
                {
                    "graphNodePath" when context.Request.HttpMethod == "POST" =>
                        this.NodePaths(JsonSerializer.Deserialize<int[]>(context.Request.InputStream)),
                    "graphNodePath" => this.NodePaths([int.Parse(query["nodeId"])])[0],
                    "shortestPath" => this.ShortestPath(int.Parse(query["startNodeId"]), int.Parse(query["endNodeId"]), predicates),
                    "explore" => this.Explore(int.Parse(query["startNodeId"]), query["direction"] == "In", int.Parse(query["limit"]), predicates),
                    "insights" => this.Insights(predicates, query["alObjectId"] is { } objectId ? int.Parse(objectId) : null),
                    _ => null,
                };
                if (answer is null)
                    Fail(response, 404, "Unknown graph call: " + path);
                else
                {
                    response.ContentType = "application/json";
                    JsonSerializer.Serialize(response.OutputStream, answer);
                }
            }
            else
                Fail(response, 404, "Not found: " + path);
        }
        catch (Exception ex)
        {
            Fail(response, 400, ex.Message);
        }
        finally
        {
            response.Close();
        }
    }

    static void Fail(HttpListenerResponse response, int status, string message)
    {
        response.StatusCode = status;
        response.ContentType = "text/plain";
        var bytes = Encoding.UTF8.GetBytes(message);
        response.OutputStream.Write(bytes);
    }

    static readonly (string MimeType, Func<ISparqlResultsWriter> Writer)[] resultFormats =
    [
        ("application/sparql-results+json", () => new SparqlJsonWriter()),
        ("application/sparql-results+xml", () => new SparqlXmlWriter()),
        ("text/csv", () => new SparqlCsvWriter()),
        ("text/tab-separated-values", () => new SparqlTsvWriter()),
    ];

    void Sparql(HttpListenerContext context)
    {
        var text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        var results = this.processor.ProcessQuery(new SparqlQueryParser().ParseFromString(text)) as SparqlResultSet
            ?? throw new NotSupportedException("Only SELECT and ASK queries are answered");
        var accepted = context.Request.AcceptTypes ?? [];
        var format = resultFormats.FirstOrDefault(f => accepted.Any(a => a.StartsWith(f.MimeType, StringComparison.OrdinalIgnoreCase)));
        format = format.MimeType is null ? resultFormats[0] : format;
        context.Response.ContentType = format.MimeType;
        using var writer = new StreamWriter(context.Response.OutputStream, new UTF8Encoding(false));
        format.Writer().Save(results, writer);
    }

    // The graph: nodes by id, their labels and properties, and the edges between them.

    int? Id(INode n) => n is IUriNode u && u.Uri.AbsoluteUri.StartsWith(this.node) && int.TryParse(u.Uri.AbsoluteUri[this.node.Length..], out var id) ? id : null;

    IUriNode Node(int id) => this.graph.CreateUriNode(new Uri(this.node + id));

    IUriNode Core(string name) => this.graph.CreateUriNode(new Uri(this.core + name));

    string Label(int id) => this.graph.GetTriplesWithSubjectPredicate(this.Node(id), this.graph.CreateUriNode(new Uri(RdfSpecsHelper.RdfType)))
        .Select(t => t.Object).OfType<IUriNode>().Select(u => u.Uri.AbsoluteUri[this.core.Length..]).FirstOrDefault();

    ILiteralNode Property(int id, string name) =>
        this.graph.GetTriplesWithSubjectPredicate(this.Node(id), this.Core(name)).Select(t => t.Object).OfType<ILiteralNode>().FirstOrDefault();

    int? Parent(int id) => this.graph.GetTriplesWithPredicateObject(this.Core("Contains"), this.Node(id)).Select(t => this.Id(t.Subject)).FirstOrDefault(p => p is not null);

    IEnumerable<(int Source, int Target)> Edges(ISet<string> predicates) =>
        this.graph.Triples.Where(t => t.Predicate is IUriNode p && predicates.Contains(p.Uri.AbsoluteUri))
            .Select(t => (this.Id(t.Subject), this.Id(t.Object))).Where(e => e.Item1 is not null && e.Item2 is not null)
            .Select(e => (e.Item1.Value, e.Item2.Value)).Distinct();

    static Dictionary<int, List<int>> Adjacency(IEnumerable<(int From, int To)> edges) =>
        edges.GroupBy(e => e.From).ToDictionary(g => g.Key, g => g.Select(e => e.To).Order().ToList());

    static readonly string[] objectLabels =
    [
        "Table", "TableExtension", "Page", "PageExtension", "PageCustomization", "Report", "ReportExtension", "Codeunit",
        "XmlPort", "Query", "Enum", "EnumExtension", "Interface", "ControlAddIn", "PermissionSet", "PermissionSetExtension",
        "Profile", "ProfileExtension", "Entitlement", "ReportLayout", "DotNet",
    ];

    /// A node as the clients read it: id and label, then what the label calls for.
    Dictionary<string, object> Describe(int id)
    {
        var label = this.Label(id);
        var described = new Dictionary<string, object> { ["nodeId"] = id, ["rdfType"] = label };
        var name = this.Property(id, "Name")?.Value;
        if (label == "module")
            described["id"] = Guid.TryParse(this.Property(id, "StringValue")?.Value, out var moduleId) ? moduleId : Guid.Empty;
        else if (objectLabels.Contains(label))
            described["name"] = name ?? "";
        else
        {
            if (name is not null) described["name"] = name;
            if (int.TryParse(this.Property(id, "LocalKey")?.Value, out var localKey)) described["localKey"] = localKey;
            if (label == "Event" || label?.EndsWith("Publisher") == true) described["isPublisher"] = true;
        }
        return described;
    }

    /// Each node's path up its containers to its module; a node already sent in the answer is sent as its id, and ends the path.
    List<List<object>> NodePaths(IEnumerable<int> ids)
    {
        var sent = new HashSet<int>();
        var paths = new List<List<object>>();
        foreach (var start in ids)
        {
            var path = new List<object>();
            for (int? id = start; id is not null; id = this.Parent(id.Value))
            {
                if (!sent.Add(id.Value))
                {
                    path.Add(id.Value);
                    break;
                }
                path.Add(this.Describe(id.Value));
            }
            paths.Add(path);
        }
        return paths;
    }

    /// The nodes of a shortest path along the predicates, both ends included; none when there is no path.
    List<int> ShortestPath(int start, int end, ISet<string> predicates)
    {
        var next = Adjacency(this.Edges(predicates));
        var previous = new Dictionary<int, int> { [start] = start };
        var queue = new Queue<int>([start]);
        while (queue.Count > 0 && !previous.ContainsKey(end))
        {
            var current = queue.Dequeue();
            foreach (var target in next.GetValueOrDefault(current, []))
                if (previous.TryAdd(target, current))
                    queue.Enqueue(target);
        }
        if (!previous.ContainsKey(end))
            return [];
        var path = new List<int> { end };
        while (path[^1] != start)
            path.Add(previous[path[^1]]);
        path.Reverse();
        return path;
    }

    /// The edges met going breadth-first from a node, out along the predicates or in against them, with their depth;
    /// once the limit is reached, the nodes left with edges not followed, and how many.
    List<object> Explore(int start, bool inward, int limit, ISet<string> predicates)
    {
        var edges = this.Edges(predicates).ToList();
        var next = Adjacency(inward ? edges.Select(e => (e.Target, e.Source)) : edges);
        var depth = new Dictionary<int, int> { [start] = 0 };
        var queue = new Queue<int>([start]);
        var results = new List<object>();
        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            var targets = next.GetValueOrDefault(current, []).Where(t => !depth.ContainsKey(t)).ToList();
            if (results.Count + targets.Count > limit)
            {
                foreach (var left in new[] { current }.Concat(queue))
                    if (next.GetValueOrDefault(left, []).Count(t => !depth.ContainsKey(t)) is > 0 and var count)
                        results.Add(new { Object = left, Count = count });
                break;
            }
            foreach (var target in targets)
            {
                depth[target] = depth[current] + 1;
                queue.Enqueue(target);
                results.Add(inward
                    ? new { Source = target, Target = current, Depth = depth[target] }
                    : new { Source = current, Target = target, Depth = depth[target] });
            }
        }
        return results;
    }

    static string InsightKind(string label) => label switch
    {
        "UserAction" => "UserAction",
        "Event" => "EventPublisher",
        _ when label?.EndsWith("Publisher") == true => "EventPublisher",
        _ when label?.StartsWith("Rimd_") == true => "RIMD",
        _ => null,
    };

    /// The insights of the graph (or of one object's nodes): each user action, event publisher and record read or
    /// change, and each node they reach it from along the predicates: a node is reached by the user actions that flow
    /// to it, and by the publishers and record reads or changes it flows to.
    object Insights(ISet<string> predicates, int? objectId)
    {
        var within = objectId is null ? null : this.Descendants(objectId.Value);
        var synopsis = this.graph.Triples.Where(t => t.Predicate is IUriNode p && p.Uri.AbsoluteUri == RdfSpecsHelper.RdfType)
            .Select(t => (Id: this.Id(t.Subject), Kind: InsightKind((t.Object as IUriNode)?.Uri.AbsoluteUri[this.core.Length..])))
            .Where(i => i.Id is not null && i.Kind is not null && (within is null || within.Contains(i.Id.Value)))
            .OrderBy(i => i.Id).Select((i, n) => new { id = n + 1, nodeId = i.Id.Value, kind = i.Kind }).ToList();
        var edges = this.Edges(predicates).ToList();
        var forward = Adjacency(edges);
        var backward = Adjacency(edges.Select(e => (e.Target, e.Source)));
        var propagated = new SortedDictionary<int, SortedSet<int>>();
        foreach (var insight in synopsis)
            foreach (var reached in Reach(insight.kind == "UserAction" ? forward : backward, insight.nodeId))
                if (!propagated.TryGetValue(reached, out var ids))
                    propagated[reached] = [insight.id];
                else
                    ids.Add(insight.id);
        return new
        {
            synopsis,
            syntheticRimds = propagated.Select(p => new { nodeId = p.Key, insightIds = p.Value.ToArray() }).ToList(),
        };
    }

    static HashSet<int> Reach(Dictionary<int, List<int>> next, int start)
    {
        var seen = new HashSet<int>();
        var queue = new Queue<int>([start]);
        while (queue.Count > 0)
            foreach (var target in next.GetValueOrDefault(queue.Dequeue(), []))
                if (target != start && seen.Add(target))
                    queue.Enqueue(target);
        return seen;
    }

    HashSet<int> Descendants(int objectId)
    {
        var children = Adjacency(this.Edges(new HashSet<string> { this.core + "Contains" }));
        var all = Reach(children, objectId);
        all.Add(objectId);
        return all;
    }
}
