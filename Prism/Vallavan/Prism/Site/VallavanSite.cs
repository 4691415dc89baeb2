/*
 * Builds the absolute links, service endpoints and HTTP clients that the application uses to reach
 * the vendor site. Every link comes from the stored SiteEnvironment, which decides whether it
 * points at a public host or a local one. Several service endpoints take a separate route in
 * development, using integration paths or a fixed local address. License-dependent members read
 * LicenseManager's current status when they are called. That status decides the per-edition update
 * file, whether HTTP traffic is logged, and the values behind Resources. A static current instance
 * and an environment-changed event are shared across the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using App.Serialization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog.Events;
using Vallavan.Basis;
using Vallavan.Basis.Net;
using Vallavan.License;
using Vallavan.Net;
using Vallavan.Site.SharedNavigation;

namespace Vallavan.Prism.Site;

[Serializable]
public sealed partial class VallavanSite
{
    /// <summary>
    /// Receives the warnings written by the license-link fallbacks and the request logging set up
    /// by CreateHttpClient.
    /// </summary>
    internal Serilog.ILogger logger;
    internal SiteEnvironment environment;
    internal static Trace<VallavanSite> trace;
    internal static VallavanSite? current;
    /// <summary>
    /// The EnvironmentChanged event adds and removes handlers on this event's Publish.
    /// </summary>
    internal static FSharpEvent<SiteEnvironment> environmentChanged;
    internal static int initStage;

    static VallavanSite()
    {
        VallavanSiteHost.InitStage = 0;
        _ = VallavanSiteHost.InitStage;
    }

    public static VallavanSite? Current => current;

    public SiteEnvironment Environment => environment;

    public static event FSharpHandler<SiteEnvironment> EnvironmentChanged
    {
        add => environmentChanged.Publish.AddHandler(value);
        remove => environmentChanged.Publish.RemoveHandler(value);
    }

    /// <summary>
    /// Passes the environment that SiteEnvironment.PrismEnv derives from the target environment,
    /// along with this instance's logger, to SetCurrent.
    /// </summary>
    public void ResetCurrent() => SetCurrent(SiteEnvironment.PrismEnv, logger);

    /// <summary>
    /// Writes each item from Resources through LogItems at Warning level.
    /// </summary>
    public void LogResources() =>
        logger.LogItems(Resources.Cast<object>(), null, FSharpOption<LogEventLevel>.Some(LogEventLevel.Warning));

    public bool IsDevelopment => this.environment.Equals(SiteEnvironment.Development);

    public bool IsStaging => this.environment.Equals(SiteEnvironment.Staging);

    public bool IsProduction => this.environment.Equals(SiteEnvironment.Production);

    public Uri Learn => this.environment.Resolve(Vallavan.Site.SharedNavigation.Resources.Learn.Path());

    public Uri LearnResource(PageResource resource) => environment.Resolve(resource.Path());

    public Uri TroubleshootOpenFromBc => environment.Resolve(LearnPages.TroubleshootOpenFromBC.Link.Path());

    public Uri ReleaseNotes => environment.Resolve("PrismForAL/ReleaseNotes/");
    public Uri UpgradeToStandardEdition => environment.Resolve("PrismForAL/UpgradeToSE");
    public Uri Download => environment.Resolve("PrismForAL/Download");

    /// <summary>
    /// Builds a file name from the edition, trial flag and product version. A standard-edition
    /// trial, for example, yields "prism-al/update-se-trial-{version}.xml". Editions that are
    /// neither standard nor community use "dev".
    /// </summary>
    public Uri VersionUri(PrismApplicationProfile profile)
    {
        var editionTag = profile.Edition switch
        {
            { IsStandardEdition: true } => "se",
            { IsCommunityEdition: true } => "ce",
            _ => "dev",
        };

        var trial = profile.IsTrial ? "-trial" : "";

        return environment.Resolve($"prism-al/update-{editionTag}{trial}-{PrismEnv.ProductVersion}.xml");
    }

    /// <summary>
    /// In development both telemetry endpoints add an "integration" path segment and resolve
    /// against the integration-service root. Other environments use the plain path on the normal
    /// root.
    /// </summary>
    public Uri TelemetryCheck => this.environment.Equals(SiteEnvironment.Development)
        ? this.environment.Resolve("api/integration/telemetry/check", FSharpOption<bool>.Some(true))
        : this.environment.Resolve("api/telemetry/check");
    public Uri TelemetryCreate => this.environment.Equals(SiteEnvironment.Development)
        ? this.environment.Resolve("api/integration/telemetry/create", FSharpOption<bool>.Some(true))
        : this.environment.Resolve("api/telemetry/create");

    public Uri FeedbackService => this.environment.Resolve("feedback/post.cshtml");

    public Uri PrivacyPolicy => this.environment.Resolve("privacy-policy.pdf");

    /// <summary>
    /// Unlike the other development endpoints, this one is a fixed local address and is not built
    /// through Resolve.
    /// </summary>
    public Uri LicenseServiceCheck => this.environment.Equals(SiteEnvironment.Development)
       ? new Uri("http://localhost:22988/api/license/check")
       : this.environment.Resolve("api/license/check");

    public Uri LicenseTrialCreate => this.environment.Equals(SiteEnvironment.Development)
        ? this.environment.Resolve("api/integration/license/trial-request/create", FSharpOption<bool>.Some(true))
        : this.environment.Resolve("api/license/trial-request/create");

    /// <summary>
    /// If escaping the hash throws, as Uri.EscapeDataString does for null, the error is logged and
    /// the link is returned without its query string.
    /// </summary>
    public Uri LicenseIssue(string licenseHash)
    {
        try
        {
            return environment.Resolve($"License/Issue?license={Uri.EscapeDataString(licenseHash)}");
        }
        catch (Exception error)
        {
            logger.Warning(error, "{Error}");
            return environment.Resolve("License/Issue");
        }
    }

    public Uri InvalidLicense(string licenseHash)
    {
        try
        {
            return environment.Resolve($"/License/Invalid?license={Uri.EscapeDataString(licenseHash)}");
        }
        catch (Exception error)
        {
            logger.Warning(error, "{Error}");
            return environment.Resolve("/License/Invalid");
        }
    }

    /// <summary>
    /// In a potential end-user environment whose license lacks developer features, the client is
    /// created with no logging handler. Otherwise requests are logged at Debug level and tagged
    /// with the descriptor.
    /// </summary>
    public HttpClient CreateHttpClient(string descriptor)
    {
        if (PrismEnv.IsPotentialEndUserEnvironment && !hasDeveloperFeatures())
        {
            return new HttpClient();
        }

        var logging = new HttpClientLogging(this.logger, LogEventLevel.Debug);
        logging.SetDescriptors(descriptor);
        return new HttpClient(logging.CreateHttpHandler(null));
    }

    /// <summary>
    /// Sends two probes to Network.checkConnectionAsync: a HEAD request to the current site root
    /// and a ping to a public host.
    /// </summary>
    public FSharpAsync<ConnectionKind> CheckConnectionAsync() =>
        Network.checkConnectionAsync(FSharpList<InternetRequest>.Cons(
            InternetRequest.NewHttp(HttpMethod.Head, environment.Root()),
            FSharpList<InternetRequest>.Cons(
                InternetRequest.NewPing(new Uri("https://www.google.com/")),
                FSharpList<InternetRequest>.Empty)));

    /// <summary>
    /// Each read takes a fresh snapshot of the license status. The active profile and the license
    /// hash, which may be null, go into the enumerator together with a starting state of 0.
    /// </summary>
    public IEnumerable<SiteResourceKeyValuePair> Resources
    {
        get
        {
            var licenseStatus = LicenseManager.Instance.CurrentLicenseStatus;
            var profile = licenseStatus.ActiveApplicationProfile;
            var licenseHash = licenseStatus.TryGetLicenseHash?.Value;
            return new VallavanSiteHost.SiteResourceEnumerator(this, profile, licenseHash, 0, null);
        }
    }

    internal static bool hasDeveloperFeatures()
    {
        return LicenseManager.Instance.CurrentLicenseStatus.ActiveApplicationProfile.HasDeveloperFeatures;
    }
}

[Serializable]
public sealed class SiteResourceKeyValuePair
{
    internal string key;
    internal object? value;

    public SiteResourceKeyValuePair(string key, object? value)
    {
        this.key = key;
        this.value = value;
    }

    public string Key => key;
    public object? Value => value;

    /// <summary>
    /// The doubled braces print literally, giving output such as { Key = "Learn"; Value = ... }.
    /// </summary>
    public override string ToString() => $"{{ Key = \"{key}\"; Value = {value} }}";
}
