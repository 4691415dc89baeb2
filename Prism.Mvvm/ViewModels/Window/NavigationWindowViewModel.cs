/*
 * Window view model that builds its page collection from a provider and tracks which page is
 * current. Every change of CurrentPage clears IsSelected on the old page and sets it on the new
 * one. SelectPageByKind looks a page up by kind and makes it current.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;

using Vallavan.Prism.Mvvm.ViewModels.Page;
using Vallavan.Prism.Mvvm.ViewModels.Windows;

using CommunityToolkit.Mvvm.ComponentModel;

namespace Vallavan.Prism.Mvvm.ViewModels.Window;

public partial class NavigationWindowViewModel : WindowViewModel {
    public NavigationWindowViewModel(
        IPageNavigationItemProvider provider,
        IEscapeClosesWindow escapeClosesWindow,
        string? windowTitle = null
    ) : base(escapeClosesWindow, windowTitle) {
        Pages = new ObservablePageCollection(provider);
    }

    public ObservablePageCollection Pages { get; }

    [ObservableProperty]
    public partial PageNavigationItemViewModel? CurrentPage { get; set; }

    partial void OnCurrentPageChanged(
        PageNavigationItemViewModel? oldValue,
        PageNavigationItemViewModel? newValue
    ) {
        oldValue?.IsSelected = false;
        newValue?.IsSelected = true;
    }

    public void SelectPageByKind(PrismPageKind kind, object? dataContext = null) {
        // When no page of that kind is found, the current page and the data contexts stay as they
        // are.
        if (Pages.TryFindPageByKind(kind, out var pageViewModel)) {
            // The data context is assigned before the switch, so the page already has it when it
            // becomes current. A null argument keeps the page's existing context.
            if (dataContext != null) pageViewModel.DataContext = dataContext;
            CurrentPage = pageViewModel;
        }
    }
}
