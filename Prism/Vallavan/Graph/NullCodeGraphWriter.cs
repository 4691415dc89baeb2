/*
 * Implements ICodeGraphWriter by ignoring every node, edge and property and by flushing nothing,
 * yet it still returns a fresh ID from StopWriteNode. Because the IDs come from a NodeIdGenerator,
 * they stay unique against other writers that share the same generator.
 */
namespace Vallavan.Graph;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.FSharp.Core;

/// <summary>
/// A writer that discards all output and only hands out node IDs.
/// </summary>
[Sealed]
[CompilationMapping(SourceConstructFlags.ObjectType)]
[Serializable]
public sealed partial class NullCodeGraphWriter : ICodeGraphWriter
{
    internal NodeIdGenerator idGenerator;

    /// <summary>
    /// Returns the writer typed as the interface, because its members are implemented explicitly.
    /// </summary>
    public static ICodeGraphWriter New([OptionalArgument] FSharpOption<NodeIdGenerator> nodeIds)
    {
        return new NullCodeGraphWriter(nodeIds);
    }

    void ICodeGraphWriter.StartWriteNode(NodeLabel _label)
    {
    }

    void ICodeGraphWriter.WriteProperty(NodePropertyName _name, object _value)
    {
    }

    /// <summary>
    /// Increments the generator's counter the same way NodeIdGenerator.Next does, so the ID
    /// returned is one more than the last ID taken from that generator.
    /// </summary>
    int ICodeGraphWriter.StopWriteNode()
    {
        return Interlocked.Increment(ref this.idGenerator.nextId);
    }

    void ICodeGraphWriter.StartWriteEdge(int _sourceId, EdgeLabel _label, int _targetId)
    {
    }

    void ICodeGraphWriter.WriteProperty(EdgePropertyName _name, object _value)
    {
    }

    void ICodeGraphWriter.StopWriteEdge()
    {
    }

    void ICodeGraphWriter.Flush()
    {
    }
}
