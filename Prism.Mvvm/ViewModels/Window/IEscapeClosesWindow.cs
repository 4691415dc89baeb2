/*
 * Answers, for a given WindowViewModel, whether pressing Escape closes its window.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Window;

public interface IEscapeClosesWindow
{
    bool EscapeClosesWindow(WindowViewModel viewModel);
}
