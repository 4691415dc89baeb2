/*
 * Tells an object pool how to create Code Graph writers, each writing to its own stream. Each
 * writer is a TurtleWriter over a new stream, optionally wrapped first for counting and then for
 * inferred-edge materialization. All of them share one NodeIdGenerator, so IDs stay unique across
 * files.
 */
namespace Vallavan.Graph;

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using Microsoft.Extensions.ObjectPool;
using Microsoft.FSharp.Core;
using Serilog;

[Sealed]
[CompilationMapping(SourceConstructFlags.ObjectType)]
[Serializable]
public sealed partial class TurtleWriterPoolPolicy : IPooledObjectPolicy<ICodeGraphWriter>
{
    internal int fileNumber;

    internal FSharpOption<SuperEdgeMaterialization> superEdgeMaterialization;

    internal NodeIdGenerator nodeIds;

    internal FSharpOption<ILogger> logger;

    internal FSharpFunc<int, Stream> createStream;

    internal FSharpOption<CodeGraphCounter> counter;

    ICodeGraphWriter IPooledObjectPolicy<ICodeGraphWriter>.Create()
    {
        // Incremented atomically so that concurrent creations get distinct file numbers, which are
        // passed to createStream.
        int num = Interlocked.Increment(ref this.fileNumber);
        Stream arg = this.createStream.Invoke(num);
        // A mutable cell that holds the writer as each optional layer wraps it.
        FSharpRef<ICodeGraphWriter> value;
        value = new FSharpRef<ICodeGraphWriter>(new TurtleWriter(this.nodeIds, arg));
        if (this.counter is not null)
        {
            CodeGraphCounter codeGraphCounter = this.counter.Value;
            ICodeGraphWriter codeGraphWriter = value.contents;
            value.contents = new CountingCodeGraphWriter(codeGraphWriter, codeGraphCounter);
        }

        // Applied after counting, so the materializer is the outermost layer and the extra
        // Contains and Flow edges it writes are counted as well. Only whether the option is set
        // matters.
        if (this.superEdgeMaterialization is not null)
        {
            ICodeGraphWriter codeGraphWriter2 = value.contents;
            value.contents = new MaterializedInferenceWriter(codeGraphWriter2);
        }

        // Logs the creation and returns the outermost writer, which is what the pool hands out.
        this.log(new global::DispatchSupport.TurtleWriterLogging.LogPoolCreation(value));
        return value.contents;
    }
}
