using System.Diagnostics.CodeAnalysis;

using Vallavan.Prism.Mvvm.Helpers;

using System;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;

namespace Vallavan.Prism.Mvvm.ViewModels.Page;
/// <summary>
/// A management wrapper around a collection of <see cref="PageNavigationItemViewModel"/>s.
/// </summary>
/// <remarks>
/// Initializes a new instance of the <see cref="ObservablePageCollection"/> class.
/// </remarks>
/// <param name="provider">The navigation item provider.</param>
public sealed class ObservablePageCollection(
    IPageNavigationItemProvider provider
) : ObservableCollection<PageNavigationItemViewModel> {

    private IPageNavigationItemProvider provider = provider;

    /// <summary>
    /// Identifies whether view exists in the collection.
    /// </summary>
    public bool HasPageLike(PrismPageKind kind) => this.Any(x => x.PageKind == kind);

    /// <summary>
    /// Attempts to find the first collection item identified by <paramref name="kind"/>.
    /// </summary>
    /// <param name="kind">The kind of page to locate.</param>
    /// <param name="result">The first matching page view model, if any, otherwise <see langword="null"/>.</param>
    /// <returns><see langword="true"/> if a matching page was found, otherwise <see langword="false"/>.</returns>
    public bool TryFindPageByKind(PrismPageKind kind, [NotNullWhen(true)] out PageNavigationItemViewModel? result) {
        // Returns on the first match, so "first" follows collection order and the rest of the
        // sequence is never enumerated.
        foreach (var item in this.Where(x => x.PageKind == kind)) {
            result = item;
            return true;
        }
        result = null;
        return false;
    }

    /// <summary>
    /// Removes the first page that is of style <paramref name="kind"/>.
    /// </summary>
    public void RemovePageByKind(PrismPageKind kind) {
        // Only the first page of this kind is removed; any further pages of the same kind stay in
        // the collection.
        if (this.TryFindPageByKind(kind, out PageNavigationItemViewModel? view)) {
            this.Remove(view);
        }
    }

    /// <summary>
    /// Ensures conditional views are provided in the correct case and inserted in sorted order.
    /// </summary>
    public void EvaluateConditionalPageByKind(PrismPageKind kind, bool isPresent, Func<PageNavigationItemViewModel, PageNavigationItemViewModel, int>? compare = null) {
        // A page is created only when none of this kind exists, so repeated calls with isPresent
        // true never add a duplicate.
        if (isPresent) {
            if (!this.HasPageLike(kind)) {
                PageNavigationItemViewModel item = this.provider.Create(kind, false);
                // Without a custom comparison, items are ordered by their PageKind through
                // DefaultCompare.
                this.InsertSorted(item, compare ?? DefaultCompare);
            }
        }
        else {
            this.RemovePageByKind(kind);
        }
    }

    /// <summary>
    /// The default comparer method.
    /// </summary>
    private int DefaultCompare(PageNavigationItemViewModel left, PageNavigationItemViewModel right) => left.PageKind.CompareTo(right.PageKind);

}
