/*
 * Combines several file providers behind one. Writing and creating go to the first provider that
 * yields a result, and listing merges all of them. Each operation first guards the usage state and
 * rejects names the filter refuses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Basis.Cleanup;

namespace Vallavan.FileSystem;

public sealed partial class CompositeFileProvider
{
    public CompositeFileProvider(FileNameFilter filter, Uri address)
    {
        this.filter = filter;
        this.address = address;
        descriptor = "[file provider :type \"Composite\" :address \"" + address + "\"]";
        usage = new AtomicUsageState<CompositeFileProvider>();
        // With no providers, OpenWrite and Create throw and list yields nothing.
        providers = FSharpList<IFileProvider>.Empty;
        comparison = PathComparison.CaseSensitive;
    }

    /// Writes to the newest provider.
    Stream
    IFileProvider.
        OpenWrite(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        if (accepts(fileName) is false)
        {
            throw new Exception("File not accepted " + fileName);
        }

        var stream = firstOf(FSharpFunc<IFileProvider, Stream>.FromConverter(f => f.OpenWrite(fileName)));

        return stream is null ? throw new Exception("No provider to write " + fileName) : stream.Value;
    }

    /// Creates in the newest provider.
    void
    IFileProvider.
        Create(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        if (accepts(fileName) is false)
        {
            throw new Exception("File not accepted " + fileName);
        }

        // Create returns unit, so the mapping yields null; firstOf then answers Some(null), which
        // still differs from the null (None) that means no provider took it.
        var created = firstOf(FSharpFunc<IFileProvider, Unit>.FromConverter(f => { f.Create(fileName); return null; }));

        if (created is null)
        {
            throw new Exception("No provider to create " + fileName);
        }
    }

    /// The entries of every provider, each name once, the newest provider's first.
    internal IEnumerable<FileName>
    list(FilePath path, PathRecursionDepth depth, HashSet<FileName> mergedPaths)
    {
        foreach (var provider in providers)
        {
            foreach (var fileName in provider.List(path, depth))
            {
                // accepts comes first, so a refused name never takes a slot in the set. The caller
                // owns mergedPaths, so a name it already holds is skipped. With two providers both
                // listing a.txt, only the first yields it.
                if (accepts(fileName) && mergedPaths.Add(fileName))
                {
                    yield return fileName;
                }
            }
        }
    }
}
