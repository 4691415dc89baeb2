/*
 * Adapts IAsyncDisposable resources to F# async code. CreateAsyncDisposer builds a function that
 * disposes a resource at most once, guarded by a shared int ref cell, and blocks until
 * DisposeAsync finishes. DisposeAfterComputation pairs a resource and such a flag cell with an
 * async computation as an async continuation step.
 */
using System;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis.AsyncDisposeFix
{
    [AutoOpen]
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class AsyncBuilderExtensions
    {
        /// <summary>
        /// TArg is ignored, so the returned function fits any callback signature, and callers
        /// passing the same x share one disposal.
        /// </summary>
        internal static FSharpFunc<TArg, Unit> CreateAsyncDisposer<TResource, TArg>(TResource resource, FSharpRef<int> x)
            where TResource : IAsyncDisposable
            => new DisposeAsyncOnce<TResource, TArg>(resource, x);

        internal sealed class DisposeAsyncOnce<TResource, TArg> : FSharpFunc<TArg, Unit>
            where TResource : IAsyncDisposable
        {
            public TResource resource;
            public FSharpRef<int> x;

            internal DisposeAsyncOnce(TResource resource, FSharpRef<int> x)
            {
                this.resource = resource;
                this.x = x;
            }

            public override Unit Invoke(TArg _)
            {
                bool first;
                // The test-and-set under the lock makes a second or concurrent call return without
                // disposing again.
                lock (x)
                {
                    first = x.contents == 0;
                    if (first)
                    {
                        x.contents = 1;
                    }
                }

                if (first)
                {
                    var disposal = FSharpAsync.AwaitTask(resource.DisposeAsync().AsTask());
                    // Passing null for the timeout and the cancellation token uses the defaults,
                    // so this waits without limit and rethrows any disposal failure.
                    return FSharpAsync.RunSynchronously(disposal, null, null);
                }

                return null;
            }
        }

        internal sealed partial class DisposeAfterComputation<TResource, TResult> : FSharpFunc<AsyncActivation<TResult>, AsyncReturn>
            where TResource : IAsyncDisposable
        {
            public TResource resource;
            public FSharpRef<int> x;
            public FSharpAsync<TResult> computation;

            internal DisposeAfterComputation(TResource resource, FSharpRef<int> x, FSharpAsync<TResult> computation)
            {
                this.resource = resource;
                this.x = x;
                this.computation = computation;
            }
        }
    }
}
