/*
 * Runs tagged cleanup steps as F# async computations and reports which of them failed. executeMany
 * walks the steps in order through executeOne. executeOne switches to a step's synchronization
 * context when the step has one, runs the step's dispose action, and hands any thrown exception to
 * stepFailure. The failures are gathered into a CleanupResult, which callers can turn into an
 * AggregateException, log step by step, or count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Serilog;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;

namespace Vallavan.Basis.Cleanup;

[RequireQualifiedAccess]
public static partial class Cleanup
{
    private static FSharpAsyncBuilder builder =>
        ExtraTopLevelOperators.DefaultAsyncBuilder;

    /// <summary>
    /// Wrapping a body in Delay defers its side effects, such as disposing, until the async is run
    /// rather than when it is built.
    /// </summary>
    private static FSharpAsync<TResult> delay<TResult>(Func<FSharpAsync<TResult>> body) =>
        builder.Delay(FuncConvert.FromFunc(body));

    private static FSharpAsync<TResult> bind<TSource, TResult>(FSharpAsync<TSource> computation, Func<TSource, FSharpAsync<TResult>> binder) =>
        builder.Bind(computation, FuncConvert.FromFunc(binder));

    /// <summary>
    /// AsTask is needed because FSharpAsync.AwaitTask accepts a Task, not a ValueTask.
    /// </summary>
    internal static FSharpAsync<Unit> awaitValueTask(ValueTask vt) =>
        FSharpAsync.AwaitTask(vt.AsTask());

    public static bool isUnitType<T>() =>
        typeof(T) == typeof(Unit);

    /// <summary>
    /// A tag counts as default when it is Unit, a null, empty or whitespace string, or a value type
    /// equal to its default; for example, 0 for int or a Nullable with no value gives true, while
    /// any other reference-type tag gives false.
    /// </summary>
    public static bool isTagDefaultOrUnit<T>(T tag) =>
        tag switch {
            Unit => true,
            string tagStr => string.IsNullOrWhiteSpace(tagStr),
            _ when typeof(T) is { IsValueType: true, IsGenericType: true } t &&
                   t.GetGenericTypeDefinition() == typeof(Nullable<>).GetGenericTypeDefinition() =>
                EqualityComparer<T>.Default.Equals(tag, default),
            _ when typeof(T).IsValueType =>
                EqualityComparer<T>.Default.Equals(tag, default),
            _ =>
                false
        };

    /// <summary>
    /// The context switch sits inside TryWith, so an exception from switching, as well as one from
    /// the action, is handed to stepFailure together with the step; a null context skips the
    /// switch.
    /// </summary>
    public static FSharpAsync<FSharpResult<Unit, Tuple<T, Exception>>>
    executeOne<T>(TaggedDisposeAction<T> step) =>
        delay(() =>
            builder.TryWith(
                delay(() =>
                    bind(
                        step.synchronizationContext == null ? builder.Zero() : FSharpAsync.SwitchToContext(step.synchronizationContext),
                        _ => delay(() => runAction(step)))),
                FuncConvert.FromFunc<Exception, FSharpAsync<FSharpResult<Unit, Tuple<T, Exception>>>>(ex => stepFailure(step, ex))));

    private static FSharpAsync<FSharpResult<Unit, Tuple<T, Exception>>>
    runAction<T>(TaggedDisposeAction<T> step)
    {
        // Each known action kind returns Ok once it has finished, and an unrecognized kind is
        // treated as a no-op success.
        switch (step.action) {
            case DisposeAction.Sync syncCleanup:
                // Invoke takes the F# unit argument, which is null at runtime.
                syncCleanup.Item.Invoke(null);
                return builder.Return(FSharpResult<Unit, Tuple<T, Exception>>.NewOk(null));

            case DisposeAction.Async asyncCleanup:
                return bind(asyncCleanup.Item, _ => builder.Return(FSharpResult<Unit, Tuple<T, Exception>>.NewOk(null)));

            case DisposeAction.Disposable disp:
                disp.Item.Dispose();
                return builder.Return(FSharpResult<Unit, Tuple<T, Exception>>.NewOk(null));

            case DisposeAction.AsyncDisposable asyncDisp:
                return bind(awaitValueTask(asyncDisp.Item.DisposeAsync()), _ => builder.Return(FSharpResult<Unit, Tuple<T, Exception>>.NewOk(null)));

            default:
                return builder.Return(FSharpResult<Unit, Tuple<T, Exception>>.NewOk(null));
        }
    }

    public static FSharpAsync<CleanupResult<T>>
    executeMany<T>(IEnumerable<TaggedDisposeAction<T>> steps) =>
        delay(() => {
            // A ref cell carries the failures across loop iterations; new ones are prepended, so
            // the list runs newest-first until it is reversed below.
            var errors =
                new FSharpRef<FSharpList<Tuple<T, Exception>>>(FSharpList<Tuple<T, Exception>>.Empty);

            var loop =
                builder.For(steps, FuncConvert.FromFunc<TaggedDisposeAction<T>, FSharpAsync<Unit>>(step =>
                    bind(executeOne(step), result => {
                        // A failed step is recorded and the loop goes on, so later steps still run
                        // after an earlier one fails.
                        if (result.IsError)
                            errors.contents = FSharpList<Tuple<T, Exception>>.Cons(result.ErrorValue, errors.contents);
                        return builder.Zero();
                    })));

            // With steps A, B and C where A and C fail, the cell holds [C; A] and the Failure
            // carries [A; C].
            return bind(loop, _ => delay(() => builder.Return(
                errors.contents.IsEmpty
                    ? CleanupResult<T>.Success
                    // Reverse to preserve cleanup order
                    : CleanupResult<T>.NewFailure(ListModule.Reverse(errors.contents)))));
        });

    private static Exception
    toStepException<T>(Tuple<T, Exception> item)
    {
        var tag = item.Item1;
        var ex = item.Item2;
        // A default tag gives a generic message; otherwise the tag's ToString appears, e.g.
        // Cleanup failed at step 'db'. In both cases the original exception is kept as the
        // InnerException.
        if (isTagDefaultOrUnit(tag))
            return new Exception("Cleanup step failed", ex);
        return new Exception($"Cleanup failed at step '{tag}'", ex);
    }

    public static void
    ensureSuccess<T>(CleanupResult<T> result)
    {
        if (result is CleanupResult<T>.Failure failure) {
            // One wrapped exception is made per failure, in cleanup order; nothing is thrown for
            // Success.
            var innerExceptions =
                ListModule.Map(FuncConvert.FromFunc<Tuple<T, Exception>, Exception>(toStepException), failure.Item);
            throw new AggregateException("One or more cleanup steps failed.", innerExceptions);
        }
    }

    public static void
    logFailure<T>(CleanupResult<T> result, ILogger logger, string descriptor)
    {
        if (result is CleanupResult<T>.Failure failure) {
            // Each failure is logged separately under the same descriptor.
            foreach (var (tag, ex) in failure.Item)
                logSingleFailure(tag, ex, logger, descriptor);
        }
    }

    /// <summary>
    /// One entry is recorded per failed step, so this counts the failed steps; Success gives 0.
    /// </summary>
    public static int
    countFailureExceptions<T>(CleanupResult<T> result) =>
        result is CleanupResult<T>.Failure failure
            ? failure.Item.Length
            : 0;
}
