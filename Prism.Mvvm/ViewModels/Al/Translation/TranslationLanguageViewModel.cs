/*
 * Describes one source or target translation language, resolving its culture lazily from the tag
 * name and deriving a cached two-character flag string from the culture's region.
 */
using System;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Vallavan.Basis;

namespace Vallavan.Prism.Mvvm.ViewModels.Al.Translation;

public sealed partial class TranslationLanguageViewModel :
    SelectableTranslationLanguageViewModel
{
    private readonly Lazy<CultureInfo> culture;
    private string? flag;

    [ObservableProperty] private bool isApplicable;
    
    public TranslationLanguageViewModel(LanguageTag language, bool isSource, bool isApplicable = true)
    {
        LanguageTag = language;
        IsSource    = isSource;
        // GetCultureInfo runs on first Value access, so an unknown tag name throws there, not
        // here.
        culture     = new Lazy<CultureInfo>(() => CultureInfo.GetCultureInfo(language.Name));

        IsApplicable = isApplicable;
    }

    public LanguageTag LanguageTag { get; }

    public bool IsSource { get; }

    public bool IsTarget => !IsSource;

    public String Role => IsSource ? "Source" : "Target";
    
    public new String EnglishName => culture.Value.EnglishName;

    public new String NativeName => culture.Value.NativeName;

    public String Language => LanguageTag.Name;

    public CultureInfo Culture => culture.Value;
    
    /// <summary>
    /// Only a non-null result is cached; a null result reruns GetFlag on every read.
    /// </summary>
    public string? Flag => flag ?? GetFlag();

    private string? GetFlag()
    {
        RegionInfo region;
        try
        {
            // A neutral culture such as "en" has no region, so this throws and no flag is
            // returned.
            region = new RegionInfo(culture.Value.LCID);
        }
        catch (ArgumentException)
        {
            return null;
        }

        // Each letter is shifted by 127397: for "US", 'U' (85) becomes 127482 and 'S' (83) becomes
        // 127480.
        var twoLetterIsoRegionName = string.IsNullOrEmpty(region.TwoLetterISORegionName)
            ? null
            : string.Concat(region.TwoLetterISORegionName.Select(x => char.ConvertFromUtf32(x + 127397)));
        
        flag = twoLetterIsoRegionName;
        return flag;
    }
}
