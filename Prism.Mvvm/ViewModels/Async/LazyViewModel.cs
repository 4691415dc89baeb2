/*
 * Wraps a Lazy so the value is produced on the first read of Value and reused afterwards.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Async;

public sealed class LazyViewModel : ViewModel, IComputationViewModel {
    public LazyViewModel(Lazy<object?> eval) => this.eval = eval;

    public LazyViewModel(Func<object?> generator) : this(new Lazy<object?>(generator)) {
    }

    private readonly Lazy<object?> eval;

    public object? Value => this.eval.Value;
}
