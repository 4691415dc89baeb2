/*
 * Reads the pieces of an app manifest held in JSON (id ranges, visibility and dependency entries,
 * exposure policy, build and commit info, target, preprocessor symbols) into the workspace's typed
 * records. Each parser takes one JsonElement plus an environment of AppExpression values, and
 * every property lookup passes that environment along. Optional properties become F# options or
 * null, and absent numbers become zero. The methods are independent of one another except that
 * parseTarget delegates to parseTargetString.
 */
namespace Vallavan.Workspace;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;
using static Vallavan.Syntax.PreprocessorSymbol;
using Json = Vallavan.Basis.Json.JsonExtensions;

[RequireQualifiedAccess]
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class AppJsonPartialParser
{
    /// <summary>
    /// A missing bound becomes zero, so {"from": 50000} with no "to" yields IdRange(50000, 0).
    /// </summary>
    public static IdRange parseIdRange(ImmutableDictionary<string, AppExpression> env, JsonElement elem)
    {
        var from = JsonEnvTypeExtensions.TryGetInt32(elem, "from", env);
        var to = JsonEnvTypeExtensions.TryGetInt32(elem, "to", env);
        return new IdRange(from.IsSome ? from.Item : 0, to.IsSome ? to.Item : 0);
    }

    /// <summary>
    /// The id may be given as "appId" or under the visibility id property name, and "appId" is
    /// checked first. One of them must be present: F# represents None as null, so reading Value
    /// then throws. Absent name or publisher become null.
    /// </summary>
    public static ModuleVisibility parseModuleVisible(ImmutableDictionary<string, AppExpression> env, JsonElement elem)
    {
        var appId = JsonEnvTypeExtensions.TryGetGuid(elem, "appId", env);
        var idValue = JsonEnvTypeExtensions.TryGetGuid(elem, AppJsonPropertyNames.GetInternalsVisibleToName(InternalsVisibleToAppProperty.Id), env);
        var id = (appId.IsSome ? appId : idValue).Value;
        var name = JsonEnvTypeExtensions.TryGetString(elem, AppJsonPropertyNames.GetInternalsVisibleToName(InternalsVisibleToAppProperty.Name), env);
        var publisher = JsonEnvTypeExtensions.TryGetString(elem, AppJsonPropertyNames.GetInternalsVisibleToName(InternalsVisibleToAppProperty.Publisher), env);
        return new ModuleVisibility(id, name.IsSome ? name.Item : null, publisher.IsSome ? publisher.Item : null);
    }

    /// <summary>
    /// Resolves the id the same way as parseModuleVisible. Name and publisher use GetString rather
    /// than the Try form. Version, minimum version and compatibility id become null when absent,
    /// and the final constructor argument is always null.
    /// </summary>
    public static ModuleDependency parseModuleDependency(ImmutableDictionary<string, AppExpression> env, JsonElement elem)
    {
        var appId = JsonEnvTypeExtensions.TryGetGuid(elem, "appId", env);
        var idValue = JsonEnvTypeExtensions.TryGetGuid(elem, AppJsonPropertyNames.GetDependencyPropertyName(DependencyAppProperty.Id), env);
        var id = (appId.IsSome ? appId : idValue).Value;
        var name = JsonEnvTypeExtensions.GetString(elem, AppJsonPropertyNames.GetDependencyPropertyName(DependencyAppProperty.Name), env);
        var publisher = JsonEnvTypeExtensions.GetString(elem, AppJsonPropertyNames.GetDependencyPropertyName(DependencyAppProperty.Publisher), env);
        var ver = JsonEnvTypeExtensions.TryGetString(elem, AppJsonPropertyNames.GetDependencyPropertyName(DependencyAppProperty.Version), env);
        var minver = JsonEnvTypeExtensions.TryGetString(elem, AppJsonPropertyNames.GetDependencyPropertyName(DependencyAppProperty.MinVersion), env);
        var compatid = JsonEnvTypeExtensions.TryGetString(elem, AppJsonPropertyNames.GetDependencyPropertyName(DependencyAppProperty.CompatibilityId), env);
        return new ModuleDependency(id, name, publisher, ver.IsSome ? ver.Item : null, minver.IsSome ? minver.Item : null, compatid.IsSome ? compatid.Item : null, null);
    }

    public static ResourceExposurePolicy parseResourceExposurePolicy(ImmutableDictionary<string, AppExpression> env, JsonElement elem)
    {
        // The pattern rebuilds each Try result as a fresh Some or as null (None), so an unset flag
        // stays None rather than becoming false.
        var allowdebug = JsonEnvTypeExtensions.TryGetBoolean(elem, AppJsonPropertyNames.GetResourceExposurePolicyName(ResourceExposurePolicyAppProperty.AllowDebugging), env) is { IsSome: true } b1 ? FSharpOption<bool>.Some(b1.Item) : null;
        var dlsource = JsonEnvTypeExtensions.TryGetBoolean(elem, AppJsonPropertyNames.GetResourceExposurePolicyName(ResourceExposurePolicyAppProperty.AllowDownloadingSource), env) is { IsSome: true } b2 ? FSharpOption<bool>.Some(b2.Item) : null;
        var incsource = JsonEnvTypeExtensions.TryGetBoolean(elem, AppJsonPropertyNames.GetResourceExposurePolicyName(ResourceExposurePolicyAppProperty.IncludeSourceInSymbolFile), env) is { IsSome: true } b3 ? FSharpOption<bool>.Some(b3.Item) : null;
        return new ResourceExposurePolicy(allowdebug, dlsource, incsource);
    }

    /// <summary>
    /// Only the builder and the URL are read. The last two ModuleBuild fields are always null.
    /// </summary>
    public static ModuleBuild parseBuild(ImmutableDictionary<string, AppExpression> env, JsonElement elem)
    {
        var buildBy = JsonEnvTypeExtensions.TryGetString(elem, AppJsonPropertyNames.GetBuildName(BuildAppProperty.By), env) is { IsSome: true } s1 ? FSharpOption<string>.Some(s1.Item) : null;
        var buildUrl = JsonEnvTypeExtensions.TryGetUri(elem, AppJsonPropertyNames.GetBuildName(BuildAppProperty.Url), env) is { IsSome: true } s2 ? FSharpOption<Uri>.Some(s2.Item) : null;
        return new ModuleBuild(buildBy, buildUrl, null, null);
    }

    /// <summary>
    /// Both property names are literal strings, and either value is None when absent.
    /// </summary>
    public static ModuleCommit parseCommit(ImmutableDictionary<string, AppExpression> env, JsonElement elem)
    {
        var repoUri = JsonEnvTypeExtensions.TryGetUri(elem, "repositoryUrl", env) is { IsSome: true } s1 ? FSharpOption<Uri>.Some(s1.Item) : null;
        var commit = JsonEnvTypeExtensions.TryGetString(elem, "commit", env) is { IsSome: true } s2 ? FSharpOption<string>.Some(s2.Item) : null;
        return new ModuleCommit(repoUri, commit);
    }

    public static FSharpOption<ModuleTarget> parseTargetString(string targetString)
    {
        // A known target string maps to its predefined ModuleTarget. Any other string is kept as
        // Other(targetString), so the result is always Some.
        return ((IDictionary<string, ModuleTarget>)ModuleTargets.moduleTargets).TryGetValue(targetString, out var target) ? FSharpOption<ModuleTarget>.Some(target) : FSharpOption<ModuleTarget>.Some(ModuleTarget.NewOther(targetString));
    }

    /// <summary>
    /// Returns None only when the target property is absent. A present but unknown value comes back
    /// wrapped as Other.
    /// </summary>
    public static FSharpOption<ModuleTarget> parseTarget(ImmutableDictionary<string, AppExpression> env, JsonElement elem)
    {
        return JsonEnvTypeExtensions.TryGetString(elem, AppJsonPropertyNames.GetPropertyName(AppProperty.Target), env) is { IsSome: true } s1 ? AppJsonPartialParser.parseTargetString(s1.Item) : null;
    }

    public static FSharpSet<PreprocessorSymbol> parsePreprocessorSymbols(ImmutableDictionary<string, AppExpression> env, JsonElement element)
    {
        // For an array, entries that are not strings are skipped, and each string is evaluated
        // against env and wrapped as a Name. Because the result is a set, ["DEBUG", 5, "DEBUG"]
        // yields one symbol.
        if (element.ValueKind is JsonValueKind.Array)
        {
            var values = Json.mapArray<FSharpValueOption<string>>(element, FSharpFunc<JsonElement, FSharpValueOption<string>>.FromConverter(static e => Json.tryStringValue(e)));
            return new FSharpSet<PreprocessorSymbol>(from sym in values
                                                     where sym.IsSome
                                                     select NewName(AppPropertyHelpers.evaluateString(env, sym.Item)));
        }
        else if (Json.tryStringValue(element) is { IsSome: true } str)
        {
            // A lone string is accepted as a one-element list.
            return SetModule.Singleton(NewName(AppPropertyHelpers.evaluateString(env, str.Item)));
        }
        else
        {
            // Any other kind of value, such as a number, object or null, gives an empty set
            // instead of an error.
            return SetModule.Empty<PreprocessorSymbol>();
        }
    }
}
