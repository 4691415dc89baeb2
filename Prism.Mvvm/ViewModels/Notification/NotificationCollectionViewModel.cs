/*
 * Keeps the open notifications and tracks which one is current. Notify adds an item on the
 * dispatcher thread and subscribes to its Closed event; the handler removes the item and, if it
 * was current, promotes the last remaining one. Setting Current marks the notification shown. If
 * it has a CloseAfter delay, a timer loop refreshes its progress until the delay ends or it is
 * closed, then closes it.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Notification;

using System.Collections.ObjectModel;
using Basis;

public sealed partial class NotificationCollectionViewModel : ViewModel {
    private static readonly Trace<NotificationCollectionViewModel> trace = Tracers.trace<NotificationCollectionViewModel>();

    public NotificationCollectionViewModel() {
        // A read-only view over items: outside code sees changes but can only alter the list
        // through Notify and closing.
        Items = new(this.items);
    }

    private readonly ObservableCollection<NotificationViewModel> items = [];

    public ReadOnlyObservableCollection<NotificationViewModel> Items { get; }

    [ObservableProperty]
    public partial NotificationViewModel? Current { get; set; }

    [ObservableProperty]
    public partial bool HasCurrent { get; set; }

    partial void OnCurrentChanged(NotificationViewModel? value) {
        using var span = trace.Info();

        // Recomputed on every change, including the change to null when the last notification
        // closes.
        HasCurrent = value is not null;

        if (value is { }) {
            span?.SetTag("message.id", value.MessageId);
            span?.SetTag("message.message", value.Message);
            span?.SetTag("message.title", value.Title);

            Show(value);
        }

        static void Show(NotificationViewModel notification) {
            notification.SetShown();

            if (notification.CloseAfter is { } closeAfter) {
                async Task autoClose() {
                    using var span = trace.Info();

                    span?.SetTag("message.closes.after", closeAfter);

                    // One sixtieth of a second, about 16.7 ms per tick. When the token cancels
                    // after closeAfter, WaitForNextTickAsync throws and ends the loop.
                    var duration = TimeSpan.FromSeconds(1d / 60);
                    using var timer = new PeriodicTimer(duration);

                    using var cts = new CancellationTokenSource();
                    try {
                        cts.CancelAfter(closeAfter);

                        while (await timer.WaitForNextTickAsync(cts.Token)) {
                            await Application.Current.Dispatcher.InvokeAsync(
                                () => {
                                    if (notification.ShowClosingProgress) {
                                        notification.Tick();
                                    }

                                    // A notification closed elsewhere cancels the token, so the
                                    // loop stops at the next wait instead of running out the
                                    // delay.
                                    if (notification.IsClosed) {
                                        if (!cts.IsCancellationRequested) {
                                            cts.Cancel();
                                        }
                                    }
                                }
                            );
                        }
                    } finally {
                        // Runs on expiry or cancellation alike; Close has no effect if ClosedAt is
                        // already set.
                        await Application.Current.Dispatcher.InvokeAsync(notification.Close);
                    }

                }
                _ = autoClose();
            }
        }
    }

    public void CloseWithTag(object? tag) {
        using var span = trace.Info();

        span?.SetTag("tag", tag);

        Application.Current.Dispatcher.Invoke(
            () => {
                // Copied to an array because Close raises Closed, whose handler removes entries
                // from items during the loop.
                foreach (var notification in this.items.ToArray()) {
                    if (notification.Tag == tag) {
                        notification.Close();
                    }
                }
            }
        );
    }

    public NotificationViewModel Notify(NotificationViewModel notification) {
        using var span = trace.Info();

        span?.SetTag("message.id", notification.MessageId);
        span?.SetTag("message.title", notification.Title);
        span?.SetTag("message.message", notification.Message);

        Application.Current.Dispatcher.Invoke(
            () => {
                void NotificationClosedHandler(object? sender, EventArgs e) {
                    // Unsubscribes first so the handler runs once per notification.
                    notification.Closed -= NotificationClosedHandler;

                    using var span = trace.Info();

                    this.items.Remove(notification);

                    if (Current == notification) {
                        // The most recently added remaining item becomes current: with [A, B, C],
                        // closing current A makes C current.
                        Current = this.items.Count > 0
                            ? this.items[^1]
                            : null;
                    }
                }

                this.items.Add(notification);
                // A new notification becomes current only when none is; otherwise it waits.
                if (Current == null) {
                    Current = notification;
                }

                notification.Closed += NotificationClosedHandler;
            }
        );

        return notification;
    }
}
