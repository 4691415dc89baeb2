/*
 * Holds one feature card for a dashboard: fixed descriptive data set at init, plus usage telemetry
 * (count, first and last time and version, dismissed flag). Trigger or Update changes that
 * telemetry, and Metric exports it. The generated observable properties raise change events for
 * the flags that depend on them and make the Reset and Dismiss commands check again whether they
 * can run. MatchesExpression serves as a search filter. GroupedFeatureCardViewModel pairs a card
 * with one of its groups.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Microsoft.FSharp.Core;

using Vallavan.Basis;
using Vallavan.Prism.Mvvm.Messaging;
using Vallavan.Prism.Mvvm.Messaging.Messages;
using Vallavan.Prism.Mvvm.ViewModels.Window;
using Vallavan.Prism.Site;
using Vallavan.Prism.Site.FeatureTelemetry;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows;

namespace Vallavan.Prism.Mvvm.ViewModels.Pages.FeatureDashboard;

public sealed partial class FeatureCardViewModel : ObservableObject
{
	public FeatureCardViewModel(IDialogService dialogService)
	{
		this.dialogService = dialogService;
		firstVersion = "0.0.0.0";
	}

	public required String Id { get; init; }
	public required FeatureEventKind Feature { get; init; }
	public required ImmutableArray<FeatureGroup> Groups { get; init; }
	public required String Name { get; init; }
	public required String ShortDescription { get; init; }
	public required UIElement LongDescription { get; init; }
	public required IReadOnlySet<String> Tags { get; init; }
	public required Version IntroducedInVersion { get; init; }
	public required Version UpdatedInVersion { get; init; }
	public required FeatureFreshness Freshness { get; init; }

	public Version UpdatedOrIntroducedInVersion => UpdatedInVersion ?? IntroducedInVersion;
	public Boolean IsNew => Freshness.Equals(FeatureFreshness.New);
	public Boolean IsUpdated => Freshness.Equals(FeatureFreshness.Updated);
	public Boolean IsNewOrUpdated => !Freshness.Equals(FeatureFreshness.Unchanged);

	/// <summary>
	/// The relative "#Id" is resolved against the Learn address, giving that page with a fragment
	/// of this card's Id.
	/// </summary>
	public Uri Link => new(VallavanSite.Current.Learn, new Uri($"#{this.Id}", UriKind.Relative));
	public Uri GifResourceUri => new($"ScreenRecordings/768x432/{this.Id}.gif", UriKind.Relative);

	/// <summary>
	/// Name, description and tags match on a substring under the current culture, ignoring case.
	/// The versions match on an ordinal prefix, so "2.1" matches a card introduced in 2.1.0.
	/// </summary>
	public Boolean MatchesExpression(String expression) => this.Name.Contains(expression, StringComparison.CurrentCultureIgnoreCase)
		|| this.ShortDescription.Contains(expression, StringComparison.CurrentCultureIgnoreCase)
		|| this.IntroducedInVersion.ToString().StartsWith(expression, StringComparison.OrdinalIgnoreCase)
		|| this.UpdatedInVersion?.ToString().StartsWith(expression, StringComparison.OrdinalIgnoreCase) == true
		|| this.Tags.Any(tag => tag.Contains(expression, StringComparison.CurrentCultureIgnoreCase));

	/// <summary>
	/// Changing Usages raises IsUsed and IsUsedOrDismissed and makes both commands check again
	/// whether they can run.
	/// </summary>
	[ObservableProperty, NotifyPropertyChangedFor(nameof(IsUsed)), NotifyPropertyChangedFor(nameof(IsUsedOrDismissed)), NotifyCanExecuteChangedFor(nameof(ResetCommand)), NotifyCanExecuteChangedFor(nameof(DismissCommand))]
	private Int32 usages;

	public Boolean IsUsed => Usages > 0;

	[ObservableProperty, NotifyPropertyChangedFor(nameof(IsUsedOrDismissed)), NotifyCanExecuteChangedFor(nameof(ResetCommand)), NotifyCanExecuteChangedFor(nameof(DismissCommand))]
	private Boolean isDismissed;

	public Boolean IsUsedOrDismissed => IsUsed || IsDismissed;

	[ObservableProperty]
	private DateTimeOffset? firstAt;

	[ObservableProperty]
	private String? firstVersion;

	[ObservableProperty]
	private DateTimeOffset? lastAt;

	[ObservableProperty]
	private String? lastVersion;

	/// <summary>
	/// Builds a new value on every read. The Feature is always wrapped as Some, while null times
	/// and versions become ValueNone.
	/// </summary>
	public TelemetryEventKindMetric Metric => new(FSharpValueOption<FeatureEventKind>.Some(Feature), Usages, ValueOption.OfNullable(FirstAt), ValueOption.OfObj(FirstVersion), ValueOption.OfNullable(LastAt), ValueOption.OfObj(LastVersion), IsDismissed);

	public void Trigger()
	{
		Usages += 1;
		var timestamp = DateTimeOffset.Now;

		// The first-use fields are written only once, on the first Trigger after FirstAt is empty.
		if (!FirstAt.HasValue)
		{
			FirstAt = timestamp;
			FirstVersion = PrismEnv.ProductVersion;
		}

		LastAt = timestamp;
		LastVersion = PrismEnv.ProductVersion;
	}

	/// <summary>
	/// Every field is set through its generated property, so a bulk load still raises all
	/// notifications and command rechecks.
	/// </summary>
	public void Update(TelemetryEventKindMetric metric)
	{
		Usages = metric.Usages;
		FirstAt = ValueOption.ToNullable(metric.FirstAt);
		FirstVersion = ValueOption.ToObj(metric.FirstVersion);
		LastAt = ValueOption.ToNullable(metric.LastAt);
		LastVersion = ValueOption.ToObj(metric.LastVersion);
		IsDismissed = metric.Dismissed;
	}

	/// <summary>
	/// CanReset is the exact complement of CanDismiss. With Usages 3 and the card not dismissed,
	/// CanDismiss is false, so Reset is enabled, yet running it only clears IsDismissed and Usages
	/// stays 3.
	/// </summary>
	public Boolean CanReset() => !CanDismiss();
	public Boolean CanDismiss() => !IsDismissed && Usages == 0;

	[RelayCommand(CanExecute = nameof(CanReset))]
	public void Reset()
	{
		this.IsDismissed = false;
	}

	[RelayCommand(CanExecute = nameof(CanDismiss))]
	public void Dismiss()
	{
		// This repeats the CanDismiss test, so a direct call on a card that has been used leaves
		// it undismissed.
		if (Usages == 0)
			this.IsDismissed = true;
	}

	private IDialogService dialogService;

	[RelayCommand]
	public void Navigate() => dialogService.Browse(Link);

	[RelayCommand]
	public void Rate(Thumbs thumbs) => PrismMessenger.Application.Send<FeedbackRequestMessage>(new() { Feature = (Feature, thumbs) });
}

public sealed class GroupedFeatureCardViewModel : ObservableObject
{
	public required FeatureCardViewModel Card { get; init; }
	public required FeatureGroup Group { get; init; }
}
