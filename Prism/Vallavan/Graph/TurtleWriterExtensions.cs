/*
 * Creates an object pool of ICodeGraphWriter instances whose creation is handled by
 * TurtleWriterPoolPolicy, wiring in the stream factory and the optional logger, counter and
 * super-edge settings.
 */
using System.IO;
using System.Threading.Channels;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.ObjectPool;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan;
using Vallavan.Graph;
using Vallavan.Graph.Procedural;

namespace Vallavan.Graph;

[AutoOpen]
[CompilationMapping(SourceConstructFlags.Module)]
public static class TurtleWriterExtensions
{
    /// <summary>
    /// Passing null for an optional argument means F#'s None. If no NodeIdGenerator is given, a new
    /// one is made here, so the policy always receives a single generator.
    /// </summary>
    public static ObjectPool<ICodeGraphWriter> CreateTurtleWriterPool(
        FSharpFunc<int, Stream> createStream,
        FSharpOption<ILogger> logger = null,
        FSharpOption<NodeIdGenerator> nodeIds = null,
        FSharpOption<CodeGraphCounter> counter = null,
        FSharpOption<SuperEdgeMaterialization> superEdgeMaterialization = null)
    {
        var generator = nodeIds != null ? nodeIds.Value : new NodeIdGenerator(null);
        var policy = new TurtleWriterPoolPolicy(
            createStream, generator, counter, superEdgeMaterialization, logger);
        // DefaultObjectPoolProvider relies on the policy to create and return writers; pool size
        // follows the provider's defaults.
        return new DefaultObjectPoolProvider().Create<ICodeGraphWriter>(policy);
    }
}
