/*
 * Keeps one live counter per object type and groups them into grid rows. Each row is a base type
 * together with its extension and customization counters. Start builds the grid and wires two
 * stages of subscriptions, both delivered on the WPF dispatcher. First, a Count change on any row
 * counter refreshes that row's Total and raises CountChanged. Second, CountChanged triggers
 * HandleCountChanged, which recomputes the grand totals. All subscriptions share one
 * CompositeDisposable, so Dispose detaches every one of them.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using Vallavan.Syntax;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Object;

public sealed partial class ObjectTypeCountGridViewModel : ViewModel, IDisposable
{
    /// <summary>
    /// The only way to create a grid, because the constructor is private. It needs a running WPF
    /// Application, since it reads Application.Current.Dispatcher.
    /// </summary>
    public static ObjectTypeCountGridViewModel Start()
    {
        var context = new DispatcherSynchronizationContext(Application.Current.Dispatcher);
        var subscriptions = new CompositeDisposable();

        var result = new ObjectTypeCountGridViewModel(subscriptions);
        // Added after construction, because the instance must exist before its CountChanged event
        // can be observed. It goes into the same disposable as the per-counter subscriptions.
        subscriptions.Add(
            result.CountChangedObservable
                .ObserveOn(context)
                .Subscribe(_ => result.HandleCountChanged()));

        return result;
    }
    
    /// <summary>
    /// Owns every subscription the grid makes; Dispose releases them all.
    /// </summary>
    private readonly CompositeDisposable subscriptions;
    
    /// <summary>
    /// One counter for each ObjectType enum value, created here and separate from the shared
    /// ObjectTypeViewModel instances.
    /// </summary>
    private readonly ImmutableArray<ObjectTypeCountViewModel> all;
    private readonly ImmutableArray<ObjectTypeCountViewModel> baseTypes;
    /// <summary>
    /// Lookup from each enum value to its counter; it backs both the indexer and the row wiring.
    /// </summary>
    private readonly ImmutableDictionary<ObjectType, ObjectTypeCountViewModel> map;
    
    /// <summary>
    /// The mutable store behind Rows; callers only see the read-only wrapper.
    /// </summary>
    private readonly ObservableCollection<ObjectTypeRowCountViewModel> rows;

    private ObjectTypeCountGridViewModel(CompositeDisposable subscriptions)
    {
        this.subscriptions = subscriptions;
        
        // Wraps the new array as an ImmutableArray without copying it.
        all = ImmutableCollectionsMarshal.AsImmutableArray(Enum.GetValues<ObjectType>().Select(objectType => new ObjectTypeCountViewModel { ObjectType = objectType }).ToArray());
        
        baseTypes = ImmutableCollectionsMarshal.AsImmutableArray(all.Where(x => x.IsBase).ToArray());
        map = all.ToImmutableDictionary(x => x.ObjectType);
        
        rows = [];
        Rows = new ReadOnlyObservableCollection<ObjectTypeRowCountViewModel>(rows);

        // One row for each base type, in enum order.
        foreach (var baseType in baseTypes)
        {
            rows.Add(createRow(baseType));
        }
        
        // Only counters that sit in a row are watched; a null extension or customization slot is
        // skipped by setupSubscription.
        foreach (var row in rows)
        {
            setupSubscription(row, row.Base);
            setupSubscription(row, row.Extension);
            setupSubscription(row, row.Customization);
        }
    }

    private ObjectTypeRowCountViewModel createRow(ObjectTypeCountViewModel baseType)
    {
        var result = new ObjectTypeRowCountViewModel
        {
            Base = baseType,
        };

        // Attaches related counters by type. Table, Report, Enum, Profile and PermissionSet each
        // get an extension; Page also gets a customization. Any other base type has neither.
        switch (baseType.ObjectType)
        {
            case ObjectType.Table:
            {
                result.Extension = map[ObjectType.TableExtension];
                break;
            }
            case ObjectType.Page:
            {
                result.Extension = map[ObjectType.PageExtension];
                result.Customization = map[ObjectType.PageCustomization];
                break;
            }
            case ObjectType.Report:
            {
                result.Extension = map[ObjectType.ReportExtension];
                break;
            }
            case ObjectType.Enum:
            {
                result.Extension = map[ObjectType.EnumExtension];
                break;
            }
            case ObjectType.Profile:
            {
                result.Extension = map[ObjectType.ProfileExtension];
                break;
            }
            case ObjectType.PermissionSet:
            {
                result.Extension = map[ObjectType.PermissionSetExtension];
                break;
            }
        }

        return result;
    }
    
    /// <summary>
    /// Raised after any watched counter changes; Start routes it to HandleCountChanged.
    /// </summary>
    public event EventHandler? CountChanged;

    /// <summary>
    /// Each subscription adds its own handler to CountChanged, and disposing that subscription
    /// removes it.
    /// </summary>
    public IObservable<EventPattern<EventArgs>> CountChangedObservable =>
        Observable.FromEventPattern<EventHandler, EventArgs>(
            handler => CountChanged += handler,
            handler => CountChanged -= handler);

    [ObservableProperty]
    public partial int TotalCount { get; set; }
    
    /// <summary>
    /// Also notifies HasMultipleObjectTypes, because that value is derived from this one.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasMultipleObjectTypes))]
    public partial int TotalTypeCount { get; set; }
    
    public ImmutableArray<ObjectTypeCountViewModel> ObjectTypes => all;
    
    public ReadOnlyObservableCollection<ObjectTypeRowCountViewModel> Rows { get; }

    public bool HasMultipleObjectTypes => TotalTypeCount > 1;
    
    /// <summary>
    /// Throws KeyNotFoundException for a value outside the enum.
    /// </summary>
    public ObjectTypeCountViewModel this[ObjectType objectType] => map[objectType];
    
    /// <summary>
    /// Setting each Count to 0 raises a change only for counters that were not already 0. Each
    /// watched one then updates its row and the totals.
    /// </summary>
    public void Reset()
    {
        foreach (var x in all)
        {
            x.Count = 0;
        }
    }

    /// <summary>
    /// Recomputes both totals from scratch. For example, with Table 3, TableExtension 2 and all
    /// others 0, TotalCount is 5 and TotalTypeCount is 2, so HasMultipleObjectTypes becomes true.
    /// </summary>
    public void HandleCountChanged()
    {
        TotalCount = all.Sum(x => x.Count);
        TotalTypeCount = all.Where(x => x.HasCount).DistinctBy(x => x.ObjectType).Count();
    }
    
    /// <summary>
    /// Refreshes the row first, then signals that the grand totals need recomputing.
    /// </summary>
    private void handleChange(ObjectTypeRowCountViewModel row)
    {
        row.TotalChanged();
        CountChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Subscribes to PropertyChanged on one counter, filtered to Count changes, and handles them on
    /// the dispatcher thread. The subscription is added to the shared disposable.
    /// </summary>
    private void setupSubscription(ObjectTypeRowCountViewModel row, ObjectTypeCountViewModel? objectType)
    {
        // Rows without an extension or customization pass null here, and nothing is subscribed.
        if (objectType is null) return;
        
        var context = new DispatcherSynchronizationContext(Application.Current.Dispatcher);
        var countChanged = Observable
            .FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                h => objectType.PropertyChanged += h,
                h => objectType.PropertyChanged -= h)
            .Where(e => e.EventArgs.PropertyName == nameof(ObjectTypeCountViewModel.Count));
        
        subscriptions.Add(
            countChanged
                .ObserveOn(context)
                .Subscribe(_ => handleChange(row)));
    }

    /// <summary>
    /// Detaches every subscription, including the one added by Start.
    /// </summary>
    public void Dispose() => subscriptions.Dispose();
}
