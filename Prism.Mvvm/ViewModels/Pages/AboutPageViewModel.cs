using CommunityToolkit.Mvvm.Input;

using Vallavan.Prism.Mvvm.ViewModels.Window;
using Vallavan.Prism.Site;
using Vallavan.Syntax;

using System.Windows;

namespace Vallavan.Prism.Mvvm.ViewModels.Pages;
/// <summary>
/// Represents a generic model for hyper reference provisioning.
/// </summary>
public sealed partial class AboutPageViewModel(
    IDialogService dialogService
) : ViewModel {

    /// <summary>
    /// Captured from the primary constructor so the HomePage command can browse to the current site
    /// environment's home address.
    /// </summary>
    private IDialogService dialogService = dialogService;

    /// <summary>
    /// Gets the profile title text.
    /// </summary>
    public required string ProfileTitleText { get; init; }

    /// <summary>
    /// Gets the profile description text.
    /// </summary>
    public required object Context { get; init; }

    /// <summary>
    /// Gets the build year.
    /// </summary>
    public required int BuildYear { get; init; }

    /// <summary>
    /// Gets the build sha.
    /// </summary>
    public required string BuildSha { get; init; }

    /// <summary>
    /// Gets the build timestamp.
    /// </summary>
    public required string BuildTimestamp { get; init; }

    /// <summary>
    /// Gets the build expiration timestamp.
    /// </summary>
    public required string BuildExpirationTimestamp { get; init; }

    /// <summary>
    /// Browses to the home page.
    /// </summary>
    [RelayCommand]
    public void HomePage() => this.dialogService.Browse(VallavanSite.Current.Environment.Home);

    /// <summary>
    /// Generates the copyright message based on build settings.
    /// </summary>
    public string CopyrightMessage => $"Copyright © {this.BuildYear} Vallavan ApS";

}
