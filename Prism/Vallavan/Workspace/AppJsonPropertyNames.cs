/*
 * Maps each property key of the app JSON model to the name of the JSON member that holds it, by
 * switching on the key's Tag. Dependency and InternalsVisibleTo names reuse GetPropertyName, so an
 * id, name or publisher member is spelled the same at top level and inside those nested objects.
 * Most methods send an unlisted tag to a default name. GetBuildName and the two AppIdName methods
 * instead return null for tags they do not handle.
 */
using System;

namespace Vallavan.Workspace
{
    public static class AppJsonPropertyNames
    {
        /// <summary>
        /// Id shares its case label with default, so a tag missing from the switch resolves to "id"
        /// instead of throwing. Names are camelCase except Eula, which maps to "EULA". IdRange and
        /// IdRanges are separate members, "idRange" and "idRanges".
        /// </summary>
        public static string GetPropertyName(AppProperty a)
        {
            switch (a.Tag)
            {
                case AppProperty.Tags.Id:
                default:
                    return "id";
                case AppProperty.Tags.Name:
                    return "name";
                case AppProperty.Tags.Publisher:
                    return "publisher";
                case AppProperty.Tags.Brief:
                    return "brief";
                case AppProperty.Tags.Description:
                    return "description";
                case AppProperty.Tags.Version:
                    return "version";
                case AppProperty.Tags.Eula:
                    return "EULA";
                case AppProperty.Tags.PrivacyStatement:
                    return "privacyStatement";
                case AppProperty.Tags.Help:
                    return "help";
                case AppProperty.Tags.Url:
                    return "url";
                case AppProperty.Tags.Logo:
                    return "logo";
                case AppProperty.Tags.Dependencies:
                    return "dependencies";
                case AppProperty.Tags.Screenshots:
                    return "screenshots";
                case AppProperty.Tags.Platform:
                    return "platform";
                case AppProperty.Tags.IdRange:
                    return "idRange";
                case AppProperty.Tags.IdRanges:
                    return "idRanges";
                case AppProperty.Tags.ShowMyCode:
                    return "showMyCode";
                case AppProperty.Tags.ResourceExposurePolicy:
                    return "resourceExposurePolicy";
                case AppProperty.Tags.Target:
                    return "target";
                case AppProperty.Tags.ContextSensitiveHelpUrl:
                    return "contextSensitiveHelpUrl";
                case AppProperty.Tags.HelpBaseUrl:
                    return "helpBaseUrl";
                case AppProperty.Tags.SupportedLocales:
                    return "supportedLocales";
                case AppProperty.Tags.Runtime:
                    return "runtime";
                case AppProperty.Tags.Features:
                    return "features";
                case AppProperty.Tags.InternalsVisibleTo:
                    return "internalsVisibleTo";
                case AppProperty.Tags.CompatibilityId:
                    return "compatibilityId";
                case AppProperty.Tags.Application:
                    return "application";
                case AppProperty.Tags.PropagateDependencies:
                    return "propagateDependencies";
                case AppProperty.Tags.PreprocessorSymbols:
                    return "preprocessorSymbols";
                case AppProperty.Tags.ApplicationInsightsKey:
                    return "applicationInsightsKey";
                case AppProperty.Tags.ApplicationInsightsConnectionString:
                    return "applicationInsightsConnectionString";
                case AppProperty.Tags.KeyVaultUrls:
                    return "keyVaultUrls";
                case AppProperty.Tags.SuppressWarnings:
                    return "suppressWarnings";
                case AppProperty.Tags.Test:
                    return "test";
                case AppProperty.Tags.Source:
                    return "source";
                case AppProperty.Tags.Build:
                    return "build";
                case AppProperty.Tags.AlternateIds:
                    return "alternateIds";
                case AppProperty.Tags.ResourceFolders:
                    return "resourceFolders";
            }
        }

        /// <summary>
        /// Delegates to GetPropertyName through the matching AppProperty case, so names stay in
        /// step with the top level. MinVersion goes to AppProperty.Version and yields "version",
        /// the same member Version reads, and an unlisted tag yields "id".
        /// </summary>
        public static string GetDependencyPropertyName(DependencyAppProperty a)
        {
            switch (a.Tag)
            {
                case DependencyAppProperty.Tags.Id:
                default:
                    return AppJsonPropertyNames.GetPropertyName(AppProperty.Id);
                case DependencyAppProperty.Tags.Name:
                    return AppJsonPropertyNames.GetPropertyName(AppProperty.Name);
                case DependencyAppProperty.Tags.Publisher:
                    return AppJsonPropertyNames.GetPropertyName(AppProperty.Publisher);
                case DependencyAppProperty.Tags.MinVersion:
                    return AppJsonPropertyNames.GetPropertyName(AppProperty.Version);
                case DependencyAppProperty.Tags.Version:
                    return AppJsonPropertyNames.GetPropertyName(AppProperty.Version);
                case DependencyAppProperty.Tags.CompatibilityId:
                    return AppJsonPropertyNames.GetPropertyName(AppProperty.CompatibilityId);
            }
        }

        /// <summary>
        /// Returns "appId", a second name for the Id key besides "id", and returns null for every
        /// other tag, so callers must handle the null.
        /// </summary>
        public static string GetDependencyAppIdName(DependencyAppProperty a) => a.Tag == DependencyAppProperty.Tags.Id ? "appId" : (string)null;

        /// <summary>
        /// AllowDebugging shares the default label, so an unlisted tag maps to "allowDebugging".
        /// </summary>
        public static string GetResourceExposurePolicyName(
          ResourceExposurePolicyAppProperty a)
        {
            switch (a.Tag)
            {
                case ResourceExposurePolicyAppProperty.Tags.AllowDebugging:
                default:
                    return "allowDebugging";
                case ResourceExposurePolicyAppProperty.Tags.AllowDownloadingSource:
                    return "allowDownloadingSource";
                case ResourceExposurePolicyAppProperty.Tags.IncludeSourceInSymbolFile:
                    return "includeSourceInSymbolFile";
            }
        }

        /// <summary>
        /// To maps to "to" and every other tag to "from"; AppJsonProperties repeats this literal
        /// mapping in its IdRange overloads and selector.
        /// </summary>
        public static string GetIdRangeName(IdRangeAppProperty a) => a.Tag == IdRangeAppProperty.Tags.To ? "to" : "from";

        /// <summary>
        /// Mirrors the top-level names through GetPropertyName: Id and unlisted tags give "id",
        /// Name gives "name", and Publisher gives "publisher".
        /// </summary>
        public static string GetInternalsVisibleToName(InternalsVisibleToAppProperty a)
        {
            switch (a.Tag)
            {
                case InternalsVisibleToAppProperty.Tags.Id:
                default:
                    return AppJsonPropertyNames.GetPropertyName(AppProperty.Id);
                case InternalsVisibleToAppProperty.Tags.Name:
                    return AppJsonPropertyNames.GetPropertyName(AppProperty.Name);
                case InternalsVisibleToAppProperty.Tags.Publisher:
                    return AppJsonPropertyNames.GetPropertyName(AppProperty.Publisher);
            }
        }

        /// <summary>
        /// Works like GetDependencyAppIdName, returning "appId" for Id and null otherwise.
        /// </summary>
        public static string GetInternalsVisibleToAppIdName(InternalsVisibleToAppProperty a) => a.Tag == InternalsVisibleToAppProperty.Tags.Id ? "appId" : (string)null;

        /// <summary>
        /// RepositoryUrl shares the default label, so an unlisted tag maps to "repositoryUrl".
        /// </summary>
        public static string GetSourceName(SourceAppProperty a)
        {
            switch (a.Tag)
            {
                case SourceAppProperty.Tags.RepositoryUrl:
                default:
                    return "repositoryUrl";
                case SourceAppProperty.Tags.Commit:
                    return "commit";
                case SourceAppProperty.Tags.Source:
                    return "source";
            }
        }

        /// <summary>
        /// Unlike the other switches, this one has no fallback name. By gives "by", Url gives
        /// "url", and any other tag gives null, which the BuildAppProperty GetJsonProperty overload
        /// passes straight to JsonElement.GetProperty.
        /// </summary>
        public static string GetBuildName(BuildAppProperty a)
        {
            switch (a.Tag)
            {
                case BuildAppProperty.Tags.By:
                    return "by";
                case BuildAppProperty.Tags.Url:
                    return "url";
                default:
                    return (string)null;
            }
        }

        /// <summary>
        /// Properties maps to "properties"; every other tag maps to "variables".
        /// </summary>
        public static string GetDirectoryAppPropsName(DirectoryAppPropsProperty a) => a.Tag == DirectoryAppPropsProperty.Tags.Properties ? "properties" : "variables";
    }
}
