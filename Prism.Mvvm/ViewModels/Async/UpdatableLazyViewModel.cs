/*
 * Exposes a replaceable Lazy's value; setting Evaluator raises a Value change, and a null
 * Evaluator yields null.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Async;

public sealed partial class UpdatableLazyViewModel : ViewModel, IComputationViewModel {
    public object? Value => this.Evaluator?.Value;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Value))]
    public partial Lazy<object?>? Evaluator { get; set; }
}
