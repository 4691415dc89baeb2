using Vallavan.Prism.Mvvm.ViewModels.Pages.FeatureDashboard;
using Vallavan.Prism.Site.FeatureTelemetry;

namespace Vallavan.Prism.Mvvm.Messaging.Messages;

/// Asks the app to open the feedback form on a feature, rated up or down.
public sealed class FeedbackRequestMessage
{
	/// <summary>
	/// Pairs the feature's event kind with its up or down rating.
	/// </summary>
	public (FeatureEventKind, Thumbs) Feature { get; set; }
}
