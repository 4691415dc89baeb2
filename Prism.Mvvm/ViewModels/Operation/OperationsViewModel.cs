/*
 * Tracks asynchronous operations as they move from a running list to a completed list, changing
 * both lists only on the WPF dispatcher thread. Monitor starts a task it does not await: that task
 * adds the operation on the UI thread, waits for it to finish away from that thread, and then
 * moves it to the front of the completed list. The count properties are recomputed from the
 * collections, so every change raises their notifications by hand. Disposing cancels the running
 * operations and waits for the ones whose cancel succeeded.
 */
using Serilog;

using Vallavan.Basis.Cleanup;

using System.Collections.ObjectModel;

using Application = System.Windows.Application;

namespace Vallavan.Prism.Mvvm.ViewModels.Operation;

public sealed class OperationStartedEventArgs(Task task)
	: EventArgs
{
	public Task Task => task;
}

public sealed class OperationsViewModel
	: ViewModel
	, IAsyncDisposable
{
	public OperationsViewModel(ILogger logger)
	{}

	private readonly AtomicUsageState<OperationsViewModel> usage = new();

	public ReadOnlyObservableCollection<OperationViewModel> Running => new(this.running);
	public Int32 RunningCount => this.Running.Count;
	public Int32 VisibleRunningCount => this.Running.Count(x => x.IsVisible);
	public ReadOnlyObservableCollection<OperationViewModel> Completed => new(this.completed);

	private readonly ObservableCollection<OperationViewModel>
		running = new(),
		completed = new();

	public Int32 CompletedCount => this.Completed.Count;
	public Int32 VisibleCompletedCount => this.Completed.Count(x => x.IsVisible);

	public void Monitor(OperationViewModel op)
	{
		// The task is discarded, so Monitor returns before the operation has been added to
		// Running.
		_ = MonitorAsync();

		async Task MonitorAsync()
		{
			// Both collections are changed only on the dispatcher thread, because
			// ObservableCollection is not thread-safe and its change events reach bound views.
			await Application.Current.Dispatcher.InvokeAsync(AddToRunning);

			// The empty catch swallows faults and cancellations, so the move to Completed happens
			// whatever the outcome.
			try { await Task.Run(async () => await op.Completion); }
			catch { }

			await Application.Current.Dispatcher.InvokeAsync(MoveFromRunningToCompleted);
		}

		void AddToRunning()
		{
			this.running.Add(op);
			// Subscribers get the operation's own Completion task and can await the same result.
			this.OperationStarted?.Invoke(this, new(op.Completion));
			this.OnPropertyChanged(nameof(this.RunningCount));
			this.OnPropertyChanged(nameof(this.VisibleRunningCount));
		}

		void MoveFromRunningToCompleted()
		{
			this.running.Remove(op);
			// Inserting at index 0 keeps Completed ordered newest first.
			this.completed.Insert(0, op);
			this.OnPropertyChanged(nameof(this.RunningCount));
			this.OnPropertyChanged(nameof(this.VisibleRunningCount));
			this.OnPropertyChanged(nameof(this.CompletedCount));
			this.OnPropertyChanged(nameof(this.VisibleCompletedCount));
		}
	}

	public event OperationStarted? OperationStarted;

	/// <summary>
	/// Where is lazy, so TryCancel runs only when the sequence is enumerated, and only operations
	/// whose cancel returned true are yielded.
	/// </summary>
	private IEnumerable<OperationViewModel> CancelAllSequence() => Running.Where(op => op.TryCancel());

	public Boolean ContainsTag(Object tag) => Running.Any(x => Equals(x.Tag, tag));
	public Boolean TagExists(Predicate<Object> test) => Running.Any(x => test(x.Tag));

	public ValueTask DisposeAsync() => usage.DisposeAsyncFunc(async () =>
	{
		// The wait covers only the operations this call cancelled.
		await Task.WhenAll(CancelAllSequence().Select(x => x.Completion));
	});
}
