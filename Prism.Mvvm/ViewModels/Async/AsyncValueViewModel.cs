/*
 * Runs an asynchronous computation when Value is first read and exposes the outcome through
 * bindable status properties. A task completion source holds the single result or error. It is
 * completed on the dispatcher thread so that the change notifications reach bound views there.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Async;

using System.ComponentModel;
using System.Threading;
using Basis;

public class AsyncValueViewModel<T>(Func<Task<T>> computation) : ViewModel, IComputationViewModel<T>, INotifyPropertyChanged where T : class {
    private readonly Func<Task<T>> computation = computation;

    /// <summary>
    /// Set by the first Value read. Until then IsWorking and IsCanceled stay false, even though the
    /// completion task is not finished.
    /// </summary>
    private bool invoked;

    private readonly Lock gate = new();
    private readonly TaskCompletionSource<T> completion = new();

    public string? Error => this.completion.Task.Exception?.Message;

    public bool HasError => this.completion.Task.Exception is not null;

    public bool HasValue => this.completion.Task.IsCompletedSuccessfully;

    public bool IsCanceled => this.invoked && this.completion.Task.IsCanceled;

    public bool IsWorking => this.invoked && !this.completion.Task.IsCompleted;

    public T Value {
        get {
            // The lock makes checking and setting invoked a single step, so concurrent first reads
            // start the computation once.
            using (var span = this.gate.EnterScope()) {
                if (this.invoked) {
                    if (this.completion.Task.IsCompletedSuccessfully) {
                        return this.completion.Task.Result;
                    }
                } else {
                    this.invoked = true;
                    Compute();
                }

                // Null is returned while the work runs or after it fails; on success a Value
                // change is raised so bindings read again.
                return null!;
            }
        }
    }

    private async Task Compute() {
        try {
            // ConfigureAwait(false) lets the continuation run off the UI thread, so completion is
            // marshalled through the dispatcher.
            var result = await this.computation().ConfigureAwait(false);

            Application.Current.Dispatcher.Invoke(
                () => {
                    this.completion.SetResult(result);

                    OnPropertyChanged(nameof(Value));
                    OnPropertyChanged(nameof(HasValue));
                    OnPropertyChanged(nameof(IsWorking));
                }
            );
        } catch (Exception e) {
            Application.Current.Dispatcher.Invoke(
                () => {
                    this.completion.SetException(e);

                    OnPropertyChanged(nameof(Error));
                    OnPropertyChanged(nameof(HasError));
                    OnPropertyChanged(nameof(IsWorking));
                }
            );
        }
    }

    private void Cancel() {
        this.completion.SetCanceled();

        OnPropertyChanged(nameof(HasValue));
        OnPropertyChanged(nameof(IsCanceled));
        OnPropertyChanged(nameof(IsWorking));
    }
}

public sealed class AsyncValueViewModel(Func<Task<object>> computation) : AsyncValueViewModel<object>(computation) {
}
