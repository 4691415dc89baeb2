/*
 * Builds a PageNavigationItemViewModel for a page kind, unselected and with no data context unless
 * the caller passes them.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Page;

public interface IPageNavigationItemProvider
{
    PageNavigationItemViewModel Create(PrismPageKind kind, bool isSelected = false, object? dataContext = null);
}
