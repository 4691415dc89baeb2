/*
 * Records a telemetry consent choice: Accept saves true and Reject saves false through the
 * injected consent store, and each then closes the window through the base view model.
 */
using CommunityToolkit.Mvvm.Input;

namespace Vallavan.Prism.Mvvm.ViewModels.Windows;

public sealed partial class TelemetryConsentViewModel(ITelemetryConsent consent, Window.IEscapeClosesWindow escapeClosesWindow, string? windowTitle = null) : Window.WindowViewModel(escapeClosesWindow, windowTitle)
{
    private readonly ITelemetryConsent consent = consent;

    /// <summary>
    /// The agree was clicked.
    /// </summary>
    [RelayCommand]
    public void Accept()
    {
        // Saving comes before CloseWindow in both commands, so the choice is stored while the
        // window is still open.
        consent.SaveConsentChoice(true);
        CloseWindow();
    }

    /// <summary>
    /// The reject was clicked.
    /// </summary>
    [RelayCommand]
    public void Reject()
    {
        consent.SaveConsentChoice(false);
        CloseWindow();
    }
}
