/*
 * Tracks one background operation for a WPF view. It holds a TaskCompletionSource whose task
 * finishes in one of three ways: Progress reaches a completed index, a monitored task ends or
 * fails, or an optional CancellationTokenSource is canceled. Titles, progress and suspend/resume
 * state are bindable, and the Suspend, Resume and Cancel commands are re-queried when their state
 * changes. Most notifications go through Application.Current.Dispatcher, so a running WPF
 * Application is required.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.Basis.Cleanup;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Vallavan.Prism.Mvvm.ViewModels.Operation;

public partial class OperationViewModel : ViewModel, IDisposable
{
    const string descriptor = "Operation";
    readonly ILogger logger;
    /// <summary>
    /// Gate read through IsUsing by TryComplete, TryFail, IsCancelable and TryCancelImpl; Tag and
    /// Complete call its Guard first.
    /// </summary>
    readonly AtomicUsageState<OperationViewModel> usage = new();
    /// <summary>
    /// Every path uses the Try methods, so only the first of result, exception or cancellation
    /// sticks.
    /// </summary>
    readonly TaskCompletionSource completion = new();
    readonly CancellationTokenSource? cancellationTokenSource;
    /// <summary>
    /// Held weakly so Tag never keeps the tagged object alive.
    /// </summary>
    readonly WeakReference tag = new(null);
    readonly IDisposable? suspendRegistration;
    readonly IDisposable? resumeRegistration;
    readonly IDisposable? cancelRegistration;


    public OperationViewModel
    (
        ILogger logger,
        SuspendResumeTokenSource? suspendResumeTokenSource = null,
        CancellationTokenSource? cancellationTokenSource = null
    )
    {
        this.logger = logger;
        this.cancellationTokenSource = cancellationTokenSource;

        SuspendResumeTokenSource = suspendResumeTokenSource;
        // Observed on the dispatcher because the handler re-queries commands and raises
        // IsSuspended for bindings on the UI thread.
        suspendRegistration =
            suspendResumeTokenSource?
            .Suspended
            .ObserveOn(new DispatcherSynchronizationContext(Application.Current.Dispatcher))
            .Subscribe
            (
                _ =>
                {
                    SuspendCommand.NotifyCanExecuteChanged();
                    ResumeCommand.NotifyCanExecuteChanged();

                    OnPropertyChanged(nameof(IsSuspended));
                }
            );
        resumeRegistration =
            suspendResumeTokenSource?
            .Resumed
            .ObserveOn(new DispatcherSynchronizationContext(Application.Current.Dispatcher))
            .Subscribe
            (
                _ =>
                {
                    SuspendCommand.NotifyCanExecuteChanged();
                    ResumeCommand.NotifyCanExecuteChanged();

                    OnPropertyChanged(nameof(IsSuspended));
                }
            );

        // Runs synchronously on whichever thread cancels the token, including inside
        // TryCancelImpl. It marks the completion canceled and notifies. The using declarations
        // dispose the suspend/resume subscriptions when the callback ends, after the
        // notifications. Without a token source the registration stays null.
        cancelRegistration = 
            cancellationTokenSource?.Token.Register
            (
                () =>
                {
                    using var x1 = suspendRegistration;
                    using var x2 = resumeRegistration;

                    bool ok = completion.TrySetCanceled();
                    if (IsVisible)
                    {
                        logger.Debug(
                            "{Descriptor:l} {Title} token canceled event (cts.TryCancel={Result})",
                            descriptor, Title, ok);
                    }
                    CancelCommand.NotifyCanExecuteChanged();
                    OnPropertyChanged(nameof(Completion));
                }
            ) ?? default;
    }


    [ObservableProperty]
    public partial bool IsVisible { get; set; } = true;

    [ObservableProperty]
    public partial string? Title { get; set; } = null;

    [ObservableProperty]
    public partial string? GeneralTitle { get; set; } = null;

    /// <summary>
    /// Seeds Title only while it is null. If GeneralTitle becomes "Export" while Title is null,
    /// Title becomes "Export"; a later GeneralTitle of "Import" leaves Title unchanged.
    /// </summary>
    partial void OnGeneralTitleChanged(string? value)
    {
        if (Title == null)
        {
            Title = value;
        }
    }

    [ObservableProperty]
    public partial string? DetailTitle { get; set; } = null;

    [ObservableProperty]
    public partial IRelayCommand? TitleCommand { get; set; } = null;

    [ObservableProperty]
    public partial string? TitleCommandToolTip { get; set; } = null;

    public object? Tag
    {
        get => tag.IsAlive ? tag.Target : null;
        set
        {
            usage.Guard(descriptor);
            tag.Target = value;
        }
    }
    public Task Completion => completion.Task;
    /// <summary>
    /// Falls back from GeneralTitle to Title to DetailTitle to "Untitled", and shows a placeholder
    /// while the task is pending.
    /// </summary>
    public string CompletedTitle =>
        IsTaskCompleted
            ? GeneralTitle ?? Title ?? DetailTitle ?? "Untitled"
            : "(Task not completed)";

    /// <summary>
    /// Returns false without effect when usage is not in use or the completion already finished.
    /// Otherwise it sets Progress to Completed synchronously on the dispatcher, and
    /// OnProgressChanged turns that into the result.
    /// </summary>
    public bool TryComplete()
    {

        if (!usage.IsUsing)
        {
            return false;
        }

        if (completion.Task.IsCompleted)
        {
            return false;
        }

        Application
            .Current
            .Dispatcher
            .Invoke(() => Progress = Progress.Completed);

        return true;
    }

    public void Complete()
    {
        usage.Guard(descriptor);
        TryComplete(); 
    }
    /// <summary>
    /// The error is logged even when the completion had already finished (Result false). Completion
    /// is raised only when the exception was stored, on the caller's thread.
    /// </summary>
    public bool TryFail (Exception ex)
    {
        if (!usage.IsUsing)
        {
            return false;
        }

        var ok = completion.TrySetException(ex);
        if (IsVisible)
        {
            logger.Error(ex,
                "{Descriptor:l} {Title} failed (cts.TrySetException={Result})",
                descriptor, Title, ok);
        }
        if(!ok)
        {
            return false;
        }

        OnPropertyChanged(nameof(Completion));
        return true;
    }

    public bool IsTaskCompleted => completion.Task.IsCompleted;
    public bool IsTaskCanceled => completion.Task.IsCanceled;
    public bool IsTaskFaulted => completion.Task.IsFaulted;
    public bool IsTaskCompletedSuccessfully => completion.Task.IsCompletedSuccessfully;
    public Exception? TaskException => completion.Task.Exception;

    /// <summary>
    /// These properties read completion.Task and have no backing field, so they must be raised by
    /// hand once the outcome is known.
    /// </summary>
    void UpdateTaskProperties()
    {
        OnPropertyChanged(nameof(IsTaskCompleted));
        OnPropertyChanged(nameof(IsTaskCompletedSuccessfully));
        OnPropertyChanged(nameof(IsTaskCanceled));
        OnPropertyChanged(nameof(IsTaskFaulted));
        OnPropertyChanged(nameof(TaskException));
        OnPropertyChanged(nameof(CompletedTitle));
        OnPropertyChanged(nameof(IsCancelable));
    }

    async Task MonitorAsync(Task task)
    {
        try
        {
            if (IsVisible)
            {
                logger.Debug(
                    "{Descriptor:l} {Title} started monitoring new task", descriptor, Title);
            }
            // Continues on whatever context the caller had, which is why the property updates
            // below go through the dispatcher.
            await task;
            TryComplete();
            await Application.Current.Dispatcher.InvokeAsync(UpdateTaskProperties);
            }
        catch (Exception ex)
        {
            if (ExceptionChecks.isCancel(ex))
            {
                // A canceled task first cancels the token via TryCancel on the dispatcher, and
                // that callback marks the completion canceled. Only when TryCancel returns false
                // (no token source, already canceled, or Cancel threw) is the completion canceled
                // directly.
                if (!await Application.Current.Dispatcher.InvokeAsync(TryCancel) && completion.TrySetCanceled())
                {
                    await Application.Current.Dispatcher.InvokeAsync(() => OnPropertyChanged(nameof(Completion)));
                }
            }
            else
            {
                // Any other exception faults the completion.
                TryFail(ex);
            }
            await Application.Current.Dispatcher.InvokeAsync(UpdateTaskProperties);
        }
    }

    /// <summary>
    /// Fire-and-forget: the monitoring task is discarded, so the caller continues at once.
    /// </summary>
    public void Monitor(Task task) => MonitorAsync(task);

    /// <summary>
    /// On every change, if after the new value is assigned it passes <see cref="ProgressIndex.HasCompleted"/>,
    /// the task represented by this object is completed. 
    /// </summary>
    [ObservableProperty]
    public partial ProgressIndex Progress { get; set; } = ProgressIndex.Zero;

    /// <summary>
    /// Changing Progress with a non-completed index has no effect here.
    /// </summary>
    partial void OnProgressChanged(ProgressIndex value)
    {
        /*
         * Completing _task_ here implies the inverse is true:
         * Progress that doesn't reach <see cref="ProgressIndex.HasCompleted"/>
         * doesn't complete the task.
         */
        if (value.HasCompleted)
        {
            bool ok = completion.TrySetResult();
            if (IsVisible)
            {
                logger.Debug(
                    "{Descriptor:l} {Title} completed (cts.TrySetResult={Result})",
                    descriptor, Title, ok);
            }
            if (ok)
            {
                OnPropertyChanged(nameof(Completion));
                CancelCommand.NotifyCanExecuteChanged();
                // After success, later token cancellation no longer runs the cancel callback, so
                // it neither logs nor disposes the suspend/resume subscriptions.
                cancelRegistration?.Dispose();
            }
        }
    }

    /// <summary>
    /// Each read builds a new Progress&lt;ProgressInfo&gt; on the dispatcher thread. It therefore
    /// captures that SynchronizationContext, so reports set Title and Progress on the UI thread,
    /// and a completed index finishes the operation.
    /// </summary>
    public IProgress<ProgressInfo> ProgressHandler =>
        Application
            .Current
            .Dispatcher
            .Invoke(() => new Progress<ProgressInfo>(x =>
            {
                Title = x.Title;
                Progress = x.Progress;
            }));

    /// <summary>
    /// Same dispatcher capture as ProgressHandler, but reports only replace Title.
    /// </summary>
    public IProgress<string> TitleProgressHandler =>
        Application
            .Current
            .Dispatcher
            .Invoke(() => new Progress<string>(x => Title = x));

    public SuspendResumeTokenSource? SuspendResumeTokenSource { get; }
    public bool SupportsSuspension => SuspendResumeTokenSource != null;
    public bool IsActive => SuspendResumeTokenSource?.IsActive ?? false;
    /// <summary>
    /// These are read through. Only IsSuspended gets change notifications, from the Suspended and
    /// Resumed subscriptions.
    /// </summary>
    public bool IsSuspended => SuspendResumeTokenSource?.IsSuspended ?? false;

    [RelayCommand (CanExecute = nameof(CanSuspend))]
    public void Suspend() => SuspendResumeTokenSource?.Suspend();
    public bool CanSuspend => IsActive;

    [RelayCommand (CanExecute = nameof(CanResume))]
    public void Resume() => SuspendResumeTokenSource?.Resume();
    public bool CanResume => IsSuspended;

    
    /// <summary>
    /// Changing it raises IsCancelable and re-queries CancelCommand.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsCancelable)), NotifyCanExecuteChangedFor(nameof(CancelCommand))]
    public partial bool AllowCancel { get; set; } = true;

    /// <summary>
    /// Turns false as soon as the completion finishes by any path.
    /// </summary>
    public bool IsCancelable => usage.IsUsing && AllowCancel && cancellationTokenSource != null && !completion.Task.IsCompleted;

    /// <summary>
    /// With disposing true it proceeds only while usage.IsUsing; with false it ignores usage.
    /// Cancel runs registered callbacks synchronously, so the completion is canceled before the
    /// notifications. An exception from Cancel yields false. Only the canceled state is checked, so
    /// after a successful completion it still cancels the token and returns true.
    /// </summary>
    private bool TryCancelImpl(bool disposing)
    {
        if (cancellationTokenSource != null
            && (!disposing || usage.IsUsing))
        {
            if (completion.Task.IsCanceled)
            {
                return false;
            }
            
            try
            {
                cancellationTokenSource.Cancel();
                // Dispatcher.Invoke runs inline when already on the UI thread, as when
                // MonitorAsync calls TryCancel; elsewhere it blocks until the UI thread has run
                // it.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    OnPropertyChanged(nameof(Completion));
                    OnPropertyChanged(nameof(IsCancelable));
                });
                return true;
            }
            catch
            {
                return false;
            }
        }
        return false;
    }

    public bool TryCancel() => TryCancelImpl(false);

    [RelayCommand (CanExecute = nameof(CanCancel))]
    public void Cancel()
    {
        // Rechecked because Cancel can be called directly, bypassing CanExecute.
        if (IsCancelable)
        {
            TryCancel();
        }
    }
    public bool CanCancel() => IsCancelable;

    [ObservableProperty]
    public partial string? CancelCommandToolTip { get; set; } = "Cancel operation";

    public void Dispose()
    {
        // Ends the suspend/resume subscriptions, then cancels the token only if usage still
        // reports in use.
        usage.DisposeSyncAction(() =>
        {
            if (IsVisible)
            {
                logger.Debug(
                    "{Descriptor:l} {Title} disposing", descriptor, Title);
            }
            suspendRegistration?.Dispose();
            resumeRegistration?.Dispose();
            TryCancelImpl(true);
        });
    }
}
