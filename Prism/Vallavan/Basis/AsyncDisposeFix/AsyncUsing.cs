/*
 * Adds a Using for IAsyncDisposable resources to the F# async builder. The body is delayed, so it
 * runs only when the computation starts. A try-finally primitive then chains an async disposer
 * after the body.
 */
using System;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis.AsyncDisposeFix
{
    public static partial class AsyncBuilderExtensions
    {
        /// Runs <paramref name="body"/> on <paramref name="resource"/>, then disposes the resource once, whether the body succeeded, failed or was cancelled.
        public static FSharpAsync<TResult> Using<TResource, TResult>(FSharpAsyncBuilder builder, TResource resource,
            FSharpFunc<TResource, FSharpAsync<TResult>> body) where TResource : IAsyncDisposable =>
            AsyncPrimitives.MakeAsync(new DisposeAfterComputation<TResource, TResult>(resource, new FSharpRef<int>(0),
                builder.Delay(FuncConvert.FromFunc(() => body.Invoke(resource)))));

        internal sealed partial class DisposeAfterComputation<TResource, TResult>
        {
            /// <summary>
            /// TryFinally runs the delayed body within ctxt and chains the async disposer as its
            /// finally step, so disposal follows success, failure or cancellation alike.
            /// </summary>
            public override AsyncReturn Invoke(AsyncActivation<TResult> ctxt) =>
                AsyncPrimitives.TryFinally(ctxt, computation, CreateAsyncDisposer<TResource, Unit>(resource, x));
        }
    }
}
