/*
 * Builds a site from an environment and a logger, and replaces the static current site, then
 * raises environmentChanged. Also holds the constructor of the site-resource enumerator, which
 * stores its five arguments as fields in one tuple assignment.
 */
using Serilog;
using Vallavan.License;

namespace Vallavan.Prism.Site
{
    public sealed partial class VallavanSite
    {
        public VallavanSite(SiteEnvironment environment, ILogger logger)
        {
            this.environment = environment;
            this.logger = logger;
        }

        /// Points the site's addresses at <paramref name="environment"/> and tells the listeners.
        public static void SetCurrent(SiteEnvironment environment, ILogger logger)
        {
            // current is replaced before the event fires, so listeners that read it see the new
            // environment.
            current = new VallavanSite(environment, logger);
            environmentChanged.Trigger(environment);
        }
    }
}

namespace App.Serialization
{
    using Vallavan.Prism.Site;

    static partial class VallavanSiteHost
    {
        internal sealed partial class SiteResourceEnumerator
        {
            internal SiteResourceEnumerator(VallavanSite @this, PrismApplicationProfile profile, string licenseHash, int state, SiteResourceKeyValuePair current) =>
                (this.@this, this.profile, this.licenseHash, this.state, this.current) = (@this, profile, licenseHash, state, current);
        }
    }
}
