using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Vallavan.Prism.Mvvm.ViewModels.Windows;

public sealed partial class MessageWindowViewModel : Window.WindowViewModel
{
    /// <summary>
    /// Construct the view model.
    /// </summary>
    /// <param name="escapeClosesWindow">Closes the window when escape is pressed.</param>
    /// <param name="windowTitle">Window title.</param>
    public MessageWindowViewModel(Window.IEscapeClosesWindow escapeClosesWindow, string? windowTitle = null)
        : base(escapeClosesWindow, windowTitle)
    { }

    /// <summary>
    /// The message to display
    /// </summary>
    [ObservableProperty]
    public partial string Message { get; set; } = "";

    /// <summary>
    /// The caption on the ok button.
    /// </summary>
    [ObservableProperty]
    public partial string OkCaption { get; set; } = "Ok";

    /// <summary>
    /// Flag indicating whether the window should display a cancel button.
    /// </summary>
    [ObservableProperty]
    public partial bool ShowCancel { get; set; }

    /// <summary>
    /// Optional; when null, Ok just closes the window.
    /// </summary>
    public Action? OnOkClicked { get; set; }

    /// <summary>
    /// The ok was clicked.
    /// </summary>
    [RelayCommand]
    public void Ok()
    {
        // The callback runs before the window closes. If it throws, CloseWindow is not reached and
        // the window stays open.
        OnOkClicked?.Invoke();
        CloseWindow();
    }
}
