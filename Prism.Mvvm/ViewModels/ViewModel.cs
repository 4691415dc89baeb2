/*
 * Base view model that exposes ObservableObject's protected notification and field-setting helpers
 * as public methods. Code outside the class can raise change events for several properties at once
 * or assign a backing field with notification.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using CommunityToolkit.Mvvm.ComponentModel;

namespace Vallavan.Prism.Mvvm.ViewModels;

public abstract class ViewModel : ObservableObject {
    public new void OnPropertyChanged([CallerMemberName] string? propertyName = null) {
        base.OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Raises one PropertyChanged event per name, in the order given.
    /// </summary>
    public void OnPropertiesChanged(params ReadOnlySpan<string> propertyNames) {
        foreach (var propertyName in propertyNames) {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }

    public void OnPropertiesChanged(params string[] propertyNames) {
        OnPropertiesChanged(new ReadOnlySpan<string>(propertyNames));
    }

    public void Set<T>(
        ref T field, T value, [CallerMemberName] string? propertyName = "") {
        // SetProperty raises events only when the default equality comparer sees a different
        // value; this overload drops that result.
        SetProperty(ref field, value, propertyName);
    }

    public bool SetAndThen<T>(
        ref T field, T value, [CallerMemberName] string? propertyName = "") {
        // Returns true when the value changed, so the caller can run follow-up work only on a real
        // change.
        return SetProperty(ref field, value, propertyName);
    }
}
