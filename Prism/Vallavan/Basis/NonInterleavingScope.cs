/*
 * Provides an immutable set of 64 bit flags and a guard that notices when a named scope is entered
 * again before it is left. BitVector64 wraps a long, and each mutator returns a new value built
 * from a mask of 1L shifted by the position, so an instance never changes. NonInterleavingScope
 * keeps a started flag and the id of the starting thread, both guarded by its own Lock. Start sets
 * the flag, or calls fail if the flag is already set, and the disposable it returns clears the
 * flag again. Stop clears both the flag and the thread id under the same lock.
 */
using System;
using System.Buffers;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.FSharp.Core;
using static Vallavan.Basis.Trace;

namespace Vallavan.Basis;

[Serializable]
public readonly struct BitVector64 : IEquatable<BitVector64>
{
    /// <summary>
    /// Holds the bits with position 0 as the least significant bit, so 1L &lt;&lt; position
    /// addresses each bit.
    /// </summary>
    internal readonly long value;

    public BitVector64(long value)
    {
        this.value = value;
    }

    /// 0
    public static BitVector64 Empty => new BitVector64(0L);

    /// 64
    public static int Length => 64;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void BoundsCheck(int position)
    {
        // Accepts exactly 0..63. The shift-based members do not call this check, and C# takes a
        // long shift count modulo 64, so position 64 there addresses bit 0.
        if (position < 0 || position > 63)
            throw new ArgumentOutOfRangeException();
    }

    /// Binary representation left-to-right.
    public long Value => value;

    /// True if the bit at `position` is `true`; otherwise; `false`.
    public bool this[int position]
    {
        // Masks out one bit: for position 3 the mask is 8, so a value of 12 (binary 1100) reads
        // true.
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => (value & 1L << position) != 0L;
    }

    /// Sets the bit at position to `newValue`.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public BitVector64 Set(int position, bool newValue) =>
        newValue ? On(position) : Off(position);

    /// Toggles the bit at position.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public BitVector64 Toggle(int position) =>
        Set(position, (value & 1L << position) == 0L);

    /// For science.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public BitVector64 CosmicRay(int position)
    {
        // This is a coin flip. When on is true, the new bit is the opposite of the current bit;
        // when on is false, the bit is unchanged. The bit therefore toggles with even chance.
        bool on = Random.Shared.Next(0, 2) == 0;
        bool isSet = (value & 1L << position) != 0L;
        return Set(position, !(isSet == on));
    }

    /// Sets the bit at position to `true`.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public BitVector64 On(int position) => new BitVector64(1L << position | value);

    /// Sets the bit at position to `false`.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public BitVector64 Off(int position) => new BitVector64(~(1L << position) & value);

    /// <summary>
    /// A null (None) or Some(false) leftToRight prints bit 63 first; Some(true) prints bit 0 first.
    /// </summary>
    public string ToString([OptionalArgument] FSharpOption<bool> leftToRight)
    {
        // The buffer is rented from the shared pool and handed back in the finally block, so it is
        // returned even if formatting throws.
        var pool = ArrayPool<char>.Shared;
        var buffer = pool.Rent(64);
        try
        {
            if (leftToRight != null && leftToRight.Value)
            {
                for (int i = 0; i < 64; i++)
                    buffer[i] = (value & 1L << i) != 0L ? '1' : '0';
            }
            else
            {
                for (int i = 0; i < 64; i++)
                {
                    int j = 63 - i;
                    buffer[i] = (value & 1L << j) != 0L ? '1' : '0';
                }
            }
            return new string(buffer);
        }
        finally
        {
            pool.Return(buffer, clearArray: false);
        }
    }

    /// <summary>
    /// The parameterless form prints bit 0 first, so the value 1 renders as '1' followed by 63
    /// zeros.
    /// </summary>
    public override string ToString() => ToString(FSharpOption<bool>.Some(true));

    /// <summary>
    /// Hashing and both equality paths look only at the long, so two vectors with the same bits are
    /// interchangeable.
    /// </summary>
    public override int GetHashCode() => value.GetHashCode();

    public override bool Equals(object y) => y is BitVector64 other && value == other.value;

    bool IEquatable<BitVector64>.Equals(BitVector64 y) => value == y.value;
}

/// Enforces non-nested, non-reentrant, non-async scopes.
// Useful for checking for data races.
[Serializable]
public sealed class NonInterleavingScope
{
    internal string scopeName;
    internal static Trace<NonInterleavingScope> trace = new Trace<NonInterleavingScope>();

    /// <summary>
    /// Start, its disposer and Stop all serialise on this lock, and threadId and started are read
    /// and written only under it.
    /// </summary>
    internal Lock gate;
    internal int threadId;
    internal bool started;
    internal static int sequenceNumber = Random.Shared.Next();

    internal NonInterleavingScope(string scopeName)
    {
        this.scopeName = scopeName;
        gate = new Lock();
    }

    public string Name => scopeName;

    public IDisposable Start() =>
        DefaultValueOperators.newLock<IDisposable>(gate, () =>
        {
            // The thread id is recorded even when the scope is already started, so a failing
            // second Start overwrites the id of the first caller.
            threadId = Environment.CurrentManagedThreadId;
            if (started)
                fail(trace.attr("scopeName", scopeName).call(nameof(Start)));
            else
                started = true;

            // The warning event is keyed by "Start/" plus the scope name and is raised on both the
            // success path and the failure path.
            Event.showOnce(nameof(Start) + "/" + scopeName,
                BasisEvent.WithSev(ESeverity.Warning,
                    BasisEvent.New(BasisId.Id_NonInterleavingScope, 1, newId())));

            // Disposing clears started under the same lock but leaves threadId as recorded; only
            // Stop resets threadId to 0.
            return Disposable.Create(() =>
                DefaultValueOperators.newLock<Unit>(gate, () =>
                {
                    started = false;
                    return null;
                }));
        });

    internal void Stop() =>
        DefaultValueOperators.newLock<Unit>(gate, () =>
        {
            // Both fields are cleared when Stop is called on the recorded thread or whenever any
            // thread id is recorded. With threadId 0 and a different current thread, nothing
            // changes.
            if (threadId == Environment.CurrentManagedThreadId || threadId != 0)
            {
                started = false;
                threadId = 0;
            }
            return null;
        });
}
