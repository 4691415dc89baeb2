using Vallavan.Basis;

using System.Windows;

namespace Vallavan.Prism.Mvvm.ViewModels.Page;
/// <summary>
/// Represents a prism page presentation and navigation modifier.
/// </summary>
public class PageViewModel : ValidatingViewModel {

    /// <summary>
    /// Gets the trace instance.
    /// </summary>
    private static Trace<PageViewModel> trace = Tracers.trace<PageViewModel>();

}
