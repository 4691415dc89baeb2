/*
 * Represents a cleanup step as one of five cases told apart by an integer tag, and pairs such a
 * step with a caller-chosen tag value and a synchronization context. Callers get cases only
 * through Noop and the New* factories, because the constructors are internal. Each nested subclass
 * holds one item and passes its own fixed tag to the base constructor, so branching on Tag, on an
 * Is* property or on a type test gives the same answer. The only shared state is the single Noop
 * instance. Debugger displays and ToString format values with F# printf %A formatting.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis.Cleanup;

/// What next to do, with no results pressure to return from Dispose
/// or Unit.
/// Dispose users can choose their weapon as to how best to compose
/// their actions.
/// NoOp is for the Null Object Pattern, null is not allowed.
[System.Serializable]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
[RequireQualifiedAccess]
[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public class DisposeAction
{
    /// <summary>
    /// Only the nested case classes and the Noop singleton call this; the number passed fixes which
    /// Is* property is true.
    /// </summary>
    internal DisposeAction(int _tag) { this._tag = _tag; }
    /// <summary>
    /// Case number from 0 to 4: 0 Noop, 1 Sync, 2 Async, 3 Disposable, 4 AsyncDisposable.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;
    /// <summary>
    /// Read-only view of the case number, usable in a switch instead of a chain of Is* checks.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag => _tag;
    /// <summary>
    /// Actively specify that no deallocation/disposal/finalization
    /// will need to take place.
    /// This is the null object pattern and not "no action"
    /// so do not confuse this with resource.
    /// It is a valid DiposeAction that takes up no space
    /// and has a cost of +1 for any composition.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static DisposeAction Noop { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get { return _unique_Noop; } }
    /// <summary>
    /// One shared instance, created once with tag 0, so every Noop is the same object and equal by
    /// reference.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly DisposeAction _unique_Noop = new DisposeAction(0);
    /// <summary>
    /// True only for tag 0, which only the shared Noop instance carries.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsNoop { get { return (_tag == 0); } }
    /// <summary>
    /// Case 1: a function from Unit to Unit that the consumer runs on its own thread.
    /// </summary>
    [System.Serializable]
    [System.Runtime.CompilerServices.SpecialName]
    [System.Diagnostics.DebuggerTypeProxy(typeof(DisposeAction.SyncDebugView))]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Sync : DisposeAction
    {
        /// <summary>
        /// Stores the function as given; it is not run here and no null check is made.
        /// </summary>
        internal Sync(FSharpFunc<Unit, Unit> item) : base(1) { this.item = item; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpFunc<Unit, Unit> item;
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        public FSharpFunc<Unit, Unit> Item { get { return this.item; } }
    }
    /// <summary>
    /// The only public way to build a Sync case; every call returns a new object.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static DisposeAction NewSync(FSharpFunc<Unit, Unit> item) { return new Sync(item); }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsSync { get { return (_tag == 1); } }
    /// <summary>
    /// Case 2: an F# async workflow of Unit, describing cleanup work that is not started when this
    /// object is built.
    /// </summary>
    [System.Serializable]
    [System.Runtime.CompilerServices.SpecialName]
    [System.Diagnostics.DebuggerTypeProxy(typeof(DisposeAction.AsyncDebugView))]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Async : DisposeAction
    {
        /// <summary>
        /// Keeps the workflow without starting it; whoever handles this case decides when and how
        /// it runs.
        /// </summary>
        internal Async(FSharpAsync<Unit> item) : base(2) { this.item = item; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpAsync<Unit> item;
        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        public FSharpAsync<Unit> Item { get { return this.item; } }
    }
    /// <summary>
    /// Returns a new Async case, tag 2, for each call.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static DisposeAction NewAsync(FSharpAsync<Unit> item) { return new Async(item); }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsAsync { get { return (_tag == 2); } }
    /// <summary>
    /// Case 3: an object whose IDisposable.Dispose does the cleanup.
    /// </summary>
    [System.Serializable]
    [System.Runtime.CompilerServices.SpecialName]
    [System.Diagnostics.DebuggerTypeProxy(typeof(DisposeAction.DisposableDebugView))]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Disposable : DisposeAction
    {
        /// <summary>
        /// Only stores the reference; Dispose is not called here.
        /// </summary>
        internal Disposable(IDisposable item) : base(3) { this.item = item; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly IDisposable item;
        [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
        public IDisposable Item { get { return this.item; } }
    }
    /// <summary>
    /// Returns a new Disposable case, tag 3, for each call; the same object wrapped twice gives two
    /// separate cases.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
    public static DisposeAction NewDisposable(IDisposable item) { return new Disposable(item); }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsDisposable { get { return (_tag == 3); } }
    /// <summary>
    /// Case 4: an object cleaned up through IAsyncDisposable.DisposeAsync.
    /// </summary>
    [System.Serializable]
    [System.Runtime.CompilerServices.SpecialName]
    [System.Diagnostics.DebuggerTypeProxy(typeof(DisposeAction.AsyncDisposableDebugView))]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class AsyncDisposable : DisposeAction
    {
        /// <summary>
        /// Only stores the reference; DisposeAsync is not called here.
        /// </summary>
        internal AsyncDisposable(IAsyncDisposable item) : base(4) { this.item = item; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly IAsyncDisposable item;
        [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
        public IAsyncDisposable Item { get { return this.item; } }
    }
    /// <summary>
    /// Returns a new AsyncDisposable case, tag 4, for each call.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
    public static DisposeAction NewAsyncDisposable(IAsyncDisposable item) { return new AsyncDisposable(item); }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsAsyncDisposable { get { return (_tag == 4); } }
    /// <summary>
    /// Named by the DebuggerTypeProxy on Sync, so a debugger shows only the wrapped function and
    /// not the hidden fields.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal class SyncDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DisposeAction.Sync _obj;
        public SyncDebugView(DisposeAction.Sync obj) { _obj = obj; }
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        public FSharpFunc<Unit, Unit> Item { get { return this._obj.item; } }
    }
    /// <summary>
    /// Debugger proxy for Async, showing only the stored workflow.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal class AsyncDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DisposeAction.Async _obj;
        public AsyncDebugView(DisposeAction.Async obj) { _obj = obj; }
        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        public FSharpAsync<Unit> Item { get { return this._obj.item; } }
    }
    /// <summary>
    /// Debugger proxy for Disposable, showing only the wrapped object.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal class DisposableDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DisposeAction.Disposable _obj;
        public DisposableDebugView(DisposeAction.Disposable obj) { _obj = obj; }
        [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
        public IDisposable Item { get { return this._obj.item; } }
    }
    /// <summary>
    /// Debugger proxy for AsyncDisposable, showing only the wrapped object.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal class AsyncDisposableDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DisposeAction.AsyncDisposable _obj;
        public AsyncDisposableDebugView(DisposeAction.AsyncDisposable obj) { _obj = obj; }
        [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
        public IAsyncDisposable Item { get { return this._obj.item; } }
    }
    /// <summary>
    /// Prints the union using <c>%+A</c>
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal object __DebugDisplay() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DisposeAction, string>>(new PrintfFormat<FSharpFunc<DisposeAction, string>, Unit, string, string, string>("%+0.8A")).Invoke(this); }
    /// <summary>
    /// Prints the union using <c>%+A</c>
    /// </summary>
    public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DisposeAction, string>>(new PrintfFormat<FSharpFunc<DisposeAction, string>, Unit, string, string, DisposeAction>("%+A")).Invoke(this); }
}
/// A tagged combination of DisposeAction and an optional SynchronizationContext.
/// It serves to return controlled deallocation while simultaneously
/// surfacing the cleanup logic required to release a resource.
/// SynchronizationContext is optional by necessity as not all ecossytems
/// support it, we cannot directly dispatch to it and many deferred computation chains
/// successfully start from a thread that contains a context and then
/// jump to an arbitrary thread within the ThreadPool.
[System.Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class TaggedDisposeAction<T>
{
    /// <summary>
    /// Caller-defined label of type T; nothing in this type reads it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal T tag;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public T Tag { get { return this.tag; } }
    /// <summary>
    /// The cleanup step to carry out; the constructor stores whatever it is given without checks.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal DisposeAction action;
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public DisposeAction Action { get { return this.action; } }
    /// <summary>
    /// May be null, so any code that posts the action through it must check first.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal System.Threading.SynchronizationContext synchronizationContext;
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public System.Threading.SynchronizationContext SynchronizationContext { get { return this.synchronizationContext; } }
    /// <summary>
    /// Stores all three values as given, with no checks.
    /// </summary>
    public TaggedDisposeAction(T tag, DisposeAction action, System.Threading.SynchronizationContext synchronizationContext)
    {
        this.tag = tag;
        this.action = action;
        this.synchronizationContext = synchronizationContext;
    }
    /// <summary>
    /// Formats the whole record with F# %+A, so the output includes the tag, the action case and
    /// the context.
    /// </summary>
    public override string ToString()
    { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TaggedDisposeAction<T>, string>>(new PrintfFormat<FSharpFunc<TaggedDisposeAction<T>, string>, Unit, string, string, TaggedDisposeAction<T>>("%+A")).Invoke(this); }
}
