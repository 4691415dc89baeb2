namespace Vallavan.Workspace;

// Tag constants of the app.json property union.
public readonly partial struct AppProperty
{
    public static class Tags
    {
        /// <summary>
        /// Values run from 0 to 37 without gaps and serve as the union's case tags, so inserting or
        /// renumbering one shifts every value keyed, stored or switched on these numbers.
        /// </summary>
        public const int Id = 0, Name = 1, Publisher = 2, Brief = 3, Description = 4, Version = 5, Eula = 6, PrivacyStatement = 7, Help = 8, Url = 9,
            Logo = 10, Dependencies = 11, Screenshots = 12, Platform = 13, IdRange = 14, IdRanges = 15, ShowMyCode = 16,
            ResourceExposurePolicy = 17, Target = 18, ContextSensitiveHelpUrl = 19, HelpBaseUrl = 20, SupportedLocales = 21, Runtime = 22, Features = 23,
            InternalsVisibleTo = 24, CompatibilityId = 25, Application = 26, PropagateDependencies = 27, PreprocessorSymbols = 28, ApplicationInsightsKey = 29,
            ApplicationInsightsConnectionString = 30, KeyVaultUrls = 31, SuppressWarnings = 32, Test = 33, Source = 34, Build = 35, AlternateIds = 36, ResourceFolders = 37;
    }
}

// Tag constants of a dependency's properties.
public readonly partial struct DependencyAppProperty
{
    /// <summary>
    /// Id, Name and Publisher share numbers with the app-level tags but belong to a separate union,
    /// so the numbers must not be mixed across the two.
    /// </summary>
    public static class Tags { public const int Id = 0, Name = 1, Publisher = 2, Version = 3, MinVersion = 4, CompatibilityId = 5; }
}

// Tag constants of an id range's properties.
public readonly partial struct IdRangeAppProperty
{
    /// <summary>
    /// From precedes To, which puts the lower bound first when ranges are compared by tag.
    /// </summary>
    public static class Tags { public const int From = 0, To = 1; }
}

// Tag constants of the resource exposure policy's properties.
public readonly partial struct ResourceExposurePolicyAppProperty
{
    public static class Tags { public const int AllowDebugging = 0, AllowDownloadingSource = 1, IncludeSourceInSymbolFile = 2; }
}

// Tag constants of an internalsVisibleTo entry's properties.
public readonly partial struct InternalsVisibleToAppProperty
{
    public static class Tags { public const int Id = 0, Name = 1, Publisher = 2; }
}

// Tag constants of the source property's members.
public readonly partial struct SourceAppProperty
{
    /// <summary>
    /// Source here is a member of the source property, distinct from AppProperty.Tags.Source, which
    /// is 34.
    /// </summary>
    public static class Tags { public const int RepositoryUrl = 0, Commit = 1, Source = 2; }
}

// Tag constants of the build property's members.
public readonly partial struct BuildAppProperty
{
    /// <summary>
    /// Each nested Tags class numbers its own members from 0, so a tag is meaningful only together
    /// with its owning struct.
    /// </summary>
    public static class Tags { public const int By = 0, Url = 1, Timestamp = 2, CompilerVersion = 3; }
}
