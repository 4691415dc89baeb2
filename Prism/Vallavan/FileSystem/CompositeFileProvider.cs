using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Basis.Cleanup;
using Vallavan.Basis;
using Vallavan.Basis.Collections;
using Vallavan.FileSystem.Internal;

namespace Vallavan.FileSystem;

/// <summary>
///   A composite file provider that will attempt to fulfill a request using the composited file providers in order. The
///   full set of composited providers will be used for listings, while requests for a particular file will result in the
///   first file matching the requested file name. A newly added provider takes priority over the providers added
///   before it.
///   <para>
///   Deleting a file deletes it from every composited provider. If a single composited provider fails, its exception
///   is rethrown; if several fail, their exceptions are combined in an <see cref="AggregateException"/>.
///   </para>
///   <para>
///   Observation merges the observations of all composited providers.
///   </para>
///   <para>
///   Dispose will dispose of the composite without any effect on the composited providers, which are expected to outlive
///   the composite provider.
///   </para>
/// </summary>
[Serializable]
public sealed partial class CompositeFileProvider : IFileProvider
{
    internal FileNameFilter filter;
    internal Uri address;
    internal string descriptor;
    internal AtomicUsageState<CompositeFileProvider> usage;
    /// <summary>
    /// This is an immutable list, newest first, because every add conses onto the front. A reader
    /// that copies the reference works on an unchanging snapshot.
    /// </summary>
    internal FSharpList<IFileProvider> providers;
    internal PathComparison comparison;

    /// <summary>
    ///   Adds a new provider to the composition.
    /// </summary>
    public void
    AddProvider(IFileProvider fileProvider) =>
    providers = FSharpList<IFileProvider>.Cons(fileProvider, providers);

    /// <summary>
    ///   Adds a new provider to the composition, placed at the given path.
    /// </summary>
    public void
    AddProvider(IFileProvider fileProvider, FilePath path)
    {
        // A placed provider takes the same newest-first priority as an unplaced one.
        var p = UpFileProvider.New(fileProvider, path);

        providers = FSharpList<IFileProvider>.Cons(p, providers);
    }

    /// <summary>
    ///   Clears all providers from the composition.
    /// </summary>
    public void
    ClearProviders() =>
    providers = FSharpList<IFileProvider>.Empty;

    /// <summary>
    ///   Gets the provider.
    /// </summary>
    public IFileProvider
    Provider => this;

    /// <summary>
    /// The cleanup callback does nothing, so disposal leaves the composited providers open.
    /// </summary>
    async ValueTask
    IAsyncDisposable.
        DisposeAsync() =>
        await usage.DisposeAsync(FSharpFunc<Unit, Task>.FromConverter(_ => Task.CompletedTask), null);

    Uri
    IFileProvider.
        Address =>
        address;

    PathComparison
    IFileProvider.
        Comparison =>
        comparison;

    /// <summary>
    /// With three providers the name is "Composite[N=3]". The children's infos follow in list
    /// order, newest first.
    /// </summary>
    FileProviderInfo
    IFileProvider.
        Info =>
        new(
            GetType(),
            "Composite[N=" + providers.Length + "]",
            ((IFileProvider)this).Address,
            ((IFileProvider)this).Comparison,
            null,
            null,
            ListModule.Map(FSharpFunc<IFileProvider, FileProviderInfo>.FromConverter(f => f.Info), providers)
        );

    IObservable<FileProviderEvent>
    IFileProvider.
        Observe(FilePath path, PathRecursionDepth recursion)
    {
        // The list is copied once, so a provider added after this call is not observed. With no
        // providers, the merge completes at once.
        var providers = this.providers;

        return providers.Select(p => p.Observe(path, recursion)).Merge();
    }

    IEnumerable<FileName>
    IFileProvider.
        List(FilePath path, PathRecursionDepth depth)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        // The set is built for each call with the composite's comparison. Under a case-insensitive
        // comparison, names that differ only in case are kept once.
        var mergedPaths = new HashSet<FileName>(FileNameEqualityComparer.New(FilePathEqualityComparer.New(comparison)));

        // The guard runs at call time, but the providers are only queried as the result is
        // enumerated.
        return list(path, depth, mergedPaths);
    }

    bool
    IFileProvider.
        Exists(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        // A name the filter rejects is reported absent without asking any provider.
        if (this.accepts(fileName) is false)
        {
            return false;
        }

        // The search stops at the first provider, newest first, that has the entry.
        var exists =
            this.tryFind(
                FSharpFunc<IFileProvider, FSharpValueOption<bool>>.FromConverter(f =>
                    f.Exists(fileName)
                        ? FSharpValueOption<bool>.NewValueSome(true)
                        : FSharpValueOption<bool>.ValueNone));

        return exists is not null;
    }

    FSharpOption<FileSystemInfo>
    IFileProvider.
        TryGet(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        if (this.accepts(fileName))
        {
            // The info comes from the newest provider that knows the entry.
            var fileInfo =
                this.tryFind(
                    FSharpFunc<IFileProvider, FSharpValueOption<FileSystemInfo>>.FromConverter(f =>
                        f.TryGet(fileName) is { } info
                            ? FSharpValueOption<FileSystemInfo>.NewValueSome(info.Value)
                            : FSharpValueOption<FileSystemInfo>.ValueNone));

            return fileInfo;
        }
        else
        {
            return null;
        }
    }

    Stream
    IFileProvider.
        OpenRead(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        // A rejected name fails exactly as a missing one does.
        if (this.accepts(fileName) is false)
        {
            throw new Exception("File not found " + fileName);
        }

        // Exists is asked before OpenRead, so a provider without the file is skipped rather than
        // made to throw. Each candidate provider is therefore called twice.
        var stream =
            this.tryFind(
                FSharpFunc<IFileProvider, FSharpValueOption<Stream>>.FromConverter(f =>
                    f.Exists(fileName)
                        ? FSharpValueOption<Stream>.NewValueSome(f.OpenRead(fileName))
                        : FSharpValueOption<Stream>.ValueNone));

        if (stream is null)
        {
            throw new Exception("File not found " + fileName);
        }

        return stream.Value;
    }

    void
    IFileProvider.
        Move(FileName sourceFileName, FilePath targetFilePath)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        // This is the source entry, of the same kind, at the target path. Both ends must pass the
        // filter.
        var b = sourceFileName.With(targetFilePath);

        // If either end is rejected, nothing moves and no error is raised. An exception from one
        // provider propagates, and the providers after it are not asked to move.
        if (this.accepts(sourceFileName) && (this.accepts(b)))
        {
            foreach (var p in this.providers)
            {
                p.Move(sourceFileName, targetFilePath);
            }

            return;
        }
    }

    void
    IFileProvider.
        Delete(FileName fileName, PathRecursionDepth recursion)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        if (this.accepts(fileName))
        {
            // Failures are collected so that every provider still gets its delete attempted.
            var problems = FSharpList<Exception>.Empty;

            foreach (var p in this.providers)
            {
                try
                {
                    p.Delete(fileName, recursion);
                }
                catch (Exception err)
                {
                    // Consing leaves the newest failure at the head. The list is reversed below to
                    // restore provider order.
                    problems = FSharpList<Exception>.Cons(err, problems);
                }
            }

            switch (ListModule.Length(problems))
            {
                case 0:
                    return;

                case 1:
                {
                    var problem = problems.Head;

                    // Rethrowing through ExceptionDispatchInfo keeps the provider's original stack
                    // trace.
                    ExceptionDispatchInfo.Capture(problem).Throw();

                    return;
                }

                default:
                {
                    var problemsInOrder = ListModule.ToArray<Exception>(ListModule.Reverse<Exception>(problems));

                    throw new AggregateException("Could not delete file.", problemsInOrder);
                }
            }
        }

        // A name the filter rejects is not deleted anywhere, and no error is raised.
        return;
    }

    FSharpOption<IFileProvider>
    IFileProvider.
        TryAlias(FileName fileName)
    {
        usage.Guard(FSharpOption<string>.Some(descriptor));

        if (this.accepts(fileName))
        {
            // Files have no alias. A directory gets a down view of the whole composite rooted at
            // that directory.
            switch (fileName.IsFile)
            {
                case true:
                    return null;
            }

            var path = fileName._directoryPath;

            return FSharpOption<IFileProvider>.Some(new DownFileProvider(this, path));
        }
        else
        {
            return null;
        }
    }

    internal bool
    accepts(FileName fileName) => filter.item.Invoke(fileName);

    /// <summary>
    /// Returns the first ValueSome in newest-first order. It returns None when nothing matches or
    /// there are no providers.
    /// </summary>
    internal FSharpOption<T>
    tryFind<T>(FSharpFunc<IFileProvider, FSharpValueOption<T>> mapping)
    {
        foreach (var provider in providers)
        {
            var result = mapping.Invoke(provider);

            if (result.IsValueSome)
            {
                return FSharpOption<T>.Some(result.Value);
            }
        }

        return null;
    }

    /// <summary>
    /// Seq.map is lazy and TryHead pulls one element, so the mapping runs on the newest provider
    /// only.
    /// </summary>
    internal FSharpOption<T>
    firstOf<T>(FSharpFunc<IFileProvider, T> mapping) => SeqModule.TryHead(SeqModule.Map(mapping, providers));

    internal IEnumerable<IFileProvider>
    providersSortedByProximity(FileName fileName) =>
        providers.Distinct();
}
