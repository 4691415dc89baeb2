/*
 * Gives selectable translation entries one shared surface by type-testing the instance: only a
 * TranslationLanguageViewModel yields a tag or names, other entries give null or false, and a
 * blank entry reports IsBlank. The default flag and owning picker are observable fields.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.FSharp.Core;
using Vallavan.Basis;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Translation;

public partial class SelectableTranslationLanguageViewModel :
    TranslationItemViewModel
{
    [ObservableProperty] private bool isDefaultTranslationLanguage;

    [ObservableProperty] private TranslationLanguagePickerViewModel? picker;
    
    public bool IsLanguage(LanguageTag tag) =>
        this is TranslationLanguageViewModel model &&
        tag.Equals(model.LanguageTag);

    /// <summary>
    /// Gives Some tag only for a language entry; any other subtype gives None.
    /// </summary>
    public FSharpValueOption<LanguageTag> TryLanguageTag =>
        this is TranslationLanguageViewModel model
            ? FSharpValueOption<LanguageTag>.Some(model.LanguageTag)
            : FSharpValueOption<LanguageTag>.None;
    
    public string? EnglishName => (this as TranslationLanguageViewModel)?.EnglishName;

    public string? NativeName => (this as TranslationLanguageViewModel)?.NativeName;

    public string? TagName => (this as TranslationLanguageViewModel)?.LanguageTag.Name;

    public bool IsBlank => this is BlankTranslationLanguageViewModel;
}
