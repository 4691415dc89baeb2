/*
 * Implementers expose their notifications as one NotificationCollectionViewModel through a
 * get-only property.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Notification;

public interface INotifiableViewModel
{
    NotificationCollectionViewModel Notifications { get; }
}
