namespace Vallavan.Prism.Site.License;

/// The body of a licence check: the licence's hash and the version of Prism that asks.
public sealed record CheckPrismLicenseRequest(string licenseHash, string prismVersion);

/// The reply of the licence service around its body.
public sealed class LicenseServiceResponse<T>
{
  /// <summary>
  /// Names are lower-case as written, so a serializer without a naming policy uses them unchanged.
  /// </summary>
  public bool success { get; set; }
  public string errorMessage { get; set; }
  public T body { get; set; }
}

/// A licence check's verdict: 0 ok, 1 suspicious, 2 blacklisted, with a message.
public sealed class CheckPrismLicenseResponse
{
  public int status { get; set; }
  public string message { get; set; }
}

public static partial class LicenseServiceClient
{
  /// <summary>
  /// Hash comes first, then version. Both are strings, so swapped arguments still compile.
  /// </summary>
  internal static CheckPrismLicenseRequest createRequest(string licenseHash, string prismVersion) => new(licenseHash, prismVersion);
}
