namespace Vallavan.Prism.Mvvm.Messaging;

/// The messengers of the desktop app.
public static class PrismMessenger
{
	/// The messenger that the whole app shares.
	public static IMessenger Application { get; } = WeakReferenceMessenger.Default;
}
