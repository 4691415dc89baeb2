namespace Vallavan.Prism.Mvvm.ViewModels.Async;

/// <summary>
/// A computation whose value is an object.
/// </summary>
public interface IComputationViewModel : IComputationViewModel<object?>
{
}
