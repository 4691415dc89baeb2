/*
 * Base window view model that holds a title, notifications, a close trigger, the escape-key policy
 * and the taskbar progress state. The progress state comes from a counter of open work scopes:
 * StartWork raises the counter and hands back a disposable that lowers it. Each change
 * re-evaluates the state on the application's dispatcher.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Threading;

using Vallavan.Basis;

using Vallavan.Prism.Mvvm.Helpers;
using Vallavan.Prism.Mvvm.ViewModels.Notification;

using CommunityToolkit.Mvvm.ComponentModel;

namespace Vallavan.Prism.Mvvm.ViewModels.Window;

public partial class WindowViewModel : ValidatingViewModel, INotifiableViewModel {
    public WindowViewModel(
        IEscapeClosesWindow escapeClosesWindow,
        string? windowTitle = null
    ) {
        this.escapeClosesWindow = escapeClosesWindow;
        WindowTitle = windowTitle;
    }

    public NotificationCollectionViewModel Notifications { get; } = new();

    public virtual string? WindowTitle { get; set => SetProperty(ref field, value); }

    [ObservableProperty] public partial bool CloseTrigger { get; set; }

    /// <summary>
    /// Asks the injected policy on every read and passes this window, so the answer can differ from
    /// one window to another.
    /// </summary>
    public bool EscapeClosesWindow => escapeClosesWindow.EscapeClosesWindow(this);

    private void UpdateTaskBarProgressState() {
        // Runs synchronously on the dispatcher so the bound property changes on the UI thread. The
        // counter is read inside the delegate, so it reflects the count at that moment.
        Application.Current.Dispatcher.Invoke(() => {
            TaskBarProgressState = workCount == 0
                ? TaskbarItemProgressState.None
                : TaskbarItemProgressState.Indeterminate;
        });
    }

    public TaskbarItemProgressState TaskBarProgressState {
        get;
        set => SetProperty(ref field, value);
    } = TaskbarItemProgressState.None;

    /// <summary>
    /// The counter is changed atomically, so scopes may open and close on any thread. For example,
    /// two open scopes give a count of 2 and an indeterminate state; closing one leaves 1, still
    /// indeterminate; closing the other gives 0 and None.
    /// </summary>
    public IDisposable StartWork() {
        Interlocked.Increment(ref workCount);
        UpdateTaskBarProgressState();
        return new DisposableAction(() => {
            Interlocked.Decrement(ref workCount);
            UpdateTaskBarProgressState();
        });
    }

    public void CloseWindow() {
        using var _ = trace.Info();
        // Once CloseTrigger is true, later calls raise no further change notification, because the
        // generated setter skips equal values.
        CloseTrigger = true;
    }

    /// <summary>
    /// True only when the AppContext switch is defined and set to true; an absent switch gives
    /// false.
    /// </summary>
    public static bool HasDisableFluentThemeWindowBackdrop =>
        AppContext.TryGetSwitch(
            "Switch.System.Windows.Appearance.DisableFluentThemeWindowBackdrop",
            out bool value
        ) && value;

    public bool ShowCaptionButtons => HasDisableFluentThemeWindowBackdrop;

    private static readonly Trace<WindowViewModel> trace = Tracers.trace<WindowViewModel>();
    private readonly IEscapeClosesWindow escapeClosesWindow;
    private int workCount;
}
