using BcServer;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Net;
using Vallavan.Prism.BcService;

namespace Prism.Tests;

/// The Business Central stand-in on a free localhost port, serving instance "BC" to ann / secret.
public sealed class BcStandInFixture : IDisposable
{
  public int Port { get; } = Network.tryFindRandomFreePort(Random.Shared).Value;
  public BcStandIn Service { get; }

  public BcStandInFixture()
  {
    Service = new BcStandIn(Port, "BC", "ann", "secret", "CRONUS");
    Service.Start();
  }

  public void Dispose() => Service.Dispose();
}

public class BcClientTests : IClassFixture<BcStandInFixture>
{
  readonly BcStandInFixture fixture;

  public BcClientTests(BcStandInFixture fixture) => this.fixture = fixture;

  static BcServiceInfo.ServiceInfo OnPremAt(int port, string instance)
  {
    var endPoint = new BcServiceInfo.EndPointInfo(false, FSharpValueOption<ushort>.NewValueSome((ushort)port));
    return BcServiceInfo.ServiceInfo.NewOnPrem(new BcServiceInfo.OnPremServiceInfo("127.0.0.1", instance, FSharpOption<string>.Some("default"),
      BcServiceInfo.CredentialIdentifier.NewBasic("ann"), endPoint, endPoint, endPoint));
  }

  static BcServiceInfo.Credentials Basic(string user, string password) =>
    BcServiceInfo.Credentials.NewBasicCredentials(new BcCredentialManager.BasicCredentials(user, password));

  static FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>> Authenticate(
    BcServiceInfo.ServiceInfo service, BcServiceInfo.Credentials credentials, LogCapture log = null) =>
    FSharpAsync.RunSynchronously(new BcServiceClient.Context((log ?? new LogCapture()).Logger).AuthenticateAsync(service, credentials), null, null);

  [Fact]
  public void ConnectionStringsOfTheThreeKindsGiveTheServiceAddresses()
  {
    var (onPrem, credentials) = BcServiceInfo.ServiceInfo.TryParse("http://ann:secret@127.0.0.1:8080/BC?tenant=default", false).Item;
    Assert.Equal("http://127.0.0.1:8080/BC?tenant=default", onPrem.ApplicationUrl.ToString());
    Assert.Equal("http://127.0.0.1:7048/BC/api/microsoft/automation/v2.0/companies/?tenant=default&$top=1", onPrem.CompaniesUrl.ToString());
    Assert.Equal("http://127.0.0.1:7048/BC/api/microsoft/automation/v2.0/companies(C1)/extensions/?tenant=default", onPrem.ExtensionsUrl("C1").ToString());
    Assert.Equal("http://127.0.0.1:7049/BC/dev/packages/?tenant=default", onPrem.DevPackagesUrl.ToString());
    Assert.Equal(Basic("ann", "secret"), credentials);

    var tenant = "6f1c8f6e-2a6b-4c1e-9a37-1d2e3f4a5b6c";
    var (cloud, entraId) = BcServiceInfo.ServiceInfo.TryParse($"https://businesscentral.dynamics.com/{tenant}/Production", false).Item;
    Assert.Equal($"https://businesscentral.dynamics.com/{tenant}/Production/", cloud.ApplicationUrl.ToString());
    Assert.Equal($"https://api.businesscentral.dynamics.com/v2.0/{tenant}/Production/api/microsoft/automation/v2.0/companies/?$top=1", cloud.CompaniesUrl.ToString());
    Assert.Equal($"https://api.businesscentral.dynamics.com/v2.0/{tenant}/Production/dev/metadata/", cloud.DevMetadataUrl.ToString());
    Assert.True(entraId.IsEntraIdCredentials);

    var (container, _) = BcServiceInfo.ServiceInfo.TryParse("https://alpaca.example/bcrest?tenant=t1", true).Item;
    Assert.Equal("https://alpaca.example/bc?tenant=t1", container.ApplicationUrl.ToString());
    Assert.Equal("https://alpaca.example/bcrest/api/microsoft/automation/v2.0/companies/?tenant=t1&$top=1", container.CompaniesUrl.ToString());
    Assert.Equal("https://alpaca.example/bcdev/dev/packages/?tenant=t1", container.DevPackagesUrl.ToString());
    Assert.Equal("https://alpaca.example/bc?tenant=default", BcServiceInfo.ServiceInfo.TryParse("https://alpaca.example/bcdev", true).Item.Item1.ApplicationUrl.ToString());

    Assert.True(BcServiceInfo.ServiceInfo.TryParse("ftp://host/BC", false).IsValueNone);
  }

  [Fact]
  public void AccessCheckSucceedsWithTheUserAndPassword()
  {
    var log = new LogCapture();
    var result = Authenticate(OnPremAt(fixture.Port, "BC"), Basic("ann", "secret"), log);
    Assert.True(result.IsOk);
    Assert.Equal(Basic("ann", "secret"), result.ResultValue);
    Assert.Contains(log.Events, e => e.MessageTemplate.Text.Contains("Authentication successful"));
  }

  [Fact]
  public void AccessCheckWithOtherCredentialsIsAnAuthenticationError()
  {
    var result = Authenticate(OnPremAt(fixture.Port, "BC"), Basic("ann", "wrong"));
    Assert.True(result.IsError);
    Assert.Equal(BcServiceInfo.ServiceEndPoint.ODataServices, result.ErrorValue.Item1);
    Assert.True(result.ErrorValue.Item2.IsAuthenticationError);

    var entraId = new BcCredentialManager.EntraIdCredentials("account", "tenant", "ann", "token");
    var entraResult = FSharpAsync.RunSynchronously(
      new BcServiceClient.Context(new LogCapture().Logger).AuthenticateEntraIdAsync(OnPremAt(fixture.Port, "BC"), entraId), null, null);
    Assert.True(entraResult.IsError);
    Assert.True(entraResult.ErrorValue.Item2.IsAuthenticationError);
  }

  [Fact]
  public void AccessCheckOfAnotherInstanceIsNotFound()
  {
    var result = Authenticate(OnPremAt(fixture.Port, "NoSuchInstance"), Basic("ann", "secret"));
    Assert.True(result.IsError);
    Assert.True(result.ErrorValue.Item2.IsNotFound);
  }

  [Fact]
  public void AccessCheckWhereNothingListensIsAConnectionError()
  {
    var result = Authenticate(OnPremAt(Network.tryFindRandomFreePort(Random.Shared).Value, "BC"), Basic("ann", "secret"));
    Assert.True(result.IsError);
    Assert.True(result.ErrorValue.Item2.IsConnectionError);
  }
}
