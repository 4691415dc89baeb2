/*
 * Builds ResetRef values and IDisposable wrappers over them. Dead yields a ResetRef holding null,
 * and toDisposable wraps a ref of a disposable type.
 */
using System;
using Vallavan.Basis;

namespace Vallavan.Basis
{
    public static partial class ResetRef
    {
        public static ResetRef<T> Dead<T>() where T : class
        {
            return new ResetRef<T>(null);
        }

        public static IDisposable toDisposable<T>(ResetRef<T> resetRef) where T : class, IDisposable
        {
            return new ResetRefDisposable<T>(resetRef);
        }

        internal sealed partial class ResetRefDisposable<T> : IDisposable where T : class, IDisposable
        {
            public ResetRef<T> resetRef;
        }
    }
}

namespace App.SuspendableEvents
{
    internal static class ResetRefHelpers
    {
        /// <summary>
        /// Disposing this wrapper only sets the wrapped ref's temp field to null and disposes
        /// nothing itself.
        /// </summary>
        internal sealed class ResetRefDisposer<T> : IDisposable where T : class
        {
            public ResetRef<T> resetRef;

            internal ResetRefDisposer(ResetRef<T> resetRef) => this.resetRef = resetRef;

            void IDisposable.Dispose()
            {
                resetRef.temp = null;
            }
        }
    }
}
