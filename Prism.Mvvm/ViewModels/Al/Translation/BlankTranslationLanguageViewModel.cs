/*
 * A selectable translation language entry that adds nothing to its base.
 */
namespace Vallavan.Prism.Mvvm.ViewModels.Al.Translation;


public sealed class BlankTranslationLanguageViewModel : SelectableTranslationLanguageViewModel {
    public BlankTranslationLanguageViewModel() {
    }
}
