/*
 * Implements INotifyDataErrorInfo by forwarding everything to a proxy that has this object as its
 * source. Subclasses record errors through DataErrorInfo, and the proxy raises events with this
 * view model as the sender.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

using CommunityToolkit.Mvvm.ComponentModel;

namespace Vallavan.Prism.Mvvm.ViewModels;

public class ValidatingViewModel : ViewModel, INotifyDataErrorInfo {
    public ValidatingViewModel() {
        proxy = new NotifyDataErrorInfoProxy(this);
    }

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged {
        add => proxy.ErrorsChanged += value;
        remove => proxy.ErrorsChanged -= value;
    }

    public bool HasErrors => proxy.HasErrors;
    /// <summary>
    /// A null name is mapped to an empty string, because the proxy's dictionary cannot take a null
    /// key.
    /// </summary>
    public IEnumerable GetErrors(string? propertyName) =>
        proxy.GetErrors(propertyName ?? string.Empty);
    public NotifyDataErrorInfoProxy DataErrorInfo => proxy;

    private readonly NotifyDataErrorInfoProxy proxy;
}
