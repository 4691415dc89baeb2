/*
 * Models the three site environments as singleton instances told apart by an integer tag, and maps
 * each one to the root address that site links are built on. Development, staging and production
 * differ only in their tag. Equality, hashing and ordering all compare that tag alone. Root picks
 * a base address from the tag. Both Resolve overloads combine that base with a relative path, so
 * every link follows the active environment.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Basis;

namespace Vallavan.Prism.Site;

[Serializable]
public sealed class SiteEnvironment : IEquatable<SiteEnvironment>, IStructuralEquatable, IComparable<SiteEnvironment>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Holds 0 for development, 1 for staging and 2 for production. All tag checks and comparisons
    /// read this value.
    /// </summary>
    internal readonly int _tag;

    /// <summary>
    /// These shared instances are what the public properties hand out, so the tag-based equality
    /// also holds between separately built instances.
    /// </summary>
    internal static readonly SiteEnvironment development = new(0);
    internal static readonly SiteEnvironment staging = new(1);
    internal static readonly SiteEnvironment production = new(2);

    internal SiteEnvironment(int tag)
    {
        _tag = tag;
    }

    public static SiteEnvironment Development => development;

    public static SiteEnvironment Staging => staging;

    public static SiteEnvironment Production => production;

    public int Tag => _tag;

    /// <summary>
    /// Returns only Production or Development, never Staging, depending on whether the basis target
    /// environment is production.
    /// </summary>
    public static SiteEnvironment PrismEnv =>
        Vallavan.Basis.PrismEnv.TargetEnvironment.IsProduction ? Production : Development;

    public bool IsDevelopment => Tag == 0;

    public bool IsStaging => Tag == 1;

    public bool IsProduction => Tag == 2;

    public Uri Home => Root();

    /// <summary>
    /// Staging and production use fixed public roots and ignore the flag. Any other tag uses a
    /// local root, and the local port changes only when the flag is Some(true).
    /// </summary>
    public Uri Root([OptionalArgument] FSharpOption<bool>? isIntegrationService = null) => this switch
    {
        { IsStaging: true } => new Uri("https://staging.vendor.example/"),
        { IsProduction: true } => new Uri("https://www.vendor.example/"),
        _ when isIntegrationService is { Value: true } => new Uri("http://localhost:6001/"),
        _ => new Uri("http://localhost:8000/"),
    };

    /// <summary>
    /// Each root ends in a slash, so a relative path such as "PrismForAL/Download" is appended
    /// under it by the Uri(base, relative) constructor.
    /// </summary>
    public Uri Resolve(Uri local, [OptionalArgument] FSharpOption<bool>? isIntegrationService = null) =>
        new(Root(isIntegrationService), local);

    public Uri Resolve(string local, [OptionalArgument] FSharpOption<bool>? isIntegrationService = null) =>
        new(Root(isIntegrationService), local);

    /// <summary> Whether the current target environment requires a developer license to proceed. </summary>
    public bool RequiresDeveloperLicense => !Vallavan.Basis.PrismEnv.TargetEnvironment.IsProduction;

    /// <summary>
    /// Any tag other than 0 or 1 prints as "Production".
    /// </summary>
    public override string ToString() => Tag switch
    {
        0 => "Development",
        1 => "Staging",
        _ => "Production",
    };

    /// <summary>
    /// Orders by tag difference, so Development &lt; Staging &lt; Production; a null argument ranks
    /// below any instance.
    /// </summary>
    public int CompareTo(SiteEnvironment? obj) =>
        obj is null ? 1 : _tag - obj._tag;

    public int CompareTo(object? obj) => CompareTo((SiteEnvironment?)obj);

    public int CompareTo(object? obj, IComparer comp) => CompareTo((SiteEnvironment?)obj);

    /// <summary>
    /// The comparer is ignored; the hash is the tag itself.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => _tag;

    public override int GetHashCode() => _tag;

    public bool Equals(SiteEnvironment? obj, IEqualityComparer comp) => Equals(obj);

    public bool Equals(object? obj, IEqualityComparer comp) =>
        obj is SiteEnvironment other && Equals(other, comp);

    public bool Equals(SiteEnvironment? obj) => obj is not null && _tag == obj._tag;

    public override bool Equals(object? obj) => obj is SiteEnvironment other && Equals(other);
}
