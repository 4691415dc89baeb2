/*
 * Edits a position that starts at the given value. IsChanged is recomputed on every change, so
 * setting 12 over an initial 10 makes it true, and setting 10 again makes it false.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using Vallavan.Prism.Mvvm.ViewModels.Window;

namespace Vallavan.Prism.Mvvm.ViewModels.Windows;

public sealed partial class GoToPositionViewModel(
    int initialPosition,
    IEscapeClosesWindow escapeClosesWindow,
    string? windowTitle = "Go to position"
) : WindowViewModel(escapeClosesWindow, windowTitle) {
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsChanged))]
    public partial int Position { get; set; } = initialPosition;

    [ObservableProperty] public partial bool IsChanged { get; set; }

    partial void OnPositionChanged(int value) => IsChanged = Position != initialPosition;
}
