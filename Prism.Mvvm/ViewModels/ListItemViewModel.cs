/*
 * Carries a value and a title that are fixed at creation, plus a tool tip that raises change
 * notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Vallavan.Prism.Mvvm.ViewModels;

public sealed partial class ListItemViewModel<T> : ViewModel {
    [ObservableProperty] public partial string? ToolTip { get; set; }
    public required T Value { get; init; }
    public required string Title { get; init; }
}
