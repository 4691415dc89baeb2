using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Vallavan.License;

/// A feature that only a licence enables.
public enum Feature
{
  SolutionMetricsReport,
  ObjectDependenciesReport,
  CategorizedObjectUsagesReport,
  UnreferencedObjectsReport,
  OnPremUsagesReport,
  DeclarationUsagesReport,
  NameResolutionReport,
  UnresolvedNamesReport,
  ParseErrorsReport,
}

/// The edition a licence is for.
public sealed class Edition
{
  /// <summary>
  /// The tag is 0, 1 or 2, in the order of the three instances below. ToString reads any tag other
  /// than 0 or 1 as the developer edition.
  /// </summary>
  internal readonly int tag;

  internal Edition(int tag) => this.tag = tag;

  public static Edition CommunityEdition { get; } = new(0);
  public static Edition StandardEdition { get; } = new(1);
  public static Edition DeveloperEdition { get; } = new(2);

  public int Tag => tag;
  /// <summary>
  /// There is no IsDeveloperEdition; an edition that is neither of these two is the developer one.
  /// </summary>
  public bool IsCommunityEdition => tag == 0;
  public bool IsStandardEdition => tag == 1;

  public override string ToString() => tag switch { 0 => "CommunityEdition", 1 => "StandardEdition", _ => "DeveloperEdition" };
}

/// What a licence lets the program do.
public sealed record PrismApplicationProfile(Edition Edition, bool IsTrial, bool HasDeveloperFeatures, FSharpSet<Feature> Features)
{
  /// The profile without a licence: the community edition, with no licensed feature.
  public static PrismApplicationProfile Unlicensed { get; } = new(Edition.CommunityEdition, false, false, SetModule.Empty<Feature>());
}

/// The licence in force: its profile and, when one is installed, its hash.
public sealed record LicenseStatus(PrismApplicationProfile ActiveApplicationProfile, FSharpOption<string> TryGetLicenseHash)
{
  /// <summary>
  /// null is the F# None, so no licence hash is given.
  /// </summary>
  public static LicenseStatus NotInstalled { get; } = new(PrismApplicationProfile.Unlicensed, null);
}

/// The licence of this installation. None is installed, so the unlicensed profile is in force.
public sealed class LicenseManager
{
  /// <summary>
  /// The only instance, since the constructor is private.
  /// </summary>
  public static LicenseManager Instance { get; } = new();

  LicenseManager()
  {
  }

  /// <summary>
  /// This is always NotInstalled. So IsEnabled is false for every feature, and HasDeveloperFeatures
  /// is false.
  /// </summary>
  public LicenseStatus CurrentLicenseStatus => LicenseStatus.NotInstalled;

  public bool HasDeveloperFeatures => CurrentLicenseStatus.ActiveApplicationProfile.HasDeveloperFeatures;

  public bool IsEnabled(Feature feature) => CurrentLicenseStatus.ActiveApplicationProfile.Features.Contains(feature);
}
