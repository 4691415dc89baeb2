/*
 * Holds one notification's content, display options and lifecycle times. SetShown records when it
 * first appeared, and FractionCompleted derives closing progress from that time and CloseAfter.
 * Tick raises change notifications so progress bindings read it again. Close stamps ClosedAt once
 * and raises Closed, which also sets IsClosed.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Notification;

using Basis;

public sealed partial class NotificationViewModel : ViewModel {
    private static readonly Trace<NotificationViewModel> trace = Tracers.trace<NotificationViewModel>();

    /// <summary>
    /// Shared by all instances and incremented atomically, so each new instance gets the next
    /// MessageId.
    /// </summary>
    private static int instanceCount = 0;

    public event EventHandler? Closed;

    [ObservableProperty]
    public partial DateTimeOffset? ShownAt { get; private set; }

    [ObservableProperty]
    public partial DateTimeOffset? ClosedAt { get; private set; }

    [ObservableProperty]
    public partial bool IsClosed { get; private set; }

    [ObservableProperty]
    public partial string? Title { get; set; }

    [ObservableProperty]
    public partial string? Message { get; set; }

    [ObservableProperty]
    public partial UIElement? MessageUI { get; set; }

    [ObservableProperty]
    public partial NotificationStatus? Status { get; set; }

    [ObservableProperty]
    public partial bool MouseDownCloses { get; set; }

    [ObservableProperty]
    public partial bool FocusWindow { get; set; }

    [ObservableProperty]
    public partial object? Tag { get; set; }

    public TimeSpan? CloseAfter { get; init; }

    public bool ShowClosingProgress { get; init; }

    public float FractionCompleted {
        get {
            // Example: shown 1.5 s ago with a CloseAfter of 3 s gives 0.5. The result is 0 before
            // SetShown, and it exceeds 1 if read after the delay.
            if (ShownAt is { } shownAt && CloseAfter is { Ticks: { } closedTicks }) {
                var elapsed = DateTimeOffset.Now - shownAt;
                return (float)elapsed.Ticks / closedTicks;
            }

            return 0;
        }
    }

    public float FractionRemaining => 1 - this.FractionCompleted;

    [RelayCommand]
    public void Close() {
        // Only the first call records ClosedAt and raises Closed; later calls do nothing.
        if (this.ClosedAt is null) {
            this.ClosedAt = DateTimeOffset.Now;
            this.Closed?.Invoke(this, EventArgs.Empty);
        }
    }

    partial void OnClosedAtChanged(DateTimeOffset? value) {
        IsClosed = value is not null;
    }

    public void SetShown() {
        Application.Current.Dispatcher.Invoke(
            () => {
                using var span = trace.Info();

                // Keeps the first show time, so becoming current again does not restart the
                // progress.
                if (ShownAt is null) {
                    ShownAt = DateTimeOffset.Now;
                }
            }
        );
    }

    public void Tick() {
        OnPropertyChanged(nameof(this.FractionCompleted));
        OnPropertyChanged(nameof(this.FractionRemaining));
    }

    public int MessageId { get; } = Interlocked.Increment(ref instanceCount);

    public DateTimeOffset CreatedAt { get; } = DateTimeOffset.Now;
}
