/*
 * Writes a small code graph to Turtle files, starts a graph server for it through
 * GraphServerSupervisor, runs each kind of query against it, then stops it and checks that the
 * server process is gone. WriteGraph gives its eight nodes ids 1 to 8 in write order, links each
 * to its parent by Contains, and adds flow edges from the page action through Post and Check to an
 * insert and an event. Every later assertion names nodes by those ids. The supervisor's change
 * notifications are collected to check that one Added comes with the start and one Removed with
 * the stop.
 */
using System.Text.Json;
using FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Graph;
using Vallavan.Graph.Server;
using Vallavan.License;
using Path = System.IO.Path;

namespace Prism.Tests;

/// The graph server stand-in started through the supervisor on a graph written with the Turtle writer.
[Collection("graph server")]
public class GraphServiceTests
{
    /// <summary>
    /// Runs the F# async on this thread with a 60-second timeout, so a hung server fails the test
    /// instead of blocking it.
    /// </summary>
    static T Run<T>(FSharpAsync<T> computation) => FSharpAsync.RunSynchronously(computation, FSharpOption<int>.Some(60_000), null);

    /// <summary>
    /// Drains an async sequence into a list so results compare as a whole.
    /// </summary>
    static List<T> All<T>(FSharp.Control.IAsyncEnumerable<T> items) => [.. AsyncSeq.toListSynchronously(items)];

    /// An app whose page action Post runs codeunit Sales-Post: Post calls Check and raises OnPost; Check inserts a record.
    static string WriteGraph()
    {
        // A fresh folder per run; the finally block deletes it through config.TriplesDataPath.
        var dir = Path.Combine(Path.GetTempPath(), "prism-graph-" + Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(dir);
        // The pool asks the factory for one stream per writer number n, creating n.ttl in the
        // folder.
        var pool = TurtleWriterExtensions.CreateTurtleWriterPool(
            FSharpFunc<int, System.IO.Stream>.FromConverter(n =>
                new System.IO.FileStream(Path.Combine(dir, $"{n}.ttl"), System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read)),
            superEdgeMaterialization: FSharpOption<SuperEdgeMaterialization>.Some(SuperEdgeMaterialization.GraphAsserted));
        var w = pool.Get();
        // Ids start at 1, so a parent of 0 means the node gets no Contains edge.
        int Node(NodeLabel label, string name, int parent = 0)
        {
            w.StartWriteNode(label);
            if (name is not null) w.WriteProperty(NodePropertyName.Name, name);
            if (label == NodeLabel.module) w.WriteProperty(NodePropertyName.StringValue, "6f1d8e3a-1d2c-4b59-9a55-0d6c1f4d7b21");
            var id = w.StopWriteNode();
            // The Contains edge is written only after StopWriteNode, because it needs the new
            // node's id.
            if (parent != 0) Edge(parent, EdgeLabel.Contains, id);
            return id;
        }
        void Edge(int source, EdgeLabel label, int target)
        {
            w.StartWriteEdge(source, label, target);
            w.StopWriteEdge();
        }
        var app = Node(NodeLabel.module, "App");                             // 1
        var codeunit = Node(NodeLabel.Codeunit, "Sales-Post", app);          // 2
        var post = Node(NodeLabel.Procedure, "Post", codeunit);              // 3
        var check = Node(NodeLabel.Procedure, "Check", codeunit);            // 4
        var page = Node(NodeLabel.Page, "Sales Order", app);                 // 5
        var action = Node(NodeLabel.UserAction, "Post", page);               // 6
        var insert = Node(NodeLabel.Rimd_InsertTrue, null, check);           // 7
        var onPost = Node(NodeLabel.Event, "OnPost", codeunit);              // 8
        Edge(action, EdgeLabel.Flow, post);
        Edge(post, EdgeLabel.Flow, check);
        Edge(check, EdgeLabel.PossiblyCommittingFlow, insert);
        Edge(post, EdgeLabel.Flow, onPost);
        pool.Return(w);
        return dir;
    }

    [Fact]
    public void The_supervisor_starts_the_graph_server_which_answers_sparql_flows_paths_exploration_and_insights_then_stops_it()
    {
        var log = new LogCapture();
        ICodeGraphServiceSupervisor supervisor = new GraphServerSupervisor(log.Logger);
        var changes = new List<CodeGraphServiceChangeKind>();
        // The handler may run on another thread, so the list is locked.
        supervisor.OnCodeGraphServiceChange += (_, change) => { lock (changes) changes.Add(change); };
        var config = new CodeGraphServiceConfiguration(Ulid.NewUlid(), WriteGraph(), "sales", FlowDetail.Procedural, FlowDetail.Procedural, null, log.Logger);
        var progress = new Progress<ProgressInfo>();

        var service = (ISpecializedCodeGraphService)Run(supervisor.StartServiceAsync(config, progress));
        try
        {
            Assert.Equal(new[] { CodeGraphServiceChangeKind.Added }, changes);
            Assert.Same(service, Assert.Single(supervisor.Services));

            using (var results = Run(service.ExecuteSparqlAsync(
                RdfNamespaces.SparqlPrologue + "SELECT ?name WHERE { ?p rdf:type :Procedure; :Name ?name } ORDER BY ?name",
                SetModule.Singleton(SparqlResultsFormat.Json))))
            {
                Assert.Equal(SparqlResultsFormat.Json, results.Format.Value);
                // Rows are ordered by name, so Check comes before Post.
                Assert.Equal("[{\"name\":\"Check\"},{\"name\":\"Post\"}]", new System.IO.StreamReader(results.Json).ReadToEnd());
            }

            // Outward from Post (3): Check (4), the insert (7) below Check, and the event OnPost
            // (8); sorted since order is not fixed.
            var flows = Run(service.FindFlowsAsync(new FindFlowsOptions(3, FlowDirection.Out, null, progress)));
            Assert.Equal(new[] { 4, 7, 8 }, flows.FlowNodeIds.Order().ToArray());
            // The forest has a single tree rooted at the module, and containment ancestors are
            // included, so the insert's parent is Check (4).
            Assert.Equal(new[] { 1 }, flows.Forest.Topology.Trees);
            var insert = Assert.IsType<GraphNode.Syntax>(flows.Forest.Nodes[7]);
            Assert.True(insert.IsFlowNode);
            Assert.Equal(NodeLabel.Rimd_InsertTrue, insert.Label);
            Assert.Equal(4, flows.Forest.Topology.Parents[7]);
            Assert.Equal("Sales-Post", Assert.IsType<GraphNode.Object>(flows.Forest.Nodes[2]).Name);
            Assert.IsType<GraphNode.Module>(flows.Forest.Nodes[1]);

            // The path follows the flow edges: action 6 to Post 3, Post to Check 4, Check to
            // insert 7.
            Assert.Equal(new[] { 6, 3, 4, 7 }, All(service.FindContextFreeShortestPathToDeclarationAsync(6, 7, FlowDetail.Procedural)));
            // Check is the procedure reported, since its edge to the insert is a possibly
            // committing flow.
            Assert.Equal(new[] { 4 }, All(service.FindProceduralCommitsOutAsync(6)));

            var shortest = All(service.FindShortestPathToDeclarationAsync(6, 7, FlowDetail.Procedural, progress));
            // Each step pairs a flow node with its containment chain: "6 5 1" is the action, its
            // page and the module, "7 4" the insert and Check.
            Assert.Equal(new[] { "6 5 1", "3 2 1", "4 2", "7 4" }, shortest.Select(p => string.Join(" ", p.Item.Select(n => n.Id))));

            // Each Explored entry is (from, to, depth): 6 reaches 3 at depth 1, 3 reaches 4 and 8
            // at depth 2, and 4 reaches 7 at depth 3.
            var explored = All(service.FindProceduralGraphAsync(6, FlowDirection.Out, null));
            Assert.Equal(
                new[] { ProceduralGraphSearchResult.NewExplored(6, 3, 1), ProceduralGraphSearchResult.NewExplored(3, 4, 2),
                        ProceduralGraphSearchResult.NewExplored(3, 8, 2), ProceduralGraphSearchResult.NewExplored(4, 7, 3) },
                explored);
            // Inward from 7 with a limit of 1, Check (4) is reached at depth 1 and then reported
            // Unexplored, as its callers lie past the limit.
            var limited = All(service.FindProceduralGraphAsync(7, FlowDirection.In, FSharpOption<int>.Some(1)));
            Assert.Equal(new[] { ProceduralGraphSearchResult.NewExplored(4, 7, 1), ProceduralGraphSearchResult.NewUnexplored(4, 1) }, limited);

            var insights = Run(service.FindImmediateInsightsAsync(null));
            // Post (3) collects the action that calls it, the event it raises and the insert under
            // Check; Check (4) gets the action and the insert but not OnPost.
            Assert.Equal(
                new[] { ImmediateInsight.NewUserAction(6), ImmediateInsight.NewEventPublisher(8), ImmediateInsight.NewRimd(7) },
                insights.PropagatedInsights[3].OrderBy(i => i.Tag).ToArray());
            Assert.Equal(new[] { ImmediateInsight.NewUserAction(6), ImmediateInsight.NewRimd(7) }, insights.PropagatedInsights[4].OrderBy(i => i.Tag).ToArray());
            Assert.True(insights.Context.Nodes.ContainsKey(3));

            // A malformed query surfaces as SparqlHttpClientException carrying the server's parser
            // message.
            var error = Assert.Throws<SparqlHttpClientException>(() => Run(service.ExecuteSparqlAsync("SELECT WHERE {", SetModule.Singleton(SparqlResultsFormat.Json))));
            Assert.StartsWith("[WhereKeywordToken at Line 1 Column 8", error.Message);
        }
        finally
        {
            // Stopping in finally ends the server process even when an assertion fails.
            Run(supervisor.StopServiceAsync(config.Id, progress));
            foreach (var folder in new[] { config.TriplesDataPath, ((ICodeGraphService)service).AppDataPath })
                System.IO.Directory.Delete(folder, true);
        }

        Assert.Equal(new[] { CodeGraphServiceChangeKind.Added, CodeGraphServiceChangeKind.Removed }, changes);
        Assert.Empty(supervisor.Services);
        var serverProcess = ((GraphServerCodeGraphService)service).serverToken.ProcessId;
        // After the stop the server's process id no longer resolves, so GetProcessById throws.
        Assert.Throws<ArgumentException>(() => System.Diagnostics.Process.GetProcessById(serverProcess));
    }
}
