/*
 * Writes small graphs through the code graph writers and checks what comes out: Turtle files
 * parsed back with dotNetRDF and rendered as comparable strings, the edges the inference writer
 * adds and the counts it reports, the procedural model with its node views, the model built by the
 * thread-safe builder from posted atoms, and helpers that turn vocabulary values into query text
 * and XML Schema literals into values. Node ids start at 1 in write order, which is how expected
 * triples refer to them. Every temporary folder is recorded and deleted on Dispose.
 */
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Graph;
using Vallavan.Graph.Procedural;
using VDS.RDF;
using VDS.RDF.Parsing;
using Path = System.IO.Path;
using Stream = System.IO.Stream;

namespace Prism.Tests;

public class GraphWriterTests : IDisposable
{
    /// <summary>
    /// Core is the vocabulary namespace of labels, edges and properties, Node the prefix of numeric
    /// node ids, and Xsd the namespace of literal types.
    /// </summary>
    const string Core = "urn:vallavan:prism:graph#";
    const string Node = "urn:vallavan:prism:node:";
    const string Xsd = "http://www.w3.org/2001/XMLSchema#";

    readonly List<string> dirs = [];

    string TempDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), "prism-graph-" + Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(dir);
        dirs.Add(dir);
        return dir;
    }

    public void Dispose() => dirs.ForEach(dir => System.IO.Directory.Delete(dir, true));

    /// <summary>
    /// Names each file by the writer number the pool passes in, so the first writer writes 1.ttl.
    /// </summary>
    static FSharpFunc<int, Stream> FilesIn(string dir) =>
        FSharpFunc<int, Stream>.FromConverter(n =>
            new System.IO.FileStream(Path.Combine(dir, $"{n}.ttl"), System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read));

    /// <summary>
    /// URIs render absolute, literals as value and datatype, and RDF-star quoted triples inside
    /// &lt;&lt; &gt;&gt;, so sets compare without regard to prefixes in the file.
    /// </summary>
    static string Text(INode node) => node switch
    {
        IUriNode u => u.Uri.AbsoluteUri,
        ILiteralNode l => $"\"{l.Value}\"^^{l.DataType?.AbsoluteUri}",
        ITripleNode t => $"<< {Text(t.Triple)} >>",
        _ => node.ToString(),
    };

    static string Text(Triple t) => $"{Text(t.Subject)} {Text(t.Predicate)} {Text(t.Object)}";

    static HashSet<string> ReadTriples(string file)
    {
        var graph = new Graph();
        // Rdf11Star syntax is needed to parse the quoted triples that carry edge properties.
        new TurtleParser(TurtleSyntax.Rdf11Star, false).Load(graph, file);
        return graph.Triples.Select(Text).ToHashSet();
    }

    static int Node1(ICodeGraphWriter w, NodeLabel label, string name)
    {
        w.StartWriteNode(label);
        w.WriteProperty(NodePropertyName.Name, name);
        return w.StopWriteNode();
    }

    static void Edge(ICodeGraphWriter w, int source, EdgeLabel label, int target)
    {
        w.StartWriteEdge(source, label, target);
        w.StopWriteEdge();
    }

    [Fact]
    public void Nodes_edges_and_edge_properties_written_through_the_Turtle_writer_pool_read_back_as_the_same_triples()
    {
        var dir = TempDir();
        var pool = TurtleWriterExtensions.CreateTurtleWriterPool(FilesIn(dir));
        var w = pool.Get();
        // The quote and newline in the name must round-trip exactly through the Turtle escaping.
        var table = Node1(w, NodeLabel.Table, "Cust \"A\"\n");
        w.StartWriteNode(NodeLabel.Variable);
        w.WriteProperty(NodePropertyName.Name, "Rec");
        w.WriteProperty(NodePropertyName.Position, 12);
        w.WriteProperty(NodePropertyName.IsVar, true);
        var variable = w.StopWriteNode();
        Edge(w, table, EdgeLabel.Contains, variable);
        // Properties written between StartWriteEdge and StopWriteEdge become statements about the
        // quoted edge triple.
        w.StartWriteEdge(variable, EdgeLabel.VariableType, table);
        w.WriteProperty(EdgePropertyName.Temporary, true);
        w.WriteProperty(EdgePropertyName.Dimensions, 2);
        w.StopWriteEdge();
        pool.Return(w);

        // Node 2 is the variable and node 1 the table, since the table was written first.
        var typeEdge = $"{Node}2 {Core}VariableType {Node}1";
        Assert.Equal(
            new HashSet<string>
            {
                $"{Node}1 http://www.w3.org/1999/02/22-rdf-syntax-ns#type {Core}Table",
                $"{Node}1 {Core}Name \"Cust \"A\"\n\"^^{Xsd}string",
                $"{Node}2 http://www.w3.org/1999/02/22-rdf-syntax-ns#type {Core}Variable",
                $"{Node}2 {Core}Name \"Rec\"^^{Xsd}string",
                $"{Node}2 {Core}Position \"12\"^^{Xsd}integer",
                $"{Node}2 {Core}IsVar \"true\"^^{Xsd}boolean",
                $"{Node}1 {Core}Contains {Node}2",
                typeEdge,
                $"<< {typeEdge} >> {Core}Temporary \"true\"^^{Xsd}boolean",
                $"<< {typeEdge} >> {Core}Dimensions \"2\"^^{Xsd}integer",
            },
            ReadTriples(Path.Combine(dir, "1.ttl")));
    }

    [Fact]
    public void The_inference_writer_adds_the_implied_containment_and_materialises_possibly_committing_flows()
    {
        var dir = TempDir();
        var counter = new CodeGraphCounter();
        // A counter and GraphAsserted stack the writers as inference over counting over Turtle, as
        // the next assert shows.
        var pool = TurtleWriterExtensions.CreateTurtleWriterPool(FilesIn(dir),
            counter: FSharpOption<CodeGraphCounter>.Some(counter),
            superEdgeMaterialization: FSharpOption<SuperEdgeMaterialization>.Some(SuperEdgeMaterialization.GraphAsserted));
        var w = pool.Get();
        Assert.Equal("MaterializedInferenceWriter > CountingCodeGraphWriter > TurtleWriter", ICodeGraphWriterStackExtensions.DescribeWriterChain(w));
        var table = Node1(w, NodeLabel.Table, "Customer");
        w.StartWriteNode(NodeLabel.SelfInsertDispatcher);
        var dispatcher = w.StopWriteNode();
        var procedure = Node1(w, NodeLabel.Procedure, "OnInsert");
        Edge(w, table, EdgeLabel.Dispatcher, dispatcher);
        Edge(w, dispatcher, EdgeLabel.PossiblyCommittingFlow, procedure);
        Edge(w, table, EdgeLabel.Contains, procedure);
        pool.Return(w);

        // Type and name triples are dropped so only edges are compared.
        var edges = ReadTriples(Path.Combine(dir, "1.ttl")).Where(t => !t.Contains("-ns#type") && !t.Contains("#Name")).ToHashSet();
        // The added Contains 1→2 comes from the dispatcher edge, and the possibly committing flow
        // is written as both Flow and PossiblyCommittingProceduralFlow.
        Assert.Equal(
            new HashSet<string>
            {
                $"{Node}1 {Core}Contains {Node}2",
                $"{Node}1 {Core}Dispatcher {Node}2",
                $"{Node}2 {Core}Flow {Node}3",
                $"{Node}2 {Core}PossiblyCommittingProceduralFlow {Node}3",
                $"{Node}1 {Core}Contains {Node}3",
            },
            edges);
        // The counter sits below the inference writer, so it counts the five edges that reach the
        // file, not the three written.
        Assert.Equal(3, counter.NodeCount);
        Assert.Equal(5, counter.EdgeCount);
    }

    /// <summary>
    /// Writes module 1, codeunit 2, Post 3, Check 4 and insert 5 with containment, one flow, one
    /// possibly committing flow and a VariableType edge, then builds the model from the writer's
    /// builder.
    /// </summary>
    static ProceduralModel WriteProcedural(out int codeunit, out int post, out int check)
    {
        var writer = new ProceduralGraphWriter(new NodeIdGenerator(null));
        ICodeGraphWriter w = writer;
        var module = Node1(w, NodeLabel.module, "App");
        codeunit = Node1(w, NodeLabel.Codeunit, "Sales-Post");
        post = Node1(w, NodeLabel.Procedure, "Post");
        check = Node1(w, NodeLabel.Procedure, "Check");
        w.StartWriteNode(NodeLabel.Rimd_InsertTrue);
        var insert = w.StopWriteNode();
        Edge(w, module, EdgeLabel.Contains, codeunit);
        Edge(w, codeunit, EdgeLabel.Contains, post);
        Edge(w, codeunit, EdgeLabel.Contains, check);
        Edge(w, post, EdgeLabel.Contains, insert);
        Edge(w, post, EdgeLabel.Flow, check);
        Edge(w, check, EdgeLabel.PossiblyCommittingFlow, insert);
        Edge(w, codeunit, EdgeLabel.VariableType, module);
        return writer.builder.Build();
    }

    [Fact]
    public void A_graph_written_through_the_procedural_writer_gives_a_model_whose_views_show_its_parents_children_and_flows()
    {
        var model = WriteProcedural(out var codeunit, out var post, out var check);

        // AsProcedure gives Some only for a procedure node; AsTrigger on the same node gives None.
        var postView = ProceduralNodeViewActivePatterns.AsProcedure(new NodeView(model, post));
        Assert.True(postView.IsSome);
        Assert.Equal(codeunit, postView.Value.Parent.Value);
        Assert.Equal("Post", postView.Value.Name.Value);
        Assert.Equal(new[] { check }, postView.Value.FlowOut.ToArray());
        Assert.Equal(new[] { post, check }, new NodeView(model, codeunit).Children.Order().ToArray());
        Assert.Equal(ProceduralNodeKind.AlObject, ProceduralNodeKindExtensions.GetNodeKind(new NodeView(model, codeunit)).Value);
        Assert.True(ProceduralNodeViewActivePatterns.AsTrigger(new NodeView(model, post)).IsNone);

        // The insert node's Rimd_InsertTrue label becomes Insert with ThreeValuedLogic.True; its
        // FlowIn holds only Check even though Post contains it.
        var rimd = ProceduralNodeViewActivePatterns.AsRimd(new NodeView(model, 5)).Value;
        Assert.Equal(Rimd.NewInsert(Vallavan.Basis.ThreeValuedLogic.True), rimd.Details.Value);
        Assert.Equal(new[] { check }, rimd.FlowIn.ToArray());
        Assert.Equal(new[] { post, check }, model.ProceduresIndex.Order().ToArray());
        // The codeunit gets no FlowOut entry, so the VariableType edge added no flow.
        Assert.False(model.FlowOut.ContainsKey(codeunit));
    }

    [Fact]
    public void The_thread_safe_builder_builds_the_model_of_the_atoms_posted_to_it()
    {
        // The 7 in the options becomes the model's Commit.
        var mailbox = ProceduralModelBuilder.BuildThreadSafeAsync(new ProceduralModelBuilderOptions(7), null);
        // Each atom sets one fact; parent and child links, and flows out and in, are posted
        // separately in both directions.
        mailbox.Post(ProceduralAtom.NewLabel(2, ProceduralNodeLabel.Procedure));
        mailbox.Post(ProceduralAtom.NewObjectSymbol(1, 40));
        mailbox.Post(ProceduralAtom.NewParent(2, 1));
        mailbox.Post(ProceduralAtom.NewChild(1, 2));
        mailbox.Post(ProceduralAtom.NewFlowOut(2, 3));
        mailbox.Post(ProceduralAtom.NewFlowIn(3, 2));
        mailbox.Post(ProceduralAtom.NewName(2, "Post"));
        // PostAndReply sends Completed with a reply channel and blocks until the built model comes
        // back.
        var model = mailbox.PostAndReply(
            FSharpFunc<FSharpAsyncReplyChannel<ProceduralModel>, ProceduralAtom>.FromConverter(ProceduralAtom.NewCompleted), null);

        Assert.Equal(7, model.Commit);
        Assert.Equal(new[] { 2 }, model.ProceduresIndex.ToArray());
        // The ObjectSymbol atom is what places node 1 in AlObjectsIndex.
        Assert.Equal(new[] { 1 }, model.AlObjectsIndex.ToArray());
        var objectView = ProceduralNodeViewActivePatterns.AsAlObject(new NodeView(model, 1));
        Assert.True(objectView.IsSome);
        Assert.Equal(new[] { 2 }, objectView.Value.View.Children.ToArray());
        Assert.Equal(1, new NodeView(model, 2).Parent.Value);
        Assert.Equal(new[] { 2 }, new NodeView(model, 3).FlowIn.ToArray());
    }

    [Fact]
    public void Vocabulary_values_turn_into_query_text_and_node_uris_back_into_ids_labels_and_object_types()
    {
        // Interpolated labels and edges become prefixed names, and booleans and numbers become
        // SPARQL literals.
        var query = SparqlMetadata.literalize($"?s a {NodeLabel.Procedure}; {EdgeLabel.Flow} ?o; :IsVar {true}; :Position {12}");
        Assert.Equal("?s a :Procedure; :Flow ?o; :IsVar true; :Position 12", query.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // The pattern is a '|' alternation of three edge names, sorted here since their order is
        // not fixed.
        Assert.Equal(new[] { ":Annotation", ":Contains", ":Dispatcher" }, SparqlMetadata.syntaxChildPattern.Split('|').Order().ToArray());
        Assert.Equal(42, RdfUriActivePatterns.TryParseNodeId(Node + "42").Value);
        // Only URIs in the node namespace parse as node ids.
        Assert.True(RdfUriActivePatterns.TryParseNodeId(Core + "42").IsNone);
        Assert.Equal(NodeLabel.module, RdfUriActivePatterns.TryParseNodeLabel(Core + "module").Value);
        Assert.Equal(Vallavan.Syntax.ObjectType.XmlPort, NodeLabelActivePatterns.TryObjectType(NodeLabel.XmlPort).Value);
        // Only object labels map to an ObjectType.
        Assert.True(NodeLabelActivePatterns.TryObjectType(NodeLabel.Procedure).IsNone);
    }

    [Fact]
    public void XML_schema_values_parse_by_the_rules_of_their_type_uri()
    {
        // Picks the parser by type URI and returns either the boxed value or an error message.
        static FSharpResult<object, string> Parse(string type, string value) =>
            Vallavan.Graph.Sparql.XmlSchemaMetadata.tryParseXsValueWithTypeUri(Xsd + type, value);
        // nonNegativeInteger parses to a long and refuses a negative value.
        Assert.Equal(5L, Parse("nonNegativeInteger", "5").ResultValue);
        Assert.Equal("Integer must not be negative", Parse("nonNegativeInteger", "-1").ErrorValue);
        Assert.Equal((short)-3, Parse("short", "-3").ResultValue);
        // normalizedString turns the newline into a space.
        Assert.Equal("a b", Parse("normalizedString", "a\nb").ResultValue);
        Assert.Equal("Unknown type", Parse("nothing", "1").ErrorValue);
    }
}
