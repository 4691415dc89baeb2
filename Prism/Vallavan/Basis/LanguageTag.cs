/*
 * Fills in a language tag when one is blank: withDefault keeps the given tag unless its Name is
 * null, empty or only whitespace, and DefaultXliffSourceLanguage supplies a shared "en-US" tag
 * built once in LanguageDefaults' static constructor.
 */
using System.Diagnostics;
using App.SuspendableEvents;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class LanguageTagModule
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        public static LanguageTag DefaultXliffSourceLanguage
        {
            get => LanguageDefaults.DefaultXliffSourceLanguage;
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static LanguageTag withDefault(LanguageTag defaultLanguageTag, LanguageTag languageTag)
        {
            // For example, a tag named "  " yields defaultLanguageTag, while one named "fr-FR" is
            // returned as given.
            if (string.IsNullOrWhiteSpace(languageTag.Name))
                return defaultLanguageTag;
            return languageTag;
        }
    }
}

namespace App.SuspendableEvents
{
    using Vallavan.Basis;

    internal static class LanguageDefaults
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LanguageTag DefaultXliffSourceLanguage;

        static LanguageDefaults()
        {
            DefaultXliffSourceLanguage = new LanguageTag("en-US");
        }
    }
}
