/*
 * Small F# function objects used as continuation pieces. One runs a unit-returning handler and
 * parks its value in a shared ref cell. One is an exception filter that rejects everything. One
 * runs a thunk and ignores the context paired with it.
 */
using System;
using Microsoft.FSharp.Core;

namespace App.SuspendableEvents
{
    internal static class ContinuationThunks
    {
        internal sealed class StoreResultThunk<TResult> : FSharpFunc<Unit, Unit>
        {
            public FSharpFunc<Unit, TResult> defaultHandler;
            public FSharpRef<TResult> result;

            internal StoreResultThunk(FSharpFunc<Unit, TResult> defaultHandler, FSharpRef<TResult> result)
            {
                this.defaultHandler = defaultHandler;
                this.result = result;
            }

            public override Unit Invoke(Unit unitVar)
            {
                // The value is written into the shared cell rather than returned, so whoever holds
                // the same FSharpRef reads it after this thunk has run.
                result.contents = defaultHandler.Invoke(null);
                return null;
            }
        }

        internal sealed class NeverMatchingFilter<TContext> : FSharpFunc<Tuple<TContext, Exception>, bool>
        {
            internal static readonly NeverMatchingFilter<TContext> Shared = new NeverMatchingFilter<TContext>();

            internal NeverMatchingFilter()
            {
            }

            /// <summary>
            /// Always false, so an exception filter built from this never catches anything.
            /// </summary>
            public override bool Invoke(Tuple<TContext, Exception> filterArgs) => false;
        }

        internal sealed class InvokeThunk<TContext> : FSharpFunc<Tuple<TContext, FSharpFunc<Unit, Unit>>, Unit>
        {
            internal static readonly InvokeThunk<TContext> Shared = new InvokeThunk<TContext>();

            internal InvokeThunk()
            {
            }

            public override Unit Invoke(Tuple<TContext, FSharpFunc<Unit, Unit>> tupledArg)
            {
                FSharpFunc<Unit, Unit> thunk = tupledArg.Item2;
                return thunk.Invoke(null);
            }
        }
    }
}
