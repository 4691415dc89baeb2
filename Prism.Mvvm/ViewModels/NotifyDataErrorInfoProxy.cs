/*
 * Keeps a list of validation errors for each property and answers the INotifyDataErrorInfo queries
 * from that store. ErrorsChanged is raised only when the stored list for a property actually
 * changes, and only when a source object is set, because the source is passed as the event sender.
 * Setters call SetErrors or SetValid with their caller name, and readers query HasErrors,
 * GetErrors or IsValid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Vallavan.Prism.Mvvm.ViewModels;

public sealed class NotifyDataErrorInfoProxy(
    INotifyDataErrorInfo? source = null
) {
    private INotifyDataErrorInfo? source = source;

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    /// <summary>
    /// Empty lists are removed rather than stored, so the entry count equals the number of
    /// properties that have errors.
    /// </summary>
    public bool HasErrors => errorStore.Count > 0;

    /// <summary>
    /// A property with no entry yields an empty sequence instead of null.
    /// </summary>
    public IEnumerable GetErrors([CallerMemberName] string propertyName = "") =>
        errorStore.TryGetValue(propertyName, out var errors)
            ? errors
            : Array.Empty<string>();

    public bool IsValid([CallerMemberName] string propertyName = "") =>
        !errorStore.TryGetValue(propertyName, out var errors) || errors.Length == 0;

    public void NotifyAll() {
        if (source is { } s) {
            // A null property name in the event marks a change that is not tied to one property.
            ErrorsChanged?.Invoke(s, new DataErrorsChangedEventArgs(null));
        }
    }

    public void SetErrors(
        IEnumerable<string> errors, [CallerMemberName] string? propertyName = ""
    ) {
        if (propertyName == null) return;
        var value = errors.ToImmutableArray();
        // An empty list removes the entry, and an equal sequence is left alone without raising an
        // event. Any other list is stored, and `is var _` always matches, so that assignment
        // counts as a change.
        var changed = value is { IsEmpty: true }
            ? errorStore.Remove(propertyName)
            : errorStore.TryGetValue(propertyName, out var oldErrors) && AreEqual(oldErrors, value)
                ? false
                : (errorStore[propertyName] = value) is var _;
        if (changed && source is { } sender) {
            ErrorsChanged?.Invoke(sender, new(propertyName));
        }
    }

    public void SetValid([CallerMemberName] string? propertyName = "") =>
        SetErrors([], propertyName);

    public INotifyDataErrorInfo? Source {
        get => source;
        set => source = value;
    }

    private readonly Dictionary<string, ImmutableArray<string>> errorStore = [];

    /// <summary>
    /// Compares element by element and in order, so the same messages in a different order count as
    /// a change.
    /// </summary>
    private static bool AreEqual(
        ImmutableArray<string> a,
        ImmutableArray<string> b
    ) => a.AsSpan().SequenceEqual(b.AsSpan());
}
