// Stands in for AsyncSeq.ofAsyncEnum of FSharp.Control.AsyncSeq: the served package has only its netstandard2.0
// build, which lacks it. Written from its callers (CliWrapEx's command events, the package-cache scan and the XLIFF
// unit reader): a .NET async stream read as an AsyncSeq, one enumeration of the source per enumeration of the sequence.
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace FSharp.Control;

public static class AsyncSeqInterop
{
    public static IAsyncEnumerable<T> ofAsyncEnum<T>(System.Collections.Generic.IAsyncEnumerable<T> source) => new OfAsyncEnum<T>(source);

    sealed class OfAsyncEnum<T>(System.Collections.Generic.IAsyncEnumerable<T> source) : IAsyncEnumerable<T>
    {
        public IAsyncEnumerator<T> GetEnumerator() => new Enumerator(source.GetAsyncEnumerator());

        sealed class Enumerator(System.Collections.Generic.IAsyncEnumerator<T> e) : IAsyncEnumerator<T>
        {
            public FSharpAsync<FSharpOption<T>> MoveNext() => FSharpAsync.AwaitTask(NextAsync());
            async Task<FSharpOption<T>> NextAsync() => await e.MoveNextAsync() ? FSharpOption<T>.Some(e.Current) : null;
            public void Dispose() => e.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
