/*
 * Exercises the site client code against SiteStandIn, a server that SiteStandInFixture starts once
 * and shares through the SiteCollection collection fixture. xUnit runs the tests of that
 * collection one after another. The tests cover the development environment's resource addresses,
 * the refused licence check and trial request, feedback posting and .eml writing, and the licence
 * manager's state with no licence installed.
 */
using System.Collections.Immutable;
using System.Xml.Linq;
using Microsoft.FSharp.Control;
using SiteServer;
using Vallavan.License;
using Vallavan.Prism.Site;
using Vallavan.Prism.Site.Feedback;
using Vallavan.Prism.Site.License;
using Vallavan.Prism.Site.Trial;
using Vallavan.Site.SharedNavigation;

namespace Prism.Tests;

/// The site stand-in, started once for the tests that talk to the site.
public sealed class SiteStandInFixture : IDisposable
{
  public SiteStandIn Site { get; } = new();

  /// <summary>
  /// Starts the server and then makes Development the current site environment; the feedback test
  /// sends through VallavanSite.Current.
  /// </summary>
  public SiteStandInFixture()
  {
    Site.Start();
    VallavanSite.SetCurrent(SiteEnvironment.Development, new LogCapture().Logger);
  }

  public void Dispose() => Site.Dispose();
}

/// The tests that share the site stand-in, run one after another.
[CollectionDefinition(Name)]
public sealed class SiteCollection : ICollectionFixture<SiteStandInFixture>
{
  /// <summary>
  /// The CollectionDefinition and Collection attributes must carry this same name for the tests to
  /// share the fixture.
  /// </summary>
  public const string Name = "site stand-in";
}

[Collection(SiteCollection.Name)]
public class SiteTests
{
  readonly SiteStandInFixture fixture;

  /// <summary>
  /// xUnit passes in the single shared fixture instance.
  /// </summary>
  public SiteTests(SiteStandInFixture fixture) => this.fixture = fixture;

  [Fact]
  public void DevelopmentAddressesAndLearnPagesResolveUnderTheLocalSite()
  {
    // Every Uri among the resources must have the local host name. The licence check and Learn
    // page addresses must come out as the fixed development values.
    var site = new VallavanSite(SiteEnvironment.Development, new LogCapture().Logger);
    var uris = site.Resources.Select(r => r.Value).OfType<Uri>().ToList();
    Assert.NotEmpty(uris);
    Assert.All(uris, uri => Assert.Equal("localhost", uri.Host));
    Assert.Equal("http://localhost:22988/api/license/check", site.LicenseServiceCheck.ToString());

    var learn = site.LearnResource(LearnPages.GettingStarted.Anchors.GetTrialLicense);
    Assert.Equal("http://localhost:8000/PrismForAL/Learn/GettingStarted#GetTrialLicense", learn.ToString());
    Assert.StartsWith(site.Environment.Root().ToString(), site.Learn.ToString());
  }

  [Fact]
  public void LicenceCheckIsRefusedAndAnUnreadableReplyIsAnError()
  {
    // Null timeout and cancellation token make RunSynchronously use its defaults.
    var result = FSharpAsync.RunSynchronously(
      LicenseServiceClient.checkLicenseAsync("hash-of-a-licence", "4.1.0", new LogCapture().Logger), null, null);
    // On failure the error text becomes the assertion message.
    Assert.True(result.IsOk, result.IsError ? result.ErrorValue : "");
    Assert.True(result.ResultValue.IsBlacklisted);
    // The F# union's ToString renders the reason as a value option.
    Assert.Equal("Blacklisted (ValueSome \"refused by the site stand-in\")", result.ResultValue.ToString());

    // parseResponse gives an error both for a body that is not JSON and for JSON reporting success
    // false.
    Assert.True(LicenseServiceClient.parseResponse("<html>no json</html>").IsError);
    Assert.True(LicenseServiceClient.parseResponse("{\"success\":false,\"errorMessage\":\"down\"}").IsError);
  }

  [Fact]
  public void TrialRequestIsRefused()
  {
    var options = new TrialLicenseOptions("Ann", "ann@example.org", "Contoso", "555", "search", "4.1.0", "machine");
    var response = FSharpAsync.RunSynchronously(TrialLicenseClient.requestAsync(options, new LogCapture().Logger), null, null);
    // The refused trial request comes back as Failed carrying the generic "unknown error" text.
    Assert.True(response.IsFailed);
    Assert.Equal("unknown error", ((TrialLicenseClient.Response.Failed)response).msg);
  }

  [Fact]
  public void FeedbackIsPostedAsXmlAndWrittenAsAnEmlMessage()
  {
    var feedback = new Feedback("Prism for AL", "4.1.0", "The graph view is great", ImmutableArray.Create((byte)'l'),
      null, ImmutableArray<byte>.Empty, "ann@example.org");

    // Exactly one request must have been kept at the feedback path, and its XML body carries the
    // text in a description element.
    FSharpAsync.RunSynchronously(FeedbackClient.sendAsync(feedback, VallavanSite.Current.FeedbackService, new LogCapture().Logger), null, null);
    var (path, body) = Assert.Single(fixture.Site.Kept, k => k.Path == "feedback/post.cshtml");
    Assert.Equal("The graph view is great", XElement.Parse(body).Element("description")?.Value);

    using var eml = new System.IO.MemoryStream();
    FSharpAsync.RunSynchronously(FeedbackClient.writeEmlToStreamAsync(feedback, eml), null, null);
    // Rewinds the stream so MimeKit reads the message from its start.
    eml.Position = 0;
    var message = MimeKit.MimeMessage.Load(eml);
    Assert.Equal("Prism for AL 4.1.0 feedback", message.Subject);
    Assert.Equal("The graph view is great", message.TextBody.Trim());
    // The log bytes passed to Feedback become an attachment named log.txt.
    Assert.Contains(message.Attachments, a => a.ContentDisposition.FileName == "log.txt");
  }

  [Fact]
  public void NoLicenceIsInstalledSoNoFeatureIsEnabled()
  {
    // LicenseManager.Instance is process-wide, so this test holds only while nothing in the test
    // run installs a licence.
    var manager = LicenseManager.Instance;
    Assert.All(Enum.GetValues<Feature>(), feature => Assert.False(manager.IsEnabled(feature)));
    Assert.False(manager.HasDeveloperFeatures);
    Assert.Null(manager.CurrentLicenseStatus.TryGetLicenseHash);
    Assert.True(manager.CurrentLicenseStatus.ActiveApplicationProfile.Edition.IsCommunityEdition);
  }
}
