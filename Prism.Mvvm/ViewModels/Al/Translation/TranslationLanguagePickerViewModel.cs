/*
 * Tracks, as an observable flag, only whether the language picker is open.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Translation;

public sealed partial class TranslationLanguagePickerViewModel :
    ViewModel
{ 
    [ObservableProperty] private bool isOpen;
}
