using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using App.SuspendableEvents;

namespace Vallavan.Basis
{
    public sealed partial class LazyCache<T>
    {
        /// A cache of <paramref name="generator"/>'s value, made on first use and again after each invalidation.
        internal LazyCache(FSharpFunc<Unit, T> generator, bool isEmpty)
        {
            this.generator = generator;
            gate = new System.Threading.Lock();
            // A cache made empty starts at version -1; any other starts at 0.
            version = isEmpty ? -1 : 0;
            eval = LazyExtensions.Create<T>(new LazyHelpers.GeneratorClosure<T>(this));
        }
    }

    public static partial class ResetRef
    {
        internal sealed partial class ResetRefDisposable<T>
        {
            internal ResetRefDisposable(ResetRef<T> resetRef) => this.resetRef = resetRef;

            /// Disposes the value held, then clears the reference.
            public void Dispose()
            {
                // Read before Reset clears it, and disposed after, so the reference no longer
                // holds the value by the time Dispose runs on it.
                var value = resetRef.temp;
                resetRef.Reset();
                value?.Dispose();
            }
        }
    }
}
