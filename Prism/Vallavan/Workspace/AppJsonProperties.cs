/*
 * Gives each kind of app property key a shared JsonIndex, plus typed lookups that turn a key into
 * its JSON member name and read that member from a JsonElement. The eight indexes live in
 * AppJsonIndexes and are built together the first time any of them is touched, each from a
 * stateless FSharpFunc singleton that returns a key's name. GetJsonProperty overloads expect the
 * member to exist and throw KeyNotFoundException when it is absent. TryFindJsonProperty overloads
 * return an F# option whose None is null. Some overloads defer to AppJsonPropertyNames and others
 * inline the same literals, so renaming a member touches both places.
 */
using Microsoft.FSharp.Core;
using Vallavan.Workspace;
using Support;

namespace Vallavan.Workspace
{
    public static partial class AppJsonProperties
    {
        /// <summary>
        /// Each getter returns the same stored instance. The first read of any of these getters
        /// runs the AppJsonIndexes static constructor, which builds all eight indexes at once.
        /// </summary>
        public static JsonIndex<AppProperty> AppPropertyIndex => AppJsonIndexes.AppPropertyIndexStore;

        public static JsonIndex<DependencyAppProperty> DependencyAppPropertyIndex => AppJsonIndexes.DependencyAppPropertyIndexStore;

        public static JsonIndex<ResourceExposurePolicyAppProperty> ResourceExposurePolicyAppPropertyIndex => AppJsonIndexes.ResourceExposurePolicyIndexStore;

        public static JsonIndex<IdRangeAppProperty> IdRangeAppPropertyIndex => AppJsonIndexes.IdRangeIndexStore;

        public static JsonIndex<InternalsVisibleToAppProperty> InternalsVisibleToAppPropertyIndex => AppJsonIndexes.InternalsVisibleToIndexStore;

        public static JsonIndex<SourceAppProperty> SourceAppPropertyIndex => AppJsonIndexes.SourceIndexStore;

        public static JsonIndex<BuildAppProperty> BuildAppPropertyIndex => AppJsonIndexes.BuildIndexStore;

        public static JsonIndex<DirectoryAppPropsProperty> DirectoryAppPropsPropertyIndex => AppJsonIndexes.DirectoryAppPropsIndexStore;

        /// <summary>
        /// Wraps JsonElement.TryGetProperty, which matches names case-sensitively, into an F#
        /// option. For {"to": 5} and name "to" the result is Some of the 5 element, and for name
        /// "from" it is null, which is how F# represents None at runtime. The element must be a
        /// JSON object, or TryGetProperty throws InvalidOperationException.
        /// </summary>
        internal static FSharpOption<System.Text.Json.JsonElement> TryGetJsonProperty(
          System.Text.Json.JsonElement x,
          string name)
        {
            // This default is only a placeholder, because the out parameter is always assigned by
            // TryGetProperty.
            System.Text.Json.JsonElement other = new System.Text.Json.JsonElement();
            return x.TryGetProperty(name, out other) ? FSharpOption<System.Text.Json.JsonElement>.Some(other) : (FSharpOption<System.Text.Json.JsonElement>)null;
        }

        /// <summary>
        /// Names come from AppJsonPropertyNames.GetPropertyName, so AppProperty.Eula reads the
        /// member "EULA" and any tag the switch does not list reads "id". Like every
        /// GetJsonProperty overload here, it throws KeyNotFoundException when the member is absent.
        /// </summary>
        public static System.Text.Json.JsonElement GetJsonProperty(
          System.Text.Json.JsonElement x,
          AppProperty property)
        {
            return x.GetProperty(AppJsonPropertyNames.GetPropertyName(property));
        }

        public static System.Text.Json.JsonElement GetJsonProperty(
          System.Text.Json.JsonElement x,
          DependencyAppProperty property)
        {
            // MinVersion and Version both resolve to "version", so both keys read the same member
            // of a dependency object.
            return x.GetProperty(AppJsonPropertyNames.GetDependencyPropertyName(property));
        }

        public static System.Text.Json.JsonElement GetJsonProperty(
          System.Text.Json.JsonElement x,
          ResourceExposurePolicyAppProperty property)
        {
            return x.GetProperty(AppJsonPropertyNames.GetResourceExposurePolicyName(property));
        }

        public static System.Text.Json.JsonElement GetJsonProperty(
          System.Text.Json.JsonElement x,
          IdRangeAppProperty property)
        {
            // To reads "to" and every other tag reads "from", the same mapping as GetIdRangeName.
            return x.GetProperty(property.Tag == IdRangeAppProperty.Tags.To ? "to" : "from");
        }

        public static System.Text.Json.JsonElement GetJsonProperty(
          System.Text.Json.JsonElement x,
          InternalsVisibleToAppProperty property)
        {
            return x.GetProperty(AppJsonPropertyNames.GetInternalsVisibleToName(property));
        }

        public static System.Text.Json.JsonElement GetJsonProperty(
          System.Text.Json.JsonElement x,
          SourceAppProperty property)
        {
            // RepositoryUrl reads "repositoryUrl" and Commit reads "commit"; any other tag, Source
            // included, reads "source".
            return property.Tag != SourceAppProperty.Tags.RepositoryUrl ? (property.Tag != SourceAppProperty.Tags.Commit ? x.GetProperty("source") : x.GetProperty("commit")) : x.GetProperty("repositoryUrl");
        }

        public static System.Text.Json.JsonElement GetJsonProperty(
          System.Text.Json.JsonElement x,
          BuildAppProperty property)
        {
            // GetBuildName gives null for tags other than By and Url, and JsonElement.GetProperty
            // then throws ArgumentNullException rather than KeyNotFoundException.
            return x.GetProperty(AppJsonPropertyNames.GetBuildName(property));
        }

        public static System.Text.Json.JsonElement GetJsonProperty(
          System.Text.Json.JsonElement x,
          DirectoryAppPropsProperty property)
        {
            // Properties reads "properties"; every other tag reads "variables".
            return x.GetProperty(property.Tag == DirectoryAppPropsProperty.Tags.Properties ? "properties" : "variables");
        }

        public static FSharpOption<System.Text.Json.JsonElement> TryFindJsonProperty(
          System.Text.Json.JsonElement x,
          IdRangeAppProperty property)
        {
            return TryGetJsonProperty(x, property.Tag == IdRangeAppProperty.Tags.To ? "to" : "from");
        }

        public static FSharpOption<System.Text.Json.JsonElement> TryFindJsonProperty(
          System.Text.Json.JsonElement x,
          SourceAppProperty property)
        {
            // Commit and Source have their own cases; RepositoryUrl and any unlisted tag fall to
            // "repositoryUrl".
            switch (property.Tag)
            {
                case SourceAppProperty.Tags.Commit:
                    return TryGetJsonProperty(x, "commit");
                case SourceAppProperty.Tags.Source:
                    return TryGetJsonProperty(x, "source");
                default:
                    return TryGetJsonProperty(x, "repositoryUrl");
            }
        }

        public static FSharpOption<System.Text.Json.JsonElement> TryFindJsonProperty(
          System.Text.Json.JsonElement x,
          DirectoryAppPropsProperty property)
        {
            return TryGetJsonProperty(x, property.Tag == DirectoryAppPropsProperty.Tags.Properties ? "properties" : "variables");
        }

        /// <summary>
        /// Adapts GetPropertyName to an FSharpFunc so it can be handed to the JsonIndex
        /// constructor. The selector holds no state, so one Instance is shared by every caller.
        /// </summary>
        internal sealed class AppPropertyNameSelector : FSharpFunc<AppProperty, string>
        {
            internal static readonly AppPropertyNameSelector Instance = new AppPropertyNameSelector();

            public override string Invoke(AppProperty property) => AppJsonPropertyNames.GetPropertyName(property);
        }

        internal sealed class DependencyPropertyNameSelector : FSharpFunc<DependencyAppProperty, string>
        {
            internal static readonly DependencyPropertyNameSelector Instance = new DependencyPropertyNameSelector();

            public override string Invoke(DependencyAppProperty property) => AppJsonPropertyNames.GetDependencyPropertyName(property);
        }

        internal sealed class ResourceExposurePolicyNameSelector : FSharpFunc<ResourceExposurePolicyAppProperty, string>
        {
            internal static readonly ResourceExposurePolicyNameSelector Instance = new ResourceExposurePolicyNameSelector();

            public override string Invoke(ResourceExposurePolicyAppProperty property) => AppJsonPropertyNames.GetResourceExposurePolicyName(property);
        }

        /// <summary>
        /// Inlines the to/from mapping instead of calling GetIdRangeName, and both return the same
        /// names.
        /// </summary>
        internal sealed class IdRangeNameSelector : FSharpFunc<IdRangeAppProperty, string>
        {
            internal static readonly IdRangeNameSelector Instance = new IdRangeNameSelector();

            public override string Invoke(IdRangeAppProperty property) => property.Tag == IdRangeAppProperty.Tags.To ? "to" : "from";
        }

        internal sealed class InternalsVisibleToNameSelector : FSharpFunc<InternalsVisibleToAppProperty, string>
        {
            internal static readonly InternalsVisibleToNameSelector Instance = new InternalsVisibleToNameSelector();

            public override string Invoke(InternalsVisibleToAppProperty property) => AppJsonPropertyNames.GetInternalsVisibleToName(property);
        }

        /// <summary>
        /// Uses the same mapping as GetSourceName: Commit and Source map by name, and RepositoryUrl
        /// and any unlisted tag map to "repositoryUrl".
        /// </summary>
        internal sealed class SourceNameSelector : FSharpFunc<SourceAppProperty, string>
        {
            internal static readonly SourceNameSelector Instance = new SourceNameSelector();

            public override string Invoke(SourceAppProperty property)
            {
                switch (property.Tag)
                {
                    case SourceAppProperty.Tags.Commit:
                        return "commit";
                    case SourceAppProperty.Tags.Source:
                        return "source";
                    default:
                        return "repositoryUrl";
                }
            }
        }

        /// <summary>
        /// Passes through GetBuildName, so tags other than By and Url map to null.
        /// </summary>
        internal sealed class BuildNameSelector : FSharpFunc<BuildAppProperty, string>
        {
            internal static readonly BuildNameSelector Instance = new BuildNameSelector();

            public override string Invoke(BuildAppProperty property) => AppJsonPropertyNames.GetBuildName(property);
        }

        /// <summary>
        /// Inlines the same mapping as GetDirectoryAppPropsName.
        /// </summary>
        internal sealed class DirectoryAppPropsNameSelector : FSharpFunc<DirectoryAppPropsProperty, string>
        {
            internal static readonly DirectoryAppPropsNameSelector Instance = new DirectoryAppPropsNameSelector();

            public override string Invoke(DirectoryAppPropsProperty property) => property.Tag == DirectoryAppPropsProperty.Tags.Properties ? "properties" : "variables";
        }
    }
}

namespace Support
{
    internal static partial class AppJsonIndexes
    {
        /// <summary>
        /// Assigned once in the static constructor and never replaced; the public getters on
        /// AppJsonProperties hand these instances out.
        /// </summary>
        internal static readonly JsonIndex<AppProperty> AppPropertyIndexStore;

        internal static readonly JsonIndex<DependencyAppProperty> DependencyAppPropertyIndexStore;

        internal static readonly JsonIndex<ResourceExposurePolicyAppProperty> ResourceExposurePolicyIndexStore;

        internal static readonly JsonIndex<IdRangeAppProperty> IdRangeIndexStore;

        internal static readonly JsonIndex<InternalsVisibleToAppProperty> InternalsVisibleToIndexStore;

        internal static readonly JsonIndex<SourceAppProperty> SourceIndexStore;

        internal static readonly JsonIndex<BuildAppProperty> BuildIndexStore;

        internal static readonly JsonIndex<DirectoryAppPropsProperty> DirectoryAppPropsIndexStore;

        /// <summary>
        /// Runs once, before the first use of any field, and the runtime serializes concurrent
        /// first access. Each store gets the selector that matches its key type. If any JsonIndex
        /// constructor throws, the failure surfaces as TypeInitializationException on every later
        /// access to these fields.
        /// </summary>
        static AppJsonIndexes()
        {
            AppPropertyIndexStore = new JsonIndex<AppProperty>(AppJsonProperties.AppPropertyNameSelector.Instance);
            DependencyAppPropertyIndexStore = new JsonIndex<DependencyAppProperty>(AppJsonProperties.DependencyPropertyNameSelector.Instance);
            ResourceExposurePolicyIndexStore = new JsonIndex<ResourceExposurePolicyAppProperty>(AppJsonProperties.ResourceExposurePolicyNameSelector.Instance);
            IdRangeIndexStore = new JsonIndex<IdRangeAppProperty>(AppJsonProperties.IdRangeNameSelector.Instance);
            InternalsVisibleToIndexStore = new JsonIndex<InternalsVisibleToAppProperty>(AppJsonProperties.InternalsVisibleToNameSelector.Instance);
            SourceIndexStore = new JsonIndex<SourceAppProperty>(AppJsonProperties.SourceNameSelector.Instance);
            BuildIndexStore = new JsonIndex<BuildAppProperty>(AppJsonProperties.BuildNameSelector.Instance);
            DirectoryAppPropsIndexStore = new JsonIndex<DirectoryAppPropsProperty>(AppJsonProperties.DirectoryAppPropsNameSelector.Instance);
        }
    }
}
