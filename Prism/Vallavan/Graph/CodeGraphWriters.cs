/*
 * Defines a stream of graph writes and the writers that carry it out. A node is started, given
 * properties and stopped, which returns its id, and edges then join two such ids. Outer writers
 * wrap an inner writer and pass calls on to it. A tracker collects node ids by label, and a pool
 * policy flushes each writer handed back to it. The Turtle writer writes its prologue as soon as
 * it is built and renders property values as literals.
 */
namespace Vallavan.Graph;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Cysharp.Text;
using Microsoft.Extensions.ObjectPool;
using Microsoft.FSharp.Core;
using Serilog;

/// Writes a Code Graph as a stream of nodes, each with its properties, and edges, each with its properties.
public interface ICodeGraphWriter
{
    /// <summary>
    /// Properties written after this call and before StopWriteNode belong to this node.
    /// </summary>
    void StartWriteNode(NodeLabel label);

    void WriteProperty(NodePropertyName name, object value);

    /// Ends the node and returns its id.
    int StopWriteNode();

    /// <summary>
    /// sourceId and targetId are ids returned by earlier StopWriteNode calls.
    /// </summary>
    void StartWriteEdge(int sourceId, EdgeLabel label, int targetId);

    void WriteProperty(EdgePropertyName name, object value);

    void StopWriteEdge();

    /// <summary>
    /// The pool policy calls this whenever a writer is returned, so what it has written reaches its
    /// target before the writer is reused.
    /// </summary>
    void Flush();
}

/// A writer that wraps another one.
public interface IOuterCodeGraphWriter : ICodeGraphWriter
{
    ICodeGraphWriter Inner { get; }
}

public static class ICodeGraphWriterStackExtensions
{
    /// The writer's type and those of the writers it wraps, outermost first.
    public static string DescribeWriterChain(ICodeGraphWriter writer)
    {
        var names = new List<string>();
        // The cast yields null at the first writer that wraps nothing, which ends the loop. For
        // example, a CountingCodeGraphWriter over a TurtleWriter gives "CountingCodeGraphWriter >
        // TurtleWriter".
        for (var w = writer; w is not null; w = (w as IOuterCodeGraphWriter)?.Inner)
            names.Add(w.GetType().Name);
        return string.Join(" > ", names);
    }
}

/// The ids of the nodes written, by label.
public sealed class CodeGraphTracker
{
    /// <summary>
    /// Concurrent collections let several writers record nodes at once, and each label's queue
    /// keeps its ids in the order they were added.
    /// </summary>
    internal readonly ConcurrentDictionary<NodeLabel, ConcurrentQueue<int>> nodes = new();

    /// <summary>
    /// GetOrAdd keeps only one queue per label, even when two callers race to add the first id of a
    /// label.
    /// </summary>
    public void AddNode(NodeLabel label, int nodeId) => this.nodes.GetOrAdd(label, _ => new ConcurrentQueue<int>()).Enqueue(nodeId);
}

public sealed partial class NullCodeGraphWriter
{
    public NullCodeGraphWriter(FSharpOption<NodeIdGenerator> nodeIds)
    {
        // A null FSharpOption is None, and in that case the writer makes its own generator.
        this.idGenerator = nodeIds is null ? new NodeIdGenerator(null) : nodeIds.Value;
    }
}

public partial class TurtleWriter
{
    /// Starts a Turtle document of the Code Graph on the stream: its prologue, then the nodes and edges written.
    public TurtleWriter(NodeIdGenerator nodeIds, Stream stream)
    {
        this.nodeIds = nodeIds;
        this.stream = stream;
        // No node is open until StartWriteNode is called.
        this.currentNodeId = FSharpValueOption<int>.ValueNone;
        // The prologue is written as UTF-8 before anything else, so every later write comes after
        // it.
        this.stream.Write(Encoding.UTF8.GetBytes(RdfNamespaces.TurtlePrologue));
    }

    internal void writeLiteralNode(ref Utf8ValueStringBuilder builder, object value)
    {
        // Strings are quoted and escaped, bools go through FormatBool, and ints and longs are
        // written bare. Any other value is written as the literal that LiteralTranslation.tryOf
        // gives it. If there is none, the value is converted with the invariant culture and
        // quoted, so a fractional number is written with a '.' separator whatever the machine's
        // culture.
        switch (value)
        {
            case string s:
                builder.Append('"');
                builder.Append(this.Escape(s));
                builder.Append('"');
                break;
            case bool b:
                builder.Append(this.FormatBool(b));
                break;
            case int i:
                builder.Append(i);
                break;
            case long l:
                builder.Append(l);
                break;
            default:
                var literal = LiteralTranslation.tryOf(value);
                if (literal.IsSome)
                {
                    builder.Append(literal.Value);
                }
                else
                {
                    builder.Append('"');
                    builder.Append(this.Escape(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)));
                    builder.Append('"');
                }
                break;
        }
    }
}

public sealed partial class TurtleWriterPoolPolicy
{
    public TurtleWriterPoolPolicy(
        FSharpFunc<int, Stream> createStream,
        NodeIdGenerator nodeIds,
        FSharpOption<CodeGraphCounter> counter,
        FSharpOption<SuperEdgeMaterialization> superEdgeMaterialization,
        FSharpOption<ILogger> logger)
    {
        this.createStream = createStream;
        this.nodeIds = nodeIds;
        this.counter = counter;
        this.superEdgeMaterialization = superEdgeMaterialization;
        this.logger = logger;
    }

    /// A writer handed back keeps its file: what it wrote is flushed to it, and the pool may hand it out again.
    bool IPooledObjectPolicy<ICodeGraphWriter>.Return(ICodeGraphWriter writer)
    {
        // Returning true tells the pool to keep the writer.
        writer.Flush();
        return true;
    }

    internal void log(FSharpFunc<ILogger, Unit> write)
    {
        // A null logger means None, and then the write function is never invoked.
        if (this.logger is not null)
            write.Invoke(this.logger.Value);
    }
}

public sealed partial class CountingCodeGraphWriter
{
    public CountingCodeGraphWriter(ICodeGraphWriter inner, CodeGraphCounter counter)
    {
        this.inner = inner;
        this.counter = counter;
    }

    /// <summary>
    /// These members pass their calls to the inner writer unchanged.
    /// </summary>
    ICodeGraphWriter IOuterCodeGraphWriter.Inner => this.inner;
    void ICodeGraphWriter.WriteProperty(NodePropertyName name, object value) => this.inner.WriteProperty(name, value);
    int ICodeGraphWriter.StopWriteNode() => this.inner.StopWriteNode();
    void ICodeGraphWriter.WriteProperty(EdgePropertyName name, object value) => this.inner.WriteProperty(name, value);
    void ICodeGraphWriter.StopWriteEdge() => this.inner.StopWriteEdge();
    void ICodeGraphWriter.Flush() => this.inner.Flush();
}

public sealed partial class TrackingCodeGraphWriter
{
    public TrackingCodeGraphWriter(ICodeGraphWriter inner, CodeGraphTracker tracker)
    {
        this.inner = inner;
        this.tracker = tracker;
        this.nodeLabel = FSharpValueOption<NodeLabel>.ValueNone;
    }

    ICodeGraphWriter IOuterCodeGraphWriter.Inner => this.inner;

    void ICodeGraphWriter.StartWriteNode(NodeLabel label)
    {
        // The label is stored before the call is forwarded, so the open node's label is known.
        this.nodeLabel = FSharpValueOption<NodeLabel>.NewValueSome(label);
        this.inner.StartWriteNode(label);
    }

    void ICodeGraphWriter.WriteProperty(NodePropertyName name, object value) => this.inner.WriteProperty(name, value);
    void ICodeGraphWriter.StartWriteEdge(int sourceId, EdgeLabel label, int targetId) => this.inner.StartWriteEdge(sourceId, label, targetId);
    void ICodeGraphWriter.WriteProperty(EdgePropertyName name, object value) => this.inner.WriteProperty(name, value);
    void ICodeGraphWriter.StopWriteEdge() => this.inner.StopWriteEdge();
    void ICodeGraphWriter.Flush() => this.inner.Flush();
}

public sealed partial class MaterializedInferenceWriter
{
    public MaterializedInferenceWriter(ICodeGraphWriter inner)
    {
        this.inner = inner;
    }

    /// <summary>
    /// Every member shown here passes its call to the inner writer unchanged.
    /// </summary>
    ICodeGraphWriter IOuterCodeGraphWriter.Inner => this.inner;
    void ICodeGraphWriter.StartWriteNode(NodeLabel label) => this.inner.StartWriteNode(label);
    void ICodeGraphWriter.WriteProperty(NodePropertyName name, object value) => this.inner.WriteProperty(name, value);
    int ICodeGraphWriter.StopWriteNode() => this.inner.StopWriteNode();
    void ICodeGraphWriter.WriteProperty(EdgePropertyName name, object value) => this.inner.WriteProperty(name, value);
    void ICodeGraphWriter.StopWriteEdge() => this.inner.StopWriteEdge();
    void ICodeGraphWriter.Flush() => this.inner.Flush();
}
