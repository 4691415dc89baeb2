/*
 * Puts user-facing interaction behind one interface: sounds, exception toasts, yes-or-no
 * confirmation, directory and file pickers, and opening a Uri.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Window;

using System;
using System.IO;

public interface IDialogService
{
    void PlaySound(PrismSound sound);
    void ExceptionToast(string message, Exception error);
    bool ConfirmDialog(string caption, string message);
    string? OpenDirectoryDialog(string caption, string? dirName = default, string? initialDirectory = default);
    FileInfo? OpenFileDialog(string caption, string defaultExtension, string filter, string? initialDirectory = default);
    /// <summary>
    /// Callers must pass overwritePrompt, though it may be null, while checkExists defaults to
    /// null.
    /// </summary>
    FileInfo? SaveFileDialog(string caption, string defaultExtension, string filter, bool? overwritePrompt, bool? checkExists = default);
    void Browse(Uri resource);
    void BrowseDocumentation(Uri resource);
}
