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
        TurtleWriterPoolPolicy turtleWriterPoolPolicy = this;
        int num = Interlocked.Increment(ref turtleWriterPoolPolicy.fileNumber);
        Stream arg = this.createStream.Invoke(num);
        FSharpRef<ICodeGraphWriter> value;
        NodeIdGenerator nodeIdGenerator = turtleWriterPoolPolicy.nodeIds;
        value = new FSharpRef<ICodeGraphWriter>(new TurtleWriter(nodeIdGenerator, arg));
        FSharpOption<CodeGraphCounter> fSharpOption = turtleWriterPoolPolicy.counter;
        if (fSharpOption is not null)
        {
            CodeGraphCounter codeGraphCounter = fSharpOption.Value;
            ICodeGraphWriter codeGraphWriter = value.contents;
            value.contents = new CountingCodeGraphWriter(codeGraphWriter, codeGraphCounter);
        }

        if (turtleWriterPoolPolicy.superEdgeMaterialization is not null)
        {
            ICodeGraphWriter codeGraphWriter2 = value.contents;
            value.contents = new MaterializedInferenceWriter(codeGraphWriter2);
        }

        turtleWriterPoolPolicy.log(new global::DispatchSupport.TurtleWriterLogging.LogPoolCreation(value));
        return value.contents;
    }
}
