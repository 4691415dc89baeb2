using CommunityToolkit.Mvvm.ComponentModel;

using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace Vallavan.Prism.Mvvm.ViewModels.Page;
/// <summary>
/// Represents a side navigation item view model.
/// </summary>
public sealed partial class PageNavigationItemViewModel : ViewModel {

    /// <summary>
    /// The resolve page type delegate.
    /// </summary>
    private readonly ResolvePageType resolvePageType;

    /// <summary>
    /// Initializes an instance of the <see cref="PageNavigationItemViewModel"/> class.
    /// </summary>
    public PageNavigationItemViewModel(ResolvePageType resolvePageType) {
        // Defaults: items start expanded, unselected and with a border.
        this.resolvePageType = resolvePageType;
        this.Items = [];
        this.isExpanded = true;
        this.isSelected = false;
        this.hasBorder = true;
    }

    /// <summary>
    /// Gets the child items.
    /// </summary>
    public ObservableCollection<PageNavigationItemViewModel> Items { get; }

    /// <summary>
    /// Gets the <see cref="PrismPageAttribute"/> page kind of this navigation item.
    /// </summary>
    public required PrismPageKind PageKind { get; init; }

    /// <summary>
    /// Gets or sets the title text for this navigation item.
    /// </summary>
    [ObservableProperty]
    private string? title;

    /// <summary>
    /// Gets or sets the description text for this navigation item.
    /// </summary>
    [ObservableProperty]
    private string? description;

    /// <summary>
    /// Gets or sets icon glyph text to render.
    /// </summary>
    [ObservableProperty]
    private string? iconGlyph;

    /// <summary>
    /// Gets or sets the <see cref="FontFamily"/> with which to render <see cref="IconGlyph"/>.
    /// </summary>
    [ObservableProperty]
    private FontFamily? iconFontFamily;

    /// <summary>
    /// Gets or sets icon glyph text to render, when it is <see cref="IsSelected"/>.
    /// </summary>
    [ObservableProperty]
    private string? selectedIconGlyph;

    /// <summary>
    /// Gets or sets the <see cref="FontFamily"/> with which to render <see cref="SelectedIconGlyph"/> when it is <see cref="IsSelected"/>.
    /// </summary>
    [ObservableProperty]
    private FontFamily? selectedIconFontFamily;

    /// <summary>
    /// Gets or sets whether or not the item is expanded.
    /// </summary>
    [ObservableProperty]
    private bool isExpanded;

    /// <summary>
    /// Gets or sets whether or not the item is selected.
    /// </summary>
    [ObservableProperty]
    private bool isSelected;

    /// <summary>
    /// Gets or sets whether or not the item should render a border.
    /// </summary>
    [ObservableProperty]
    private bool hasBorder;

    /// <summary>
    /// Gets or sets the data context.
    /// </summary>
    [ObservableProperty]
    private object? dataContext;

    /// <summary>
    /// Gets or sets the data item count.
    /// </summary>
    [ObservableProperty]
    private int? dataItemCount;

    /// <summary>
    /// Identifies whether the count is present.
    /// </summary>
    public bool HasDataItemCount => this.DataItemCount is not null;

    /// <summary>
    /// Identifies whether there may be data present (the count is absent or above zero).
    /// </summary>
    public bool HasData => this.DataItemCount is null or > 0;

    /// <summary>
    /// Raises change notifications for the count dependent properties.
    /// </summary>
    partial void OnDataItemCountChanged(int? value) {
        // HasDataItemCount and HasData have no backing field, so bindings only see new values
        // through these explicit notifications. Count 0 gives HasDataItemCount true and HasData
        // false; null gives HasDataItemCount false and HasData true.
        this.OnPropertyChanged(nameof(HasDataItemCount));
        this.OnPropertyChanged(nameof(HasData));
    }

    /// <summary>
    /// Sets the default glyph.
    /// </summary>
    public string? DefaultIconGlyph {
        set {
            // Write-only shortcut that sets the normal and selected glyph alike. Set
            // SelectedIconGlyph afterwards if the selected state needs a different glyph, because
            // a later DefaultIconGlyph assignment overwrites it.
            this.IconGlyph = value;
            this.SelectedIconGlyph = value;
        }
    }

    /// <summary>
    /// Sets the default font family.
    /// </summary>
    public FontFamily? DefaultIconFontFamily {
        set {
            // Same pattern as DefaultIconGlyph: both font families get the value, and a later
            // assignment here overwrites a distinct SelectedIconFontFamily.
            this.IconFontFamily = value;
            this.SelectedIconFontFamily = value;
        }
    }

    /// <summary>
    /// Identifies whether the associated <see cref="PageKind"/> is of an error kind.
    /// </summary>
    public bool IsErrorKind => this.PageKind == PrismPageKind.Diagnostics;

    /// <summary>
    /// Gets the page type resolved for <see cref="PageKind"/>.
    /// </summary>
    public Type PageType => this.resolvePageType(this.PageKind);

    /// <inheritdoc />
    public override string ToString() => this.Title;

}
