/*
 * Stores the user's yes-or-no telemetry consent through a single method.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Windows;

public interface ITelemetryConsent
{
    void SaveConsentChoice(bool hasUserConsent);
}
