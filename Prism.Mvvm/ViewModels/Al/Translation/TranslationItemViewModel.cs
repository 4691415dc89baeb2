/*
 * Abstract base for translation entries; adds nothing to ViewModel.
 */
using Vallavan.Basis;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Translation;

public abstract class TranslationItemViewModel :
    ViewModel
{ }
