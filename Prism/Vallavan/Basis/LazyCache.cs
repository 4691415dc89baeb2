/*
 * Caches the result of a generator function: Value reads a Lazy stored in eval, and Invalidate,
 * guarded by gate, replaces that Lazy with a fresh one that calls generator again on the next read
 * and bumps version so readers can tell a value was rebuilt. NewIsolatedValue runs the generator
 * outside the cache, and NewInvalid makes a separate cache over the same generator.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using Microsoft.FSharp.Core;
using Unit = Microsoft.FSharp.Core.Unit;
using Microsoft.FSharp.Control;
using App.SuspendableEvents;

namespace Vallavan.Basis
{
    [Serializable]
    [Sealed]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed partial class LazyCache<T>
    {
        internal FSharpFunc<Unit, T> generator;

        internal System.Threading.Lock gate;

        internal int version;

        internal Lazy<T> eval;

        /// <summary>
        /// Held once per closed LazyCache&lt;T&gt; but always typed LazyCache&lt;object&gt;; its
        /// generator is EmptyThunk, so asking it for a value throws an Exception with message
        /// "Empty".
        /// </summary>
        internal static LazyCache<object> empty;

        static LazyCache()
        {
            empty = new LazyCache<object>(LazyHelpers.EmptyThunk.Instance, true);
        }

        public static LazyCache<T> Of(FSharpFunc<Unit, T> generator)
        {
            return new LazyCache<T>(generator, false);
        }

        public static LazyCache<object> Empty
        {
            get => LazyCache<T>.empty;
        }

        public T Value { get => eval.Value; }

        public int Version { get => version; }

        public LazyCache<T> NewInvalid
        {
            get => new LazyCache<T>(generator, false);
        }

        /// <summary>
        /// Calls generator directly on every read, so the result is neither stored in eval nor
        /// affected by Invalidate.
        /// </summary>
        public T NewIsolatedValue
        {
            get => generator.Invoke(null);
        }

        public void Invalidate()
        {
            // The version bump and the swap of eval are wrapped in InvalidateAction and handed to
            // newLock together with gate.
            DefaultValueOperators.newLock<Unit>(gate,
              new LazyHelpers.InvalidateAction<T>(this));
        }
    }
}

namespace App.SuspendableEvents
{
    using Vallavan.Basis;

    internal static class LazyHelpers
    {
        [Serializable]
        internal sealed class GeneratorThunk<T> : FSharpFunc<Unit, T>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public LazyCache<T> @this;

            public override T Invoke(Unit unitVar)
            {
                return this.@this.generator.Invoke(null);
            }
        }

        [Serializable]
        internal sealed class EmptyThunk : FSharpFunc<Unit, object>
        {
            [DebuggerNonUserCode]
            internal EmptyThunk()
            {
            }

            public override object Invoke(Unit unitVar0)
            {
                throw new Exception("Empty");
            }

            internal static readonly EmptyThunk Instance = new EmptyThunk();
        }

        [Serializable]
        internal sealed class GeneratorClosure<T> : FSharpFunc<Unit, T>
        {
            public LazyCache<T> source;

            [DebuggerNonUserCode]
            internal GeneratorClosure(LazyCache<T> source)
            {
                this.source = source;
            }

            public override T Invoke(Unit unitVar)
            {
                return source.generator.Invoke(null);
            }
        }

        [Serializable]
        internal sealed class InvalidateAction<T> : FSharpFunc<Unit, Unit>
        {
            public LazyCache<T> source;

            [DebuggerNonUserCode]
            internal InvalidateAction(LazyCache<T> source)
            {
                this.source = source;
            }

            public override Unit Invoke(Unit unitVar0)
            {
                // Two calls to Invalidate raise version by two even if Value was never read in
                // between, since each call builds a new Lazy regardless; a reader already holding
                // the old Lazy keeps its value.
                this.source.version = this.source.version + 1;
                // The new Lazy does not call generator until its Value is first read, so
                // invalidating itself does no recomputation.
                this.source.eval = LazyExtensions.Create<T>(
                  (FSharpFunc<Unit, T>)(new GeneratorClosure<T>(this.source)));
                return null;
            }
        }
    }
}
