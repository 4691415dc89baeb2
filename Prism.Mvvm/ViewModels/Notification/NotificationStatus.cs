/*
 * Five notification levels; Success is zero, so an unset status reads as Success.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Notification;

public enum NotificationStatus
{
    Success,
    Tip,
    Information,
    Warning,
    Error
}
