/*
 * Presents an exception with an optional replacement message and a flag for showing its details. A
 * caller message that is null or whitespace falls back to the exception's own message. The stack
 * trace is read straight from the exception, so it is null for an exception that was never thrown.
 */
using System;

using CommunityToolkit.Mvvm.ComponentModel;

using Vallavan.Prism.Mvvm.ViewModels.Window;

namespace Vallavan.Prism.Mvvm.ViewModels.Windows;

public sealed partial class ExceptionMessageViewModel : WindowViewModel {
    public ExceptionMessageViewModel(
        IEscapeClosesWindow escapeClosesWindow,
        Exception exception,
        string? message,
        string? windowTitle = null
    ) : base(escapeClosesWindow, windowTitle) {
        this.exception = exception;
        this.message = message;
    }

    [ObservableProperty] public partial bool IsDetailsExpanded { get; set; }

    public string ExceptionMessage =>
        string.IsNullOrWhiteSpace(message)
            ? exception.Message
            : message;

    public string? StackTrace => exception.StackTrace;

    private readonly Exception exception;
    private readonly string? message;
}
