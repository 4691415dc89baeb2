/*
 * Read-only, covariant Value whose changes can be announced through INotifyPropertyChanged.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Async;

using System.ComponentModel;

public interface IComputationViewModel<out T> : INotifyPropertyChanged
{
    T Value { get; }
}
