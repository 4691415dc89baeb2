/*
 * Writes the Code Graph to a stream as Turtle text, using RDF-star annotation syntax for edge
 * properties. Each call builds its fragment in a pooled UTF-8 builder, writes the bytes to the
 * stream and returns the builder in a finally block. Node calls share currentNodeId and edge calls
 * share writingEdgeProperties, so the start, property and stop calls for one node or edge must run
 * in sequence on a single writer. Node IDs come from a NodeIdGenerator that can be shared, so
 * several writers produce subjects that do not overlap.
 */
namespace Vallavan.Graph;

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Cysharp.Text;
using Microsoft.FSharp.Core;
using Microsoft.Extensions.ObjectPool;
using Serilog;

[CompilationMapping(SourceConstructFlags.ObjectType)]
[Serializable]
public partial class TurtleWriter : ICodeGraphWriter
{
    internal Stream stream;

    internal NodeIdGenerator nodeIds;

    /// <summary>
    /// Set by StartWriteNode and cleared by StopWriteNode; node property lines use it as their
    /// subject.
    /// </summary>
    internal FSharpValueOption<int> currentNodeId;

    /// <summary>
    /// Becomes true once an edge property has opened the annotation block. It tells the next edge
    /// property to write a separator and tells StopWriteEdge to close the block.
    /// </summary>
    internal bool writingEdgeProperties;

    /// <summary>
    /// Flushes before disposing so that buffered bytes are written before the stream closes.
    /// </summary>
    public void DisposeStream()
    {
        this.stream.Flush();
        this.stream.Dispose();
    }

    public static ICodeGraphWriter New(NodeIdGenerator nodeIds, Stream stream)
    {
        return new TurtleWriter(nodeIds, stream);
    }

    void ICodeGraphWriter.Flush()
    {
        this.stream.Flush();
    }

    void ICodeGraphWriter.StartWriteNode(NodeLabel label)
    {
        // The ID is assigned at start, not at stop, so properties written before StopWriteNode can
        // name the node. For example, ID 7 gives a line that begins aln:7 rdf:type.
        int num = this.nodeIds.Next();
        this.currentNodeId = FSharpValueOption<int>.NewValueSome(num);
        string value = SemanticMeta.nodeLabels.Literal(label);
        Utf8ValueStringBuilder utf8ValueStringBuilder = ZString.CreateUtf8StringBuilder();
        try
        {
            utf8ValueStringBuilder.Append("aln");
            utf8ValueStringBuilder.Append(':');
            utf8ValueStringBuilder.Append(num);
            utf8ValueStringBuilder.Append(' ');
            utf8ValueStringBuilder.Append("rdf:type");
            utf8ValueStringBuilder.Append(' ');
            utf8ValueStringBuilder.Append("");
            utf8ValueStringBuilder.Append(':');
            utf8ValueStringBuilder.Append(value);
            utf8ValueStringBuilder.AppendLine('.');
            // The type line is a complete statement on its own; the node's properties follow as
            // separate statements with the same subject.
            this.stream.Write(utf8ValueStringBuilder.AsSpan());
        }
        finally
        {
            utf8ValueStringBuilder.Dispose();
        }
    }

    /// <summary>
    /// Writes subject, predicate and object with no terminator, which leaves room for an annotation
    /// block; StopWriteEdge ends the statement. An edge from 3 to 5 with two properties ends up as
    /// aln:3 &lt;label&gt; aln:5 {| &lt;p1&gt; &lt;v1&gt;; &lt;p2&gt; &lt;v2&gt; |}.
    /// </summary>
    void ICodeGraphWriter.StartWriteEdge(int sourceId, EdgeLabel label, int targetId)
    {
        string value = SemanticMeta.edgeLabels.Literal(label);
        Utf8ValueStringBuilder utf8ValueStringBuilder = ZString.CreateUtf8StringBuilder();
        try
        {
            utf8ValueStringBuilder.Append("aln");
            utf8ValueStringBuilder.Append(':');
            utf8ValueStringBuilder.Append(sourceId);
            utf8ValueStringBuilder.Append(' ');
            utf8ValueStringBuilder.Append("");
            utf8ValueStringBuilder.Append(':');
            utf8ValueStringBuilder.Append(value);
            utf8ValueStringBuilder.Append(' ');
            utf8ValueStringBuilder.Append("aln");
            utf8ValueStringBuilder.Append(':');
            utf8ValueStringBuilder.Append(targetId);
            this.stream.Write(utf8ValueStringBuilder.AsSpan());
        }
        finally
        {
            utf8ValueStringBuilder.Dispose();
        }
    }

    void ICodeGraphWriter.StopWriteEdge()
    {
        Utf8ValueStringBuilder utf8ValueStringBuilder;
        // Closes the annotation block only if a property opened it, then resets the flag for the
        // next edge.
        if (this.writingEdgeProperties)
        {
            utf8ValueStringBuilder = ZString.CreateUtf8StringBuilder();
            try
            {
                utf8ValueStringBuilder.Append(" |}");
                this.stream.Write(utf8ValueStringBuilder.AsSpan());
            }
            finally
            {
                utf8ValueStringBuilder.Dispose();
            }

            this.writingEdgeProperties = false;
        }

        utf8ValueStringBuilder = ZString.CreateUtf8StringBuilder();
        try
        {
            utf8ValueStringBuilder.AppendLine('.');
            this.stream.Write(utf8ValueStringBuilder.AsSpan());
        }
        finally
        {
            utf8ValueStringBuilder.Dispose();
        }
    }

    int ICodeGraphWriter.StopWriteNode()
    {
        FSharpValueOption<int> result = this.currentNodeId;
        this.currentNodeId = FSharpValueOption<int>.ValueNone;
        // Reading Value throws if no node is open, for example on a second StopWriteNode in a row.
        return result.Value;
    }

    void ICodeGraphWriter.WriteProperty(NodePropertyName name, object value)
    {
        Utf8ValueStringBuilder utf8ValueStringBuilder = ZString.CreateUtf8StringBuilder();
        try
        {
            utf8ValueStringBuilder.Append("aln");
            utf8ValueStringBuilder.Append(':');
            // Needs an open node. With no current ID, Value throws before anything reaches the
            // stream.
            utf8ValueStringBuilder.Append(this.currentNodeId.Value);
            utf8ValueStringBuilder.Append(' ');
            utf8ValueStringBuilder.Append("");
            utf8ValueStringBuilder.Append(':');
            utf8ValueStringBuilder.Append(SemanticMeta.nodePropertyNames.Literal(name));
            utf8ValueStringBuilder.Append(' ');
            this.writeLiteralNode(ref utf8ValueStringBuilder, value);
            utf8ValueStringBuilder.AppendLine('.');
            this.stream.Write(utf8ValueStringBuilder.AsSpan());
        }
        finally
        {
            utf8ValueStringBuilder.Dispose();
        }
    }

    void ICodeGraphWriter.WriteProperty(EdgePropertyName name, object value)
    {
        Utf8ValueStringBuilder utf8ValueStringBuilder;
        // The first property of an edge opens the annotation block, and each later one is preceded
        // by a semicolon.
        if (this.writingEdgeProperties)
        {
            utf8ValueStringBuilder = ZString.CreateUtf8StringBuilder();
            try
            {
                utf8ValueStringBuilder.Append("; ");
                this.stream.Write(utf8ValueStringBuilder.AsSpan());
            }
            finally
            {
                utf8ValueStringBuilder.Dispose();
            }
        }
        else
        {
            utf8ValueStringBuilder = ZString.CreateUtf8StringBuilder();
            try
            {
                utf8ValueStringBuilder.Append(" {| ");
                this.stream.Write(utf8ValueStringBuilder.AsSpan());
            }
            finally
            {
                utf8ValueStringBuilder.Dispose();
            }

            this.writingEdgeProperties = true;
        }

        utf8ValueStringBuilder = ZString.CreateUtf8StringBuilder();
        try
        {
            utf8ValueStringBuilder.Append("");
            utf8ValueStringBuilder.Append(':');
            utf8ValueStringBuilder.Append(SemanticMeta.edgePropertyNames.Literal(name));
            utf8ValueStringBuilder.Append(' ');
            this.writeLiteralNode(ref utf8ValueStringBuilder, value);
            this.stream.Write(utf8ValueStringBuilder.AsSpan());
        }
        finally
        {
            utf8ValueStringBuilder.Dispose();
        }
    }

    internal string Escape(string str)
    {
        // Backslashes are doubled first, so the backslashes that are added later are not doubled
        // again. The input a"b becomes a\"b, whereas escaping quotes first would give a\\"b.
        return str.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r");
    }

    internal string FormatBool(bool b)
    {
        // Lowercase, because Turtle boolean literals are written as true and false.
        return b ? "true" : "false";
    }
}
