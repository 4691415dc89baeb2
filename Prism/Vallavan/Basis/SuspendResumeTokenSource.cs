using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;

namespace Vallavan.Basis;

// Lets running work be suspended and resumed from outside, as a CancellationTokenSource lets it be cancelled:
// Suspend() and Resume() switch its state, and Suspended and Resumed tell their watchers of each switch.
public sealed class SuspendResumeTokenSource
{
    readonly Subject<Unit> suspended = new(), resumed = new();
    int isSuspended;

    public IObservable<Unit> Suspended => suspended;
    public IObservable<Unit> Resumed => resumed;
    public bool IsSuspended => Volatile.Read(ref isSuspended) == 1;
    public bool IsActive => !IsSuspended;

    public void Suspend()
    {
        // Exchange returns the earlier state. Only the call that actually switches to suspended
        // tells the watchers, so a repeated Suspend is silent.
        if (Interlocked.Exchange(ref isSuspended, 1) == 0) suspended.OnNext(Unit.Default);
    }

    public void Resume()
    {
        // Likewise, only a real switch back to active raises Resumed.
        if (Interlocked.Exchange(ref isSuspended, 0) == 1) resumed.OnNext(Unit.Default);
    }
}
